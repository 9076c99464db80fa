/*
 * A lazily created singleton that remembers the current world and level and loads scenes
 * asynchronously behind the loading screen. A level's scene name comes from WorldLevel.ToString,
 * so LoadLevel needs a scene named like Temple_LevelOne. Loading runs as a coroutine started
 * through the game manager, with scene activation held back. LoadingSceneDone and OnSceneLoaded
 * report that the scene is ready, and ShowLoadedScene then lets Unity switch to it, so
 * ShowLoadedScene belongs after a load has started.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text.RegularExpressions;

/// <summary>
/// Keeps track of the level being played and loads level scenes and the main menu behind the loading screen.
/// </summary>
public class LevelSequence
{
	private const string MAIN_MENU_SCENE = "MainMenu";
	private const float SCENE_READY_PROGRESS = 0.9f;

	public enum Worlds
	{
		None = 0,
		Temple,
		RockyCaves,
		WaterCaves,
		CityOfTheDead,
		IceCaves,
		SnowyCity
	}

	public enum Levels
	{
		None = 0,
		LevelOne,
		LevelTwo,
		LevelThree,
		LevelFour,
		LevelFive,
		LevelSix,
		LevelSeven,
		LevelEight,
		LevelNine,
		LevelTen,
		LevelEleven,
		LevelTwelve,
		LevelThirteen,
		LevelFourteen,
		LevelFifteen,
		HubWorld
	}

	[Serializable]
	public class WorldLevel
	{
		public Worlds World { get; set; }
		public Levels Level { get; set; }

		public WorldLevel(Worlds world, Levels level)
		{
			World = world;
			Level = level;
		}

		public string FriendlyWorldName()
		{
			// Inserts a space before each capital that does not start a word, so CityOfTheDead
			// becomes "City Of The Dead".
			return Regex.Replace(World.ToString(), "\\B([A-Z])", " $1");
		}

		public string FriendlyLevelName()
		{
			// Uses the enum's number, so LevelThree gives "Level 3" and HubWorld gives "Level 16".
			return string.Format("Level {0}", (int)Level);
		}

		/// <summary>
		/// The world and level names, e.g. "Temple_LevelOne". This is also the name of the level's scene.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}_{1}", World, Level);
		}
	}

	private static LevelSequence _instance;
	public static LevelSequence Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new LevelSequence();
			}

			return _instance;
		}
	}

	public event Action OnSceneLoaded;

	private AsyncOperation _loadScene;

	private LevelSequence()
	{
		CurrentLevel = new WorldLevel(Worlds.None, Levels.None);
	}

	public WorldLevel CurrentLevel { get; private set; }

	public WorldLevel NextLevel
	{
		get
		{
			// From the fifteenth level or the hub, the next stop is the hub of the same world,
			// never the next world.
			if (CurrentLevel.Level >= Levels.LevelFifteen)
			{
				return new WorldLevel(CurrentLevel.World, Levels.HubWorld);
			}

			// Enum arithmetic: LevelTwo + 1 is LevelThree, and None + 1 is LevelOne.
			return new WorldLevel(CurrentLevel.World, CurrentLevel.Level + 1);
		}
	}

	public bool LoadingSceneDone { get; private set; }

	public WorldLevel GetPreviousLevel(WorldLevel level)
	{
		// None steps back to the fifteenth level of the previous world, so RockyCaves with None
		// gives Temple with LevelFifteen; otherwise LevelOne gives None in the same world.
		if (level.Level == Levels.None)
		{
			return new WorldLevel(level.World - 1, Levels.LevelFifteen);
		}

		return new WorldLevel(level.World, level.Level - 1);
	}

	public void UnlockLevel(WorldLevel level)
	{
		DataManager.Instance.Worlds.UnlockWorldLevel(level);
	}

	public void LoadLevel(WorldLevel level)
	{
		CurrentLevel = level;
		LoadScene(level.ToString(), true);
	}

	public void ReloadLevel()
	{
		LoadScene(CurrentLevel.ToString(), false);
	}

	public void LoadMainMenu()
	{
		LoadScene(MAIN_MENU_SCENE, false);
	}

	public void ShowLoadedScene()
	{
		_loadScene.allowSceneActivation = true;
	}

	private void LoadScene(string sceneName, bool allowAdverts)
	{
		LoadingSceneDone = false;

		// Only LoadLevel passes true for both loading-screen flags; reloads and the main menu pass
		// false.
		GameManager.Instance.UIContoller.ShowLoadingScreen(allowAdverts, allowAdverts, this);
		GameManager.Instance.CoroutineProvider(LoadSceneCoroutine(sceneName));
	}

	private IEnumerator LoadSceneCoroutine(string sceneName)
	{
		_loadScene = Application.LoadLevelAsync(sceneName);
		// With activation held, the current scene keeps running until ShowLoadedScene sets this
		// back to true.
		_loadScene.allowSceneActivation = false;

		// While activation is held, Unity stops progress at 0.9 and isDone stays false, so the
		// progress check is what ends this wait.
		while (!_loadScene.isDone && _loadScene.progress < SCENE_READY_PROGRESS)
		{
			yield return null;
		}

		LoadingSceneDone = true;

		if (OnSceneLoaded != null)
		{
			OnSceneLoaded();
		}
	}
}
