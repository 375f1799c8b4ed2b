using UnityEngine;

public class BackgroundColourMaintain : MonoBehaviour
{
		public float easeSpeed = 2f;

		private SpriteRenderer background;
		private Color startColour;

		void Awake ()
		{
				background = GetComponent<SpriteRenderer> ();
				startColour = background.color;
		}

		//Checkpoints and deaths tint the background, it eases back to its own colour
		void Update ()
		{
				background.color = Color.Lerp (background.color, startColour, Time.deltaTime * easeSpeed);
		}
}
