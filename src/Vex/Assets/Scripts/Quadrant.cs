/*
 * Spins its object about z at speed degrees per second unless the game is paused. It keeps two
 * rotations: the one from Start, restored by HardRespawn, and the last one saved by
 * StoreVariables, restored by Respawn.
 */
using UnityEngine;

public class Quadrant : MonoBehaviour
{
    public float speed = 30f;

    private Quaternion startRot, storedRot;
    void Start()
    {
        startRot = transform.localRotation;
        StoreVariables();
    }

    void FixedUpdate()
    {
        if (LevelManager.gamePaused)
            return;

        // Example: 30 degrees per second gives one full turn every 12 seconds.
        transform.Rotate(0f, 0f, speed * Time.fixedDeltaTime);
    }

    public void StoreVariables()
    {
        storedRot = transform.localRotation;
    }

    public void Respawn()
    {
        transform.localRotation = storedRot;
    }

    public void HardRespawn()
    {
        transform.localRotation = startRot;
    }
}
