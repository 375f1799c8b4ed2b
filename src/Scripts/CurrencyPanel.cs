/*
 * Copies PlayerManager coins and badges into the texts every frame. IncreasePanel flashes the
 * panel green and plays its animation. Update fades the colour back toward targetColor only while
 * LevelManager reports not being on the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyPanel : MonoBehaviour
{

	public Text coins;
	public Text badges;
	public Color targetColor;


	// Use this for initialization
	void Start ()
	{	
		coins.text = PlayerManager.coins.ToString ();
		badges.text = PlayerManager.badges.ToString ();
	}

	void Update ()
	{	
		coins.text = PlayerManager.coins.ToString ();
		badges.text = PlayerManager.badges.ToString ();
		if (LevelManager.instance.onMenu == false) {
			GetComponent<Image> ().color = Color.Lerp (GetComponent<Image> ().color, targetColor, Time.deltaTime * 4f);
		}
	}

	public void IncreasePanel ()
	{
		GetComponent<Image> ().color = new Color (0.55f, 0.98f, 0.55f); 
		GetComponent<Animator> ().Play ("Top Panel Increase");
	}

}
