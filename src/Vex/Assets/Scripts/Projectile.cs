/*
 * A pooled projectile that moves left in local space and returns to ObjectPool either after it
 * shrinks away at the end of its lifetime or on a hit. Spawn resets its life and scale when it is
 * reused. While LevelManager.gamePaused is set it neither moves nor ages.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public float speed = 8, lifetime = 2;
    private float currentLife;
    public GameObject hitParticlesPrefab;
    private GameObject hitParticlesRef;

    void FixedUpdate()
    {
        if (LevelManager.gamePaused)
            return;

        // Example: speed 8 with a 0.02 s fixed step moves it 0.16 units left each physics step.
        transform.localPosition = new Vector2(
            transform.localPosition.x - speed * Time.fixedDeltaTime,
            transform.localPosition.y);
    }

    void Update()
    {
        if (LevelManager.gamePaused)
            return;

        currentLife += Time.deltaTime;
        if (currentLife >= lifetime)
        {
            // Eases the scale toward zero. At 60 fps each frame keeps about 92% of the scale, so
            // it drops below 0.05 in about 35 frames, or roughly 0.6 s.
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.deltaTime * 5);
            if (transform.localScale.x < 0.05f)
            {
                // Life and scale are reset before pooling so the object comes back from the pool
                // full size.
                currentLife = 0;
                transform.localScale = new Vector3(1, 1, 1);
                ObjectPool.instance.PoolObject(this.gameObject);
            }
        }
    }

    public void Spawn()
    {
        currentLife = 0;
        transform.localScale = new Vector3(1, 1, 1);
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        // The 0.5 s grace period ignores contacts right after spawning; objects named "Body" never
        // trigger a hit.
        if (currentLife > 0.5f && col.gameObject.name != "Body")
            Hit();
    }
    public void Hit()
    {
        if (hitParticlesRef == null)
        {
            // Created once per projectile and then reused for each later hit.
            hitParticlesRef = Instantiate(hitParticlesPrefab) as GameObject;
        }
        hitParticlesRef.transform.position = this.transform.position;
        hitParticlesRef.SetActive(true);

        for (int i = 0; i < hitParticlesRef.transform.childCount; i++)
        {
            // Clear before Play restarts each child effect from empty.
            hitParticlesRef.transform.GetChild(i).GetComponent<ParticleSystem>().Clear();
            hitParticlesRef.transform.GetChild(i).GetComponent<ParticleSystem>().Play();
        }

        AudioManager.instance.Play("laser_hit", 0.75f, Random.Range(0.95f, 1.05f));

        currentLife = 0;
        transform.localScale = new Vector3(1, 1, 1);
        ObjectPool.instance.PoolObject(this.gameObject);
    }
}
