/*
 * Keeps a pole upright while its parent rotates, and serves animation hooks for the swing sound
 * and the jump off the pole.
 */
using UnityEngine;

public class Pole : MonoBehaviour
{
    public bool onQuadrant, disembarking;
    public GameObject success, fail;

    void FixedUpdate()
    {
        if (onQuadrant)
        {
            // Negating the parent's world angles cancels its rotation, so a pole on a spinning
            // quadrant keeps a fixed world orientation.
            transform.localEulerAngles = -transform.parent.eulerAngles;
        }
    }

    public void SoundFX_Swing()
    {
        AudioManager.instance.Play("pole", 1, Random.Range(0.9f, 1.1f));
    }

    /// <summary>
    /// Acts only after disembarking was set, and clears it even when the player is dead, so a late
    /// swing cannot trigger the jump.
    /// </summary>
    public void PoleSwing()
    {
        if (disembarking)
        {
            if (!LevelManager.instance.playerDead)
            {
                LevelManager.instance.player.DisembarkPole();
                LevelManager.instance.player.JumpFromPole();
            }
            disembarking = false;
        }
    }
    
}
