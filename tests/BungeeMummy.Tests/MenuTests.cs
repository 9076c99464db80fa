/*
 * Exercises the main menu through a scene builder that adds hand-built menu objects to each scene
 * Program.BuildScene makes: world map, Temple level map, scarab total, backdrop loader and
 * dialogs. BootToMainMenu must run first; it loads the Loader scene and waits for MainMenu.
 * BuildMainMenu reruns on every MainMenu load, so the fields point at the latest menu. Tests
 * change progress and scarabs through DataManager, click with SendMessage("OnClick"), and read
 * results from labels, locks, price holders, dialog body text and the files LocalDataHandler
 * writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Worlds = LevelSequence.Worlds;
using Levels = LevelSequence.Levels;

public class MenuTests : GameTest
{
    private MainMenuUI _menu;
    private GameObject _worldMap;
    private GameObject _levelMap;
    private UILabel _totalScarabs;
    /// <summary>
    /// Lookups from world or level to its selector, emptied and refilled by BuildMainMenu.
    /// </summary>
    private readonly Dictionary<Worlds, WorldSelect> _worlds = new Dictionary<Worlds, WorldSelect>();
    private readonly Dictionary<Levels, LevelSelect> _levels = new Dictionary<Levels, LevelSelect>();

    [Fact]
    public void MainMenuHidesTheWorldMapOnFirstLoadAndRefreshesScarabsWhenItCloses()
    {
        BootToMainMenu();

        Assert.False(_worldMap.activeSelf);
        Assert.True(IsLive("Temple(Clone)"));
        // On first load the world map is hidden, the Temple backdrop is live and the total shows 0
        // scarabs.
        Assert.Equal("0", _totalScarabs.text);

        _menu.ShowWorldMap();
        Assert.True(_worldMap.activeSelf);
        // The gain is made while the map is open; the total label shows 120 only after
        // HideWorldMap.
        DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, 120);
        _menu.HideWorldMap();

        Assert.False(_worldMap.activeSelf);
        Assert.Equal("120", _totalScarabs.text);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void WorldMapIsShownWhenComingBackFromALevel()
    {
        BootToMainMenu();
        _menu.ShowWorldMap();
        _worlds[Worlds.Temple].gameObject.SendMessage("OnClick");
        _levels[Levels.LevelOne].gameObject.SendMessage("OnClick");
        UILoadingScreenHandler loading = UnityEngine.Object.FindObjectOfType<UILoadingScreenHandler>();
        Assert.True(Host.RunUntil(() => loading._startLevelButton.activeSelf, 200));
        loading.ShowNextLevel();
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "Temple_LevelOne", 50));

        // ReturnToWorldMap runs in the level scene; MainMenu is then rebuilt, so _worldMap refers
        // to the new map, which must open already shown.
        UnityEngine.Object.FindObjectOfType<PauseBarUI>().ReturnToWorldMap();
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "MainMenu", 200));

        Assert.True(_worldMap.activeSelf);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void MenuButtonsOpenTheirScreensAndAchievementsNeedGoogleSignIn()
    {
        BootToMainMenu();
        Transform ui = UnityEngine.Object.FindObjectOfType<UIController>().transform;

        _menu.ShowSettings();
        _menu.ShowStore();
        // Settings and Store open as clones under the UI root; the leaderboard opens only a notice
        // dialog, which PressOk closes before the next check.
        _menu.ShowLeaderboard();
        Assert.NotNull(ui.Find("Settings(Clone)"));
        Assert.NotNull(ui.Find("Store(Clone)"));
        Assert.Equal(new[] { "The leaderboard is currently under construction." }, OpenDialogs());
        PressOk();

        _menu.ShowAchievements();
        // Without Google sign-in no achievements screen opens, only a login dialog.
        Assert.Null(ui.Find("Achievements(Clone)"));
        Assert.Contains("Please log in to access the achievements.", OpenDialogs());

        SignInManager.Instance.GoogleGameService.SignIn(null, null);
        _menu.ShowAchievements();
        Assert.NotNull(ui.Find("Achievements(Clone)"));
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void FacebookShareSignsInThenOpensTheFriendSelector()
    {
        BootToMainMenu();
        // Two friend ids are preselected, so the request log names 2 friends.
        FB.SelectFriends("200", "300");
        string log = Log(() =>
        {
            _menu.SocialShare();
            // One host step lets the share finish; afterwards the activity indicator must be gone.
            Host.Step();
        });

        Assert.True(FB.IsLoggedIn);
        Assert.Contains("Facebook app request sent to 2 friends.", log);
        Assert.False(IsLive("ActivityIndicator(Clone)"));
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void BackdropShowsTheNewestUnlockedWorld()
    {
        BootToMainMenu();
        DataManager.Instance.Worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(Worlds.RockyCaves, Levels.None));
        DataManager.Instance.Worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(Worlds.IceCaves, Levels.None));

        // A second loader, built after both unlocks, must show IceCaves rather than RockyCaves.
        NewBackdropLoader();

        Assert.True(IsLive("IceCaves(Clone)"));
        Assert.False(IsLive("RockyCaves(Clone)"));
    }

    [Fact]
    public void UnlockingAWorldSpends200ScarabsRecordsItAndRefreshesTheMenu()
    {
        BootToMainMenu();
        // Unlocking LevelFifteen makes RockyCaves purchasable; 250 scarabs minus the 200 price
        // leaves the 50 checked below.
        DataManager.Instance.Worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(Worlds.Temple, Levels.LevelFifteen));
        DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, 250);
        _menu.ShowWorldMap();
        WorldSelect rocky = _worlds[Worlds.RockyCaves];
        UISprite rockyShow = _worldMap.transform.Find("RockyCavesShow").GetComponent<UISprite>();
        // A locked world's preview is tinted grey at 0.43.
        Assert.Equal(new Color(0.43f, 0.43f, 0.43f), rockyShow.color);

        rocky.gameObject.SendMessage("OnClick");
        // The first dialog states the price; PressOk confirms the purchase.
        Assert.Equal(new[] { "200 scarabs are required to unlock this world." }, OpenDialogs());
        PressOk();

        Assert.Equal(50, DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab));
        Assert.True(DataManager.Instance.Worlds.IsLevelUnlocked(new LevelSequence.WorldLevel(Worlds.RockyCaves, Levels.LevelOne)));
        Assert.True(rocky._label.gameObject.activeSelf);
        Assert.False(rocky._lock.gameObject.activeSelf);
        // One more step is needed before the backdrop swaps from Temple to RockyCaves.
        Host.Step();
        Assert.True(IsLive("RockyCaves(Clone)"));
        Assert.False(IsLive("Temple(Clone)"));
        // The spend is written to SCARTRANDATA.settings as a single 200 scarab record, and the
        // world's None entry to WORLDSDATA.settings.
        ScarabTransactionsDataManager.ScarabTransactionData saved =
            Assert.Single(new LocalDataHandler("SCARTRANDATA.settings").LoadFile<ScarabTransactionsDataManager.ScarabTransactionData[]>());
        Assert.Equal(200, saved.ScarabAmount);
        Assert.Equal("Unlocking new world RockyCaves", saved.Reason);
        Assert.Contains(new LocalDataHandler("WORLDSDATA.settings").LoadFile<WorldsDataManager.WorldLevelData[]>(),
            level => level.World == Worlds.RockyCaves && level.Level == Levels.None);

        _menu.HideWorldMap();
        // The preview's tint is refreshed only when the map is shown again.
        _menu.ShowWorldMap();
        Assert.Equal(new Color(1f, 1f, 1f), rockyShow.color);
        Assert.Equal("50", _totalScarabs.text);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void TempleIsAlwaysOpenLaterWorldsAreLockedUntilTheLastLevelBeforeThemAndUnavailableOnesComeSoon()
    {
        BootToMainMenu();
        _menu.ShowWorldMap();

        WorldSelect temple = _worlds[Worlds.Temple];
        WorldSelect rocky = _worlds[Worlds.RockyCaves];
        Assert.True(temple.GetComponent<UIButton>().isEnabled);
        Assert.False(temple._lock.gameObject.activeSelf);
        // RockyCaves stays disabled with its label hidden and lock shown until Temple LevelFifteen
        // is unlocked.
        Assert.False(rocky.GetComponent<UIButton>().isEnabled);
        Assert.False(rocky._label.gameObject.activeSelf);
        Assert.True(rocky._lock.gameObject.activeSelf);

        // Clicking the disabled RockyCaves button adds no dialog; only the unavailable WaterCaves
        // shows "Coming Soon".
        rocky.gameObject.SendMessage("OnClick");
        _worlds[Worlds.WaterCaves].gameObject.SendMessage("OnClick");
        Assert.Equal(new[] { "Coming Soon" }, OpenDialogs());

        DataManager.Instance.Worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(Worlds.Temple, Levels.LevelFifteen));
        _menu.HideWorldMap();
        _menu.ShowWorldMap();
        Assert.True(rocky.GetComponent<UIButton>().isEnabled);
        Assert.True(rocky._label.gameObject.activeSelf);
        // Once purchasable the button is enabled with label and lock both shown; the lock stays
        // until the world is bought.
        Assert.True(rocky._lock.gameObject.activeSelf);

        temple.gameObject.SendMessage("OnClick");
        Assert.True(_levelMap.activeSelf);
        // Opening Temple shows the level map and brings the world map's alpha tween to 0; Back
        // closes the level map.
        Assert.Equal(0f, _worldMap.GetComponent<TweenAlpha>().value);
        _levelMap.transform.Find("Back").gameObject.SendMessage("OnClick");
        Assert.False(_levelMap.activeSelf);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void TooFewScarabsForAWorldShowsTheDialogAndSpendsNothing()
    {
        BootToMainMenu();
        DataManager.Instance.Worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(Worlds.Temple, Levels.LevelFifteen));
        // One below the 200 price: after the confirm dialog comes a refusal and nothing changes.
        DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, 199);
        _menu.ShowWorldMap();

        _worlds[Worlds.RockyCaves].gameObject.SendMessage("OnClick");
        PressOk();

        Assert.Equal(new[] { "You do not have enough scarabs to unlock this world." }, OpenDialogs());
        Assert.Equal(199, DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab));
        Assert.False(DataManager.Instance.Worlds.IsWorldUnlocked(Worlds.RockyCaves));
        Assert.True(IsLive("Temple(Clone)"));
    }

    [Fact]
    public void BuyingALevelSpendsScarabsRefreshesTheNextButtonAndTheOpenLevelLoads()
    {
        BootToMainMenu();
        DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, 100);
        _menu.ShowWorldMap();
        _worlds[Worlds.Temple].gameObject.SendMessage("OnClick");
        LevelSelect two = _levels[Levels.LevelTwo];
        LevelSelect three = _levels[Levels.LevelThree];
        // Only the next locked level shows a price, so level three's is hidden before level two is
        // bought.
        Assert.False(three._scarab.activeSelf);

        two.gameObject.SendMessage("OnClick");
        Assert.Equal(new[] { "Do you want to unlock Level 2 for 20 scarabs?" }, OpenDialogs());
        PressOk();

        Assert.Equal(80, DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab));
        Assert.True(two._levelLabel.activeSelf);
        Assert.False(two._lock.gameObject.activeSelf);
        Assert.False(two._scarab.activeSelf);
        Assert.True(three._scarab.activeSelf);
        // After Level 2 is bought for 20, Level 3 becomes the next locked level and shows 30.
        Assert.Equal("30", three._scarab.GetComponentInChildren<UILabel>().text);
        Assert.Equal("Unlocked Temple_LevelTwo for 20 scarabs.",
            Assert.Single(new LocalDataHandler("SCARTRANDATA.settings").LoadFile<ScarabTransactionsDataManager.ScarabTransactionData[]>()).Reason);

        two.gameObject.SendMessage("OnClick");
        // Clicking a bought level starts loading it; the loading screen shows the Temple hint from
        // BuildUi.
        Host.Step();

        Assert.Equal("Temple_LevelTwo", GameManager.Instance.LevelSequence.CurrentLevel.ToString());
        Assert.Equal("Swing on!", UnityEngine.Object.FindObjectOfType<UILoadingScreenHandler>()._hintText.text);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void ALevelOutsideTheTempleShowsAndAsksForThePriceItTakes()
    {
        BootToMainMenu();
        DataManager.Instance.Worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(Worlds.RockyCaves, Levels.LevelOne));
        DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, 200);
        // An extra button added after boot to the current level map, switched to RockyCaves, where
        // Level 2 is priced at 170.
        LevelSelect rockyTwo = NewLevelButton(Levels.LevelTwo);
        rockyTwo._world = Worlds.RockyCaves;
        _menu.ShowWorldMap();
        _worlds[Worlds.Temple].gameObject.SendMessage("OnClick");
        Assert.Equal("170", rockyTwo._scarab.GetComponentInChildren<UILabel>().text);

        rockyTwo.gameObject.SendMessage("OnClick");
        Assert.Equal(new[] { "Do you want to unlock Level 2 for 170 scarabs?" }, OpenDialogs());
        PressOk();
        // 200 - 170 leaves 30.
        Assert.Equal(30, DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab));
    }

    [Fact]
    public void LevelButtonsShowStarsAsPyramidsAndOnlyTheNextLockedLevelItsPrice()
    {
        BootToMainMenu();
        LevelSequence.WorldLevel levelOne = new LevelSequence.WorldLevel(Worlds.Temple, Levels.LevelOne);
        DataManager.Instance.Worlds.UnlockWorldLevel(levelOne);
        // Two stars light the left and right pyramids white and leave the middle one dimmed.
        DataManager.Instance.Worlds.UpdateStars(levelOne, WorldsDataManager.LevelStars.TwoStars);
        _menu.ShowWorldMap();
        _worlds[Worlds.Temple].gameObject.SendMessage("OnClick");

        LevelSelect one = _levels[Levels.LevelOne];
        Color on = new Color(1f, 1f, 1f);
        Assert.Equal(on, one._pyramidLeft.color);
        Assert.Equal(on, one._pyramidRight.color);
        Assert.NotEqual(on, one._pyramidMiddle.color);
        Assert.False(one._lock.gameObject.activeSelf);

        LevelSelect two = _levels[Levels.LevelTwo];
        Assert.True(two._lock.gameObject.activeSelf);
        Assert.False(two._levelLabel.activeSelf);
        Assert.Equal("20", two._scarab.GetComponentInChildren<UILabel>().text);
        LevelSelect three = _levels[Levels.LevelThree];
        Assert.True(three._lock.gameObject.activeSelf);
        Assert.False(three._scarab.activeSelf);

        // A locked level that is not the next one opens no dialog when clicked.
        three.gameObject.SendMessage("OnClick");
        Assert.Empty(OpenDialogs());
    }

    [Fact]
    public void TooFewScarabsForALevelSaysHowManyMoreAreNeeded()
    {
        BootToMainMenu();
        // 5 scarabs against a 20 price leaves 15 more needed; nothing is spent or unlocked.
        DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, 5);
        _menu.ShowWorldMap();
        _worlds[Worlds.Temple].gameObject.SendMessage("OnClick");

        _levels[Levels.LevelTwo].gameObject.SendMessage("OnClick");
        PressOk();

        Assert.Equal(new[] { "You need 15 Scarabs more to unlock the level." }, OpenDialogs());
        Assert.Equal(5, DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab));
        Assert.False(DataManager.Instance.Worlds.IsLevelUnlocked(new LevelSequence.WorldLevel(Worlds.Temple, Levels.LevelTwo)));
    }

    [Fact]
    public void BuyingLevelFifteenMakesTheNextWorldUnlockable()
    {
        BootToMainMenu();
        // With LevelFourteen unlocked, LevelFifteen is next; its price uses all 150 scarabs, and
        // buying it makes RockyCaves purchasable at once.
        DataManager.Instance.Worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(Worlds.Temple, Levels.LevelFourteen));
        DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, 150);
        _menu.ShowWorldMap();
        _worlds[Worlds.Temple].gameObject.SendMessage("OnClick");
        WorldSelect rocky = _worlds[Worlds.RockyCaves];
        Assert.False(rocky.GetComponent<UIButton>().isEnabled);

        _levels[Levels.LevelFifteen].gameObject.SendMessage("OnClick");
        PressOk();

        Assert.Equal(0, DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab));
        Assert.True(rocky.GetComponent<UIButton>().isEnabled);
        Assert.True(rocky._label.gameObject.activeSelf);
        Assert.True(rocky._lock.gameObject.activeSelf);
    }

    private void BootToMainMenu()
    {
        // Each loaded scene is built by Program.BuildScene first; MainMenu then gets the menu, and
        // Temple_ levels get a UI root and a pause bar wired before activation.
        Host.SceneBuilder = name =>
        {
            Program.BuildScene(name);
            if (name == "MainMenu")
            {
                BuildMainMenu();
            }
            else if (name.StartsWith("Temple_"))
            {
                BuildUi();
                GameObject pauseBar = new GameObject("PauseBar");
                pauseBar.SetActive(false);
                pauseBar.AddComponent<PauseBarUI>()._buttonClickSound = ClickSound(pauseBar);
                pauseBar.SetActive(true);
            }
        };
        // Starts from the Loader scene and waits up to 500 for the game to reach MainMenu.
        Application.LoadLevel("Loader");
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "MainMenu", 500));
    }

    /// <summary>
    /// Builds the menu on each MainMenu load: UI root, backdrop, inactive world map and Temple
    /// level map with alpha tweens, three world buttons, a RockyCaves preview, four level buttons
    /// with a Back button, the scarab total, and MainMenuUI activated last.
    /// </summary>
    private void BuildMainMenu()
    {
        BuildUi();
        NewBackdropLoader();
        // Cleared so the lookups hold no buttons from a previous MainMenu scene.
        _worlds.Clear();
        _levels.Clear();

        _worldMap = new GameObject("WorldMap");
        _worldMap.SetActive(false);
        TweenAlpha worldMapAlpha = NewTween(_worldMap, 1f, 0f);
        _levelMap = new GameObject("TempleLevels");
        _levelMap.SetActive(false);
        TweenAlpha levelMapAlpha = NewTween(_levelMap, 0f, 1f);
        foreach (Worlds world in new[] { Worlds.Temple, Worlds.RockyCaves, Worlds.WaterCaves })
        {
            GameObject button = Child(_worldMap, world.ToString());
            Child(button, "Label").AddComponent<UILabel>();
            Child(button, "Lock").AddComponent<UISprite>();
            button.AddComponent<UIButton>();
            ClickSound(button);
            WorldSelect select = button.AddComponent<WorldSelect>();
            select._world = world;
            // WaterCaves is the one world marked unavailable.
            select._available = world != Worlds.WaterCaves;
            // Passing true includes inactive children; index 0 is expected to be the Label or Lock
            // child created above.
            select._label = button.GetComponentsInChildren<UILabel>(true)[0];
            select._lock = button.GetComponentsInChildren<UISprite>(true)[0];
            select._tweenWorldMapAlpha = worldMapAlpha;
            select._tweenInnerMapAlpha = levelMapAlpha;
            _worlds[world] = select;
        }
        GameObject show = Child(_worldMap, "RockyCavesShow");
        show.AddComponent<UISprite>();
        show.AddComponent<WorldShow>()._world = Worlds.RockyCaves;

        // Four Temple levels, enough for the price, star and world-end checks.
        foreach (Levels level in new[] { Levels.LevelOne, Levels.LevelTwo, Levels.LevelThree, Levels.LevelFifteen })
        {
            _levels[level] = NewLevelButton(level);
        }
        GameObject back = Child(_levelMap, "Back");
        back.AddComponent<LevelSelectBackButton>()._buttonClickSound = ClickSound(back);

        GameObject scarabs = new GameObject("TotalScarabs");
        scarabs.SetActive(false);
        _totalScarabs = scarabs.AddComponent<UILabel>();
        scarabs.AddComponent<TotalScarabsUI>();
        scarabs.SetActive(true);

        GameObject menu = new GameObject("MainMenuUI");
        menu.SetActive(false);
        _menu = menu.AddComponent<MainMenuUI>();
        _menu._worldMap = _worldMap;
        _menu._buttonClick = ClickSound(menu);
        menu.SetActive(true);
    }

    /// <summary>
    /// Creates a level button under the current level map with a hidden Scarab price holder, glow
    /// tween, pyramids, label and lock; it defaults to the Temple world and the caller may change
    /// _world.
    /// </summary>
    private LevelSelect NewLevelButton(Levels level)
    {
        GameObject button = Child(_levelMap, level.ToString());
        Child(button, "Glow").AddComponent<TweenColor>();
        GameObject scarab = Child(button, "Scarab");
        scarab.SetActive(false);
        Child(scarab, "Price").AddComponent<UILabel>();
        button.AddComponent<UIButton>();
        LevelSelect select = button.AddComponent<LevelSelect>();
        select._world = Worlds.Temple;
        select._level = level;
        select._pyramidLeft = Child(button, "PyramidLeft").AddComponent<UISprite>();
        select._pyramidMiddle = Child(button, "PyramidMiddle").AddComponent<UISprite>();
        select._pyramidRight = Child(button, "PyramidRight").AddComponent<UISprite>();
        select._levelLabel = Child(button, "Label");
        select._lock = Child(button, "Lock").AddComponent<UISprite>();
        select._scarab = scarab;
        return select;
    }

    private static void BuildUi()
    {
        UIController controller = NewUIRoot();
        controller._loadingScreenPrefab = LoadingScreenPrefab(
            new UILoadingScreenHandler.Hints { fromWorld = Worlds.Temple, fromLevel = Levels.None, toWorld = Worlds.Temple, toLevel = Levels.HubWorld, hint = "Swing on!" });
        controller._storePrefab = Host.NewPrefab("Store");
        controller._achievementsPrefab = Host.NewPrefab("Achievements");
        controller.gameObject.SetActive(true);
    }

    private static void NewBackdropLoader()
    {
        GameObject backdrop = new GameObject("Backdrop");
        backdrop.SetActive(false);
        // Created inactive and activated only after all six world prefabs are set.
        MainMenuPrefabLoader loader = backdrop.AddComponent<MainMenuPrefabLoader>();
        loader._temple = Host.NewPrefab("Temple");
        loader._rockyCave = Host.NewPrefab("RockyCaves");
        loader._UnderwaterCave = Host.NewPrefab("WaterCaves");
        loader._cityOfTheDead = Host.NewPrefab("CityOfTheDead");
        loader._iceCaves = Host.NewPrefab("IceCaves");
        loader._snowCity = Host.NewPrefab("SnowyCity");
        backdrop.SetActive(true);
    }

    private static TweenAlpha NewTween(GameObject target, float from, float to)
    {
        TweenAlpha tween = target.AddComponent<TweenAlpha>();
        tween.from = from;
        tween.to = to;
        // Left disabled so the tween does not run until something enables it.
        tween.enabled = false;
        return tween;
    }

    private static bool IsLive(string name)
    {
        // FindObjectsOfType returns only active objects, so this checks that an active object with
        // exactly this name exists.
        return UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == name);
    }

    /// <summary>
    /// Returns the body texts of open dialogs, skipping any dialog without a BodyText label.
    /// </summary>
    private static string[] OpenDialogs()
    {
        return UnityEngine.Object.FindObjectsOfType<UIDialogBoxHandler>()
            .Select(dialog => dialog.GetComponentsInChildren<UILabel>().FirstOrDefault(label => label.name == "BodyText"))
            .Where(body => body != null)
            .Select(body => body.text)
            .ToArray();
    }

    private static void PressOk()
    {
        // Presses OK on the last dialog with a BodyText label in FindObjectsOfType's order; Last
        // throws if there is none.
        UIDialogBoxHandler open = UnityEngine.Object.FindObjectsOfType<UIDialogBoxHandler>()
            .Last(dialog => dialog.GetComponentsInChildren<UILabel>().Any(label => label.name == "BodyText"));
        open.OnOkButtonPress();
    }
}
