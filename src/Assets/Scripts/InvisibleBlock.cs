using UnityEngine;

public class InvisibleBlock : MonoBehaviour {
    
	void Start () {
        sr = GetComponent<SpriteRenderer>();
	}
	
	void Update () {
        // Get player
        if (player == null)
            player = Player.instance.transform;

        // Find distance from player
        float distance = Vector2.Distance(player.position, transform.position);
        
        // Set sprite alpha based on distance from player
        sr.color = new Color(1, 1, 1, distance - 3); 
	}

    SpriteRenderer sr;
    Transform player;
}
