/*
 * When the child particle system's time reaches 1.05 s before its start delay, this activates the
 * player once and unpauses the game, then pauses again to show bonus-stage help not yet seen.
 */
using UnityEngine;

public class ParticleCheck : MonoBehaviour {

	ParticleSystem ps;
	bool spawned;

	void Start () {
		ps = transform.GetChild(0).GetComponent<ParticleSystem>();
	}
	
	void Update () {
		if(!spawned && ps.time >= ps.startDelay - 1.05f){
			spawned = true;

			Player.instance.gameObject.SetActive(true);

			LevelManager.gamePaused = false;

			if(Application.loadedLevelName == "Bonus Stage I" && PlayerManager.helpSeen[(int)HelpMessageEvent.BONUS] == 0){
				LevelManager.instance.CallHelp ("bonus");
				LevelManager.gamePaused = true;
			}
		}
	}
}
