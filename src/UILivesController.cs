/*
 * Shows remaining lives on the first UILabel in this object or its children; set in Awake,
 * refreshed by UpdateCount.
 */
using UnityEngine;

public class UILivesController : MonoBehaviour
{
	private int _livesCount;
	private UILabel _livesCountLabel;
	
	public void UpdateCount()
	{
		_livesCountLabel.text = GameManager.Instance.LevelProperties.LivesRemaining.ToString();
	}
	
	protected void Awake()
	{
		GameObject gameObject = this.transform.gameObject;
		_livesCountLabel = gameObject.GetComponentInChildren<UILabel>();
		
		UpdateCount();
	}
}
