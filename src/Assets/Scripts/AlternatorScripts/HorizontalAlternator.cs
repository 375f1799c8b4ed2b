/*
 * Moves an object back and forth along x at speed units per second. It travels between
 * startPosition.x - distances.x and startPosition.x + distances.y, and at each limit it flips
 * direction and clamps to the limit. Start records the spawn state. StoreVariables snapshots the
 * current position and direction, which Respawn restores, while HardRespawn returns to the spawn
 * state.
 */
using UnityEngine;

public class HorizontalAlternator : MonoBehaviour {

    public float speed = 5f;
    private Vector2 startPosition;
    /// <summary>
    /// x is the reach to the left of the start and y the reach to the right, so start x 4 with
    /// distances (2, 3) gives the range 2 to 7.
    /// </summary>
    public Vector2 distances;
    public bool movingLeft;
    private Vector3 storedPosition;
    private bool storedDir;

    private bool startDir;

    void Start () {
        startPosition = transform.position;
        startDir = movingLeft;
        // Taking an initial snapshot lets Respawn work before any later StoreVariables call.
        StoreVariables();
	}
	

    void FixedUpdate()
    {
        // Check game not paused
        if (LevelManager.gamePaused)
        {
            return;
        }

        // Move platform
        if (movingLeft)
        {
            transform.position = new Vector2(transform.position.x - speed * Time.fixedDeltaTime, transform.position.y);

            // Stop platform from going too far left
            if (transform.position.x < startPosition.x - distances.x)
            {
                movingLeft = false;
                // Snapping to the limit also resets y to the start height.
                transform.position = new Vector2(startPosition.x - distances.x, startPosition.y);
            }
        } else
        {
            transform.position = new Vector2(transform.position.x + speed * Time.fixedDeltaTime, transform.position.y);

            // Stop platform from going too far right
            if (transform.position.x > startPosition.x + distances.y)
            {
                movingLeft = true;
                transform.position = new Vector2(startPosition.x + distances.y, startPosition.y);
            }
        }
    }

    public void StoreVariables()
    {
        storedPosition = transform.position;
        storedDir = movingLeft;
    }

    public void Respawn()
    {
        transform.position = storedPosition;
        movingLeft = storedDir;
        Debug.Log("Respawned");
    }

    public void HardRespawn()
    {
        transform.position = startPosition;
        movingLeft = startDir;
    }
}
