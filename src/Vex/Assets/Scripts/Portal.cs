/*
 * A level exit portal that, when bonus is set, replaces itself at startup with the "Bonus Portal"
 * prefab, copying its name, reward, collider size, position, rotation and parent. Collide runs
 * once, turning on the first child and playing the shrink animation.
 */
using UnityEngine;

public class Portal : MonoBehaviour
{
    public bool collided;
    public bool bonus, bonusPrefab;
    public int reward;

    public void Start()
    {
        // The prefab must have bonusPrefab set, or each new copy would replace itself again.
        if (bonus && !bonusPrefab)
        {
            GameObject prefab = Resources.Load("Prefabs/Bonus Portal") as GameObject;
            GameObject go = Instantiate(prefab, this.transform.position, this.transform.rotation, this.transform.parent) as GameObject;
            go.name = this.gameObject.name;
            go.GetComponent<Portal>().reward = reward;
            go.GetComponent<BoxCollider2D>().size = GetComponent<BoxCollider2D>().size;
            Destroy(gameObject);
        }
        else if(transform.FindChild("Shop Icon") != null)
        {
            // Puts the shop icon on the "Player" sorting layer at order 11.
            transform.FindChild("Shop Icon").GetComponent<SpriteRenderer>().sortingLayerName = "Player";
            transform.FindChild("Shop Icon").GetComponent<SpriteRenderer>().sortingOrder = 11;

        }
    }


    public void Collide()
    {
        if (!collided)
        {
            collided = true;
            transform.GetChild(0).gameObject.SetActive(true);
            GetComponent<Animator>().Play("Portal_Shrink");
            // Music fade and sound are skipped only for an object named exactly "Bonus Portal"; a
            // replacement portal keeps the name of the object it replaced.
            if (gameObject.name != "Bonus Portal")
            {
                AudioManager.instance.FadeBackground();
                AudioManager.instance.Play("portal", 1f, 1f);
            }
        }
    }

}
