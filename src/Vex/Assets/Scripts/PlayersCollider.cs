/*
 * Forwards every 2D collision and trigger enter, stay and exit on this object to the assigned
 * Player, passing this object's BoxCollider2D and the other GameObject. Trigger and collision
 * events of the same phase reach the same Player method.
 */
using UnityEngine;

public class PlayersCollider : MonoBehaviour {

    public Player player;
    /// <summary>
    /// Cached once in Start and sent as the first argument of each forwarded event.
    /// </summary>
    private BoxCollider2D collider;
    // Use this for initialization
    void Start ()
    {
        collider = GetComponent<BoxCollider2D>();
    }

    void OnCollisionExit2D(Collision2D col)
    {
        player.CollisionExit(collider, col.gameObject);
    }

    void OnTriggerExit2D(Collider2D col)
    {
        player.CollisionExit(collider, col.gameObject);
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        player.CollisionEnter(collider, col.gameObject);
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        player.CollisionEnter(collider, col.gameObject);
    }

    void OnCollisionStay2D(Collision2D col)
    {
        player.CollisionStay(collider, col.gameObject);
    }

    void OnTriggerStay2D(Collider2D col)
    {
        player.CollisionStay(collider, col.gameObject);
    }
}
