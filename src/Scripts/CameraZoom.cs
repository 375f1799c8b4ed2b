/*
 * Hands its zoomSize to TrackingCamera's instance when Collided is called.
 */
using UnityEngine;

public class CameraZoom : MonoBehaviour
{
		public float zoomSize = 4;

		public void Collided ()
		{				
				TrackingCamera.instance.zoomSize = zoomSize;
		}
}
