/*
 * Marks a checkpoint as reached and, unless hidden, plays feedback: a sound, a higher background
 * pitch, the enabled sprite, its first child, and a text popup whose sprite is chosen from death
 * counts.
 */
using UnityEngine;
using UnityEngine.UI;

public class Checkpoint : MonoBehaviour
{
	public Sprite enabledSprite;
	public bool collected;
	public bool hidden;
	public bool startCheckpoint;
	public int checkpoint;
	public Sprite[] randomSprites;
	public Sprite perfectSprite;

	public Sprite lastCheckpointSprite;

	public int direction;

	public Text marathonTime;

	public void Collide ()
	{
		collected = true;

		if (hidden == false) {
			AudioManager.instance.Play ("checkpoint");
			// Pitch rises 0.05 per visible checkpoint and is not lowered here.
			AudioManager.instance.backgroundTrackTargetPitch += 0.05f;
			GetComponent<SpriteRenderer> ().sprite = enabledSprite;
			transform.GetChild (0).gameObject.SetActive (true);
			transform.FindChild ("Text").GetComponent<Animator> ().Play ("Checkpoint_Get", 0, 0);

			if (LevelManager.marathonMode == true) {
				transform.FindChild ("Text").GetComponent<SpriteRenderer> ().enabled = false;
				marathonTime.gameObject.SetActive (true); 
				marathonTime.text = GameObject.Find ("Marathon Bar").transform.FindChild ("Time").GetComponent<Text> ().text; 
			}

			// The last-checkpoint sprite needs 10 or more deaths and a checkpoint number equal to
			// the count of Checkpoint-tagged objects; otherwise no deaths since the previous
			// checkpoint earns the perfect sprite.
			if (LevelManager.instance.deaths >= 10 && checkpoint == GameObject.FindGameObjectsWithTag ("Checkpoint").Length) {
				transform.FindChild ("Text").GetComponent<SpriteRenderer> ().sprite = lastCheckpointSprite;
			} else if (LevelManager.instance.deathsThisCheckpoint == 0) {
				transform.FindChild ("Text").GetComponent<SpriteRenderer> ().sprite = perfectSprite;
			} else {
				// From 10 deaths it picks index 4 or 5 evenly, from 5 deaths index 0, else integer
				// Random.Range(0, 4) picks 0 to 3, so randomSprites needs six entries.
				float rand = Random.value;
				if (LevelManager.instance.deaths >= 10) {
					if (rand < 0.5f) {
						transform.FindChild ("Text").GetComponent<SpriteRenderer> ().sprite = randomSprites [4];
					} else {
						transform.FindChild ("Text").GetComponent<SpriteRenderer> ().sprite = randomSprites [5];
					}
				} else {
					if (LevelManager.instance.deaths >= 5) {
						transform.FindChild ("Text").GetComponent<SpriteRenderer> ().sprite = randomSprites [0];
					} else {
						transform.FindChild ("Text").GetComponent<SpriteRenderer> ().sprite = randomSprites [Random.Range (0, 4)];
					}
				}
			}
		}
	}
}
