/*
 * Decides whether a tutorial should appear and then shows it. CheckTutorialDisplay requires the
 * global ShowTutorials setting and the tutorial's own flag to be on, and both default to true.
 * ShowTutorial checks this, pauses the game if asked, and clears the flag so the tutorial is not
 * offered again. It then sets the first-frame sprite, the title and the animation prefix.
 * CloseTutorial hides the children, unpauses any pause, waits for the click sound in real seconds
 * and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class UITutorialHandler : MonoBehaviour 
{
	/// <summary>
	/// The lower-case member names act as sprite-name prefixes, so renaming a member changes which
	/// atlas sprites are looked up.
	/// </summary>
	public	enum Tutorial
	{
		None = 0,
		Tutorial1 = 1,
		Tutorial2 = 2,
		Tutorial3 = 3,
		Tutorial4 = 4,
		Tutorial5 = 5,
		Tutorial6 = 6
	}

	private	const string	FRAME1 = "_frame01";

	public	UISprite		_sprite;
	public	UILabel			_titleLabel;
	private	const string	TUTORIAL_1_NAME = "Bandage  Shot";
	private	const string	TUTORIAL_2_NAME = "Slingshot";
	private	const string	TUTORIAL_3_NAME = "Pick  Up";
	private	const string	TUTORIAL_4_NAME = "Drop  Off";
	private	const string	TUTORIAL_5_NAME = "Powerup";
	private	const string	TUTORIAL_6_NAME = "Detach";

	private	SoundEffectManager	_buttonClickSound;

	public static bool CheckTutorialDisplay(Tutorial tutorial)
	{
		// When the global switch is off, no tutorial is shown, whatever its own flag says.
		if (!DataManager.Instance.GameSettings.Get(GameSettings.Setting.ShowTutorials, true))
		{
			return false;
		}
		switch (tutorial)
		{
		case Tutorial.Tutorial1:
			if (DataManager.Instance.GameSettings.Get(GameSettings.Setting.Tutorial1, true))
			{
				return true;
			}
			return false;
		case Tutorial.Tutorial2:
			if (DataManager.Instance.GameSettings.Get(GameSettings.Setting.Tutorial2, true))
			{
				return true;
			}
			return false;
		case Tutorial.Tutorial3:
			if (DataManager.Instance.GameSettings.Get(GameSettings.Setting.Tutorial3, true))
			{
				return true;
			}
			return false;
		case Tutorial.Tutorial4:
			if (DataManager.Instance.GameSettings.Get(GameSettings.Setting.Tutorial4, true))
			{
				return true;
			}
			return false;
		case Tutorial.Tutorial5:
			if (DataManager.Instance.GameSettings.Get(GameSettings.Setting.Tutorial5, true))
			{
				return true;
			}
			return false;
		case Tutorial.Tutorial6:
			if (DataManager.Instance.GameSettings.Get(GameSettings.Setting.Tutorial6, true))
			{
				return true;
			}
			return false;
		// None and any value outside the declared members both end up returning false.
		case Tutorial.None:
			return false;
		}

		return false;
	}

	/// <summary>
	/// A tutorial is marked as shown by setting its flag to false. None changes nothing.
	/// </summary>
	public void SetTutorialShown(Tutorial tutorial)
	{
		switch (tutorial)
		{
		case Tutorial.Tutorial1:
			DataManager.Instance.GameSettings.Set(GameSettings.Setting.Tutorial1, false);
			break;
		case Tutorial.Tutorial2:
			DataManager.Instance.GameSettings.Set(GameSettings.Setting.Tutorial2, false);
			break;
		case Tutorial.Tutorial3:
			DataManager.Instance.GameSettings.Set(GameSettings.Setting.Tutorial3, false);
			break;
		case Tutorial.Tutorial4:
			DataManager.Instance.GameSettings.Set(GameSettings.Setting.Tutorial4, false);
			break;
		case Tutorial.Tutorial5:
			DataManager.Instance.GameSettings.Set(GameSettings.Setting.Tutorial5, false);
			break;
		case Tutorial.Tutorial6:
			DataManager.Instance.GameSettings.Set(GameSettings.Setting.Tutorial6, false);
			break;
		case Tutorial.None:
		break;
		}
	}
	
	public bool ShowTutorial(Tutorial tutorial, bool pauseGame)
	{
		if (!CheckTutorialDisplay(tutorial))
			return false;

		// The game is only paused when the caller asks for it and it is not already paused.
		if (pauseGame && !GameManager.Instance.PauseGame.IsPaused)
		{
			GameManager.Instance.PauseGame.Pause(false);
		}
		// The flag is cleared before the UI is filled in, so from here on CheckTutorialDisplay
		// returns false for this tutorial.
		SetTutorialShown(tutorial);

		string tut = tutorial.ToString().ToLower();
		// For example, Tutorial2 gives the first-frame sprite "tutorial2_frame01".
		_sprite.spriteName = string.Format("{0}{1}", tut, FRAME1);
		_titleLabel.text = GetTutorialName(tutorial);
		UISpriteAnimation spriteAnimation = gameObject.GetComponentInChildren<UISpriteAnimation>();
		spriteAnimation.namePrefix = tut;
		return true;
	}

	private string GetTutorialName(Tutorial tutorial)
	{
		switch (tutorial)
		{
		case Tutorial.Tutorial1:
			return TUTORIAL_1_NAME;
		case Tutorial.Tutorial2:
			return TUTORIAL_2_NAME;
		case Tutorial.Tutorial3:
			return TUTORIAL_3_NAME;
		case Tutorial.Tutorial4:
			return TUTORIAL_4_NAME;
		case Tutorial.Tutorial5:
			return TUTORIAL_5_NAME;
		case Tutorial.Tutorial6:
			return TUTORIAL_6_NAME;
		case Tutorial.None:
		break;
		}
		// None gets an empty title.
		return string.Empty;
	}

	public void CloseTutorial()
	{
		StartCoroutine(CloseTutorialCoroutine());
	}

	private IEnumerator CloseTutorialCoroutine()
	{
		_buttonClickSound.Play();
		foreach(Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}
		// This unpauses whenever the game is paused, including when ShowTutorial was called with
		// pauseGame false.
		if (GameManager.Instance.PauseGame.IsPaused)
		{
			GameManager.Instance.PauseGame.Unpause();
		}
		// The wait lets the click sound finish before Destroy removes the object.
		yield return StartCoroutine(GameManager.Instance.WaitForRealSeconds(_buttonClickSound.SoundDuration + 0.1f));

		Destroy(gameObject);
	}

	protected void Awake ()
	{
		_buttonClickSound = GetComponent<SoundEffectManager>();
	}

	protected void OnEnable ()
	{
		// These checks only log errors; they do not disable the component.
		if (_sprite == null)
		{
			Debug.LogError(string.Format("Sprite cannot be null on gameObject {0}!", gameObject.name));
		}
		if (_titleLabel == null)
		{
			Debug.LogError(string.Format("Title Label cannot be null on gameObject {0}!", gameObject.name));
		}
	}
}
