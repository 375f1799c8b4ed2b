/*
 * Plays an entrance animation for sprites first seen within half a second of the level loading.
 * OnBecameVisible records each sprite's position and colour, drops it 2 units and makes it
 * transparent, then inserts it into the shared static list sorted by x. Update then eases the
 * sprite back, and becoming invisible disables the component, which stops Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntranceItem : MonoBehaviour {
	public static List<EntranceItem> allItems = new List<EntranceItem>();

	bool visible = false;

	private Vector2 startPosition;
	private Color startColor;

	private SpriteRenderer sr;

	private Transform tf;

	 bool offScreen = false;

	int arrayIndex = -1;

	float timeDelay = -1;

	void Start()
	{
		tf = transform;
		sr = GetComponent<SpriteRenderer>();

		if(allItems.Count > 0)
			allItems.Clear();
	}

	void Update()
	{
		if(visible)
		{
			if(arrayIndex == -1)
			{
				for(int i = 0; i < allItems.Count; i++)
				{
					if(allItems[i] == this)
					{
						arrayIndex = i;
					}
				}
			}

			if(timeDelay == -1)
			{
				float items = allItems.Count;
				// Later entries in the list ease back more slowly. Index 2 of 5 gives 0.4 * 2.5 +
				// 0.1 = 1.1, so the lerp rate is 4 - 1.1 = 2.9 per second. Both values are fixed
				// from the list as it stands on the first visible frame.
				timeDelay = (arrayIndex / items) * 2.5f + 0.1f;

				Debug.Log(timeDelay);
			}

			transform.position = Vector2.Lerp(transform.position, startPosition, Time.deltaTime * (4 - timeDelay));
			sr.color = Color.Lerp(sr.color, startColor, Time.deltaTime * (4 - timeDelay));
		}
	}

	void OnBecameVisible()
	{
		if(Time.timeSinceLevelLoad < 0.5f)
		{
			visible = true;
			startPosition = transform.position;
			startColor = sr.color;

			transform.position = new Vector2(transform.position.x, transform.position.y - 2);
			sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 0);

			bool set = false;

			// With player direction 1 the list stays in ascending x, otherwise in descending x.
			// The item goes before the first entry it precedes, or is appended when there is none.
			for(int i = 0; i < allItems.Count; i++)
			{
				if(LevelManager.instance.player.direction == 1)
				{
					if(transform.position.x < allItems[i].transform.position.x)
					{
						allItems.Insert(i, this);
						set = true;
						break;
					}
				}
				else
				{
					if(transform.position.x > allItems[i].transform.position.x)
					{
						allItems.Insert(i, this);
						set = true;
						break;
					}
				}
			}

			if(!set)
				allItems.Add(this);

			Debug.Log("Visible");
		}
	}

	void OnBecameInvisible()
	{
		Debug.Log("Invisible");
		offScreen = true;
		enabled = false;
	}
}
