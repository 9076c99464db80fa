/*
 * Runs the loading screen: it shows a random hint for the current level, then either switches to
 * the loaded scene or shows a start button. With adverts allowed, it checks the connection and may
 * show an interstitial. The start button then waits until the scene is loaded, the check has
 * answered and any advert has closed. InitializeLoadingScreen must run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UILoadingScreenHandler : MonoBehaviour 
{
	/// <summary>
	/// Starting advert chance, and also the step it rises by after each skipped advert.
	/// </summary>
	public const int DEFAULT_ADVERT_LOWEST_PROBABILITY = 20;

	[Serializable]
	public class Hints
	{
		public LevelSequence.Worlds fromWorld;
		public LevelSequence.Levels fromLevel;
		public LevelSequence.Worlds toWorld;
		public LevelSequence.Levels toLevel;
		public string hint;
	}

	public List<Hints>	_hints;

	public GameObject	_startLevelButton;
	public GameObject	_hourGlass;
	public GameObject	_loadingText;
	public UILabel		_hintText;

	private LevelSequence	_levelSequence;

	public void ShowHint()
	{
		LevelSequence.WorldLevel currentLevel = GameManager.Instance.LevelSequence.CurrentLevel;
		// Keeps hints whose inclusive range, compared by world and then by level, contains the
		// current level. For example, a range from world 1 level 3 to world 2 level 1 matches
		// world 1 level 5 but not world 2 level 2. At least one hint must match for the index
		// below to be valid.
		List<Hints> hints = _hints.FindAll(delegate(Hints hint) {
			if ((currentLevel.World > hint.fromWorld || currentLevel.World == hint.fromWorld && currentLevel.Level >= hint.fromLevel) && 
				(currentLevel.World < hint.toWorld || currentLevel.World == hint.toWorld && currentLevel.Level <= hint.toLevel))
			{
				return true;
			}
			return false;
		});
		int hintIndex = UnityEngine.Random.Range(0, hints.Count);
		_hintText.text = hints[hintIndex].hint;
	}

	public void ShowNextLevel()
	{
		_levelSequence.ShowLoadedScene();
	}

	private bool _showStartButton;
	private bool _isShowingAdverts;
	private bool _isWaitingForConnection;
	public void InitializeLoadingScreen(bool allowAdvert, bool showStartButton, LevelSequence levelSequence)
	{
		// With no sequence there is no loaded event to wait on, so adverts are turned off.
		if (levelSequence == null)
		{
			Debug.LogError("Allow Adverts requires the levelSequence parameter to be not null. Defaulting for allowAdverts = false");
			allowAdvert = false;
		}
		if (allowAdvert && !showStartButton)
		{
			Debug.LogWarning("allowAdvert requires showStartButton to be true. Setting this so...");
			showStartButton = true;
		}

		_showStartButton = showStartButton;
		if (levelSequence != null)
		{
			// Removed again in OnSceneLoaded, so the handler fires once per call.
			levelSequence.OnSceneLoaded += OnSceneLoaded;
		}
		_levelSequence = levelSequence;
		_loadingText.SetActive(true);
		_hourGlass.SetActive(true);
		_startLevelButton.SetActive(false);

		ShowHint();

		if (allowAdvert)
		{
			// Set before the check so the button stays hidden even if loading ends before a
			// connection callback arrives.
			_isWaitingForConnection = true;
			DataManager.Instance.CheckConnection(OnConnectionAvailable, OnConnectionUnavailable);
		}
	}

	private void ActivateStartButton()
	{
		_loadingText.SetActive(false);
		_hourGlass.SetActive(false);
		_startLevelButton.SetActive(true);
	}

	IEnumerator WaitForAdvertAndConnection()
	{
		while (_isShowingAdverts || _isWaitingForConnection)
		{
			yield return new WaitForEndOfFrame();
		}
		ActivateStartButton();
	}

	void OnSceneLoaded ()
	{
		if (_showStartButton)
		{
			if (_isShowingAdverts || _isWaitingForConnection)
			{
				StartCoroutine(WaitForAdvertAndConnection());
			}
			else
			{
				ActivateStartButton();
			}
		}
		else
		{
			ShowNextLevel();
		}
		_levelSequence.OnSceneLoaded -= OnSceneLoaded;
	}

	void OnAdvertShown ()
	{
		_isShowingAdverts = false;
		// If loading is not done yet, OnSceneLoaded shows the button later instead.
		if (_levelSequence.LoadingSceneDone)
		{
			_loadingText.SetActive(false);
			_hourGlass.SetActive(false);
			_startLevelButton.SetActive(true);
		}
	}

	void OnConnectionAvailable ()
	{
		_isWaitingForConnection = false;

		// Chance is 0 to 100 inclusive, so at the default of 20, 21 of the 101 values show an
		// advert. Each miss adds 20 (40, 60, ...), and showing an advert resets the setting to 20.
		int chance = UnityEngine.Random.Range(0,101);
		int	advertProbability = DataManager.Instance.GameSettings.Get<int>(GameSettings.Setting.ShowAdvertProbability, DEFAULT_ADVERT_LOWEST_PROBABILITY);
		if (chance <= advertProbability)
		{
			_isShowingAdverts = true;
			AdvertManager.Instance.ShowInterstitial(AdvertManager.InterstitialAdvertProvider.Random, OnAdvertShown);
			DataManager.Instance.GameSettings.Set(GameSettings.Setting.ShowAdvertProbability, DEFAULT_ADVERT_LOWEST_PROBABILITY);
		}
		else
		{
			advertProbability += DEFAULT_ADVERT_LOWEST_PROBABILITY;
			DataManager.Instance.GameSettings.Set(GameSettings.Setting.ShowAdvertProbability, advertProbability);
		}
	}

	void OnConnectionUnavailable ()
	{
		_isWaitingForConnection = false;
		// A missing connection counts as a skipped advert, so the chance still rises.
		int advertProbability = DataManager.Instance.GameSettings.Get<int>(GameSettings.Setting.ShowAdvertProbability, DEFAULT_ADVERT_LOWEST_PROBABILITY);
		advertProbability += DEFAULT_ADVERT_LOWEST_PROBABILITY;
		DataManager.Instance.GameSettings.Set(GameSettings.Setting.ShowAdvertProbability, advertProbability);
		if (_levelSequence.LoadingSceneDone)
		{
			_loadingText.SetActive(false);
			_hourGlass.SetActive(false);
			_startLevelButton.SetActive(true);
		}
	}
}
