/*
 * Shows one leaderboard row by writing a rank, nickname, step count and score into four labels set
 * on the component.
 */
using UnityEngine;


public class UILeaderboardItem : MonoBehaviour 
{
	public UILabel _rankIDLabel;
	public UILabel _nicknameLabel;
	public UILabel _stepsLabel;
	public UILabel _scoreLabel;
	
    #region Leaderboard Item Setter Methods
    /// <summary>
    /// Each label must be assigned before this is called; numbers use plain ToString, so a score of
    /// 1200 shows as 1200.
    /// </summary>
    public void SetLeaderboardItem(int rankID, string nickname, int steps, int score)
    {
        _rankIDLabel.text = rankID.ToString();
        _nicknameLabel.text = nickname;
        _stepsLabel.text = steps.ToString();
        _scoreLabel.text = score.ToString();
    }

    #endregion
}
