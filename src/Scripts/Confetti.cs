/*
 * Restarts each particle system tinted with the base colour, scaled by a random factor within 1%.
 */
using UnityEngine;

public class Confetti : MonoBehaviour
{
		public ParticleSystem[] particles;

		public void ChangeBaseColours (Color BaseColour)
		{
				for (int i = 0; i < particles.Length; i++) {
						particles [i].startColor = BaseColour * Random.Range (0.99f, 1.01f);
						particles [i].Clear ();
						particles [i].Play (); 
				}
		}
}
