/*
 * Signs the local player in to the native game services and loads nine "marathon" leaderboards one
 * after another. It then shows the player's own time and rank on a tile for each board.
 * CanvasGroup panels are picked by index: 0 while connecting, 1 when connecting fails, 2 for the
 * tile overview, 3 for one open board, and 4 when a page fails to load. Update fades between the
 * panels and tints the frame with the open board's colour. OpenLeaderboard fills eight score rows,
 * and the paging methods fetch more scores before redrawing through OpenLeaderboard.
 */
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class StatisticsWindow : MonoBehaviour {

    /// <summary>
    /// Only the panel at currentPanel is faded in; every other panel is faded out and then switched
    /// off.
    /// </summary>
    public CanvasGroup[] panels;
    public Text username;

    public int currentPanel;

    /// <summary>
    /// Also the number of score rows filled by OpenLeaderboard. scores[8], just past these rows, is
    /// the "no scores" entry.
    /// </summary>
    private const int MAX_RESULTS_PER_PAGE = 8;
    private Leaderboard[] allLeaderboards;
    /// <summary>
    /// Filled in load order, with the same index as allLeaderboards. Only entries whose load
    /// returned a local user score are set.
    /// </summary>
    private string[] localPlayerTimes;
    /// <summary>
    /// SetLeaderboardTile shows this stored rank rather than reading the rank from the board again.
    /// </summary>
    private int[] localPlayerRank;

    private Leaderboard currentLeaderboard;
    private int currentLeaderboardIndex;

    /// <summary>
    /// Board i gets the ID "marathon" plus i, so the IDs run from "marathon0" to "marathon8".
    /// </summary>
    private int totalLeaderboards = 9;

    public GameObject[] leaderboardTiles;

    /// <summary>
    /// Set once the sign-in panel is shown. From then on Update fades the username panel in.
    /// </summary>
    private bool connected;

    public Color[] panelColours;

    public LeaderboardScore[] scores;

    public Color[] leaderboardRankColours;
    public Color[] leaderboardNameColours;

    public Image mainPanel;
    public Image[] buttons;

    public Image usernamePanel;
    public Image titlePanel;

    /// <summary>
    /// 0 means the tile overview. A value n from 1 to 9 means allLeaderboards[n - 1] is open. It
    /// also indexes the colour arrays, which therefore need totalLeaderboards + 1 entries.
    /// </summary>
    public int currentLeaderboardOpenID;

    public Text connectingText;

    public static StatisticsWindow instance;

	// Use this for initialization
	void Start () {
        instance = this;

        Connect();
    }

    // Update is called once per frame
    void Update () {

        for (int i = 0; i < panels.Length; i++) {
            if (panels[i].alpha > 0 && i != currentPanel) {
                // Panels that are not current fade out at rate 15 per second, slightly faster than
                // the current panel fades in. They are switched off once alpha drops below 0.05.
                panels[i].alpha = Mathf.Lerp(panels[i].alpha, 0, Time.deltaTime * 15);

                if (panels[i].alpha < 0.05f) {

                    panels[i].alpha = 0f;
                    panels[i].gameObject.SetActive(false);
                }
            }
        }

        panels[currentPanel].alpha = Mathf.Lerp(panels[currentPanel].alpha, 1, Time.deltaTime * 12);
        panels[currentPanel].gameObject.SetActive(true);

        // Lerp never quite reaches its target, so alpha is snapped to 1 above 0.95.
        if (panels[currentPanel].alpha > 0.95f) {
            panels[currentPanel].alpha = 1f;
        }

        // The frame, username panel and buttons all follow one colour, easing toward the open
        // board's colour. The title panel uses the same colour at 95% brightness, kept fully
        // opaque.
        mainPanel.color = Color.Lerp(mainPanel.color, panelColours[currentLeaderboardOpenID], Time.deltaTime * 12);
        usernamePanel.color = mainPanel.color;
        for (int i = 0; i < buttons.Length; i++) {
            buttons[i].color = mainPanel.color;
        }

        Color panelCol = Color.Lerp(titlePanel.color, panelColours[currentLeaderboardOpenID] * 0.95f, Time.deltaTime * 12);
        panelCol.a = 1f;
        titlePanel.color = panelCol;

        if (connected) {
            usernamePanel.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(usernamePanel.GetComponent<CanvasGroup>().alpha, 1, Time.deltaTime * 12);
        }
    }

    /// <summary>
    /// Resets to panel 0 and then moves through availability, authentication and loading. Any
    /// failure along the way ends on panel 1 through UnableToConnect.
    /// </summary>
    public void Connect() {
        SetPanel(0);
        connectingText.text = "Connecting to leaderboards...";

        if (NPBinding.GameServices.IsAvailable()) {
            Debug.Log("Available");
            connectingText.text = "Signing in to leaderboards...";

            // An already signed-in player skips the authentication callback and goes straight to
            // loading.
            if (NPBinding.GameServices.LocalUser.IsAuthenticated) {
                Debug.Log("Sign-In Successfully");
                CreateAllLeaderboards();
                connectingText.text = "Loading leaderboards...";
            }
            else {
                NPBinding.GameServices.LocalUser.Authenticate(
                        (bool _success, string _error) => {

                            if (_success) {
                            
                                Debug.Log("Sign-In Successfully");

                            Debug.Log("Local User Details : " + (NPBinding.GameServices.LocalUser).ToString());
                                CreateAllLeaderboards();
                                connectingText.text = "Loading leaderboards...";
                            } else {
                                Debug.Log("Sign-In Failed with error " + _error);
                                UnableToConnect();
                            }

                        });
            }
        } else {
            UnableToConnect();
        }
    }

    private void DisplaySignIn() {

        // Panel 2 is the tile overview. Every tile is filled from the boards loaded so far.
        currentPanel = 2;

        username.text = NPBinding.GameServices.LocalUser.Alias;

        connected = true;

        for (int i = 0; i < allLeaderboards.Length; i++) {
            SetLeaderboardTile(i);
        }
    }

    private void CreateAllLeaderboards() {

        // Reallocates all three arrays on each call, so any earlier times and ranks are discarded
        // before loading starts again.
        allLeaderboards = new Leaderboard[totalLeaderboards];
        localPlayerTimes = new string[totalLeaderboards];
        localPlayerRank = new int[totalLeaderboards];

        for (int i = 0; i < allLeaderboards.Length; i++) {
            allLeaderboards[i] = CreateLeaderboardWithGlobalID("marathon" + i);
            allLeaderboards[i].MaxResults = MAX_RESULTS_PER_PAGE;
            allLeaderboards[i].UserScope = eLeaderboardUserScope.GLOBAL;
        }

        LoadLeaderboardScores();
    }

    /// <summary>
    /// Only the first board is requested here. OnLoadScoresFinished requests each following board,
    /// so the loads run one at a time in index order.
    /// </summary>
    private void LoadLeaderboardScores() {

        currentLeaderboardIndex = 0;

        allLeaderboards[0].LoadTopScores(OnLoadScoresFinished);
    }

    /// <summary>
    /// Handles each board load and then starts the next one. A result with scores stores the local
    /// user's time and rank. A result with no scores and no error still counts as loaded. After the
    /// ninth board, DisplaySignIn shows the tiles. Any error stops the chain and shows panel 1.
    /// </summary>
    private void OnLoadScoresFinished(Score[] _scores, Score _localUserScore, string _error) {

        if (_scores != null) {

            int _scoreCount = _scores.Length;

            Debug.Log(string.Format("Totally {0} score entries were loaded.", _scoreCount));
            Debug.Log(string.Format("Local user score= {0}.", (_localUserScore == null) ? "NULL" : _localUserScore.ToString()));

            if (_localUserScore != null) {
                localPlayerTimes[currentLeaderboardIndex] = _localUserScore.FormattedValue;
                localPlayerRank[currentLeaderboardIndex] = (int)_localUserScore.Rank;
            }

            for (int i = 0; i < _scoreCount; i++) {
                Debug.Log(string.Format("[Index {0}]: {1}.", i, _scores[i]));
            }

            currentLeaderboardIndex++;

            connectingText.text = "Loading leaderboards... (" + currentLeaderboardIndex + "/" + totalLeaderboards + ")";

            // For example, once the ninth result arrives, currentLeaderboardIndex becomes 9, the
            // text shows "(9/9)", and DisplaySignIn runs instead of another load.
            if (currentLeaderboardIndex < totalLeaderboards) {
                allLeaderboards[currentLeaderboardIndex].LoadTopScores(OnLoadScoresFinished);
            } else {
                DisplaySignIn();
            }
        } else if (_error == null) {
            //No results found
            currentLeaderboardIndex++;

            connectingText.text = "Loading leaderboards... (" + currentLeaderboardIndex + "/" + totalLeaderboards + ")";

            if (currentLeaderboardIndex < totalLeaderboards) {
                allLeaderboards[currentLeaderboardIndex].LoadTopScores(OnLoadScoresFinished);
            } else {
                DisplaySignIn();
            }
        } else {
            UnableToConnect();
        }
    }

    /// <summary>
    /// Used after paging. A new page, or an empty page with no error, is redrawn through
    /// OpenLeaderboard. An error shows panel 4 instead.
    /// </summary>
    private void OnLoadScoresFinishedChangePage(Score[] _scores, Score _localUserScore, string _error) {

        if (_scores != null) {

            int _scoreCount = _scores.Length;

            Debug.Log(string.Format("Totally {0} score entries were loaded.", _scoreCount));
            Debug.Log(string.Format("Local user score= {0}.", (_localUserScore == null) ? "NULL" : _localUserScore.ToString()));

            for (int i = 0; i < _scoreCount; i++) {
                Debug.Log(string.Format("[Index {0}]: {1}.", i, _scores[i]));
            }

            OpenLeaderboard(currentLeaderboardOpenID);
        } else if (_error == null) {
            //No results found
            OpenLeaderboard(currentLeaderboardOpenID);
        } else {
            UnableToFindPage();

            Debug.Log(_error);
        }
    }

    private void UnableToFindPage() {
        currentPanel = 4;
    }

    private void SetLeaderboardTile(int Index = 0) {

        // No local score, or a rank of 0, shows "/" and "Unplaced".
        if (allLeaderboards[Index].LocalUserScore == null) {
            leaderboardTiles[Index].transform.FindChild("Time").GetComponent<Text>().text = "/";
            leaderboardTiles[Index].transform.FindChild("Place").GetComponent<Text>().text = "Unplaced";
        } else {
            if (allLeaderboards[Index].LocalUserScore.Rank == 0) {
                leaderboardTiles[Index].transform.FindChild("Time").GetComponent<Text>().text = "/";
                leaderboardTiles[Index].transform.FindChild("Place").GetComponent<Text>().text = "Unplaced";
                return;
            }

            // Score values count hundredths of a second. For example, 12345 gives 123.45 s, which
            // becomes "02:03:45" as minutes:seconds:hundredths.
            float val = allLeaderboards[Index].LocalUserScore.Value * 0.01f;

            int minutes = Mathf.FloorToInt(val / 60F);
            int seconds = Mathf.FloorToInt(Mathf.FloorToInt(val) % 60);
            int milliSeconds = Mathf.RoundToInt((val % 1) * 100);

            string timeOut = minutes.ToString().PadLeft(2, '0') + ":" + seconds.ToString().PadLeft(2, '0') + ":" + milliSeconds.ToString().PadLeft(2, '0');

            leaderboardTiles[Index].transform.FindChild("Time").GetComponent<Text>().text = timeOut;
            leaderboardTiles[Index].transform.FindChild("Place").GetComponent<Text>().text = "World: #" + localPlayerRank[Index];
        }
    }

    private void UnableToConnect() {

        currentPanel = 1;
    }

    /// <summary>
    /// Unlike Update's fades, this switches panels at once. It also returns the colour theme to the
    /// overview by setting the open board ID to 0.
    /// </summary>
    private void SetPanel(int targetPanel = 0) {

        currentPanel = targetPanel;

        for (int i = 0; i < panels.Length; i++) {
            panels[i].alpha = 0;
            panels[i].gameObject.SetActive(false);
        }

        panels[targetPanel].gameObject.SetActive(true);
        panels[targetPanel].alpha = 1;

        currentLeaderboardOpenID = 0;
    }

    Leaderboard CreateLeaderboardWithGlobalID(string _leaderboardGID) {

        Leaderboard _leaderboard = NPBinding.GameServices.CreateLeaderboardWithGlobalID(_leaderboardGID);
        // Also set by CreateAllLeaderboards, so page size is always MAX_RESULTS_PER_PAGE.
        _leaderboard.MaxResults = MAX_RESULTS_PER_PAGE;

        return _leaderboard;
    }

    /// <summary>
    /// Index 0 returns to the overview with the back sound. Any other index opens
    /// allLeaderboards[Index - 1]; for example, OpenLeaderboard(3) shows "marathon2". Rows are
    /// tinted with that board's colours, and each of the first eight scores fills one row.
    /// </summary>
    public void OpenLeaderboard(int Index = 0) {

        Debug.Log("Open Leaderboard: " + Index);

        currentLeaderboardOpenID = Index;

        if (Index == 0) {
            currentPanel = 2;
            AudioManager.instance.Play("Menu Back", 1, 1, false, false, false);
        } else {
            currentPanel = 3;
            AudioManager.instance.Play("Small Tap", 1, 1, false, false, false);

            for (int i = 0; i < MAX_RESULTS_PER_PAGE; i++) {
                scores[i].rankBackground.color = leaderboardRankColours[currentLeaderboardOpenID];
                scores[i].nameBackground.color = leaderboardNameColours[currentLeaderboardOpenID];
            }

            // The "no scores" entry is hidden first. It is shown again only when the board has no
            // score list, or when row 0 has nothing to show.
            scores[8].gameObject.SetActive(false);

            for (int i = 0; i < MAX_RESULTS_PER_PAGE; i++) {

                if (allLeaderboards[currentLeaderboardOpenID - 1].Scores == null) {
                    Debug.Log("Scores null");
                    scores[i].gameObject.SetActive(false);
                    scores[8].gameObject.SetActive(true);
                } else {
                    if (allLeaderboards[currentLeaderboardOpenID - 1].Scores.Length - 1 >= i) {
                        if (allLeaderboards[currentLeaderboardOpenID - 1].Scores[i] != null) {

                            scores[i].gameObject.SetActive(true);

                            scores[i].username.text = allLeaderboards[currentLeaderboardOpenID - 1].Scores[i].User.Alias;

                            // The local player's row is picked out by matching the alias and uses
                            // the row's player colour. All other rows are reset to white.
                            if (scores[i].username.text == NPBinding.GameServices.LocalUser.Alias) {
                                scores[i].username.color = scores[i].playerNameColour;
                                scores[i].time.color = scores[i].playerNameColour;
                            } else {
                                scores[i].username.color = Color.white;
                                scores[i].time.color = Color.white;
                            }

                            scores[i].rank.text = allLeaderboards[currentLeaderboardOpenID - 1].Scores[i].Rank.ToString();

                            Debug.Log("Rank: " + allLeaderboards[currentLeaderboardOpenID - 1].Scores[i].Rank);

                            // Ranks 1 to 3 map to special-rank indices 0 to 2.
                            if (allLeaderboards[currentLeaderboardOpenID - 1].Scores[i].Rank < 4) {
                                scores[i].SetSpecialRank((int)allLeaderboards[currentLeaderboardOpenID - 1].Scores[i].Rank - 1);
                            }

                            float val = allLeaderboards[currentLeaderboardOpenID - 1].Scores[i].Value * 0.01f;

                            int minutes = Mathf.FloorToInt(val / 60F);
                            int seconds = Mathf.FloorToInt(Mathf.FloorToInt(val) % 60);
                            int milliSeconds = Mathf.RoundToInt((val % 1) * 100);

                            string timeOut = minutes.ToString().PadLeft(2, '0') + ":" + seconds.ToString().PadLeft(2, '0') + ":" + milliSeconds.ToString().PadLeft(2, '0');

                            scores[i].time.text = timeOut;

                            // The row index is passed in so each row's entry animation can differ
                            // by position.
                            scores[i].AnimateIn(i);
                        } else {
                            scores[i].gameObject.SetActive(false);

                            if (i == 0) {
                                scores[8].gameObject.SetActive(true);
                            }
                        }
                    } else {
                        scores[i].gameObject.SetActive(false);

                        if (i == 0) {
                            scores[8].gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only valid while a board is open (currentLeaderboardOpenID of 1 or more). The page loads
    /// first and then redraws through OnLoadScoresFinishedChangePage.
    /// </summary>
    public void GotoNextPage() {
        allLeaderboards[currentLeaderboardOpenID - 1].LoadMoreScores(eLeaderboardPageDirection.NEXT, OnLoadScoresFinishedChangePage);
    }

    public void GotoPrevPage() {
        allLeaderboards[currentLeaderboardOpenID - 1].LoadMoreScores(eLeaderboardPageDirection.PREVIOUS, OnLoadScoresFinishedChangePage);
    }
}
