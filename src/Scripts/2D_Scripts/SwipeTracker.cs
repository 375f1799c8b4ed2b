/*
 * Turns a mouse or touch drag into one of four swipe directions and publishes it for about one
 * frame in the static swipes array, which other scripts read. A press starts a drag and a new line
 * on SwipeDisplay, and holding adds points to that line. On release, the drag is classified by its
 * longer axis if it is long enough. SwipeUnready cancels the drag in progress, so its release
 * reports nothing.
 */
using UnityEngine;

public class SwipeTracker : MonoBehaviour {

    public enum SWIPES { UP, DOWN, LEFT, RIGHT }

    //True for the frame a swipe in that direction ends
    public static bool[] swipes = new bool[4];

    public static SwipeTracker instance;

    //Screen share a drag has to cover to count as a swipe
    public float minimumSwipe = 0.05f;

    private Vector2 startPosition;
    private bool swipeReady;

    void Awake() {
        instance = this;
    }

    void Update() {
        for (int i = 0; i < swipes.Length; i++) {
            swipes[i] = false;
        }

        if (Input.GetMouseButtonDown(0)) {
            startPosition = Input.mousePosition;
            swipeReady = true;
            if (SwipeDisplay.instance != null) {
                SwipeDisplay.instance.StartNewLine(startPosition);
            }
        }
        else if (Input.GetMouseButton(0)) {
            if (swipeReady && SwipeDisplay.instance != null) {
                SwipeDisplay.instance.AddNewPoint(Input.mousePosition);
            }
        }
        else if (Input.GetMouseButtonUp(0) && swipeReady) {
            swipeReady = false;

            Vector2 swipe = (Vector2)Input.mousePosition - startPosition;
            // The threshold scales with screen height: at 1080 pixels and 0.05, a drag shorter
            // than 54 pixels is ignored.
            if (swipe.magnitude < minimumSwipe * Screen.height) {
                return;
            }

            // A drag with equal horizontal and vertical extent counts as vertical.
            if (Mathf.Abs(swipe.x) > Mathf.Abs(swipe.y)) {
                swipes[(int)(swipe.x > 0 ? SWIPES.RIGHT : SWIPES.LEFT)] = true;
            }
            else {
                swipes[(int)(swipe.y > 0 ? SWIPES.UP : SWIPES.DOWN)] = true;
            }
        }
    }

    //The drag being made is not a swipe
    public void SwipeUnready() {
        swipeReady = false;
    }
}
