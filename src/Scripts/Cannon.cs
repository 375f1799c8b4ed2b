/*
 * Drives a cannon's rotation each fixed step. While active, it sweeps back and forth between
 * minimumAngle and maximumAngle, or, with speed zero, jitters around its starting angle while ps
 * emits; while inactive, it swings back to zero. EnterCannon, Inactive and Fire switch that state
 * and start the matching particles, animations and guide.
 */
using UnityEngine;

public class Cannon : MonoBehaviour
{
		/// <summary>
		/// Degrees turned since the sweep began; its sign tells the inactive branch which way to
		/// swing back.
		/// </summary>
		private float angleMoved;
		private float actualRotation;
		private float targetRotation;

		public bool active;
		public bool lockX;
		public float minimumAngle = -45;
		public float maximumAngle = 45;
		private int direction = 1;
		public float speed = 90;
		public ParticleSystem ps;
		public ParticleSystem[] firePS;
		public GameObject guide;
		public Vector2 cameraOffset = new Vector2 (3, 1);

		// Use this for initialization
		void Start ()
		{	
				ps.emissionRate = 0;
				actualRotation = transform.eulerAngles.z;
		}

		void FixedUpdate ()
		{	
				if (active == true) {
						if (speed != 0) {
								transform.eulerAngles = new Vector3 (0, 0, transform.eulerAngles.z + (speed * direction * Time.fixedDeltaTime));
								// At speed 90 and a 0.02 s fixed step this adds 1.8 degrees per
								// step.
								angleMoved += (speed * direction * Time.fixedDeltaTime);
								if (direction == 1 && angleMoved > maximumAngle) {
										transform.eulerAngles = new Vector3 (0, 0, maximumAngle);
										direction *= -1;
								}
				
								if (direction == -1 && angleMoved < minimumAngle) {
										transform.eulerAngles = new Vector3 (0, 0, minimumAngle);
										direction *= -1;
								}
						} else {
								ps.emissionRate = Random.Range (20, 40);
								// Integer Random.Range gives -3 to 2, and the cannon closes a
								// quarter of the gap to that target each step.
								targetRotation = actualRotation + Random.Range (-3, 3);
								transform.eulerAngles = new Vector3 (0, 0, transform.eulerAngles.z + (Mathf.DeltaAngle (transform.eulerAngles.z, targetRotation) * 0.25f));
						}
				} else if (angleMoved > 0) {
						// Returns at 360 degrees per second and, once angleMoved crosses zero,
						// snaps to zero rotation and resets direction to 1.
						transform.eulerAngles = new Vector3 (0, 0, transform.eulerAngles.z - (360 * Time.fixedDeltaTime));
						angleMoved += (-360 * Time.fixedDeltaTime);

						if (angleMoved < 0) {
								angleMoved = 0;
								transform.eulerAngles = Vector3.zero;
								direction = 1;
						}
				} else if (angleMoved < 0) {
						transform.eulerAngles = new Vector3 (0, 0, transform.eulerAngles.z + (360 * Time.fixedDeltaTime));
						angleMoved += (360 * Time.fixedDeltaTime);
			
						if (angleMoved > 0) {
								angleMoved = 0;
								transform.eulerAngles = Vector3.zero;
								direction = 1;
						}
				}
		}	

		public void EnterCannon ()
		{
				ps.emissionRate = 20;
				active = true;
				GetComponent<Animator> ().Play ("Cannon_Enter");
				if (guide != null) {
						guide.SetActive (true);
				}
		}

		public void Inactive ()
		{
				active = false;
				ps.emissionRate = 0;
				if (guide != null) {
						guide.SetActive (false);
				}
		}

		public void Fire ()
		{
				ps.emissionRate = 0;
				for (int i = 0; i < firePS.Length; i++) {
						firePS [i].Clear ();
						firePS [i].Play ();	
				}
				GetComponent<Animator> ().Play ("Cannon_Fire");
				AudioManager.instance.Play ("cannon");
		}
}
