/*
 * Draws a swipe trail with a ten-point LineRenderer on the "GUI" sorting layer. StartNewLine
 * stacks every point on the touch start. Each AddNewPoint then moves the next point and every
 * point after it to the new position, so unused points stay on the latest one.
 */
using UnityEngine;

public class SwipeDisplay : MonoBehaviour {

    private Vector2 startPosition;
    
    private int currentlyOn;

    private LineRenderer line;

    public static SwipeDisplay instance;

	// Use this for initialization
	void Start () {
        line = GetComponent<LineRenderer>();

        line.sortingLayerName = "GUI";
        line.sortingOrder = 1;

        instance = this;
    }

    public void StartNewLine(Vector2 StartPosition) {
        
        currentlyOn = 0;

        startPosition = Camera.main.ScreenToWorldPoint(StartPosition);

        for (int i = 0; i < 10; i++) {
            line.SetPosition(i, startPosition);
        }

        // currentlyOn is always 1 after this, so point 0 keeps the start position.
        currentlyOn = currentlyOn + 1;
    }

    public void AddNewPoint(Vector2 NewPosition) {

        Vector3 moveToPosition = Camera.main.ScreenToWorldPoint(NewPosition);

        // Once currentlyOn reaches 10, after nine calls, this loop no longer runs and further
        // points leave the line unchanged.
        for (int i = currentlyOn; i < 10; i++) {
            line.SetPosition(i, moveToPosition);
        }

        currentlyOn = currentlyOn + 1;
    }
}
