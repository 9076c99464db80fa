/*
 * Shows the Inspector-set reward amount in its child label whenever enabled.
 */
using UnityEngine;

public class UILeaderboardRewardsAmount : MonoBehaviour
{
	public int _rewardAmount;
	
	protected void OnEnable()
	{
		UILabel label = this.GetComponentInChildren<UILabel>();
		
		label.text = _rewardAmount.ToString();
	}
}
