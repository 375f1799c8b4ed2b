/*
 * Public steps of the opening cutscene: playing its animation and music, setting TrackingCamera's
 * cinematic state and offsets, the portal sound and loading Stage0.
 */
using UnityEngine;

public class CutsceneManager : MonoBehaviour
{
		public void PlayAction ()
		{
				GameObject.Find ("Cutscene").GetComponent<Animator> ().Play ("Opening_Stolen");
		}

		public void PlayDramaticBGM ()
		{				
				// Everything else stops first so only the dramatic loop is heard.
				AudioManager.instance.StopAll ();
				AudioManager.instance.Play ("hardcore loop 1", 1, 1, true, false, true);
		}

		public void OpeningCameraOffset ()
		{
				TrackingCamera.instance.cinematicState = 1;
				TrackingCamera.instance.cameraOffset2 = new Vector2 (3f, 0.75f);
				// The 2D and 3D offsets are set in pairs with matching x and y.
				TrackingCamera.instance.cameraOffset3 = new Vector3 (3f, 0.75f, -10f);
		}

		public void OpeningCameraOffset2 ()
		{
				TrackingCamera.instance.cameraOffset2 = new Vector2 (3.5f, 1.0f);
				TrackingCamera.instance.cameraOffset3 = new Vector3 (3.5f, 1.0f, -10f);
		}

		public void StartGame ()
		{
				LevelManager.instance.GotoSceneInstant ("Stage0");
		}	

		public void PortalSound ()
		{				
				AudioManager.instance.FadeBackground ();
				AudioManager.instance.Play ("portal");
		}
}
