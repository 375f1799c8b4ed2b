using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drags the stage rect with the mouse, keeps it inside the canvas limits, moves the parallax
/// layers by the same shift, and eases it to act or stage positions when one is selected.
/// </summary>
public class ScrollBackground : MonoBehaviour 
{
	public bool inertia = true;					// Bool true to allow acceleration when touched up
	public bool oneWay = true;					// Bool true to only have a minimum on the horizontal restriction
	public bool mouseHeld;
	private Vector2 currentPosition;
	private Vector2 previousPosition;
	public bool dragging;
	private Vector2 velocity;
	public float friction = 0.9f;				// The scale (from 0-1) multiplied to the velocity every frame
	public float scrollMultiplier = 1;			// The scale of how sensetive the background movement is
	public Vector2 canvasRestriction;			// The restriction of how far the canvas can be dragged
	public bool useY;							// If the background being controlled is scrolling vertically
	public Vector2 resetValues;
	public float shakeTimer;
	public bool movedToLevel;
	public static int lastOpen = -1;

	/*Tabbed Distance Variables*/
	public bool tabbedMenu;						// Bool to support tabbing
	private int tabDistance;
	private int previousTab;

	/*Orthographic Variables*/
	private float verticalLength;				// The vertical size of the orthographic camera
	private float horizontalLength;				// The horizontal size of the orthographic camera

	public GameObject background;

	/*Parallax Backrounds*/
	public Transform[] parallaxLayers;			// The layers that will move slower than the main background for 3D effect
	public Transform stage;						// The object that handles the level stage storing each stage separately

	//Singleton Code
	public static ScrollBackground instance;
	public StageButton unlockingStage;


	/// <summary>
	/// Awake is called when the script instance is being loaded.
	/// </summary>
	void Awake()
	{
		verticalLength = this.GetComponent<Camera>().orthographicSize;
		// Half-width of the orthographic view from the aspect ratio, e.g. size 5 at 1920x1080
		// gives about 8.89.
		horizontalLength = verticalLength * Screen.width / Screen.height;

		currentPosition = Vector2.zero;
		previousPosition = Vector2.zero;

		// -1 marks the first load, which only records the next act. Later loads jump straight to
		// the remembered act's column.
		if (lastOpen == -1)
        {
			lastOpen = PlayerManager.GetNextAct();
		}
        else if(stage != null)
        {
			// Act n sits at x = -180n - 180, e.g. act 2 at -540.
			MoveBackground(new Vector2(-180 * lastOpen - 180, 0));
		}

		// Singleton Object Pattern
		instance = this;
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update () 
	{
		if (LevelManager.gamePaused)
			return;

		if (Application.loadedLevelName == "Stage Select")
        {
			if(unlockingStage != null)
            {
				// Negating the button's anchored position brings that button to the centre.
				EaseBackground(-unlockingStage.GetComponent<RectTransform>().anchoredPosition, 2);
				if (Vector2.Distance(unlockingStage.transform.position, Camera.main.transform.position) < 0.1f)
                {
					unlockingStage.AnimationUnlock();
					// -2 makes the branch below mark movedToLevel without easing anywhere.
					lastOpen = -2;
				}
				return;
            }

			if (!movedToLevel)
            {
				if(lastOpen > -2)
                {
					EaseBackground(new Vector2(-180 * lastOpen - 180, 0), 2);
					// Lerp only approaches the target, so the rounded x is compared to end the
					// easing.
					if(Mathf.Round(stage.GetComponent<RectTransform>().anchoredPosition.x) == -180 * PlayerManager.GetNextAct() - 180)
					{
						movedToLevel = true;
					}
				}
				else
                {
					movedToLevel = true;
                }
			}
		}

		// A stage is open unless onStage is -1. Stage 0 sits at x 0 and stage n at -180n - 180, so
		// stage 1 is at -360.
		if (LevelManager.instance.onStage != -1)
        {
			if(LevelManager.instance.onStage == 0)
            {
				EaseBackground(new Vector2(-180 * LevelManager.instance.onStage, 0), 5);
			}
			else if(LevelManager.instance.onStage > 0)
            {
				EaseBackground(new Vector2(-180 * LevelManager.instance.onStage - 180, 0), 5);
			}
        }
        else
        {
			// Mouse input is read only while no stage is open.
			OldInput();
		}
	}

	/// <summary>
	/// Computes the input with mouse events
	/// </summary>
	void OldInput()
    {
		if (Input.GetMouseButton(0))
		{
			if (mouseHeld == false)
			{
				// The first pressed frame records the start point. Because mouseHeld is now true,
				// the recursive call goes to the drag branch and recurses only once.
				NewMousePosition();
				OldInput();
			}
			else
			{
				// Move the background with touch drag
				Vector2 originPos = new Vector2(stage.GetComponent<RectTransform>().anchoredPosition.x,
					stage.GetComponent<RectTransform>().anchoredPosition.y);
				DragBackground();
				Vector2 newPos = new Vector2(stage.GetComponent<RectTransform>().anchoredPosition.x,
					stage.GetComponent<RectTransform>().anchoredPosition.y);

				Vector2 previousMinusCurrent = originPos - newPos;
				// Rough acceleration value
				velocity = (velocity - previousMinusCurrent) * 0.5f;

				// Precise position difference to move the parallax layers
				previousMinusCurrent = Camera.main.ScreenToWorldPoint(originPos) - Camera.main.ScreenToWorldPoint(newPos);

				// Moving the layers by the difference
				for (int i = 0; i < parallaxLayers.Length; i++)
				{
					// Layer i moves 1/(i+2) of the shift, so the first layer moves half and the
					// second a third.
					parallaxLayers[i].position = new Vector2(parallaxLayers[i].position.x - previousMinusCurrent.x / (i + 2), parallaxLayers[i].position.y - previousMinusCurrent.y / (i + 2));
				}
			}
		}
		else
		{
			mouseHeld = false;

			// If inertia is on, allow for acceleration
			if (inertia)
			{
				// Allow the velocity to be applied
				Vector2 newPos;

				RectTransform rect = stage.GetComponent<RectTransform>();
				newPos = new Vector2(rect.anchoredPosition.x + velocity.x, rect.anchoredPosition.y + velocity.y);
				// The release path applies the remaining velocity, and friction 0.9 leaves about
				// 35% of it after 10 frames.
				MoveBackground(newPos);

				// Applying friction
				velocity *= friction;
			}
			// dragging stays true for 0.05 s after release.
			Invoke("StopDrag", 0.05f);
		}
	}

	void StopDrag()
    {
		dragging = false;
    }

	/// <summary>
	/// Computes drag on input
	/// </summary>
	void DragBackground()
	{
		// Get the touch drag
		currentPosition = Input.mousePosition;
		Vector3 posDiff = (previousPosition - currentPosition) * scrollMultiplier;
		float dist = Vector3.Distance(previousPosition, currentPosition);

		// A jump over 320 px is treated as a fresh press: the anchor is reset without moving.
		if (dist > 320)
		{
			NewMousePosition();
			return;
		}

		// dragging turns on only past 5 units of scaled movement, so small jitter does not count.
		if (posDiff.magnitude > 5)
		{
			dragging = true;
		}


		RectTransform rect;
		rect = stage.GetComponent<RectTransform>();
		// Converts screen pixels to units of a 568x320 canvas, e.g. on a 1136x640 resolution a 100
		// px drag moves 50 units.
		Vector2 canvasSize = new Vector2(568, 320);
		Vector2 resolution = new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
		Vector2 canvasScale = new Vector2(canvasSize.x / resolution.x, canvasSize.y / resolution.y);

		// Vertical mode pins x to 0.
		if (useY == true)
			rect.anchoredPosition = new Vector2(0, rect.anchoredPosition.y - posDiff.y * canvasScale.y);
		else
			rect.anchoredPosition = new Vector2(rect.anchoredPosition.x - posDiff.x * canvasScale.x, rect.anchoredPosition.y - posDiff.y * canvasScale.y);

		previousPosition = currentPosition;
		RestrictAsCanvas();
	}

	void NewMousePosition()
    {
		mouseHeld = true;
		previousPosition = Input.mousePosition;
		movedToLevel = true;
	}

	/// <summary>
	/// Clamps the stage. With oneWay, x may not exceed 0, or in vertical mode any y below 0 resets
	/// to the origin. Without oneWay, x may not exceed canvasRestriction.x. x is always at least
	/// -canvasRestriction.x, and y stays within ±canvasRestriction.y.
	/// </summary>
	void RestrictAsCanvas()
	{
		RectTransform rect = stage.GetComponent<RectTransform>();
		if (oneWay)
		{
			if (useY)
			{
				if (rect.anchoredPosition.y < 0)
				{
					rect.anchoredPosition = new Vector2(0, 0);
				}
			}
			else
			{
				if(rect.anchoredPosition.x > 0)
                {
					rect.anchoredPosition = new Vector2(0, rect.anchoredPosition.y);
				}
			}
		}
		else
		{
			if (rect.anchoredPosition.x > canvasRestriction.x)
			{
				rect.anchoredPosition = new Vector2(canvasRestriction.x, rect.anchoredPosition.y);
			}
		}
		if (useY == false)
		{
			if (rect.anchoredPosition.x < -canvasRestriction.x)
			{
				rect.anchoredPosition = new Vector2(-canvasRestriction.x, rect.anchoredPosition.y);
			}
		}

		if (rect.anchoredPosition.y < -canvasRestriction.y)
		{
			rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, -canvasRestriction.y);
		}
		if (rect.anchoredPosition.y > canvasRestriction.y)
		{
			rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, canvasRestriction.y);
		}
	}

	/// <summary>
	/// The parallax layers follow the clamped movement, so they stay still when the stage hits a
	/// limit. A layer past ±resetValues is shifted back by one resetValues per call, e.g. x -21
	/// with resetValues.x 20 becomes -1.
	/// </summary>
	public void MoveBackground(Vector2 NewPosition)
    {
		Vector2 originPos = new Vector2(stage.GetComponent<RectTransform>().anchoredPosition.x,
					stage.GetComponent<RectTransform>().anchoredPosition.y);
		stage.GetComponent<RectTransform>().anchoredPosition = NewPosition;
		RestrictAsCanvas();
		Vector2 newPos = new Vector2(stage.GetComponent<RectTransform>().anchoredPosition.x,
					stage.GetComponent<RectTransform>().anchoredPosition.y);
		Vector2 previousMinusCurrent = originPos - newPos;
		// Precise position difference to move the parallax layers
		previousMinusCurrent = Camera.main.ScreenToWorldPoint(originPos) - Camera.main.ScreenToWorldPoint(newPos);

		for (int i = 0; i < parallaxLayers.Length; i++)
		{
			parallaxLayers[i].position = new Vector2(parallaxLayers[i].position.x - previousMinusCurrent.x / (i + 2), parallaxLayers[i].position.y - previousMinusCurrent.y / (i + 2));
			if (parallaxLayers[i].transform.position.x < -resetValues.x)
			{
				parallaxLayers[i].transform.position = new Vector2(parallaxLayers[i].transform.position.x + resetValues.x, parallaxLayers[i].transform.position.y);
			}
			else if (parallaxLayers[i].transform.position.x > resetValues.x)
			{
				parallaxLayers[i].transform.position = new Vector2(parallaxLayers[i].transform.position.x - resetValues.x, parallaxLayers[i].transform.position.y);
			}
			if (parallaxLayers[i].transform.position.y < -resetValues.y)
			{
				parallaxLayers[i].transform.position = new Vector2(parallaxLayers[i].transform.position.x, parallaxLayers[i].transform.position.y + resetValues.y);
			}
			else if (parallaxLayers[i].transform.position.y > resetValues.y)
			{
				parallaxLayers[i].transform.position = new Vector2(parallaxLayers[i].transform.position.x, parallaxLayers[i].transform.position.y - resetValues.y);
			}
		}
	}

	/// <summary>
	/// Moves Speed*deltaTime of the remaining distance each frame, e.g. about 8% at speed 5 and 60
	/// fps. It snaps once that reaches 1. Velocity is zeroed so inertia does not resume after
	/// easing.
	/// </summary>
	public void EaseBackground(Vector2 TargetPosition, float Speed = 5)
    {
		MoveBackground(Vector2.Lerp(stage.GetComponent<RectTransform>().anchoredPosition, TargetPosition, Speed * Time.deltaTime));
		velocity = Vector2.zero;
	}

	/// <summary>
	/// Returns the length of the next eased position, not the distance to the target, and moves
	/// nothing.
	/// </summary>
	public float EaseValue(Vector2 TargetPosition)
	{
		return Vector2.Lerp(stage.GetComponent<RectTransform>().anchoredPosition, TargetPosition, 5 * Time.deltaTime).magnitude;
	}
}
