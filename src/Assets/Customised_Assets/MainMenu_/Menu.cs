/*
 * Handles the main menu buttons. Play opens the modes panel through the Animator once
 * levelsComplete[0] is true, and otherwise loads the opening scene instantly. Back closes the
 * panel, and each button plays its sound.
 */
using UnityEngine;

public class Menu : MonoBehaviour {

	public void PlayGame(){
		if (PlayerManager.levelsComplete [0]) {
			GetComponent<Animator> ().Play ("Menu_Open_Modes");
			GetComponent<Animator> ().speed = 1f;
		} else {
			LevelManager.instance.GotoSceneInstant ("Opening Scene");
		}

		AudioManager.instance.Play ("Small Tap", 1f, 1f);
	}

	public void Back(){
		GetComponent<Animator> ().Play ("Menu_Close_Modes");
		GetComponent<Animator> ().speed = 1f;
		AudioManager.instance.Play ("Menu Back", 1f, 1f);
		Debug.Log ("BackMenu");
	}

	public void Play_SoundFX_Swoosh(float Pitch = 1f){
		AudioManager.instance.Play ("swoosh", 0.8f, Pitch);
	}
}
