using UnityEngine;

public class TrackingCamera : MonoBehaviour
{
		[Header ("Parameters")]
		public float dampingTime = 0.15f;
		public float cinematicDampingTime = 0.6f;
		public Vector2 cameraOffset2 = new Vector2 (3, 1);
		public Vector3 cameraOffset3 = new Vector3 (3, 1, -10);

		public Transform target;

		//1 while a cutscene drives the camera: it eases in slowly
		public int cinematicState = 0;

		//Orthographic size the camera eases to (Zoomers change it)
		public float zoomSize;
		private float startSize;

		private Vector3 velocity;

		public static TrackingCamera instance;

		void Awake ()
		{
				instance = this;
				startSize = zoomSize = GetComponent<Camera> ().orthographicSize;
		}

		void LateUpdate ()
		{
				GetComponent<Camera> ().orthographicSize = Mathf.Lerp (GetComponent<Camera> ().orthographicSize, zoomSize, Time.deltaTime * 2);
				if (target == null) {
						return;
				}
				float damping = cinematicState == 1 ? cinematicDampingTime : dampingTime;
				transform.position = Vector3.SmoothDamp (transform.position, TargetPosition (), ref velocity, damping);
		}

		//Offset in front of the player, flipped by the way it is facing (also while it rides a cannon or pole)
		Vector3 TargetPosition ()
		{
				Player player = target.GetComponentInChildren<Player> ();
				int direction = player != null ? player.direction : 1;
				return new Vector3 (target.position.x + cameraOffset3.x * direction, target.position.y + cameraOffset3.y, cameraOffset3.z);
		}

		public void MoveCamera (Vector2 position)
		{
				transform.position = new Vector3 (position.x, position.y, transform.position.z);
				velocity = Vector3.zero;
		}

		//A respawn: straight to the target, at the starting zoom
		public void SnapToTarget ()
		{
				zoomSize = startSize;
				GetComponent<Camera> ().orthographicSize = startSize;
				if (target == null) {
						return;
				}
				transform.position = TargetPosition ();
				velocity = Vector3.zero;
		}
}
