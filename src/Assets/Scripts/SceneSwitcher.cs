/*
 * Decides at the end of each scene transition whether to show an interstitial ad, then shows or
 * loads it, and restores audio and the transition animation once the ad closes, fails to load or
 * times out. The static Admob event handler only sets the static adClosed and adLoading flags, and
 * Update polls those flags each frame to do the follow-up work. Start subscribes that handler once
 * per run. ShowAd mutes audio and plays "Transition_Load"; if no ad is ready it polls TryShowAd
 * until the ad shows or the 16 second limit in Update ends the wait.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using admob;
using System;

public class SceneSwitcher : MonoBehaviour
{
    /// <summary>
    /// Static so the subscription outlives any single SceneSwitcher; it blocks a second += of the
    /// same handler, which would fire every event twice.
    /// </summary>
    public static bool subbed = false;
    /// <summary>
    /// Starts as DateTime.MinValue, so the first cooldown check sees a huge gap and passes. It is
    /// also stamped when a load fails or times out, so the 2-minute cooldown starts then too.
    /// </summary>
    public static DateTime adLastSeen;

    /// <summary>
    /// Handoff flag: set by onInterVideoEvent or by the timeout, consumed and cleared by Update.
    /// </summary>
    static bool adClosed = false;
    static bool adLoading = false;
    public static bool reloadingMarathon;
    /// <summary>
    /// Seconds spent waiting for an ad to load; reset in ShowAd and only advanced while adLoading
    /// is true.
    /// </summary>
    float currentTime = 0;

    void Start()
    {
        SubToEvents();
    }

    static void SubToEvents()
    {
        if (!subbed)
        {
            // If Admob isn't available yet, subbed stays false, so a later Start tries again.
            if (Admob.Instance() != null)
            {
                Debug.Log("Sub to events");
                Admob.Instance().interstitialEventHandler += onInterVideoEvent;
                subbed = true;
            }
        }
        else
        {
            Debug.Log("Warning: Subbing when currently listening!");
        }
    }

    void Update()
    {
        if (adClosed)
        {
            adLastSeen = DateTime.Now;
            EndLoad();
            CancelInvoke("TryShowAd");

            if (AudioManager.instance != null)
            {
                if (AudioManager.instance.backgroundTrack != null)
                {
                    AudioManager.instance.backgroundTrack.volume = 1;
                }

                AudioManager.instance.mute = false;
            }

            adClosed = false;
        }

        if (adLoading)
        {
            currentTime += Time.deltaTime;
            // At 60 fps this is roughly 960 frames. On timeout adClosed is raised, so the next
            // frame runs the same restore path as a closed ad.
            if (currentTime >= 16) //16 second load time
            {
                adLoading = false;
                adClosed = true;
                CancelInvoke("TryShowAd");
            }
        }
    }

    public void TransitionDone()
    {
        bool tryShow = false;
        Debug.Log("Last inter ad shown: " + (DateTime.Now - adLastSeen).TotalMinutes + " minutes ago");
        // Any of these skips the ad. Example: an ad closed 1.5 minutes ago gives 1.5 < 2, so no
        // ad.
        if ((DateTime.Now - adLastSeen).TotalMinutes < 2 ||
            PlayerManager.adFree == 1 || PlayerManager.webGL || Admob.Instance() == null)
        {
            tryShow = false;
        }
        else
        {
            tryShow = true;
        }

        if (tryShow)
        {

            Debug.Log(LevelManager.instance.sceneDestination + "   " + PlayerManager.lastScene);
            // Going to Stage Select from a level needs more than 2 levels played since the menu
            // and a positive bonusLevelPercent[0]. Example: with 3 levels played the ad shows and
            // the counter drops to 0. With 2 levels played there is no ad.
            if (LevelManager.instance.sceneDestination == "Stage Select" && PlayerManager.lastScene != "Main Menu" && PlayerManager.lastScene != "Shop")
            {
                if (LevelManager.levelsPlayedSinceReturnedToMenu > 2)
                {
                    if (PlayerManager.bonusLevelPercent[0] > 0)
                    {
                        tryShow = true;
                        LevelManager.levelsPlayedSinceReturnedToMenu = 0;
                    }
                    else
                    {
                        tryShow = false;
                    }
                }
                else
                {
                    tryShow = false;
                }
            }
            else if (LevelManager.instance.sceneDestination == "Main Menu" && PlayerManager.lastScene == "Shop")
            {
                tryShow = true;
            }
            else
            {
                tryShow = false;
            }

            // Runs after the checks above and can only turn tryShow on; it does not reset the
            // level counter.
            if (LevelManager.marathonMode && LevelManager.instance.sceneDestination != "Stage Select"
                && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Stage Select" 
                && reloadingMarathon && LevelManager.levelsPlayedSinceReturnedToMenu > 2)
            {
                tryShow = true; //Marathon mode reloading on death
            }
        }

        // On the ad path LevelManager.TransitionDone is not called here; ShowAd starts the loading
        // animation instead.
        if (!tryShow)
        {
            Debug.Log("Not showing ad");
            LevelManager.instance.TransitionDone();
        }
        else
        {
            Debug.Log("Showing ad");
            ShowAd();
        }
    }

    /// <summary>
    /// On Main Menu it plays the wipe-out and resumes the Canvas animator; elsewhere it hands
    /// control back to LevelManager and hides the loading overlay if it exists.
    /// </summary>
    public void LoadingDone()
    {
        if (SceneManager.GetActiveScene().name == "Main Menu")
        {
            GetComponent<Animator>().Play("Wipe Out", 0, 0);
            transform.FindChild("Loading").GetComponent<CanvasGroup>().alpha = 0;
            GameObject.Find("Canvas").GetComponent<Animator>().speed = 1;
        }
        else
        {
            LevelManager.instance.TransitionDone();
            if (transform.FindChild("Loading") != null)
                transform.FindChild("Loading").GetComponent<CanvasGroup>().alpha = 0;
        }
    }

    /// <summary>
    /// Only cancels its own repeating invoke once ads are off or an ad is ready; it displays
    /// nothing itself.
    /// </summary>
    void ShowInterstitial()
    {
        if (PlayerManager.adFree > 0)
        {
            EndLoad();
            CancelInvoke("ShowInterstitial");
            return;
        }
        if (Admob.Instance().isInterstitialReady())
        {
            CancelInvoke("ShowInterstitial");
        }
    }

    void ShowAd()
    {
        if (PlayerManager.adFree > 0)
        {
            EndLoad();
            return;
        }

        LevelManager.instance.transition.GetComponent<Animator>().Play("Transition_Load");
        if (AudioManager.instance != null)
        {
            if (AudioManager.instance.backgroundTrack != null)
            {
                AudioManager.instance.backgroundTrack.volume = 0;
            }
            AudioManager.instance.mute = true;
        }
        if (Admob.Instance().isInterstitialReady())
        {
            Admob.Instance().showInterstitial();
        }
        else
        {
            Admob.Instance().loadInterstitial();
            // Polls every 0.05 s starting now; setting adLoading and resetting currentTime starts
            // the 16 s timeout in Update.
            InvokeRepeating("TryShowAd", 0, 0.05f);
            adLoading = true;
            currentTime = 0;
        }
        Debug.Log("Ad loading");
    }

    void TryShowAd()
    {
        if (Admob.Instance().isInterstitialReady())
        {
            Admob.Instance().showInterstitial();
            CancelInvoke("TryShowAd");
        }
    }

    /// <summary>
    /// Static to match the one-time static subscription. Failure and close are treated alike, and
    /// only flags are set, leaving audio and animation work to Update.
    /// </summary>
    static void onInterVideoEvent(string eventName, string msg)
    {
        Debug.Log("handler onInterVideoEvent---" + eventName + "   " + msg);
        if (eventName == AdmobEvent.onAdFailedToLoad)
        {
            adClosed = true;
            adLoading = false;
        }
        else if (eventName == AdmobEvent.onAdClosed)
        {
            adClosed = true;
            adLoading = false;
        }
    }

    /// <summary>
    /// Static, so it goes through LevelManager.instance rather than this object; it plays the
    /// animation that ends the loading state.
    /// </summary>
    static void EndLoad()
    {
        Debug.Log("End log");
        LevelManager.instance.transition.GetComponent<Animator>().Play("Transition_Load Done");
    }

}
