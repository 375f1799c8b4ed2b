/*
 * Routes a button press by its GameObject name: both back buttons call BackButton, and
 * "Characters" goes back when already in the Shop scene, else opens it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasButton : MonoBehaviour
{
	public void MouseDown ()
	{
		Debug.Log ("BACK");
		switch (this.gameObject.name) {
		case "Back Button":
			LevelManager.instance.BackButton ();
			break;
		case "Back Button Options":
			LevelManager.instance.BackButton ();
			break;
		case "Characters":
			if (Application.loadedLevelName == "Shop") {
				LevelManager.instance.BackButton ();
			} else {
				LevelManager.instance.GotoSceneInstant ("Shop");
			}
			break;
		default:
			break;
		}
	}
}
