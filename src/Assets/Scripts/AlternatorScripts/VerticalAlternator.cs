/*
 * Moves an object up and down between distances.x below and distances.y above its start height, at
 * speed units per second on each physics step, turning round at each bound and holding still while
 * the game is paused. Start records the start position and direction and takes a first snapshot
 * through StoreVariables; Respawn goes back to the latest snapshot and HardRespawn to the start
 * state.
 */
using UnityEngine;

public class VerticalAlternator : MonoBehaviour {

    public float speed = 5f;
    private Vector2 startPosition;
    public Vector2 distances;
    public bool movingDown;
    private Vector3 storedPosition;
    private bool storedDir;

    private bool startDir;

    void Start () {
        startPosition = transform.position;
        startDir = movingDown;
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
        if (movingDown)
        {
            // With speed 5 and a fixed step of 0.02 s, each step moves 0.1 units.
            transform.position = new Vector2(transform.position.x, transform.position.y - speed * Time.fixedDeltaTime);

            // Stop platform from going too far down
            if (transform.position.y < startPosition.y - distances.x)
            {
                movingDown = false;
                // Overshoot is clamped to the exact bound, and x is set back to the start x.
                transform.position = new Vector2(startPosition.x, startPosition.y - distances.x);
            }
        } else
        {
            transform.position = new Vector2(transform.position.x, transform.position.y + speed * Time.fixedDeltaTime);

            // Stop platform from going too far up
            if (transform.position.y > startPosition.y + distances.y)
            {
                movingDown = true;
                transform.position = new Vector2(startPosition.x, startPosition.y + distances.y);
            }
        }
    }

    public void StoreVariables()
    {
        storedPosition = transform.position;
        storedDir = movingDown;
    }

    public void Respawn()
    {
        transform.position = storedPosition;
        movingDown = storedDir;
    }

    public void HardRespawn()
    {
        transform.position = startPosition;
        movingDown = startDir;
    }
}
