/*
 * Reads a tile number from the GameObject name after its first four characters and shows the
 * fourth child's tick once currentBonus reaches it.
 */
using UnityEngine;

public class DailyBonusTile : MonoBehaviour
{		
		private int tileID;
		private GameObject tick;

		// Use this for initialization
		void Start ()
		{
				tileID = int.Parse (gameObject.name.Substring (4, gameObject.name.Length - 4));
				tick = transform.GetChild (3).gameObject;
				Debug.Log(tick.name);
				if (PlayerManager.currentBonus >= tileID) {
						tick.SetActive (true);
				}
		}
}
