/*
 * Fills one top-players leaderboard row: rank and score as text, the nickname as given, and the
 * division icon by sprite name.
 */
using UnityEngine;

public class UILeaderboardTopPlayersItem : MonoBehaviour
{
    public UILabel _rankIDLabel;
    public UILabel _nicknameLabel;
	public UISprite _divisionIcon;
    public UILabel _scoreLabel;
	
	public void SetLeaderboardItem(int rankID, string nickname, string spriteName, int score)
	{
		_rankIDLabel.text = rankID.ToString();
        _nicknameLabel.text = nickname;
        _divisionIcon.spriteName = spriteName;
        _scoreLabel.text = score.ToString();
	}
}
