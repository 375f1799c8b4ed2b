using UnityEngine;

public class Key : MonoBehaviour {
    
    private Vector2 currentVelocity = Vector2.zero;
    private bool tapped = false;
    private bool moved = false;
    private Vector2 targetVelocity;
    Vector2 startPosition;
    bool used = false;

    void Start()
    {
        // Store starting position for reset
        startPosition = transform.position;
    }

    void Update () {
    
        // Check game aint paused    
        if (LevelManager.gamePaused)
        {
            return;
        }
        
        // Drag key while held
        if (tapped)
        {
            if (Input.GetMouseButton(0))
            {
                Vector2 prevFramePos = transform.position;
                Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                transform.position = mousePos;

                Vector2 currentFramePos = transform.position;

                // This is displacement per frame, not per second. It is applied once per frame
                // after release, so the throw speed follows the frame rate.
                targetVelocity = currentFramePos - prevFramePos;

                // If deccelerating
                if (targetVelocity.magnitude < currentVelocity.magnitude)
                {
                    // Dramatically decelerate
                    currentVelocity = Vector2.Lerp(currentVelocity, targetVelocity, 0.25f);
                }
                else
                {
                    currentVelocity = targetVelocity;
                }

                // Stop swipe
                SwipeTracker.instance.SwipeUnready();
            }
            else
            {
                tapped = false;
            }
        }
        else
        {
            // Move key
            transform.position = new Vector2(transform.position.x + currentVelocity.x, transform.position.y + currentVelocity.y);
            // Velocity loses 10% each frame, for example 1 to 0.9 to 0.81.
            currentVelocity *= 0.9f;
        }
    }

    void OnMouseDown()
    {
        // Check game aint paused
        if (LevelManager.gamePaused)
        {
            return;
        }

        // Start dragging
        SwipeTracker.instance.SwipeUnready();
        // Only a key that has been touched since its last reset can open a lock.
        tapped = moved = true;
        AudioManager.instance.Play("key");
    }

    void OnCollisionStay2D(Collision2D col)
    {
        // Check if key has been moved, if its been used and if its hitting a lock
        if (col.gameObject.name == "Key Collider" && moved && !used)
        {
            // Store lock that was hit and get animator
            GameObject lockObj = col.transform.parent.gameObject;
            Animator animator = lockObj.GetComponent<Animator>();

            // Check lock is not being unlocked already
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Locked Block_Unlock"))
            {
                return;
            }
            
            // Unlock lock and hide key
            animator.Play("Locked Block_Unlock");
            gameObject.SetActive(false);

            // Stop slow mo on player about to be gained
            if (Player.instance.currentSlowMo != null)
            {
                // Only slow motion tied to a key is cleared. Other slow motion continues.
                if (Player.instance.currentSlowMo.direction == "Key")
                {
                    Player.instance.currentSlowMo = null;
                    LevelManager.targetGameSpeed = 1;
                }
            }

            // Store that it's been used
            used = true;

            // Play sound effect
            AudioManager.instance.Play("opendoor");

            // Gain new player
            Player.instance.BankItem(gameObject);
            Player.instance.BankItem(lockObj);
        }
    }

    public void Respawn()
    {
        transform.position = startPosition;
        // Clearing the velocity stops the key drifting away from its reset position.
        targetVelocity = currentVelocity = Vector2.zero;
        tapped = false;
        used = false;
        moved = false;
    }
}
