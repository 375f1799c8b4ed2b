/*
 * Sets up the Facebook SDK on each scene load once the initial load is done, and styles the
 * scene's "Facebook Button" by its children. Child 0 shows when logged out, child 2 when logged
 * in, and child 1 only until the one-time login reward is claimed. Login asks for read or publish
 * permissions; waitingForPermission keeps a second dialog from opening while one is pending. The
 * first successful login grants 250 coins once and saves. FeedShare posts a store link chosen by
 * platform.
 */
using UnityEngine;
using Facebook.Unity;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class PluginManager : MonoBehaviour
{
    /// <summary>
    /// Set when a login dialog opens and cleared in both login callbacks; while true, FacebookLogOn
    /// and FacebookGetMorePerms return at once.
    /// </summary>
    bool waitingForPermission;

    [Header("GUI References")]
    public GameObject facebookButton;
    public static PluginManager instance;

    private void Awake()
    {
        // Before the initial load nothing is bound, and instance keeps its earlier value.
        if (!PlayerManager.initialLoadDone)
            return;
        instance = this;
        // Looked up by name, so it is null in scenes without the button; every button update
        // checks for that.
        facebookButton = GameObject.Find("Facebook Button");

        InitPlugins();
    }

    /// <summary>
    /// Unity calls this after a scene loads; rerunning Awake rebinds instance and the button for
    /// the new scene.
    /// </summary>
    void OnLevelWasLoaded()
    {
        Awake();
        Debug.Log("Awake called");
        
    }

    void InitPlugins()
    {
        // First call: Init is asynchronous, so styling waits for FBInitCallback. Later scenes: the
        // SDK is ready, so the button is styled here directly.
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(FBInitCallback, FBOnHideUnity);
            Debug.Log("Call to Init Facebook");
        }
        else
        {
            FB.ActivateApp();
            Debug.Log("Facebook Activated 1");
            if (facebookButton != null)
            {
                facebookButton.GetComponent<Image>().color = new Color(0.3f, 0.55f, 1f);
                facebookButton.transform.GetChild(0).GetComponent<Text>().color = Color.white;
                if (PlayerManager.facebookActive == 0)
                    facebookButton.transform.GetChild(1).gameObject.SetActive(true);
                else
                    facebookButton.transform.GetChild(1).gameObject.SetActive(false);

                if (FB.IsLoggedIn)
                {
                    LogInFacebookButton();
                }
            }
            
        }
    }

    void FBInitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
            Debug.Log("Facebook Activated 2");
            if (facebookButton != null)
            {
                facebookButton.GetComponent<Image>().color = new Color(0.3f, 0.55f, 1f);
                facebookButton.transform.GetChild(0).GetComponent<Text>().color = Color.white;
                if (PlayerManager.facebookActive == 0)
                    facebookButton.transform.GetChild(1).gameObject.SetActive(true);
                else
                    facebookButton.transform.GetChild(1).gameObject.SetActive(false);
            }

            if (FB.IsLoggedIn)
            {
                LogInFacebookButton();
            }
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// Facebook calls this when its UI covers or uncovers the game; timeScale 0 freezes time-based
    /// updates until it returns.
    /// </summary>
    void FBOnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Ignored while a dialog is pending, before the SDK is ready, or when already logged in.
    /// </summary>
    public void FacebookLogOn()
    {
        if (waitingForPermission)
            return;
        if (FB.IsInitialized)
        {
            if (FB.IsLoggedIn)
            {
                return;
            }
            List<string> permissions = new List<string>();
            permissions.Add("public_profile");
            FB.LogInWithReadPermissions(permissions, FBLogInAuthCallback);
            waitingForPermission = true;
        }
    }

    /// <summary>
    /// Unlike FacebookLogOn, this does not check IsLoggedIn before asking.
    /// </summary>
    public void FacebookGetMorePerms()
    {
        if (waitingForPermission)
            return;
        if (FB.IsInitialized)
        {
            List<string> permissions = new List<string>();
            permissions.Add("publish_actions");
            FB.LogInWithPublishPermissions(permissions, FBLogInWithPostPermsAuthCallback);
            waitingForPermission = true;
        }
    }

    void FBLogInAuthCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            AccessToken aToken = AccessToken.CurrentAccessToken;
            Debug.Log(aToken.UserId);
            foreach (string p in aToken.Permissions)
            {
                Debug.Log(p);
            }

            // facebookActive goes to 1 and is saved, so later logins play the tap sound but grant
            // no coins.
            if (PlayerManager.facebookActive == 0)
            {
                PlayerManager.coins += 250;
                PlayerManager.facebookActive = 1;
                facebookButton.transform.GetChild(1).gameObject.SetActive(false);
                PlayerManager.SaveGame();
                AudioManager.instance.Play("win", 1f, 1f);
            }
            AudioManager.instance.Play("Open Stage Tap", 0.5f);

            LogInFacebookButton();
        }
        else
        {
            Debug.Log("User cancelled login");
            waitingForPermission = false;
            AudioManager.instance.Play("losetempo", 1f, 0.5f);
        }

        // Cleared on both paths, so a cancelled login lets the user try again.
        waitingForPermission = false;
    }

    void FBLogInWithPostPermsAuthCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            AccessToken aToken = AccessToken.CurrentAccessToken;
            Debug.Log(aToken.UserId);
            foreach (string p in aToken.Permissions)
            {
                Debug.Log(p);
            }
        }

        waitingForPermission = false;
    }

    /// <summary>
    /// Swaps child 0 for child 2; LogOutOfFacebook does the reverse.
    /// </summary>
    void LogInFacebookButton()
    {
        if (facebookButton != null)
        {
            facebookButton.transform.GetChild(0).gameObject.SetActive(false);
            facebookButton.transform.GetChild(2).gameObject.SetActive(true);
        }
    }

    public void LogOutOfFacebook()
    {
        FB.LogOut();

        if (facebookButton != null)
        {
            facebookButton.transform.GetChild(0).gameObject.SetActive(true);
            facebookButton.transform.GetChild(2).gameObject.SetActive(false);
        }
    }

    public void FeedShare(string linkName = "I'm awesome at Vex!",
        string linkCaption = "Play Vex now!",
        string linkDescription = "Try beat my marathon time on Vex!",
        string picture = null)
    {
        // PlayerManager.android picks which store link is shared; picture becomes a Uri only when
        // it is given.
        string storeLink = (PlayerManager.android) ? "https://play.google.com/store/apps/details?id=com.example.vexmob" : "https://itunes.apple.com/us/app/vex-mobile/id0000000000?ls=1&mt=8";
        FB.FeedShare(
        string.Empty,
        new System.Uri(storeLink),
        linkName,
        linkCaption,
        linkDescription,
        picture != null ? new System.Uri(picture) : null,
        string.Empty,
        FeedCallback);
    }

    /// <summary>
    /// Errors and cancels leave the UI as it is; a completed share hides the active object named
    /// "Facebook Share".
    /// </summary>
    void FeedCallback(IShareResult result)
    {
        if (result.Error != null)
        {
            return;
        }
        if (!result.Cancelled)
        {
            GameObject.Find("Facebook Share").gameObject.SetActive(false);
        }
    }

}
