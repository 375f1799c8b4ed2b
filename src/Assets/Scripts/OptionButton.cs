/*
 * Runs one row of an options screen, and the GameObject's name decides what the row does. Start
 * reads the current state of the named setting (power saver, audio pause, billing, Facebook or
 * Google Play login) and hides rows that cannot apply. ToggleOption changes that setting and
 * repaints the On/Off colours. When a progress image is set, holding the row between StartHold and
 * EndHold for activationTime seconds also triggers ToggleOption. The Credits row slides its
 * grandparent panel sideways according to the shared creditsOpen flag.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;
using UnityStandardAssets.ImageEffects;

public class OptionButton : MonoBehaviour {

	public Text optionTitle;
	public Text activeText;
	/// <summary>
	/// Chooses which colour set is applied. It starts true, so rows whose case never changes it
	/// show as on.
	/// </summary>
	private bool active = true;

	private bool held;
	public float activationTime = 3f;
	private float currentHoldTime;
	public Image timedProgress;

	public Color defaultColour, offColour, titleOffColour, activeOnColour, activeOffColour, activeShadowOnColour, activeShadowOffColour;

	public static bool creditsOpen = false;

	// Use this for initialization
	void Start () {
		SetActivatedColours ();
		// Plays the press animation from its end (normalized time 1), so the row starts at rest.
		GetComponent<Animator> ().Play ("Option_Button_Press", 0, 1f);

		switch (gameObject.name) {
		case "Power Saver Mode":
			Debug.Log (PlayerManager.powerSaver);
			active = PlayerManager.powerSaver;
			break;
		case "Audio":
			if(AudioListener.pause){
				active = false;
			}
			break;
		case "Remove Ads":
			if (!NPBinding.Billing.IsAvailable ()) {
				gameObject.SetActive (false);
				return;
			}
			// Shows the store's localized price in place of On/Off; both colour methods leave this
			// row's text alone.
			if(BillingManager.instance.FindProduct("Remove Ads") != null){
				activeText.text = BillingManager.instance.FindProduct ("Remove Ads").LocalizedPrice;
			}
			// An adFree value of 1 means the purchase is already made, so the row hides itself.
			if(PlayerManager.adFree == 1){
				gameObject.SetActive (false);
				return;
			}
			break;
		case "Restore Purchases":
			if (!NPBinding.Billing.IsAvailable ()) {
				gameObject.SetActive (false);
				return;
			}
			break;
		case "Facebook":
			if (FB.IsLoggedIn) {
				active = true;
			} else {
				active = false;
				optionTitle.text = "Not logged into Facebook";
			}
			break;
		case "Google Play":
			if (!PlayerManager.android) {
				gameObject.SetActive (false);
			} else if (!NPBinding.GameServices.IsAvailable ()) {
				gameObject.SetActive (false);
			} else if(NPBinding.GameServices.LocalUser == null){
				gameObject.SetActive (false);
			} else if (!NPBinding.GameServices.LocalUser.IsAuthenticated) {
				active = false;
				optionTitle.text = "Not logged into Google Play";
			}
			break;
		}

		if (!active) {
			SetUnactivatedColours ();
		}

		// Every row's Start resets the shared flag, so the credits panel begins closed.
		creditsOpen = false;
	}

	void SetActivatedColours(){
		GetComponent<Image> ().color = defaultColour;
		optionTitle.color = Color.white;
		if (gameObject.name != "Remove Ads") {
			activeText.text = "On";
		}
		activeText.color = activeOnColour;
		activeText.GetComponent<Shadow> ().effectColor = activeShadowOnColour;
	}

	void SetUnactivatedColours(){
		GetComponent<Image> ().color = offColour;
		optionTitle.color = titleOffColour;
		if (gameObject.name != "Remove Ads") {
			activeText.text = "Off";
		}
		activeText.color = activeOffColour;
		activeText.GetComponent<Shadow> ().effectColor = activeShadowOffColour;
	}
	
	// Update is called once per frame
	void Update () {
		if (timedProgress != null) {
			if (held) {
				currentHoldTime += Time.deltaTime;
				// A completed hold calls ToggleOption and pins the bar full. Before that, with
				// activationTime 3, holding for 1.5 seconds shows half fill.
				if (currentHoldTime >= activationTime) {
					ToggleOption ();
					timedProgress.fillAmount = 1f;
					return;
				} else {
					timedProgress.fillAmount = currentHoldTime / activationTime;
				}
			} else {
				currentHoldTime = 0f;
				// After release the fill decays toward zero by about 5 * deltaTime of what remains
				// each frame.
				timedProgress.fillAmount = Mathf.Lerp (timedProgress.fillAmount, 0f, Time.deltaTime * 5f);
			}
		}

		if (gameObject.name == "Credits") {
			Debug.Log (creditsOpen);
			if (creditsOpen) {
				// While creditsOpen is true the grandparent eases toward x = -568; otherwise it
				// eases back toward 0.
				transform.parent.parent.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp (transform.parent.parent.GetComponent<RectTransform>().anchoredPosition, new Vector2(-568f, 0), Time.deltaTime * 5f);
			} else {
				transform.parent.parent.GetComponent<RectTransform> ().anchoredPosition = Vector2.Lerp (transform.parent.parent.GetComponent<RectTransform>().anchoredPosition, Vector2.zero, Time.deltaTime * 5f);
			}

			if (GameObject.Find ("Back Button Options") != null) {
				RectTransform rt = GameObject.Find ("Back Button Options").GetComponent<RectTransform> ();
				// Subtracting the parent's offset cancels its slide, so the back button appears to
				// stay at (-210, 83) while its parent moves.
				rt.anchoredPosition = new Vector2 (-210f, 83f) - rt.parent.GetComponent<RectTransform> ().anchoredPosition;
			}
		}
	}



	public void ToggleOption(){

		switch(gameObject.name){
		case "Power Saver Mode":
			// Power saver sets a 30 fps target and turns off bloom on the main camera; switching
			// it off sets 50 fps and turns bloom back on.
			PlayerManager.powerSaver = PlayerManager.powerSaver ? false : true;
			active = PlayerManager.powerSaver;
			if(active){
				Application.targetFrameRate = 30;
				Camera.main.GetComponent<BloomOptimized> ().enabled = false;
			}else{
				Application.targetFrameRate = 50;
				Camera.main.GetComponent<BloomOptimized> ().enabled = true;
			}
			break;
		case "Audio":
			// Pausing the AudioListener silences audio, so the row reads Off while paused.
			AudioListener.pause = AudioListener.pause ? false : true;
			if(AudioListener.pause){
				active = false;
			}else{
				active = true;
			}

			break;
		case "Credits":
			// Sets the flag only; Update does the sliding.
			creditsOpen = true;
			break;
		case "Facebook":
			Debug.Log ("Facebook press");
			if (active) {

				Debug.Log ("Facebook active press");

				PluginManager.instance.LogOutOfFacebook ();

				optionTitle.text = "Not logged into Facebook";
				active = false;
			} else {
				// A press while logged out returns early and skips the press animation, the
				// repaint and the sound.
				return;
			}
			break;
		case "Google Play":
			Debug.Log ("Google press");
			if (active) {
				// Sign-out is asynchronous. The row is first repainted as still on, and only the
				// success callback turns it off and repaints it.
				NPBinding.GameServices.LocalUser.SignOut ((bool _success, string _error)=>{
					if (_success){
						Debug.Log ("Local user is signed out successfully!");
						optionTitle.text = "Not logged into Google Play";
						active = false;
						SetUnactivatedColours ();
					}else{
						Debug.Log ("Request to signout local user failed.");
						Debug.Log (string.Format ("Error= {0}.",  	_error.GetPrintableString()));
					}
				});
			} else {
				return;
			}
			break;
		case "Restore Purchases":
			BillingManager.instance.RestoreCompletedTransactions ();
			break;
		case "Remove Ads":
			BillingManager.instance.BuyItem ("Remove Ads");
			break;
		case "Clear Save":
			PlayerManager.ClearSave ();
			// The row hides itself, but the rest of this method still runs.
			gameObject.SetActive (false);
			break;
		}


		GetComponent<Animator> ().Play ("Option_Button_Press", 0, 0f);

		// Rows whose case leaves active unchanged, such as Credits, are repainted from the value
		// they already had.
		if(active){
			SetActivatedColours ();
		}else{
			SetUnactivatedColours ();
		}

		AudioManager.instance.Play ("Open Stage Tap", 1f, 1f);
	}

	public void StartHold(){
		held = true;
	}

	public void EndHold(){
		held = false;
	}
}
