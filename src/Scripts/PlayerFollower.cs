/*
 * Each physics step eases this object toward a point offset from its target.
 */
using UnityEngine;

public class PlayerFollower : MonoBehaviour {

    public Player target;
    private Vector3 targetPosition;
    private Vector3 targetOffset = new Vector2(-1f, 0.5f);

    private void FixedUpdate () {
        if ( target != null ) {
            targetPosition = target.transform.position + new Vector3( targetOffset.x * target.direction, targetOffset.y, 0f );

            // With a 0.02 s step the factor is 0.1, closing a tenth of the remaining gap each
            // step.
            transform.position = Vector3.Lerp( transform.position, targetPosition, Time.fixedDeltaTime * 5f );
        }
    }

}
