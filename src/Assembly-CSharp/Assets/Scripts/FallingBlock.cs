/*
 * A block falls after Collided is called and returns to its start after falling long enough.
 * Collided gives it an upward speed of 2 and FixedUpdate subtracts gravity of 20 per second. Once
 * speed passes -34, about 1.8 seconds later, Update calls Respawn. Respawn snaps the block back
 * and, if it had moved, makes it transparent so Update fades it in over 0.2 seconds.
 */
using UnityEngine;

public class FallingBlock : MonoBehaviour {

	bool collided;

	float velocity;

	float gravity = 20;

	private Vector3 startPosition;

	int respawnSpeed = -34;

	// Use this for initialization
	void Start () {
		startPosition = transform.position;

	}

	void FixedUpdate()
	{
		if(LevelManager.gamePaused)
			return;

		if(collided)
		{
			transform.position = new Vector2(transform.position.x, transform.position.y + velocity * Time.fixedDeltaTime);
			velocity -= gravity * Time.fixedDeltaTime;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(LevelManager.gamePaused)
			return;

		if(GetComponent<SpriteRenderer>().color.a < 1)
		{
			Color c = GetComponent<SpriteRenderer>().color;
			c.a += Time.deltaTime * 5;
			GetComponent<SpriteRenderer>().color = c;
		}

		if(velocity < respawnSpeed)
		{
			Respawn();
		}
	}

	public void Collided()
	{
		collided = true;
		velocity = 2;

		AudioManager.instance.Play("fall block");
	}

	public void Respawn()
	{
		if(transform.position != startPosition)
			GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);

		transform.position = startPosition;
		collided = false;
		velocity = 0;
	}
}
