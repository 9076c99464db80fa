/*
 * Drives the game's level lifecycle inside the test host: loading through the loading screen and
 * advert step, reloading, pausing from the HUD, finishing a level and reading the end screen, and
 * walking the level order across a world boundary. The constructor builds shared prefabs once and
 * registers BuildScene as the host's scene builder. From then on each loaded scene is rebuilt here
 * with a UI root and, for Temple levels, a LevelProperties object plus whatever _levelContent
 * adds. A test that needs in-level objects must set _levelContent before EnterLevel, because that
 * content is created only while the scene is built; the fields it fills are the test's handles on
 * it.
 */
using System.Collections.Generic;
using TouchScript.Gestures;
using UnityEngine;
using Xunit;

public class LevelFlowTests : GameTest
{
    /// <summary>
    /// Zone id passed to every AdColony call here; tests mark a video available in it and then
    /// check whether the loading flow consumed it.
    /// </summary>
    private const string ADVERT_ZONE = "YOUR_ADCOLONY_ZONE_ID";

    /// <summary>
    /// Names passed to BuildScene, in order of building; tests count entries to tell a reload from
    /// a first load.
    /// </summary>
    private readonly List<string> _scenesBuilt = new List<string>();
    private readonly GameObject _loadingScreenPrefab;
    private readonly GameObject _endLevelPrefab;
    private readonly UIAtlas _atlas;
    /// <summary>
    /// Optional builder that BuildScene runs for Temple_ scenes only; when it is null a level holds
    /// just its LevelProperties.
    /// </summary>
    private System.Action _levelContent;

    /// <summary>
    /// Filled by BuildPauseHud or BuildFinishableLevel when a level scene is built, so they refer
    /// to the newest level scene's objects and stay null if neither builder ran.
    /// </summary>
    private GameObject _pauseButton;
    private GameObject _resumeButton;
    private UIButton _powerupButton;
    private UIButton _hiddenButton;
    private UILabel _levelNames;
    private PauseBarUI _pauseBar;
    private UISprite _scarabMeter;
    private UILabel _timer;
    private GameObject _endPlatform;
    /// <summary>
    /// Filled by BuildFinishableLevel with 33 scarab objects; it is never cleared, so each build of
    /// that content appends 33 more.
    /// </summary>
    private readonly List<GameObject> _scarabs = new List<GameObject>();

    public LevelFlowTests()
    {
        BootGame();
        _atlas = Host.NewPrefab("HudAtlas").AddComponent<UIAtlas>();
        // Adds sprites Frame00 through Frame10, eleven in all, to the shared atlas so the stepped
        // sprites built later have named frames to switch between.
        for (int frame = 0; frame <= 10; frame++)
        {
            _atlas.spriteList.Add(new UISpriteData { name = string.Format("Frame{0:00}", frame) });
        }
        // Two Temple hint ranges, levels One to Five and Six to Fifteen; LevelThree falls in the
        // first, which is why the tests expect "Tap to shoot a bandage".
        _loadingScreenPrefab = LoadingScreenPrefab(
            Hint(LevelSequence.Levels.LevelOne, LevelSequence.Levels.LevelFive, "Tap to shoot a bandage"),
            Hint(LevelSequence.Levels.LevelSix, LevelSequence.Levels.LevelFifteen, "Swipe across a bandage to cut it"));
        _endLevelPrefab = EndLevelPrefab();
        // From here on each scene load goes through BuildScene; the scene already loaded when the
        // builder is set gets built by the direct call below, otherwise it would have no UI root.
        Host.SceneBuilder = BuildScene;
        BuildScene(Application.loadedLevelName);
    }

    [Fact]
    public void LoadLevelShowsItsHintAndAnAdvertThenStartsOnTheStartButton()
    {
        // Probability 100 and an available video give the advert step both a chance and content;
        // afterwards the video must be consumed and the probability must drop to 20.
        DataManager.Instance.GameSettings.Set(GameSettings.Setting.ShowAdvertProbability, 100);
        AdColony.MakeVideoAvailable(ADVERT_ZONE);

        GameManager.Instance.LevelSequence.LoadLevel(Temple(LevelSequence.Levels.LevelThree));
        UILoadingScreenHandler loading = Object.FindObjectOfType<UILoadingScreenHandler>();
        Assert.Equal("Tap to shoot a bandage", loading._hintText.text);
        Assert.True(loading._loadingText.activeSelf);
        Assert.False(loading._startLevelButton.activeSelf);

        // The start button appears after loading and the advert finish, while MainMenu is still
        // the loaded scene; the level scene itself loads only after ShowNextLevel.
        Assert.True(Host.RunUntil(() => loading._startLevelButton.activeSelf, 200));
        Assert.False(loading._hourGlass.activeSelf);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.False(AdColony.IsVideoAvailable(ADVERT_ZONE));
        Assert.Equal(20, DataManager.Instance.GameSettings.Get(GameSettings.Setting.ShowAdvertProbability, 0));

        loading.ShowNextLevel();
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "Temple_LevelThree", 10));
        Assert.Contains("Temple_LevelThree", _scenesBuilt);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void LoadLevelWithoutConnectionRaisesTheAdvertChanceAndShowsNoAdvert()
    {
        DataManager.Instance.GameSettings.Set(GameSettings.Setting.ShowAdvertProbability, 100);
        AdColony.MakeVideoAvailable(ADVERT_ZONE);
        // With the server unreachable no advert plays, the video stays available and the expected
        // probability rises from 100 to 120.
        Parse.ParseClient.SetServerReachable(false);

        GameManager.Instance.LevelSequence.LoadLevel(Temple(LevelSequence.Levels.LevelThree));
        UILoadingScreenHandler loading = Object.FindObjectOfType<UILoadingScreenHandler>();
        Assert.True(Host.RunUntil(() => loading._startLevelButton.activeSelf, 200));

        Assert.False(loading._hourGlass.activeSelf);
        Assert.True(AdColony.IsVideoAvailable(ADVERT_ZONE));
        Assert.Equal(120, DataManager.Instance.GameSettings.Get(GameSettings.Setting.ShowAdvertProbability, 0));
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void ReloadLevelShowsTheSceneWithoutStartButtonOrAdvert()
    {
        EnterLevel(LevelSequence.Levels.LevelThree);
        DataManager.Instance.GameSettings.Set(GameSettings.Setting.ShowAdvertProbability, 100);
        AdColony.MakeVideoAvailable(ADVERT_ZONE);

        GameManager.Instance.LevelSequence.ReloadLevel();
        // Two builds of Temple_LevelThree, one from EnterLevel and one from the reload, show the
        // reload rebuilt the scene; the advert state is left alone, so the probability stays 100.
        Assert.True(Host.RunUntil(() => _scenesBuilt.FindAll(s => s == "Temple_LevelThree").Count == 2, 20));
        // The loading screen is opened directly so its hint can be read for the reloaded level.
        GameManager.Instance.UIContoller.ShowLoadingScreen(true, true, null);
        Assert.Equal("Tap to shoot a bandage", Object.FindObjectOfType<UILoadingScreenHandler>()._hintText.text);

        Assert.True(AdColony.IsVideoAvailable(ADVERT_ZONE));
        Assert.Equal(100, DataManager.Instance.GameSettings.Get(GameSettings.Setting.ShowAdvertProbability, 0));
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void PauseButtonStopsTheGameAndResumeButtonRestoresIt()
    {
        // Set before EnterLevel so the pause HUD exists in the level scene being built.
        _levelContent = BuildPauseHud;
        EnterLevel(LevelSequence.Levels.LevelThree);
        LevelProperties level = GameManager.Instance.LevelProperties;

        _pauseButton.SendMessage("OnClick");
        // Elapsed time is captured just after pausing; 100 steps later it must not have moved and
        // timeScale must be 0.
        int elapsed = level.TimeElapsed;
        Host.Step(100);
        Assert.Equal(elapsed, level.TimeElapsed);
        Assert.Equal(0f, Time.timeScale);
        // The pause button writes the world and level into the label as "Temple", a newline, then
        // "Level 3".
        Assert.Equal("Temple\nLevel 3", _levelNames.text);
        Assert.False(_pauseButton.activeSelf);
        Assert.True(_resumeButton.activeSelf);
        Assert.False(_powerupButton.isEnabled);

        _resumeButton.SendMessage("OnClick");
        Host.Step(100);
        Assert.True(level.TimeElapsed > elapsed);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(_pauseButton.activeSelf);
        Assert.False(_resumeButton.activeSelf);
        Assert.True(_powerupButton.isEnabled);
        // Resume re-enables the powerup button, but the hidden one, already disabled before the
        // pause, must stay disabled.
        Assert.False(_hiddenButton.isEnabled);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void PauseBarOpensScreensOverThePausedGameAndLeavesItUnpaused()
    {
        _levelContent = BuildPauseHud;
        EnterLevel(LevelSequence.Levels.LevelThree);
        Transform ui = GameManager.Instance.UIContoller.transform;

        _pauseButton.SendMessage("OnClick");
        // Store and Settings opened from the pause bar appear as clones under the UI root while
        // the game stays paused.
        _pauseBar.ShowStore();
        _pauseBar.ShowSettings();
        Assert.NotNull(ui.FindChild("Store(Clone)"));
        Assert.NotNull(ui.FindChild("Settings(Clone)"));
        Assert.True(GameManager.Instance.PauseGame.IsPaused);

        // Restarting sets timeScale back to 1 at once and keeps LevelThree current; the loading
        // screen then runs again and a second build of the scene shows it was reloaded.
        _pauseBar.RestartLevel();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("Temple_LevelThree", GameManager.Instance.LevelSequence.CurrentLevel.ToString());
        UILoadingScreenHandler loading = Object.FindObjectOfType<UILoadingScreenHandler>();
        Assert.True(Host.RunUntil(() => loading._startLevelButton.activeSelf, 200));
        loading.ShowNextLevel();
        Assert.True(Host.RunUntil(() => _scenesBuilt.FindAll(s => s == "Temple_LevelThree").Count == 2, 10));

        _pauseButton.SendMessage("OnClick");
        // Returning to the world map also resets timeScale and sets the menu to open on the world
        // map before MainMenu finishes loading.
        _pauseBar.ReturnToWorldMap();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(GameManager.MenuLoader.WorldMap, GameManager.Instance.CurrentMenu);
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "MainMenu", 20));
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void ReachingTheEndPlatformCompletesTheLevelAndShowsTheEndScreen()
    {
        LevelSequence.WorldLevel levelThree = Temple(LevelSequence.Levels.LevelThree);
        // LevelThree is unlocked up front and the scarab count saved so later asserts can check
        // the unlock of LevelFour and the 33 added scarabs.
        DataManager.Instance.Worlds.UnlockWorldLevel(levelThree);
        int scarabs = DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab);
        _levelContent = BuildFinishableLevel;
        EnterLevel(LevelSequence.Levels.LevelThree);
        LevelProperties level = GameManager.Instance.LevelProperties;

        // The timer starts at 3:00, the 180 seconds used in the points formula below.
        Assert.Equal("3:00", _timer.text);
        Collider player = GameManager.Instance.Player.collider;
        // A collider that is not the player's must not count as a pickup.
        _scarabs[0].SendMessage("OnTriggerEnter", new GameObject("Rock", typeof(BoxCollider)).collider);
        Assert.Equal(0, level.ScarabsCollected);
        foreach (GameObject scarab in _scarabs)
        {
            scarab.SendMessage("OnTriggerEnter", player);
        }
        // Touching an already collected scarab again leaves the count at 33, one per scarab
        // object.
        _scarabs[0].SendMessage("OnTriggerEnter", player);
        Assert.Equal(33, level.ScarabsCollected);
        Assert.False(_scarabs[0].activeSelf);
        Assert.Equal("33", _scarabMeter.GetComponentInChildren<UILabel>().text);
        // With 33 collected the meter shows the label "33" and the atlas frame Frame06.
        Assert.Equal("Frame06", _scarabMeter.spriteName);
        // Waits until two seconds have run off the timer so TimeElapsed is above zero when the
        // level ends.
        Assert.True(Host.RunUntil(() => _timer.text == "2:58", 200));

        _endPlatform.SendMessage("OnTriggerEnter", GameManager.Instance.Player.collider);
        Assert.True(level.IsLevelCompleted);
        // A second player trigger on the end platform after completion must not log the "GA Design
        // event" text again.
        Assert.DoesNotContain("GA Design event", Log(() => _endPlatform.SendMessage("OnTriggerEnter", GameManager.Instance.Player.collider)));
        // Points are 100 per scarab plus 10 per second left of 180; with 2 seconds elapsed, 3300 +
        // 178 * 10 = 5080.
        Assert.Equal(33 * 100 + (180 - level.TimeElapsed) * 10, level.TotalPoints);

        UIEndLevelHandler screen = null;
        // The end screen is created later and fills its highscore label last, so the wait checks
        // both, with a larger step limit than elsewhere.
        Assert.True(Host.RunUntil(() => (screen = Object.FindObjectOfType<UIEndLevelHandler>()) != null
            && screen._highscore.GetComponent<UILabel>().text != "", 1500));
        Assert.Equal(level.TotalPoints.ToString(), screen._score.text);
        Assert.Equal(level.TotalPoints.ToString(), screen._highscore.GetComponent<UILabel>().text);
        Assert.Equal("33/50", screen._scarabs.text);
        // Two stars: the right pyramid fully shown and the middle one still transparent, matching
        // the TwoStars recorded below.
        Assert.Equal(1f, screen._pyramidRight.alpha);
        Assert.Equal(0f, screen._pyramidMiddle.alpha);
        Assert.True(DataManager.Instance.Worlds.IsLevelUnlocked(Temple(LevelSequence.Levels.LevelFour)));
        Assert.Equal(scarabs + 33, DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab));
        Assert.Equal(level.TotalPoints, DataManager.Instance.Worlds.GetHighscore(levelThree));
        Assert.Equal(WorldsDataManager.LevelStars.TwoStars, DataManager.Instance.Worlds.GetStars(levelThree));

        // Counter preset to 2; finishing LevelFour must leave it at 2.
        DataManager.Instance.GameSettings.Set("AchievementFamiliarFaceCount", 2);
        EnterLevel(LevelSequence.Levels.LevelFour);
        _endPlatform.SendMessage("OnTriggerEnter", GameManager.Instance.Player.collider);
        Assert.Equal(2, DataManager.Instance.GameSettings.Get("AchievementFamiliarFaceCount", 0));
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void NextAndPreviousLevelsCrossAWorldsEnd()
    {
        LevelSequence sequence = GameManager.Instance.LevelSequence;

        sequence.LoadLevel(Temple(LevelSequence.Levels.LevelThree));
        Assert.Equal("Temple_LevelFour", sequence.NextLevel.ToString());
        sequence.LoadLevel(Temple(LevelSequence.Levels.LevelFifteen));
        // The level after LevelFifteen is the Temple hub, not the next world's first level.
        Assert.Equal("Temple_HubWorld", sequence.NextLevel.ToString());

        LevelSequence.WorldLevel rockyOne = new LevelSequence.WorldLevel(LevelSequence.Worlds.RockyCaves, LevelSequence.Levels.LevelOne);
        Assert.Equal("Temple_LevelTwo", sequence.GetPreviousLevel(Temple(LevelSequence.Levels.LevelThree)).ToString());
        // Previous of RockyCaves LevelOne is that world's None entry, and previous of that is
        // Temple LevelFifteen, so stepping back crosses into the earlier world.
        Assert.Equal("RockyCaves_None", sequence.GetPreviousLevel(rockyOne).ToString());
        Assert.Equal("Temple_LevelFifteen", sequence.GetPreviousLevel(sequence.GetPreviousLevel(rockyOne)).ToString());
    }

    [Fact]
    public void PausingStopsGameTimeAndUnpausingRestoresThePreviousTimeScale()
    {
        PauseGame pause = GameManager.Instance.PauseGame;
        List<string> events = new List<string>();
        pause.OnPaused += showMarker => events.Add("paused " + showMarker);
        pause.OnUnPaused += () => events.Add("unpaused");
        // A scale other than 1 lets the test tell a restore from a reset to 1.
        Time.timeScale = 0.5f;

        // Pausing twice raises OnPaused twice, once per marker flag, yet one Unpause is enough and
        // brings back 0.5.
        pause.Pause(true);
        pause.Pause(false);
        float gameTime = Time.time;
        // Game time must not advance over 10 host steps while paused.
        Host.Step(10);
        Assert.Equal(gameTime, Time.time);
        Assert.True(pause.IsPaused);

        pause.Unpause();
        Assert.Equal(0.5f, Time.timeScale);
        Assert.False(pause.IsPaused);
        Assert.Equal(new[] { "paused True", "paused False", "unpaused" }, events);
    }

    private static LevelSequence.WorldLevel Temple(LevelSequence.Levels level)
    {
        return new LevelSequence.WorldLevel(LevelSequence.Worlds.Temple, level);
    }

    /// <summary>
    /// Loads a Temple level, waits up to 200 for the start button, presses it and waits up to 10
    /// for the level scene; either wait running out fails the calling test.
    /// </summary>
    private void EnterLevel(LevelSequence.Levels level)
    {
        GameManager.Instance.LevelSequence.LoadLevel(Temple(level));
        UILoadingScreenHandler loading = Object.FindObjectOfType<UILoadingScreenHandler>();
        Assert.True(Host.RunUntil(() => loading._startLevelButton.activeSelf, 200));
        loading.ShowNextLevel();
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == Temple(level).ToString(), 10));
    }

    /// <summary>
    /// Registered scene builder: records the name, gives every scene a UI root holding the shared
    /// loading and end-level prefabs and a fresh Store prefab, and for Temple_ scenes adds
    /// LevelProperties before running _levelContent.
    /// </summary>
    private void BuildScene(string levelName)
    {
        _scenesBuilt.Add(levelName);
        UIController ui = NewUIRoot();
        ui._loadingScreenPrefab = _loadingScreenPrefab;
        ui._endLevelPrefab = _endLevelPrefab;
        ui._storePrefab = Host.NewPrefab("Store");
        // The root is activated only after its prefab fields are set, so components starting on
        // activation see them.
        ui.gameObject.SetActive(true);
        if (levelName.StartsWith("Temple_"))
        {
            new GameObject("Level").AddComponent<LevelProperties>();
            if (_levelContent != null)
            {
                _levelContent();
            }
        }
    }

    /// <summary>
    /// Builds the pause HUD: a powerup button and a hidden, disabled button listed for both pause
    /// and resume, a level-name label, pause and resume buttons wired to each other, and a pause
    /// bar, all sharing one click sound.
    /// </summary>
    private void BuildPauseHud()
    {
        SoundEffectManager click = new GameObject("Click").AddComponent<SoundEffectManager>();
        _powerupButton = new GameObject("Powerup").AddComponent<UIButton>();
        _hiddenButton = new GameObject("Hidden").AddComponent<UIButton>();
        Add<UISprite>(_hiddenButton.gameObject, "Sprite").alpha = 0f;
        _hiddenButton.gameObject.AddComponent<TweenAlpha>().enabled = false;
        _hiddenButton.isEnabled = false;
        List<UIButton> buttons = new List<UIButton> { _powerupButton, _hiddenButton };
        _levelNames = new GameObject("LevelNames").AddComponent<UILabel>();

        _pauseButton = new GameObject("Pause");
        _resumeButton = new GameObject("Resume");
        // Both start inactive so their components are wired before Unity runs Awake and OnEnable
        // on activation; only the pause button is then activated, leaving the resume button
        // hidden.
        _pauseButton.SetActive(false);
        _resumeButton.SetActive(false);
        PauseButton pause = _pauseButton.AddComponent<PauseButton>();
        pause._resumeButton = _resumeButton;
        pause._disabledButtons = buttons;
        pause._worldLevelText = _levelNames;
        pause._buttonClickSound = click;
        ResumeButton resume = _resumeButton.AddComponent<ResumeButton>();
        resume._pauseButton = _pauseButton;
        resume._disabledButtons = buttons;
        resume._buttonClickSound = click;
        _pauseButton.SetActive(true);

        GameObject bar = new GameObject("PauseBar");
        // Same order as the buttons: deactivate, wire the click sound, then activate.
        bar.SetActive(false);
        _pauseBar = bar.AddComponent<PauseBarUI>();
        _pauseBar._buttonClickSound = click;
        bar.SetActive(true);
    }

    /// <summary>
    /// Builds a level that can be finished: a tagged LevelAreas object with tap and pan gestures, a
    /// tagged Player, an EndPlatform with its named children, 33 scarabs, and the scarab meter and
    /// hourglass HUD.
    /// </summary>
    private void BuildFinishableLevel()
    {
        GameObject areas = new GameObject("LevelAreas");
        areas.tag = "LevelAreas";
        areas.AddComponent<TapGesture>();
        areas.AddComponent<PanGesture>();
        GameObject player = new GameObject("Player");
        // The player stays inactive while its tag, physics and controllers are added, then all
        // activate together.
        player.SetActive(false);
        player.tag = "Player";
        player.AddComponent<Rigidbody>();
        player.AddComponent<CapsuleCollider>();
        player.AddComponent<PanGesture>();
        player.AddComponent<BandageManager>();
        player.AddComponent<ShowPlayer>();
        player.AddComponent<ActionManager>();
        player.SetActive(true);

        _endPlatform = new GameObject("EndPlatform");
        _endPlatform.SetActive(false);
        // The end point sits one unit along x from the platform origin.
        Child(_endPlatform, "EndPoint").transform.position = new Vector3(1f, 0f, 0f);
        Add<Light>(_endPlatform, "Light");
        foreach (string effect in new[] { "EndEffectSmoke", "EndEffectGlitters", "FinishEffectGlitters", "FinishEffectSmoke" })
        {
            Add<ParticleSystem>(_endPlatform, effect);
        }
        _endPlatform.AddComponent<SoundEffectManager>();
        // Marked activated before the object is enabled; the test's first player trigger is
        // expected to complete the level.
        _endPlatform.AddComponent<EndPlatform>()._isActivated = true;
        _endPlatform.SetActive(true);

        for (int i = 0; i < 33; i++)
        {
            // Each scarab gets a sphere collider and a Scarab component at creation and is active
            // at once.
            _scarabs.Add(new GameObject("Scarab", typeof(SphereCollider), typeof(Scarab)));
        }

        // SteppedSprite returns the object inactive; it is activated only after its label and
        // controller are added.
        _scarabMeter = SteppedSprite("ScarabMeter");
        Add<UILabel>(_scarabMeter.gameObject, "Count");
        _scarabMeter.gameObject.AddComponent<UIScarabController>();
        _scarabMeter.gameObject.SetActive(true);

        UISprite hourGlass = SteppedSprite("HourGlass");
        hourGlass.gameObject.AddComponent<TweenScale>();
        _timer = Add<UILabel>(hourGlass.gameObject, "Time");
        hourGlass.gameObject.AddComponent<HourGlassController>();
        hourGlass.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns an inactive sprite on the shared atlas with a stepped animation; the caller must
    /// activate the object.
    /// </summary>
    private UISprite SteppedSprite(string name)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        UISprite sprite = gameObject.AddComponent<UISprite>();
        sprite.atlas = _atlas;
        gameObject.AddComponent<UISpriteSteppedAnimation>();
        return sprite;
    }

    /// <summary>
    /// Hint range limited to the Temple world.
    /// </summary>
    private static UILoadingScreenHandler.Hints Hint(LevelSequence.Levels from, LevelSequence.Levels to, string text)
    {
        return new UILoadingScreenHandler.Hints
        {
            fromWorld = LevelSequence.Worlds.Temple, fromLevel = from,
            toWorld = LevelSequence.Worlds.Temple, toLevel = to, hint = text
        };
    }

    /// <summary>
    /// Builds the end-level prefab and gives the UIEndLevelHandler on its Buttons child references
    /// to each piece: time, scarabs, score, highscore with tweens and sparkles, three pyramids and
    /// the stepped scarab animation on the shared atlas.
    /// </summary>
    private GameObject EndLevelPrefab()
    {
        GameObject prefab = Host.NewPrefab("EndLevel");
        GameObject timeSprite = Child(prefab, "TimeSprite");
        timeSprite.AddComponent<UISprite>();
        timeSprite.AddComponent<UISpriteAnimation>();
        UILabel score = Add<UILabel>(prefab, "Score");
        score.gameObject.AddComponent<SoundEffectManager>();
        UILabel highscore = Add<UILabel>(prefab, "Highscore");
        // Tweens are added disabled so they do not run on their own.
        highscore.gameObject.AddComponent<TweenScale>().enabled = false;
        highscore.gameObject.AddComponent<TweenColor>().enabled = false;
        highscore.gameObject.AddComponent<SoundEffectManager>();
        Add<ParticleSystem>(highscore.gameObject, "Sparkles");
        UISprite scarabSprite = Add<UISprite>(prefab, "ScarabAnimation");
        scarabSprite.atlas = _atlas;

        UILabel time = Add<UILabel>(timeSprite, "Time");
        UILabel scarabs = Add<UILabel>(prefab, "Scarabs");
        UISprite left = Pyramid(prefab, "PyramidLeft");
        UISprite right = Pyramid(prefab, "PyramidRight");
        UISprite middle = Pyramid(prefab, "PyramidMiddle");

        UIEndLevelHandler handler = Add<UIEndLevelHandler>(prefab, "Buttons");
        handler._time = time;
        handler._scarabs = scarabs;
        handler._score = score;
        handler._pyramidLeft = left;
        handler._pyramidRight = right;
        handler._pyramidMiddle = middle;
        handler._highscore = highscore.gameObject;
        handler._scarabAnimation = scarabSprite.gameObject.AddComponent<UISpriteSteppedAnimation>();
        return prefab;
    }

    /// <summary>
    /// Each pyramid starts fully transparent with a disabled fade from 0; the test reads alpha 1
    /// for an earned pyramid and 0 for one not earned.
    /// </summary>
    private static UISprite Pyramid(GameObject screen, string name)
    {
        UISprite pyramid = Add<UISprite>(screen, name);
        pyramid.alpha = 0f;
        TweenAlpha fade = pyramid.gameObject.AddComponent<TweenAlpha>();
        fade.from = 0f;
        fade.enabled = false;
        pyramid.gameObject.AddComponent<TweenScale>().enabled = false;
        pyramid.gameObject.AddComponent<SoundEffectManager>();
        Add<ParticleSystem>(pyramid.gameObject, "Sparkles");
        return pyramid;
    }
}
