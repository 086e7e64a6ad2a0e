/*
 * Shows one leaderboard entry as position, name and score; when the player's state is Unknown the
 * name reads "???", as in "3. ???".
 */
using UnityEngine;
using UnityEngine.UI;
using Evnenix.Common.Social;

public class RankingNode : MonoBehaviour {

    public LeaderboardData data { get; private set; }

    public Text nameText;
    public Text score;

    public void Init(LeaderboardData data) {
        this.data = data;

        this.nameText.text = data.Position + ". " + (data.PlayerState == LeaderboardData.State.Unknown ? "???" : data.Name);
        this.score.text = data.Score.ToString();
    }
}
