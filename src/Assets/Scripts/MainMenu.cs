/*
 * Pages a menu sideways by dragging. While the mouse button is held, the panel follows the
 * horizontal drag, scaled to a 568x320 reference width. On release it picks a tab from the last
 * drag direction or from the nearest snap point, then eases toward that tab every frame. A
 * background transform follows the panel's motion at a small fraction and wraps within
 * resetValues, which lets it scroll without end.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour {

	public float tabSize = 510f;
	public bool mouseHeld = false;
	private float currentPosition, previousPosition, mouseStartingPoint;
	public bool dragging = false;
	public Transform background;

	public bool inertia = true;
	private float startPosition;
	private int direction;
	public Vector2 resetValues;

	public float scrollMultiplier = 1f;


	private RectTransform rt;
	private int currentTouchID;

	public int currentTab;
	public RectTransform[] tabs;

	public static MainMenu instance;

	void Start(){
		rt = GetComponent<RectTransform> ();
		instance = this;
	}

	void Update(){
		float startMoving = rt.anchoredPosition.x;

		if (Input.GetMouseButton (0)) {

			if (!mouseHeld) {
				dragging = mouseHeld = true;
				previousPosition = Input.mousePosition.x;
				mouseStartingPoint = previousPosition;
			} else {
				float startDif = rt.anchoredPosition.x;
				currentPosition = Input.mousePosition.x;
				// Positive dif means the pointer moved left. That pushes the panel left, toward
				// higher tab numbers, because tab n sits at x = -n * tabSize.
				float dif = (previousPosition - currentPosition) * scrollMultiplier;

				if (dif > 0.05f) {
					dragging = true;
				}
					
				Vector2 targetRes = new Vector2 (568f, 320f);

				Vector2 baseRes = new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
				// Converts screen pixels into the reference width. On a 1136-pixel-wide screen,
				// ratio.x is 0.5, so a 10-pixel drag moves the panel 5 units.
				Vector2 ratio = new Vector2(targetRes.x / baseRes.x, targetRes.y / baseRes.y);

				rt.anchoredPosition = new Vector2 (rt.anchoredPosition.x - (dif * ratio.x), rt.anchoredPosition.y);

				previousPosition = currentPosition;

				direction = Mathf.RoundToInt(Mathf.Sign (dif));

				// A last-frame movement under 0.375 (3 after the 8x scale) counts as no flick, so
				// on release the panel snaps to the nearest tab instead of stepping one tab.
				dif *= 8f;
				if(dif < 3f && dif > -3f){
					direction = 0;
				}
			}
		} else {
				if(mouseHeld){
					if (direction == 0) {
						// Rounds to the nearest multiple of tabSize. With x = -800 and tabSize
						// 510, -1.57 rounds to -2, giving -1020 and so tab 2, which is then
						// clamped to the tab range.
						int newPos = Mathf.RoundToInt (tabSize * (int)Mathf.Round ((rt.anchoredPosition.x) / tabSize));
						currentTab = Mathf.RoundToInt (newPos / tabSize * -1f);

						if (currentTab < 0) {
							currentTab = 0;
						} else if (currentTab > tabs.Length - 1) {
							currentTab = tabs.Length - 1;
						}
					} else {
						currentTab += direction;

					if (currentTab < 0) {
						currentTab = 0;
					} else if (currentTab > tabs.Length - 1) {
						currentTab = tabs.Length - 1;
					}
					}
				}
				mouseHeld = false;
				// This runs on every frame the button is up, so the panel keeps easing toward the
				// selected tab.
				Vector2 targetPosition = new Vector2 (-currentTab * tabSize, rt.anchoredPosition.y);

				EaseBackground (targetPosition);

		}




		float endMoving = rt.anchoredPosition.x;

		// The background shifts one hundredth of the panel's movement, in the same direction: a
		// 100-unit panel move shifts it 1 unit.
		float deltaMove = -((endMoving - startMoving) / 50);

		background.position = new Vector2 (background.position.x - (deltaMove / 2f), background.position.y);

		// Subtracts or adds resetValues.x once the background passes plus or minus resetValues.x,
		// which keeps it within range for a looping backdrop.
		if (background.transform.position.x < -resetValues.x) {
			background.transform.position = new Vector2 (background.transform.position.x + resetValues.x ,background.transform.position.y);
		} else if (background.transform.position.x > resetValues.x) {
			background.transform.position = new Vector2 (background.transform.position.x - resetValues.x, background.transform.position.y);
		}
	}

	public void EaseBackground(Vector2 TargetPosition){
		// Each call covers about 5 * deltaTime of the gap that remains, so the motion slows as the
		// panel nears the target.
		rt.anchoredPosition = Vector2.Lerp (rt.anchoredPosition, TargetPosition, 5f * Time.deltaTime);
	}

	/// <summary>
	/// Reports a drag when the last sampled pointer x is at least 3 pixels from where the press
	/// began.
	/// </summary>
	public bool Dragged(){
		if (Mathf.Abs(mouseStartingPoint - currentPosition) < 3f) {
			return false;
		}
		return true;
	}
}
