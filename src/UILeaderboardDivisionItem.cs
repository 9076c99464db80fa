/*
 * Fills a leaderboard division row with its icon, name and score range on enable.
 */
using UnityEngine;

public class UILeaderboardDivisionItem : MonoBehaviour
{
	public UISprite _divisionIcon;
	public UILabel _divisionName;
	public UILabel _divisionLimits;
	public UIGrid _divisionRewards;
	
	public LeaderboardDataManager.LeaderboardDivisions _division;
	
	public void OnEnable()
	{
		_divisionIcon.spriteName = string.Format("LeaderboardDivision{0}", _division);
		_divisionName.text = DataManager.Instance.Leaderboard.ConvertDivisionToString(_division);
		LeaderboardDataManager.DivisionLimits limits = DataManager.Instance.Leaderboard.GetDivisionLimits(_division);
		// Gold1's upper limit is replaced with 100000, and a lower limit of -1 is shown as 0.
		if (_division == LeaderboardDataManager.LeaderboardDivisions.Gold1)
			limits.UpperLimit = 100000;
		if (limits.LowerLimit == -1)
			limits.LowerLimit = 0;
		
		// The upper bound is exclusive, so limits 500 and 1000 display as "500-999".
		_divisionLimits.text = string.Format("{0}-{1}", limits.LowerLimit, limits.UpperLimit - 1);
	}
}
