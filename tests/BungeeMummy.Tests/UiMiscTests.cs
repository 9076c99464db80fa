/*
 * Exercises the menus, dialogs, tutorials, HUD, adverts, Android back handling and debug screens.
 * Each piece is built on a bare scene and driven through direct calls, sent Unity messages, and
 * the host's fake keys, pressed buttons and typed text. The tests then check the resulting
 * objects, labels, pause state and saved settings. NewUI ensures a GameManager exists and sets up
 * a UI root with a tutorial prefab. The other private helpers fabricate layered colliders,
 * glowable materials, sprite atlases, tutorial steps and configured ActivatableUI elements. Log
 * captures what a call writes, and several tests search that text for expected messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static InventoryDataManager.Items;
using Provider = AdvertManager.InterstitialAdvertProvider;

public class UiMiscTests : GameTest
{
    [Fact]
    public void TutorialTriggerShowsItsTutorialOncePausedUntilClosed()
    {
        NewUI();
        // The trigger is created inactive so every field is set before its components start on
        // SetActive(true).
        GameObject trigger = NewObject("TutorialTrigger", false, typeof(BoxCollider), typeof(ActivatableUI), typeof(ActivateByTrigger));
        ActivatableUI element = trigger.GetComponent<ActivatableUI>();
        element._uiElementToActivate = ActivatableUI.UIElement.Tutorial;
        element._tutorialToShow = UITutorialHandler.Tutorial.Tutorial2;
        element._pause = true;
        element._destroy = true;
        // The mask holds only the Player layer bit, so only Player-layer colliders activate the
        // trigger.
        trigger.GetComponent<ActivateByTrigger>()._activatedBy = 1 << LayerMask.NameToLayer("Player");
        trigger.SetActive(true);

        trigger.SendMessage("OnTriggerEnter", Body("Player", "Player").collider);
        Host.Step();

        UITutorialHandler tutorial = Assert.Single(Object.FindObjectsOfType<UITutorialHandler>());
        // Tutorial2 takes its first frame, title and animation prefix through the prefab's
        // handler. Showing it pauses the game and sets the Tutorial2 setting to false so it is not
        // shown again, and _destroy removes the trigger.
        Assert.Equal("tutorial2_frame01", tutorial._sprite.spriteName);
        Assert.Equal("Slingshot", tutorial._titleLabel.text);
        Assert.Equal("tutorial2", tutorial.GetComponentInChildren<UISpriteAnimation>().namePrefix);
        Assert.True(PauseGame.Instance.IsPaused);
        Assert.False(DataManager.Instance.GameSettings.Get(GameSettings.Setting.Tutorial2, true));
        Assert.True(trigger == null);

        // Closing destroys the tutorial within 20 steps and restores a time scale of 1.
        tutorial.CloseTutorial();
        Host.Step(20);

        Assert.True(tutorial == null);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void TutorialSeenOrSwitchedOffIsNotShown()
    {
        UIController ui = NewUI();
        // A tutorial whose own setting is false counts as seen and is skipped.
        DataManager.Instance.GameSettings.Set(GameSettings.Setting.Tutorial1, false);
        ui.ShowTutorial(UITutorialHandler.Tutorial.Tutorial1, true);

        // With ShowTutorials off, Tutorial3 is skipped as well. Since it never showed, its own
        // flag stays true and the game is not paused.
        DataManager.Instance.GameSettings.Set(GameSettings.Setting.ShowTutorials, false);
        ui.ShowTutorial(UITutorialHandler.Tutorial.Tutorial3, true);

        Assert.Null(Object.FindObjectOfType<UITutorialHandler>());
        Assert.False(PauseGame.Instance.IsPaused);
        Assert.True(DataManager.Instance.GameSettings.Get(GameSettings.Setting.Tutorial3, true));
    }

    [Fact]
    public void LevelTriggerShowsMessagesAndOnlyCompleteDialogs()
    {
        NewUI();
        ActivatableUI message = UIElement(ActivatableUI.UIElement.Message, "Mind the gap", "", "");
        ActivatableUI halfDialog = UIElement(ActivatableUI.UIElement.Dialog, "Door", "OK", "");
        ActivatableUI dialog = UIElement(ActivatableUI.UIElement.Dialog, "Pull the lever?", "Yes", "No");
        bool pulled = false;
        dialog.OnOkPress = () => pulled = true;

        message.Activate();
        // A dialog with empty cancel text only logs the problem and shows nothing, so exactly one
        // dialog box exists afterwards.
        Assert.Contains("Cancel text was not specified", Log(halfDialog.Activate));
        dialog.Activate();

        Assert.Equal("Mind the gap", Object.FindObjectOfType<UIMessageHandler>().GetComponentInChildren<UILabel>().text);
        UIDialogBoxHandler shown = Assert.Single(Object.FindObjectsOfType<UIDialogBoxHandler>());
        Assert.Equal("Pull the lever?", Label(shown, "BodyText").text);
        // UIElement sets _pause for dialogs, so showing one pauses the game.
        Assert.True(PauseGame.Instance.IsPaused);
        // The OK press runs the OnOkPress callback set on the element.
        shown.OnOkButtonPress();
        Assert.True(pulled);
    }

    [Fact]
    public void TutorialChooserSwitchesAnimationAndCloses()
    {
        NewUI();
        GameObject chooser = NewObject("TutorialChooser", false);
        UISprite sprite = Child(chooser, "Animation").AddComponent<UISprite>();
        sprite.atlas = Atlas("tutorial1_frame01", "tutorial1_frame02", "tutorial3_frame01", "tutorial3_frame02");
        UISpriteAnimation animation = sprite.gameObject.AddComponent<UISpriteAnimation>();
        ClickSound(chooser);
        UITutorialChooserHandler handler = chooser.AddComponent<UITutorialChooserHandler>();
        chooser.SetActive(true);
        // One step lets the chooser's start-up run before it is driven.
        Host.Step();

        // SetPickUp switches the animation to the tutorial3 frames, starting from frame 01.
        // SetBandageShot switches back to tutorial1.
        handler.SetPickUp();
        Assert.Equal("tutorial3", animation.namePrefix);
        Assert.Equal("tutorial3_frame01", sprite.spriteName);

        handler.SetBandageShot();
        Assert.Equal("tutorial1_frame01", sprite.spriteName);

        // Closing hides the animation at once, and the chooser itself is destroyed within 20
        // steps.
        handler.CloseTutorialChooser();
        Assert.False(sprite.gameObject.activeSelf);
        Host.Step(20);
        Assert.True(chooser == null);
    }

    [Fact]
    public void TutorialSequenceGlowsEachElementAndStepsOnWhenItIsDone()
    {
        Color32 glow = new Color32(255, 0, 0, 255);
        Color red = glow;
        GameObject pole = Body("Pole", "Poles");
        Material poleMaterial = Glowable(pole);
        TutorialGameObject target = pole.AddComponent<TutorialGameObject>();
        target._glowColor = glow;
        // Min and max glow are both 1, so a glowing material's colour equals the glow colour, red,
        // and can be compared exactly.
        target._minGlow = target._maxGlow = 1f;
        GameObject lever = NewObject("Lever", true, typeof(AnimatedActivatableObject));
        GameObject handle = Child(lever, "Handle");
        Material handleMaterial = Glowable(handle);
        TutorialButtonObject button = lever.AddComponent<TutorialButtonObject>();
        button._glowColor = glow;
        button._minGlow = button._maxGlow = 1f;

        GameObject sequence = NewObject("TutorialSequence", false, typeof(BoxCollider), typeof(TutorialSequenceHandler));
        TutorialSequenceHandler handler = sequence.GetComponent<TutorialSequenceHandler>();
        handler._tutorialSteps = new List<TutorialStepHandler> { Step(target), Step(button) };
        handler._collideWith = 1 << LayerMask.NameToLayer("Player");
        sequence.SetActive(true);

        sequence.SendMessage("OnTriggerEnter", Body("Player", "Player").collider);
        Host.Step(2);
        // Entering removes the sequence's collider, and the first step starts glowing the pole.
        Assert.Null(sequence.GetComponent<Collider>());
        Assert.Equal(red, poleMaterial.color);

        // A collision from a Bandages-layer body completes the pole step. Within 30 steps the pole
        // returns to white, its GlowingEffect is removed, and the lever step starts glowing the
        // handle.
        pole.SendMessage("OnCollisionEnter", new Collision(Body("Bandage", "Bandages").collider));
        Host.Step(30);
        Assert.Equal(Color.white, poleMaterial.color);
        Assert.Null(pole.GetComponent<GlowingEffect>());
        Assert.Equal(red, handleMaterial.color);

        // Activating the lever completes the button step and ends the handle's glow.
        lever.GetComponent<AnimatedActivatableObject>().Activate();
        Host.Step(30);
        Assert.Equal(Color.white, handleMaterial.color);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void DialogOkCallsBackClosesAndResumesTheGame()
    {
        UIController ui = NewUI();
        int ok = 0, cancel = 0;
        ui.ShowDialog("Leave?", "Progress is lost.", "Yes", "No", true, () => ok++, () => cancel++);

        UIDialogBoxHandler dialog = ui.GetComponentInChildren<UIDialogBoxHandler>();
        Assert.Equal("Leave?", Label(dialog, "TitleText").text);
        Assert.Equal("Progress is lost.", Label(dialog, "BodyText").text);
        Assert.Equal("Yes", Label(dialog, "OK").text);
        Assert.Equal("No", Label(dialog, "Cancel").text);
        // A two-button dialog keeps the OK-only button group hidden.
        Assert.False(dialog.transform.Find("Buttons/OKOnly").gameObject.activeSelf);
        Assert.True(PauseGame.Instance.IsPaused);
        // The main UI camera is raised to depth 5 while the dialog is shown and drops back to 0
        // after it closes.
        Assert.Equal(5f, GameObject.FindGameObjectWithTag("MainUICamera").camera.depth);

        dialog.OnOkButtonPress();
        Host.Step(20);

        Assert.Equal(1, ok);
        Assert.Equal(0, cancel);
        Assert.True(dialog == null);
        Assert.False(PauseGame.Instance.IsPaused);
        Assert.Equal(0f, GameObject.FindGameObjectWithTag("MainUICamera").camera.depth);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void CancelCallsOnlyCancelAndOkOnlyDialogKeepsTheGameRunning()
    {
        UIController ui = NewUI();
        // The three-argument overload gives a dialog with only an OK button that does not pause
        // the game.
        ui.ShowDialog("Store", "Not enough scarabs.", "OK");
        UIDialogBoxHandler info = ui.GetComponentInChildren<UIDialogBoxHandler>();
        Assert.Equal("OK", Label(info, "OKOnly").text);
        Assert.Equal(new[] { "OKOnly" }, info.GetComponentsInChildren<UIButton>().Select(button => button.name));
        Assert.False(PauseGame.Instance.IsPaused);
        info.OnOkButtonPress();
        Host.Step(20);

        int ok = 0, cancel = 0;
        // With pause false, cancelling runs only the cancel callback and the time scale stays at
        // 1.
        ui.ShowDialog("Buy?", "50 scarabs", "Buy", "Cancel", false, () => ok++, () => cancel++);
        ui.GetComponentInChildren<UIDialogBoxHandler>().OnCancelButtonPress();
        Host.Step(20);

        Assert.Equal(0, ok);
        Assert.Equal(1, cancel);
        Assert.Empty(Object.FindObjectsOfType<UIDialogBoxHandler>());
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void MessageFadesOutAndActivityIndicatorComesAndGoes()
    {
        UIController ui = NewUI();
        ui.ShowMessage("Powerup already activated");
        UIMessageHandler message = ui.GetComponentInChildren<UIMessageHandler>();
        Assert.Equal("Powerup already activated", message.GetComponentInChildren<UILabel>().text);
        // The label starts fully transparent. The message survives 50 steps and is gone by step
        // 60.
        Assert.Equal(0f, message.GetComponentInChildren<UILabel>().alpha);
        Host.Step(50);
        Assert.False(message == null);
        Host.Step(10);
        Assert.True(message == null);

        // The indicator is added as a clone under the UI root, and hiding it removes it after one
        // step.
        ui.ShowActivityIndicator();
        Assert.NotNull(ui.transform.Find("ActivityIndicator(Clone)"));
        ui.HideActivityIndicator();
        Host.Step();
        Assert.Null(ui.transform.Find("ActivityIndicator(Clone)"));
    }

    [Fact]
    public void SteppedSpriteStepsThroughItsFramesAndStopsAtTheLast()
    {
        GameObject glass = NewObject("HourGlass", false, typeof(UISpriteSteppedAnimation));
        UISprite sprite = glass.GetComponent<UISprite>();
        // Only the three names carrying the prefix count as frames, and they run in frame-number
        // order rather than atlas order. One GoToNextFrame from glass_00 gives glass_01.
        sprite.atlas = Atlas("glass_02", "pause", "glass_00", "glass_01");
        UISpriteSteppedAnimation stepped = glass.GetComponent<UISpriteSteppedAnimation>();
        stepped._spritePrefix = "glass";
        glass.SetActive(true);

        Assert.Equal(3, stepped.SpriteCount);
        stepped.GoToNextFrame();
        Assert.Equal("glass_01", sprite.spriteName);
        // Stepping past the last frame stays on glass_02. GoToFrame(3) is out of range, so it logs
        // and leaves the sprite as it was.
        stepped.GoToNextFrame();
        stepped.GoToNextFrame();
        Assert.Equal("glass_02", sprite.spriteName);
        Assert.Contains("Invalid frameID: 3.", Log(() => stepped.GoToFrame(3)));
        Assert.Equal("glass_02", sprite.spriteName);
    }

    [Fact]
    public void HudCountsScarabsOnTheMeterAndShowsLives()
    {
        NewUI();
        LevelProperties level = NewObject("Level", true, typeof(LevelProperties)).GetComponent<LevelProperties>();
        level._targetScarabsCount = 10;
        GameObject meter = NewObject("ScarabMeter", false, typeof(UISpriteSteppedAnimation), typeof(UIScarabController));
        Child(meter, "Count").AddComponent<UILabel>();
        // Eleven meter frames, scarabs00 to scarabs10, cover every count from 0 up to the level
        // target of 10.
        meter.GetComponent<UISprite>().atlas = Atlas(Enumerable.Range(0, 11).Select(i => "scarabs" + i.ToString("00")).ToArray());
        meter.GetComponent<UISpriteSteppedAnimation>()._spritePrefix = "scarabs";
        meter.SetActive(true);
        GameObject lives = NewObject("Lives", false, typeof(UILivesController));
        UILabel livesLabel = Child(lives, "Count").AddComponent<UILabel>();
        lives.SetActive(true);
        // The lives label starts at 3 before LivesRemaining is changed.
        Assert.Equal("3", livesLabel.text);

        Collider player = Body("Player", "Player").collider;
        // The collider carries both the Player layer and the Player tag before the scarabs'
        // triggers see it.
        player.tag = "Player";
        for (int i = 0; i < 5; i++)
        {
            new GameObject("Scarab", typeof(SphereCollider), typeof(Scarab)).SendMessage("OnTriggerEnter", player);
        }
        // The lives label only changes when UpdateCount is called after LivesRemaining is set.
        level.LivesRemaining = 2;
        lives.GetComponent<UILivesController>().UpdateCount();

        // Five collected scarabs show "5" and select frame scarabs05.
        Assert.Equal("5", meter.GetComponentInChildren<UILabel>().text);
        Assert.Equal("scarabs05", meter.GetComponent<UISprite>().spriteName);
        Assert.Equal("2", livesLabel.text);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void WatchingARewardedAdvertPutsItsScarabsInTheInventory()
    {
        BootGame();
        int before = DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab);
        GameObject button = NewObject("WatchAdvert", false, typeof(ShowAdvert));
        button.GetComponent<ShowAdvert>().AndroidZoneId = "vz-earn";
        button.SetActive(true);
        // The zone is given a video worth 25 scarabs, and one step lets the button start.
        AdColony.MakeVideoAvailable("vz-earn", "Scarabs", 25);
        Host.Step();

        // Clicking plays the video, and the result adds 25 scarabs. The video is then no longer
        // available, and the new amount is saved to INVENTORYDATA.settings.
        button.SendMessage("OnClick");
        AdColony.OnV4VCResult(false, "Scarabs", 25);

        Assert.Equal(before + 25, DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab));
        Assert.False(AdColony.IsVideoAvailable("vz-earn"));
        InventoryDataManager.InventoryItemData[] saved = new LocalDataHandler("INVENTORYDATA.settings").LoadFile<InventoryDataManager.InventoryItemData[]>();
        Assert.Equal(before + 25, saved.Single(item => item.Item == InventoryDataManager.Items.Scarab).Amount);
    }

    [Fact]
    public void AdvertsWithoutVideoSaySoAndTheTestScreenPlaysOneThatIsThere()
    {
        AdvertManager adverts = AdvertManager.Instance;
        adverts.Init();
        bool interstitialDone = false;
        List<bool> rewarded = new List<bool>();

        // With no video anywhere, the interstitial callback still runs, and the save-me and store
        // ads report false. Once videos are available, the save-me and store ads report true and
        // the plain advert shows once. The save-me video is used up.
        adverts.ShowInterstitial(Provider.Random, () => interstitialDone = true);
        adverts.ShowSaveMeAd(Provider.Random, rewarded.Add);
        adverts.ShowStoreAd(Provider.Random, rewarded.Add);
        AdColony.MakeVideoAvailable("YOUR_ADCOLONY_SAVE_ME_ZONE_ID", "Lives", 1);
        adverts.ShowSaveMeAd(Provider.Random, rewarded.Add);
        int interstitials = 0;
        AdColony.MakeVideoAvailable("YOUR_ADCOLONY_ZONE_ID");
        adverts.AdColony.ShowAdvert(shown => interstitials++);
        AdColony.MakeVideoAvailable("YOUR_ADCOLONY_STORE_ZONE_ID", "Scarabs", 50);
        adverts.AdColony.ShowStoreAdvert(rewarded.Add);

        Assert.True(interstitialDone);
        Assert.Equal(1, interstitials);
        Assert.Equal(new[] { false, false, true, true }, rewarded);
        Assert.False(adverts.AdColony.IsVideoReady(AdColonyHandler.AdvertType.SaveMe));

        GameObject screen = NewObject("TestAdverts", true, typeof(TestAdverts));
        // The test screen's "Show Advert" button must log that it triggered a video and consume
        // the available interstitial video.
        Host.PressedButtons.Add("Show Advert");
        AdColony.MakeVideoAvailable("YOUR_ADCOLONY_ZONE_ID");
        Assert.Contains("triggered playing a video ad", Log(() => screen.SendMessage("OnGUI")));
        Assert.False(AdColony.IsVideoAvailable("YOUR_ADCOLONY_ZONE_ID"));
    }

    [Fact]
    public void BackButtonAsksToQuitAndYesSavesEverythingAndQuits()
    {
        BootGame();
        NewUI();
        // Earlier Android calls are cleared so only the handler's own calls are checked.
        Host.AndroidCalls.Clear();
        AndroidNativeHandler native = NewObject("AndroidNative", true, typeof(AndroidNativeHandler)).GetComponent<AndroidNativeHandler>();
        // Starting the handler must issue this setSystemUiVisibility call on the window's decor
        // view.
        Assert.Contains(DECOR_VIEW + ".setSystemUiVisibility(4102)", Host.AndroidCalls);
        int backs = 0;
        native.OnBackButtonClicked = () => backs++;
        DataManager.Instance.GameSettings.Set(GameSettings.Setting.Tutorial4, false);

        // Escape held for two steps must produce a single quit dialog, one pause and exactly one
        // OnBackButtonClicked callback.
        Host.KeysDown.Add(KeyCode.Escape);
        Host.Step(2);

        UIDialogBoxHandler dialog = Assert.Single(Object.FindObjectsOfType<UIDialogBoxHandler>());
        // The body text is compared exactly, including its doubled spaces.
        Assert.Equal("Are you sure you want to quit  Bungee Mummy ?", Label(dialog, "BodyText").text);
        Assert.True(PauseGame.Instance.IsPaused);
        Assert.Equal(1, backs);

        // Answering yes requests a quit and saves the settings first, so a freshly loaded
        // GameSettings sees Tutorial4 as false.
        dialog.OnOkButtonPress();

        Assert.True(Host.QuitRequested);
        GameSettings saved = new GameSettings();
        saved.Load();
        Assert.False(saved.Get(GameSettings.Setting.Tutorial4, true));
    }

    [Fact]
    public void BackButtonNoResumesAndTheQuestionCanComeAgain()
    {
        NewUI();
        NewObject("AndroidNative", true, typeof(AndroidNativeHandler));
        Host.KeysDown.Add(KeyCode.Escape);
        Host.Step();
        Host.KeysDown.Clear();

        // Cancelling resumes the game. After the dialog is destroyed, Escape asks again with one
        // dialog and no quit.
        Object.FindObjectOfType<UIDialogBoxHandler>().OnCancelButtonPress();
        Assert.False(PauseGame.Instance.IsPaused);
        Host.Step(20);
        Host.KeysDown.Add(KeyCode.Escape);
        Host.Step();
        Host.KeysDown.Clear();
        Assert.Single(Object.FindObjectsOfType<UIDialogBoxHandler>());
        Assert.False(Host.QuitRequested);

        // Hiding the soft keyboard re-issues the system UI visibility call exactly once.
        Host.KeyboardVisible = true;
        Host.Step();
        Host.AndroidCalls.Clear();
        Host.KeyboardVisible = false;
        Host.Step();
        Assert.Equal(new[] { DECOR_VIEW + ".setSystemUiVisibility(4102)" }, Host.AndroidCalls);
    }

    /// <summary>
    /// The Java call path that Host.AndroidCalls records for calls on the activity's decor view.
    /// </summary>
    private const string DECOR_VIEW = "com.unity3d.player.UnityPlayer.currentActivity.getWindow().getDecorView()";

    [Fact]
    public void DebugSceneButtonLoadsItsPlayground()
    {
        GameObject debug = NewObject("Debug", true, typeof(DebugScene));
        Host.PressedButtons.Add("Casey's Playground");

        // The pressed button loads its named playground scene on the next step, and the debug
        // object does not survive the load.
        debug.SendMessage("OnGUI");
        Host.Step();

        Assert.Equal("CaseysPlayground", Application.loadedLevelName);
        Assert.True(debug == null);
    }

    [Fact]
    public void AchievementsTestScreenSignsInListsMetadataAndDeletesASlot()
    {
        NewObject("GameManager", true, typeof(GameManager));
        GameObject screen = NewObject("TestAchievements", true, typeof(TestAchievementsManager));
        Press(screen, "Sign In");
        Assert.True(PlayGameServices.isSignedIn());
        string metadata = Press(screen, "Metadata");
        // The metadata log has one "Name: " entry per achievement that the services report.
        Assert.Equal(PlayGameServices.getAllAchievementMetadata().Count, metadata.Split("Name: ").Length - 1);

        GoogleGameServicesDataHandler slot = new GoogleGameServicesDataHandler(GoogleGameServicesDataHandler.Slots.Inventory);
        slot.SaveSlot("[]");
        // The typed slot number 2 selects the Inventory slot saved just above. Loading it
        // afterwards must end with null.
        Host.TypedText = "2";
        Press(screen, "Delete Data from Slot: (input slot number in Textfield Above)");
        string loaded = "kept";
        slot.LoadSlot(data => loaded = data, error => loaded = null);
        Assert.Null(loaded);

        Press(screen, "Sign Out");
        Assert.False(PlayGameServices.isSignedIn());
    }

    [Fact]
    public void NGUITestShowsItsDialogAndClickTestsLogTheClick()
    {
        NewUI();
        GameObject test = NewObject("NGUITest", true, typeof(NGUITest), typeof(OnClickTest));
        Host.Step();

        UIDialogBoxHandler dialog = Object.FindObjectOfType<UIDialogBoxHandler>();
        Assert.Equal("Hello", Label(dialog, "TitleText").text);
        Assert.Equal("Hello1", Label(dialog, "BodyText").text);
        // One OnClick reaches both components on the object, so "Clicked" is logged twice.
        Assert.Equal(2, Log(() => test.SendMessage("OnClick")).Split("Clicked").Length - 1);
        Assert.Contains("Ok pressed", Log(() => dialog.OnOkButtonPress()));
    }

    /// <summary>
    /// Creates a GameManager only when none exists, so calling this after BootGame or a manual
    /// setup does not add a second one.
    /// </summary>
    private static UIController NewUI()
    {
        if (GameManager.Instance == null)
        {
            NewObject("GameManager", true, typeof(GameManager));
        }
        UIController ui = NewUIRoot();
        ui._tutorialPrefab = TutorialPrefab();
        ui.gameObject.SetActive(true);
        return ui;
    }

    /// <summary>
    /// Builds the tutorial prefab the UI clones: an animated sprite child, a title label, a click
    /// sound and a handler wired to both.
    /// </summary>
    private static GameObject TutorialPrefab()
    {
        GameObject prefab = Host.NewPrefab("Tutorial");
        GameObject animation = Child(prefab, "Animation");
        UISprite sprite = animation.AddComponent<UISprite>();
        animation.AddComponent<UISpriteAnimation>();
        UILabel title = Child(prefab, "Title").AddComponent<UILabel>();
        ClickSound(prefab);
        UITutorialHandler handler = prefab.AddComponent<UITutorialHandler>();
        handler._sprite = sprite;
        handler._titleLabel = title;
        return prefab;
    }

    private static GameObject Body(string name, string layer)
    {
        GameObject body = new GameObject(name);
        body.layer = LayerMask.NameToLayer(layer);
        body.AddComponent<BoxCollider>();
        return body;
    }

    /// <summary>
    /// renderer.material returns the renderer's own instance made from sharedMaterial, so the
    /// returned material is the one whose colour the glow changes.
    /// </summary>
    private static Material Glowable(GameObject gameObject)
    {
        MeshRenderer renderer = gameObject.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material((Shader)null);
        return renderer.material;
    }

    /// <summary>
    /// Wraps a tutorial element in its own step object so a sequence can run the elements in list
    /// order.
    /// </summary>
    private static TutorialStepHandler Step(TutorialElementBase element)
    {
        TutorialStepHandler step = new GameObject("Step " + element.name).AddComponent<TutorialStepHandler>();
        step._tutorialElement = element;
        return step;
    }

    /// <summary>
    /// The title is always "Temple", and only Dialog elements pause.
    /// </summary>
    private static ActivatableUI UIElement(ActivatableUI.UIElement kind, string message, string okText, string cancelText)
    {
        GameObject gameObject = NewObject(kind.ToString(), false, typeof(ActivatableUI));
        ActivatableUI element = gameObject.GetComponent<ActivatableUI>();
        element._uiElementToActivate = kind;
        element._titleText = "Temple";
        element._message = message;
        element._okText = okText;
        element._cancelText = cancelText;
        element._pause = kind == ActivatableUI.UIElement.Dialog;
        gameObject.SetActive(true);
        return element;
    }

    /// <summary>
    /// Builds an atlas that holds only sprite names, which is all the sprite lookups in these tests
    /// need.
    /// </summary>
    private static UIAtlas Atlas(params string[] spriteNames)
    {
        UIAtlas atlas = Host.NewPrefab("Atlas").AddComponent<UIAtlas>();
        atlas.spriteList = spriteNames.Select(name => new UISpriteData { name = name }).ToList();
        return atlas;
    }

    /// <summary>
    /// Searches inactive children too. A label matches by its own name or by its parent's name, so
    /// button captions are found by button name. Single fails on zero or several matches.
    /// </summary>
    private static UILabel Label(Component dialog, string name)
    {
        return dialog.GetComponentsInChildren<UILabel>(true).Single(label => label.name == name || label.transform.parent.name == name);
    }

    /// <summary>
    /// Clears the pressed buttons before and after, so only this one counts as pressed during this
    /// OnGUI call and none leaks into later calls.
    /// </summary>
    private static string Press(GameObject screen, string button)
    {
        Host.PressedButtons.Clear();
        Host.PressedButtons.Add(button);
        string log = Log(() => screen.SendMessage("OnGUI"));
        Host.PressedButtons.Clear();
        return log;
    }
}
