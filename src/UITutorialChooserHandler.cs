/*
 * Lets the player pick a tutorial animation to replay. Each button plays the click sound, then
 * points the child UISpriteAnimation at the tutorial's enum name in lower case and restarts it.
 * Closing hides the children at once, waits for the click sound plus 0.1 seconds using
 * GameManager's WaitForRealSeconds, and then destroys the object. Awake caches the sound
 * component, which every handler uses.
 */
using UnityEngine;
using System.Collections;

public class UITutorialChooserHandler : MonoBehaviour 
{
	private const string FRAME1 = "_frame01";

	public	UISprite			_sprite;

	private SoundEffectManager	_buttonClickSound;

	private void SetTutorial(UITutorialHandler.Tutorial tutorial)
	{
		// For example, Tutorial3 becomes "tutorial3", which is used as the frame-name prefix.
		string tut = tutorial.ToString().ToLower();
		UISpriteAnimation spriteAnimation = gameObject.GetComponentInChildren<UISpriteAnimation>();
		spriteAnimation.namePrefix = tut;
		spriteAnimation.ResetToBeginning();
	}

	public void SetBandageShot()
	{
		_buttonClickSound.Play();
		SetTutorial(UITutorialHandler.Tutorial.Tutorial1);
	}

	public void SetSlingShot()
	{
		_buttonClickSound.Play();
		SetTutorial(UITutorialHandler.Tutorial.Tutorial2);
	}

	public void SetPickUp()
	{
		_buttonClickSound.Play();
		SetTutorial(UITutorialHandler.Tutorial.Tutorial3);
	}

	public void SetDropOff()
	{
		_buttonClickSound.Play();
		SetTutorial(UITutorialHandler.Tutorial.Tutorial4);
	}

	public void SetPowerup()
	{
		_buttonClickSound.Play();
		SetTutorial(UITutorialHandler.Tutorial.Tutorial5);
	}
	
	public void SetDetach()
	{
		_buttonClickSound.Play();
		SetTutorial(UITutorialHandler.Tutorial.Tutorial6);
	}

	public void CloseTutorialChooser()
	{
		StartCoroutine(DestroyTutorialChooser());
	}

	private IEnumerator DestroyTutorialChooser()
	{
		_buttonClickSound.Play();
		foreach(Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}
		// Hiding the children first removes the visible UI straight away, and the wait lets the
		// click sound finish before the object is destroyed.
		yield return StartCoroutine(GameManager.Instance.WaitForRealSeconds(_buttonClickSound.SoundDuration + 0.1f));

		Destroy(gameObject);
	}
	
	protected void Awake ()
	{
		_buttonClickSound = GetComponent<SoundEffectManager>();
	}
}
