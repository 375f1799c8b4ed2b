/*
 * Fires pooled laser projectiles at a fixed interval while active. Update adds frame time to
 * currentFirerate, fires once it reaches firerate and resets it to zero. Respawn puts the gun back
 * to idle, returns a still-active projectile to the pool and deactivates the gun.
 */
using UnityEngine;

public class Gun : MonoBehaviour {
	
	public bool active;
	public float firerate = 2f;
	public float currentFirerate = 2f;

	public Transform laser;
	float laserLength;
	
	GameObject currentProj;

	// Use this for initialization
	void Start () {
		laserLength = laser.localScale.x;
	}
	
	// Update is called once per frame
	void Update () {
		if(LevelManager.gamePaused)
			return;

		if(active)
		{
			if(currentFirerate < firerate)
				currentFirerate += Time.deltaTime;
			else
			{
				currentFirerate = 0f;

				Fire();
			}
		}
	}

	void Fire()
	{
		GetComponent<Animator>().Play("Gun_Fire", 0, 0f);

		GameObject newProj = ObjectPool.instance.GetObject("Laser");
		newProj.GetComponent<Projectile>().Spawn();
		newProj.transform.rotation = transform.rotation;
		newProj.transform.position = transform.position;
		// The projectile is parented to the gun, and currentProj keeps it so Respawn can return it
		// to the pool.
		newProj.transform.parent = transform;

		currentProj = newProj;

		
		AudioManager.instance.Play("laser");
	}

	public void Respawn()
	{
		GetComponent<Animator>().Play("Gun_Idle", 0, 0f);
		// With the default firerate of 2, this reset makes the gun fire on its first frame after
		// being made active again.
		currentFirerate = 2;

		if(currentProj != null && currentProj.activeInHierarchy)
			ObjectPool.instance.PoolObject(currentProj);

		currentProj = null;

		active = false;
	}
}
