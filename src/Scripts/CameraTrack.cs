/*
 * Follows a set of transforms in FixedUpdate. Move eases the rig toward their average plus an
 * offset and shake, Zoom eases the child camera's orthographic size to fit them all, and Shake
 * then rolls a new random offset that decays each step. AddShake and AddObject let other code
 * trigger shakes and add targets, and the static instance points at the last one that ran Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CameraTrack : MonoBehaviour
{
		[Header ("Parameters")]
		public float dampingTime = 0.2f;
		public float screenEdgePadding = 1;
		public float minCameraSize = 6.5f;
		public Vector2 cameraOffset2D = new Vector2 (2, 0.5f);
		public Vector3 cameraOffset3D = new Vector3 (2, 0.5f, 0);

		public List<Transform> targetObjects;
		private Camera targetCamera;

		private float zoomingSpeed;
		private Vector3 velocity;
		private Vector3 targetPosition;

		[Range (0.0f, 0.1f)]
		public float shakeIntensity;
		private Vector3 shakeOffset = Vector3.zero;
		private float shakeDamping = 0.9f;

		public static CameraTrack instance;

		void Awake ()
		{
				targetCamera = GetComponentInChildren<Camera> ();
				instance = this;
		}

		void FixedUpdate ()
		{				
				Move ();
				Zoom ();
				// Shake runs after Move, so the offset it rolls is used by the next step's target.
				Shake ();
		}

		void Move ()
		{			
				FindAveragePosition ();
				transform.position = Vector3.SmoothDamp (transform.position, targetPosition, ref velocity, dampingTime);
		}

		void Zoom ()
		{
				float requiredSize = FindRequiredSize ();
				targetCamera.orthographicSize = Mathf.SmoothDamp (targetCamera.orthographicSize, requiredSize, ref zoomingSpeed, dampingTime);
		}

		void Shake ()
		{
				shakeOffset = UnityEngine.Random.insideUnitCircle * shakeIntensity;
				// Intensity decays by 10% per fixed step and snaps to zero at 0.01; starting at
				// 0.1 it reaches zero after 22 steps.
				shakeIntensity *= shakeDamping;
				if (Mathf.Abs (shakeIntensity) <= 0.01f) {
						shakeIntensity = 0;
				}
		}

		public void AddShake (float Strength)
		{
				shakeIntensity = Strength;
		}

		void FindAveragePosition ()
		{
				Vector3 averagePos = new Vector3 ();
				int numTargets = 0;

				for (int i = 0; i < targetObjects.Count; i++) {
						if (targetObjects [i] == null)
								continue;

						averagePos += targetObjects [i].position;
						numTargets++;
				}

				if (numTargets > 0)
						averagePos /= numTargets;

				// The rig's own z replaces the averaged z, so the targets' depth never moves the
				// camera; with no live targets the average stays at the origin.
				averagePos.z = transform.position.z;				
			
				targetPosition = averagePos + shakeOffset * 3 + cameraOffset3D;
		}

		float FindRequiredSize ()
		{
				Vector3 desiredLocalPos = transform.InverseTransformPoint (targetPosition);

				float size = 0f;

				for (int i = 0; i < targetObjects.Count; i++) {
						if (targetObjects [i] == null)
								continue;

						Vector3 targetLocalPos = transform.InverseTransformPoint (targetObjects [i].position);

						Vector3 desiredPosToTarget = targetLocalPos - desiredLocalPos;

						// Orthographic size is half the view height, so width needs are divided by
						// aspect; at 16:9 a target 4 units to the side needs 2.25, padding 1 gives
						// 3.25, then minCameraSize raises it.
						size = Mathf.Max (size, Mathf.Abs (desiredPosToTarget.y));

						size = Mathf.Max (size, Mathf.Abs (desiredPosToTarget.x) / targetCamera.aspect);
				}

				size += screenEdgePadding;
				size = Mathf.Max (size, minCameraSize);

				return size;
		}

		public void StoreStartPosition ()
		{
				FindAveragePosition ();
				// Snaps straight to the target, skipping the SmoothDamp easing that Move uses.
				transform.position = targetPosition;
		}

		public void AddObject (Transform Target)
		{
				if (!targetObjects.Contains (Target))
						targetObjects.Add (Target);
		}
}
