/*
 * Plays the "footstep" sound through AudioManager, passing 0.75 and 1.25.
 */
using UnityEngine;

public class Cleeshay : MonoBehaviour
{
		// Use this for initialization
		void Start ()
		{
		}

		public void SoundFX_Footstep ()
		{				
		AudioManager.instance.Play ("footstep", 0.75f, 1.25f);
		}
}
