/*
 * Resumes a paused game when clicked: hides this button, shows the pause button, re-enables the
 * listed buttons, then calls the game manager's unpause.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResumeButton : MonoBehaviour
{
	public GameObject _pauseButton;
	public List<UIButton> _disabledButtons;

	public SoundEffectManager _buttonClickSound;
	
	private Transform _resumeButton;
	
	protected void Awake()
	{
		_resumeButton = this.transform;
	}
	
	protected void OnEnable()
	{
		if (_pauseButton == null)
			Debug.LogError(string.Format("Pause button is not assigned in gameObject {0}!", gameObject.name));
		
		if (_buttonClickSound == null)
			Debug.LogError(string.Format("Button Click sound in gameObject {0} cannot be null!", gameObject.name));
	}
	
	protected void OnClick()
	{
		_buttonClickSound.Play();

		_resumeButton.gameObject.SetActive(false);
		_pauseButton.SetActive(true);
		
		foreach (UIButton button in _disabledButtons)
		{
			// A button is re-enabled only if it has no TweenAlpha or its tween sits at full
			// opacity, so buttons that are still faded stay disabled.
			TweenAlpha tweenAlpha = button.GetComponent<TweenAlpha>();
			if (tweenAlpha == null || tweenAlpha.value == 1)
				button.isEnabled = true;
		}
		
		GameManager.Instance.PauseGame.Unpause();
	}
}
