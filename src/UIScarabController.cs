/*
 * Updates a scarab counter label and picks one of ten progress frames from the ratio of scarabs
 * collected to the level's target, each time UpdateScarab is called.
 */
using UnityEngine;

public class UIScarabController : MonoBehaviour
{
	private int _scarabCount;
	private UILabel _scarabCountLabel;
	private UISpriteSteppedAnimation _steppedSpriteAnimation;
	
	public void UpdateScarab()
	{
		_scarabCountLabel.text = GameManager.Instance.LevelProperties.ScarabsCollected.ToString();
		
		// Both counts are cast to float so the ratio keeps its fraction; for example, 7 of 20
		// gives 0.35, which selects frame 3.
		float scarabsCollected = (float)GameManager.Instance.LevelProperties.ScarabsCollected / (float) GameManager.Instance.LevelProperties.TargetScarabsCount;
		
		if (scarabsCollected >= 1f)
		{
			// At or above the target, including any overshoot, frame 10 is used.
			_steppedSpriteAnimation.GoToFrame(10);
		}
		else if(scarabsCollected >= 0.9f)
		{
			_steppedSpriteAnimation.GoToFrame(9);
		}
		else if(scarabsCollected >= 0.8f)
		{
			_steppedSpriteAnimation.GoToFrame(8);
		}
		else if(scarabsCollected >= 0.7f)
		{
			_steppedSpriteAnimation.GoToFrame(7);
		}
		else if(scarabsCollected >= 0.6f)
		{
			_steppedSpriteAnimation.GoToFrame(6);
		}
		else if(scarabsCollected >= 0.5f)
		{
			_steppedSpriteAnimation.GoToFrame(5);
		}
		else if(scarabsCollected >= 0.4f)
		{
			_steppedSpriteAnimation.GoToFrame(4);
		}
		else if(scarabsCollected >= 0.3f)
		{
			_steppedSpriteAnimation.GoToFrame(3);
		}
		else if(scarabsCollected >= 0.2f)
		{
			_steppedSpriteAnimation.GoToFrame(2);
		}
		else if(scarabsCollected >= 0.1f)
		{
			// Below 0.1 no frame is set, so the animation keeps whatever frame it already showed.
			_steppedSpriteAnimation.GoToFrame(1);
		}
	}

	protected void Awake()
	{
		GameObject gameObject = this.transform.gameObject;
		
		_scarabCountLabel = gameObject.GetComponentInChildren<UILabel>();
		_steppedSpriteAnimation = gameObject.GetComponent<UISpriteSteppedAnimation>();
	}
}
