/*
 * Styles one leaderboard row: the rank background takes a podium colour for the top places, and
 * the row's entry animation is staggered by its index.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardScore : MonoBehaviour {

    public Image rankBackground;
    public Image nameBackground;

    public Text username;
    public Text time;
    public Text rank;

    public Color playerNameColour = Color.yellow;

    //Gold, silver, bronze
    public Color[] specialRankColours = new Color[] { new Color(1f, 0.84f, 0f), new Color(0.75f, 0.75f, 0.75f), new Color(0.8f, 0.5f, 0.2f) };

    /// <summary>
    /// Index selects from specialRankColours, so it must lie within that array (0 to 2 by default);
    /// 0 gives gold.
    /// </summary>
    public void SetSpecialRank(int Index) {
        rankBackground.color = specialRankColours[Index];
    }

    public void AnimateIn(int Index) {
        //Each row starts a little after the one above it
        GetComponent<Animator>().Play("Leaderboard_Score_In", 0, -Index * 0.1f);
    }
}
