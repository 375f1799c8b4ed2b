/*
 * After Collect, the coin drifts sideways each frame at its random speed; Disable clears that,
 * restores the starting local position and hides it.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{
	private Vector2 startPosition;
	private bool collected;
	private float xVelocity;

	// Use this for initialization
	void Start ()
	{
		startPosition = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (collected == true) {
			transform.position = new Vector2 (transform.position.x + xVelocity * Time.deltaTime, transform.position.y);
		}
	}

	public void Collect ()
	{
		collected = true;
		// Integer Random.Range yields -4 to 3, so the drift can be zero.
		xVelocity = Random.Range (-4, 4);
	}

	public void Disable ()
	{
		collected = false;
		transform.localPosition = startPosition;
		this.gameObject.SetActive (false);
	}
}
