/*
 * Exercises the game's online features end to end: Google Play Games sign-in and cloud save slots,
 * Parse accounts and leaderboard rows, achievement prize claims, and the settings screen.
 * BootWithUI builds minimal prefabs whose public fields Wire fills with generated children, so the
 * real controllers can be opened and driven. Host.Run and Host.Step advance the asynchronous work.
 * The SetServerReachable switches on PlayGameServices and ParseClient cut the connection part way
 * through a flow. Results are read back through the data managers, raw cloud slots (serialized
 * with JsonFx), Parse queries and a reflective listing of stored Parse records. State lives in the
 * DataManager and SignInManager singletons, so a restart needs Host.Reset followed by
 * ResetSingletons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;
using Parse;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Slots = GoogleGameServicesDataHandler.Slots;
using Achievement = AchievementsManager.Achievement;
using Items = InventoryDataManager.Items;
using Levels = LevelSequence.Levels;
using WorldLevel = LevelSequence.WorldLevel;

public class OnlineTests : GameTest
{
    /// <summary>
    /// Serves both as the Google player id and as the Parse username. After sign-up, the Parse
    /// user's Username is expected to equal this value, not the name typed on the sign-up form.
    /// </summary>
    private const string PLAYER_ID = "112233445566778899001";

    [Fact]
    public void GoogleSwitchInSettingsSignsInReloadsTheDataAndOpensSignUp()
    {
        UIController ui = BootWithUI();
        Data.Inventory.SetItemGained(Items.Scarab, 120);
        Data.PlayerData.SetHighscore(300);
        ui.ShowSettings();
        UISettingsController settings = Object.FindObjectOfType<UISettingsController>();
        // Called once with the slider untouched, then again after the slider is switched on. The
        // confirmation dialog is only pressed after the second call.
        settings.SetGoogleSignInValue();

        settings._googleSignInSlider.Value = true;
        settings.SetGoogleSignInValue();
        // Dialog matches on a prefix of the body text, so the full question need not be spelled
        // out. The dialog must already exist when this line runs.
        Host.Run(Dialog("Do you want to connect to Google Play").OnOkButtonPress);
        Host.Step(5);

        Assert.True(Accounts.GoogleGameService.IsSignedIn);
        Assert.True(Data.GameSettings.Get("GoogleGameAuthAccepted", false));
        // Reads the raw cloud slot rather than the manager, proving that the local scarabs and
        // highscore were written to Google after sign-in.
        Assert.Equal(120, LoadSlot<InventoryDataManager.InventoryItemData[]>(Slots.Inventory).Single(i => i.Item == Items.Scarab).Amount);
        Assert.Equal(300, LoadSlot<PlayerDataManager.PlayerData>(Slots.PlayerData).Highscore);
        Assert.NotNull(Object.FindObjectOfType<UISignUpHandler>());
        // Compared with == instead of Assert.Null because a destroyed UnityEngine.Object compares
        // equal to null only through Unity's overloaded operator.
        Assert.True(GetField<Transform>(ui, "_activityIndicatorInstance") == null);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void GoogleSwitchSignsIntoAnExistingParseAccountAndSignsOut()
    {
        UIController ui = BootWithUI();
        SignInToGoogle();
        // The Parse account is created and then every account is signed out. The switch below must
        // then find the existing account and sign into it, so no sign-up screen should appear.
        CreateParseAccount();
        Accounts.SignOut();
        ui.ShowSettings();
        UISettingsController settings = Object.FindObjectOfType<UISettingsController>();
        settings.SetGoogleSignInValue();
        settings._googleSignInSlider.Value = true;
        settings.SetGoogleSignInValue();
        Host.Run(Dialog("Do you want to connect").OnOkButtonPress);
        // Twenty frames allow both the Google sign-in and the following Parse sign-in to finish.
        Host.Step(20);
        Assert.True(Accounts.Parse.IsSignedIn);
        Assert.Null(Object.FindObjectOfType<UISignUpHandler>());

        settings._googleSignInSlider.Value = false;
        settings.SetGoogleSignInValue();
        // OnOkButtonPress is called directly, without Host.Run. Both services are expected to be
        // signed out as soon as it returns.
        Dialog("Are you sure you want to Sign Out").OnOkButtonPress();
        Assert.False(Accounts.GoogleGameService.IsSignedIn);
        Assert.False(Accounts.Parse.IsSignedIn);

        bool signedIn = false;
        // Signing in with a wrong password must neither run the success callback nor leave a Parse
        // session.
        Host.Run(() => Accounts.Parse.SignIn(PLAYER_ID, "wrong", () => signedIn = true, null));
        Assert.False(signedIn || Accounts.Parse.IsSignedIn);
    }

    [Fact]
    public void SettingsSwitchFacebookGraphicsAndVolumesAndAreSavedOnClose()
    {
        BootWithUI().ShowSettings();
        GameObject sun = Host.NewPrefab("Sun");
        sun.AddComponent<Light>();
        // The graphics quality setting needs a directional light and a LevelAmbient in the scene.
        // This test creates them because it uses no level scene.
        GameManager.Instance.GraphicsQuality._directionalLight = sun;
        new GameObject("Ambience").AddComponent<LevelAmbient>();
        UISettingsController settings = Object.FindObjectOfType<UISettingsController>();
        settings.SetFacebookSignInValue();
        settings.SetGraphicsValue();

        settings._facebookSignInSlider.Value = true;
        settings.SetFacebookSignInValue();
        Assert.True(FB.IsLoggedIn);
        settings._facebookSignInSlider.Value = false;
        settings.SetFacebookSignInValue();
        Assert.False(FB.IsLoggedIn);

        settings._graphicsSlider.Value = false;
        settings.SetGraphicsValue();
        // With graphics quality off, the sun light is expected to stay in the scene.
        Assert.Contains(Object.FindObjectsOfType<Light>(), light => light.name == "Sun(Clone)");

        settings._soundsVoumeSlider.value = 0.25f;
        settings.SetSoundVolume();
        settings._musicVolumeSlider.value = 0.5f;
        settings.SetMusicVolume();
        SceneAudioManager audio = Object.FindObjectOfType<SceneAudioManager>();
        Assert.Equal(0.25f, audio.SoundEffectsVolume);
        // The music source starts at 0.8 in BootWithUI. The expected 0.4 equals the slider's 0.5
        // times that 0.8, while SoundEffectsVolume is expected to take 0.25 as is. The last
        // argument compares to three decimal places.
        Assert.Equal(0.4f, audio._music.volume, 3);

        settings.CloseSettings();
        Host.Step(20);
        Assert.Null(Object.FindObjectOfType<UISettingsController>());
        // A fresh GameSettings is loaded from storage, so these asserts see only what
        // CloseSettings persisted and nothing held in memory.
        GameSettings saved = new GameSettings();
        saved.Load();
        Assert.False(saved.Get("GraphicsQuality", true));
        Assert.Equal(0.25f, saved.Get("SoundsVolume", 1f));
        Assert.Equal(0.5f, saved.Get("MusicVolume", 1f));
    }

    [Fact]
    public void ThreeStarsOnFiveTempleLevelsUnlockATierWhosePrizeIsClaimedFromTheList()
    {
        UIController ui = BootWithUI();
        SignInToGoogle();
        // Levels is cast from 1 to 5, so the first five Temple levels are unlocked and given three
        // stars.
        for (int level = 1; level <= 5; level++)
        {
            WorldLevel worldLevel = new WorldLevel(LevelSequence.Worlds.Temple, (Levels)level);
            Data.Worlds.UnlockWorldLevel(worldLevel);
            Data.Worlds.UpdateStars(worldLevel, WorldsDataManager.LevelStars.ThreeStars);
        }
        // Evaluates the three-star achievement for the Temple world after the five levels are
        // recorded, before the achievements screen reads it.
        Data.Worlds.NumberOfThreeStarsInWorldAchievement(LevelSequence.Worlds.Temple);

        Host.Run(ui.ShowAchievements);
        UIAchievementsItem pyramid = Item("The Perfect Pyramid");
        Assert.True(pyramid._claimButton.activeSelf);
        // The first tier shows the left pyramid only. The right pyramid must stay hidden.
        Assert.True(pyramid._pyramidLeft.activeSelf);
        Assert.False(pyramid._pyramidRight.activeSelf);

        Host.Run(pyramid.ClaimButton);
        Host.Step(5);
        Assert.Equal(10, Amount(Items.Scarab));
        Assert.NotNull(Dialog("Congratulations! You have been awarded with 10 Scarab."));
        // The list is rebuilt after the claim, so the item is fetched again. It now describes the
        // next tier (10 levels), is locked and has no claim button.
        pyramid = Item("The Perfect Pyramid");
        Assert.Equal("Get three pyramids on 10 Temple levels.", pyramid._achievementDescription.text);
        Assert.False(pyramid._claimButton.activeSelf);
        Assert.True(pyramid._lock.gameObject.activeSelf);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void APrizeIsGivenOnceWhenClaimedOnAnotherDeviceOrAfterARestart()
    {
        UIController ui = BootWithUI();
        SignInToGoogle();
        // Writing Spiked into the cloud PlayerData slot as already claimed stands for a claim made
        // on another device. Claiming it here must be refused, while Whoopsy pays out 5 scarabs.
        SaveSlot(Slots.PlayerData, new PlayerDataManager.PlayerData { ClaimedAchievements = new[] { Achievement.Spiked } });
        Data.Achievements.IncrementAchievement(Achievement.Spiked);
        Data.Achievements.IncrementAchievement(Achievement.Whoopsy);
        Host.Run(ui.ShowAchievements);
        Host.Run(Item("Spiked").ClaimButton);
        Host.Step(5);
        Assert.NotNull(Dialog("Achievement has been already claimed!"));
        Assert.True(GetField<Transform>(ui, "_activityIndicatorInstance") == null);
        Host.Run(Item("Whoopsy").ClaimButton);
        Host.Step(5);
        Assert.Equal(5, Amount(Items.Scarab));

        // A restart: the host and singletons are cleared and the game boots and signs in again.
        // Whoopsy must come back as not claimable and the scarab count must still be 5, not 10.
        Host.Reset();
        ResetSingletons();
        ui = BootWithUI();
        SignInToGoogle();
        Host.Run(ui.ShowAchievements);
        Assert.False(Item("Whoopsy")._claimButton.activeSelf);
        Assert.Equal(5, Amount(Items.Scarab));
    }

    [Fact]
    public void AnStlPrizeIsClaimedThroughThreeDPrintingWithThePlayersEmail()
    {
        UIController ui = BootWithUI();
        SignInToGoogle();
        Data.GameSettings.Set("PlayerEmailAddress", "ramses@example.com");
        Data.Achievements.IncrementAchievement(Achievement.BungeeMummy);
        Host.Run(ui.ShowAchievements);

        Host.Run(Item("Bungee Mummy").ClaimButton);
        Host.Step(5);
        // Single() requires exactly one RewardClaims record, so a second claim record would fail
        // the test. The record must carry the player's stored email and the product code of this
        // prize.
        Dictionary<string, object> claim = Stored("RewardClaims").Single();
        Assert.Equal("ramses@example.com", claim["email"]);
        Assert.Equal("549092a44521a2dc128dafd6", claim["productCode"]);
        Assert.Equal(1, Amount(Items.BungeeMummySTL));
        Assert.NotNull(Dialog("Congratulations! Your 3D printable reward has been claimed!"));
    }

    [Fact]
    public void AFailedUnlockOrIncrementChangesNothingAndTheLastStepMakesThePrizeClaimable()
    {
        BootGame();
        SignInToGoogle();
        List<AchievementsManager.AchievementState> states = new List<AchievementsManager.AchievementState>();
        Action<Achievement, AchievementsManager.AchievementState> onDone = (achievement, state) => states.Add(state);
        // With Play Games unreachable, neither increment may report a state or change any
        // achievement, which all stay Locked.
        PlayGameServices.SetServerReachable(false);
        Data.Achievements.IncrementAchievement(Achievement.Spiked, onDone);
        Data.Achievements.IncrementAchievement(Achievement.SuitUp1, onDone);
        Assert.Empty(states);
        Assert.All(Data.Achievements.AchievementsDataList, data => Assert.Equal(AchievementsManager.AchievementState.Locked, data.State));

        PlayGameServices.SetServerReachable(true);
        // Only SuitUp1 is incremented again once reachable. The one reported state, Unclaimed,
        // shows that this single increment completes it.
        Data.Achievements.IncrementAchievement(Achievement.SuitUp1, onDone);
        Assert.Equal(new[] { AchievementsManager.AchievementState.Unclaimed }, states);
    }

    [Fact]
    public void LeaderboardShowsThePlayersDivisionAroundThePlayerAndTheTopPlayers()
    {
        UIController ui = BootWithUI();
        SignInToGoogle();
        Data.PlayerData.SetHighscore(7000);
        CreateParseAccount();
        AddScore("anubis", 9000);
        AddScore("bastet", 5500);
        AddScore("horus", 12000);
        AddScore("seth", 3000);
        // The leaderboard highscore 7200 differs from the PlayerData highscore 7000. The board is
        // expected to show 7200 for the player.
        Data.Leaderboard.SetHighscore(7200);

        Host.Run(ui.ShowLeaderboard);
        Host.Step(10);
        UILeaderboardHandler board = Object.FindObjectOfType<UILeaderboardHandler>();
        // The expected division name contains two spaces between "Stone" and "III".
        Assert.Equal("Stone  III", board._tab1DivisionName.text);
        // Of the five rows, the division tab shows only the player and the neighbours on each side
        // (anubis above, bastet below). horus at 12000 and seth at 3000 are left out.
        Assert.Equal(new[] { "1 anubis 9000", "2 " + PLAYER_ID + " 7200", "3 bastet 5500" },
            board._tab1ScrollView.GetComponentsInChildren<UILeaderboardItem>().Select(r => r._rankIDLabel.text + " " + r._nicknameLabel.text + " " + r._scoreLabel.text));

        Host.Run(board.EnableTab2);
        Host.Step(10);
        UILeaderboardTopPlayersItem[] top = board._tab2ScrollView.GetComponentsInChildren<UILeaderboardTopPlayersItem>();
        // The top-players tab lists every row by descending score.
        Assert.Equal(new[] { "horus", "anubis", PLAYER_ID, "bastet", "seth" }, top.Select(r => r._nicknameLabel.text));
        Assert.Equal("LeaderboardDivisionStone2", top[0]._divisionIcon.spriteName);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void LeaderboardWithoutConnectionOffersRetryWhichLoadsTheListOnceReachable()
    {
        UIController ui = BootWithUI();
        SignInToGoogle();
        Data.PlayerData.SetHighscore(7000);
        CreateParseAccount();
        AddScore("anubis", 9000);
        ParseClient.SetServerReachable(false);

        Host.Run(ui.ShowLeaderboard);
        Host.Step(10);
        UILeaderboardHandler board = Object.FindObjectOfType<UILeaderboardHandler>();
        Assert.True(board._retryLoad.activeSelf);
        // Offline, the retry panel is shown with its message, the loader is hidden and no rows are
        // created.
        Assert.Equal("Internet Connection is not Available", board._retryLoad.GetComponentInChildren<UILabel>().text);
        Assert.False(board._loader.activeSelf);
        Assert.Empty(board._tab1ScrollView.GetComponentsInChildren<UILeaderboardItem>());

        ParseClient.SetServerReachable(true);
        Host.Run(board.OnRetryLoadClick);
        Host.Step(10);
        Assert.False(board._retryLoad.activeSelf);
        // After the retry, the list holds anubis and the player. The player's row comes from
        // CreateParseAccount with the 7000 highscore.
        Assert.Equal(new[] { "anubis", PLAYER_ID }, board._tab1ScrollView.GetComponentsInChildren<UILeaderboardItem>().Select(r => r._nicknameLabel.text));

        ParseClient.SetServerReachable(false);
        // The top-players handler is triggered by message while Parse is unreachable. The loader
        // must not stay visible and no script exception may be raised.
        Host.Run(() => board.gameObject.SendMessage("OnTopPlayersConnectionAvailable"));
        Host.Step(5);
        Assert.False(board._loader.activeSelf);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void ClaimingWithoutConnectionShowsTheNoConnectionDialogAndGivesNoPrize()
    {
        UIController ui = BootWithUI();
        SignInToGoogle();
        Data.Achievements.IncrementAchievement(Achievement.Whoopsy);
        Host.Run(ui.ShowAchievements);
        // Connection is cut after the list is shown, so the claim button is live but the claim
        // request fails.
        ParseClient.SetServerReachable(false);

        Host.Run(Item("Whoopsy").ClaimButton);
        Host.Step(5);
        Assert.NotNull(Dialog("Internet connection is unavailable. Please connect to the internet to claim your prize!"));
        Assert.Equal(0, Amount(Items.Scarab));
        // A failed claim must give no scarabs, must not mark the achievement claimed, and must
        // keep the claim button and leave no activity indicator.
        Assert.False(Data.PlayerData.IsAchievementClaimed(Achievement.Whoopsy));
        Assert.True(Item("Whoopsy")._claimButton.activeSelf);
        Assert.True(GetField<Transform>(ui, "_activityIndicatorInstance") == null);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void DivisionListIsDownloadedAgainOnlyAfterFiveMinutes()
    {
        BootGame();
        SignInToGoogle();
        AddScore(PLAYER_ID, 7000);
        AddScore("anubis", 9000);
        LeaderboardDataManager leaderboard = Data.Leaderboard;
        int loaded = 0;
        // The same request is reused; each completed load increments loaded.
        Action load = () => leaderboard.GetCurrentPlayerDivisionList(7000, () => loaded++, null);

        Host.Run(load);
        // Rank 2 because anubis at 9000 is above the player's 7000.
        Assert.Equal(2, leaderboard.PlayerRank);
        AddScore("bastet", 8000);
        Host.Run(load);
        // The second load completes (loaded is 2), but bastet, added in between, is not in the
        // list. This shows the earlier download was reused within the five minutes.
        Assert.Equal(2, loaded);
        Assert.DoesNotContain(leaderboard.LeaderboardPlayerList, row => row.Username == "bastet");

        LeaderboardDataManager.Leaderboard playerRow = new ParseQuery<LeaderboardDataManager.Leaderboard>().WhereEqualTo("Username", PLAYER_ID).FirstAsync().Result;
        playerRow.Score = 8500;
        playerRow.SaveAsync().Wait();
        // Moving the last download time 5.1 minutes into the past makes the next call download
        // again. The list now shows bastet and the player's new 8500 score, and the rank stays 2.
        SetField(leaderboard, "_timeFromLastDownloadPlayerDivision", DateTime.Now.AddMinutes(-5.1));
        Host.Run(load);
        Assert.Equal(3, loaded);
        Assert.Equal(new[] { "anubis 9000", PLAYER_ID + " 8500", "bastet 8000" }, leaderboard.LeaderboardPlayerList.Select(row => row.Username + " " + row.Score));
        Assert.Equal(2, leaderboard.PlayerRank);
    }

    [Fact]
    public void PlayerMissingFromTheDivisionIsRankedInTheResetCheckList()
    {
        BootGame();
        SignInToGoogle();
        AddScore("anubis", 9000);
        AddScore("bastet", 200);
        AddScore(PLAYER_ID, 100);

        // The 7000 passed in does not match the player's stored row of 100. The list is expected
        // to hold bastet and the player, with the player at rank 2.
        Host.Run(() => Data.Leaderboard.GetCurrentPlayerDivisionList(7000, null, null));
        Assert.Equal(new[] { "bastet", PLAYER_ID }, Data.Leaderboard.LeaderboardPlayerList.Select(row => row.Username));
        Assert.Equal(2, Data.Leaderboard.PlayerRank);
    }

    [Fact]
    public void SavingSendsTheLeaderboardScoreToParseOnlyWhenSignedIn()
    {
        BootGame();
        SignInToGoogle();
        CreateParseAccount();
        Data.Leaderboard.SetHighscore(4200);
        // Only the Parse session is ended; Google stays signed in. SaveAll must then leave the
        // row's score at 0.
        Accounts.Parse.SignOut();
        Host.Run(Data.SaveAll);
        Assert.Equal(0, RowScore());

        Host.Run(() => Accounts.Parse.SignIn(PLAYER_ID, PLAYER_ID + "PASSWORD_SUFFIX_PLACEHOLDER", null, null));
        Host.Run(Data.SaveAll);
        Assert.Equal(4200, RowScore());
    }

    [Fact]
    public void SignUpCreatesTheParseUserAndTheLeaderboardRowAndKeepsTheAccount()
    {
        UIController ui = BootWithUI();
        SignInToGoogle();
        Data.PlayerData.SetHighscore(3100);
        ui.ShowSignUp();
        UISignUpHandler signUp = Object.FindObjectOfType<UISignUpHandler>();
        signUp._username.value = "Ramses";
        signUp._email.value = "ramses@example.com";
        // Typed as "Ramses", the visual username is expected to be stored lower-cased, while the
        // Parse Username is PLAYER_ID.
        Host.Run(signUp.SignUpPressed);
        Host.Step(10);

        ParseSignIn.GameUser user = Accounts.Parse.CurrentUser;
        Assert.Equal(PLAYER_ID, user.Username);
        Assert.Equal("ramses", user.VisualUsername);
        PlayerDataManager player = Data.PlayerData;
        Assert.True(player.ParseAccountCreated);
        // The leaderboard row is fetched by the id kept in PlayerData and must hold the local 3100
        // highscore.
        Assert.Equal(3100, new ParseQuery<LeaderboardDataManager.Leaderboard>().GetAsync(player.LeaderboardFieldID).Result.Score);
        Assert.Equal("ramses@example.com", Data.GameSettings.Get("PlayerEmailAddress", ""));
        Assert.Null(Object.FindObjectOfType<UISignUpHandler>());
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void SignUpRefusesAnEmptyOrBannedNameABadEmailAndTakenNamesOrEmails()
    {
        UIController ui = BootWithUI();
        SignInToGoogle();
        Host.Run(() => Accounts.Parse.SignUp("other-player", "secret", "taken@example.com", "nefertiti", null, null));
        Accounts.Parse.SignOut();
        ui.ShowSignUp();
        UISignUpHandler signUp = Object.FindObjectOfType<UISignUpHandler>();
        // Each case holds a username, an email and the start of the expected dialog body.
        string[][] cases =
        {
            new[] { "", "ramses@example.com", "Invalid username." },
            new[] { "LittleHitler", "ramses@example.com", "This username is not allowed." },
            new[] { "Ramses", "ramses@", "Invalid email address." },
            new[] { "Nefertiti", "ramses@example.com", "Username already exists." },
            new[] { "Ramses", "Taken@Example.com", "This Email is already being used." },
        };
        foreach (string[] refused in cases)
        {
            signUp._username.value = refused[0];
            signUp._email.value = refused[1];
            Host.Run(signUp.SignUpPressed);
            Host.Step(5);
            Assert.NotNull(Dialog(refused[2]));
            // After each refusal the form stays open so the player can correct it.
            Assert.True(signUp._username.gameObject.activeSelf);
        }
        // Only the account made at the start exists, and no session is left open.
        Assert.Equal(1, ParseUser.Query.CountAsync().Result);
        Assert.False(Accounts.Parse.IsSignedIn);

        // Counts the open dialogs whose body starts with "Sign up failed.", so each failed request
        // adds one to the total.
        System.Func<int> failures = () => Object.FindObjectsOfType<UIDialogBoxHandler>().Count(dialog => GetField<UILabel>(dialog, "_body").text.StartsWith("Sign up failed."));
        signUp._username.value = "Nefertiti";
        Host.Run(signUp.SignUpPressed);
        Host.Step(5);
        signUp._username.value = "Ramses";
        Parse.ParseClient.SetServerReachable(false);
        Host.Run(signUp.SignUpPressed);
        Host.Step(5);
        // After the taken-name attempt and the offline attempt, exactly one failure dialog is
        // expected.
        Assert.Equal(1, failures());
        Assert.True(signUp._username.gameObject.activeSelf);
        signUp._email.value = "ramses@example.com";
        Parse.ParseClient.SetServerReachable(true);
        Host.Run(signUp.SignUpPressed);
        // The request starts while Parse is reachable, but the connection is cut before the frames
        // run. This produces a second failure dialog and the form stays open.
        Parse.ParseClient.SetServerReachable(false);
        Host.Step(5);
        Assert.True(signUp._username.gameObject.activeSelf);
        Assert.Equal(2, failures());
        Parse.ParseClient.SetServerReachable(true);
        // A Parse user named PLAYER_ID now exists. Pressing sign-up again adds a third failure
        // dialog, yet the sign-up screen is expected to close.
        Host.Run(() => Accounts.Parse.SignUp(PLAYER_ID, "secret", "mummy@example.com", "mummy", null, null));
        Accounts.Parse.SignOut();
        Host.Run(signUp.SignUpPressed);
        Host.Step(10);
        Assert.Equal(3, failures());
        Assert.Null(Object.FindObjectOfType<UISignUpHandler>());
    }

    [Fact]
    public void ReconcilingKeepsTheHigherScoresAndTheUnionOfClaimedAchievements()
    {
        BootGame();
        SignInToGoogle();
        WorldLevel one = new WorldLevel(LevelSequence.Worlds.Temple, Levels.LevelOne);
        WorldLevel two = new WorldLevel(LevelSequence.Worlds.Temple, Levels.LevelTwo);
        // The cloud slots hold Highscore 900 with Speedy claimed. World one has 800 in the cloud;
        // world two has 500, leaderboard score 40 and three stars.
        SaveSlot(Slots.PlayerData, new PlayerDataManager.PlayerData { Highscore = 900, ClaimedAchievements = new[] { Achievement.Speedy } });
        WorldLevel three = new WorldLevel(LevelSequence.Worlds.Temple, Levels.LevelThree);
        SaveSlot(Slots.WorldSettings, new[] { new WorldsDataManager.WorldLevelData(one, 800), new WorldsDataManager.WorldLevelData(two, 500, 40, WorldsDataManager.LevelStars.ThreeStars) });
        PlayerDataManager player = Data.PlayerData;
        player.SetHighscore(300);
        player.SetAchievementClaimed(Achievement.Spiked);
        // LocalOnly keeps these values off the cloud slots, so the two sides disagree until Init
        // reconciles them.
        player.Save(DataProcessType.LocalOnly);
        WorldsDataManager worlds = Data.Worlds;
        worlds.UnlockWorldLevel(one, 1200);
        worlds.UpdateStars(one, WorldsDataManager.LevelStars.TwoStars);
        worlds.UnlockWorldLevel(three, 700);
        worlds.UpdateLeaderboardScore(three, 60);
        worlds.Save(DataProcessType.LocalOnly);

        // Reconciling keeps the higher score on each side (900 over 300; 1200 over 800). Claimed
        // achievements become the union {Speedy, Spiked}, written back in that order. Per-level
        // fields such as stars and leaderboard score come from whichever side has the level.
        Host.Run(() => Data.Init(null));

        Assert.Equal(900, player.Highscore);
        Assert.True(player.IsAchievementClaimed(Achievement.Spiked) && player.IsAchievementClaimed(Achievement.Speedy));
        Assert.Equal(1200, worlds.GetHighscore(one));
        Assert.Equal(500, worlds.GetHighscore(two));
        Assert.Equal(new[] { Achievement.Speedy, Achievement.Spiked }, LoadSlot<PlayerDataManager.PlayerData>(Slots.PlayerData).ClaimedAchievements);
        Assert.Equal(1200, LoadSlot<WorldsDataManager.WorldLevelData[]>(Slots.WorldSettings).Single(w => w.Level == one.Level).HighScore);
        Assert.Equal(WorldsDataManager.LevelStars.ThreeStars, worlds.GetStars(two));
        Assert.Equal(40, worlds.GetLeaderboardScore(two));
        Assert.Equal(WorldsDataManager.LevelStars.TwoStars, LoadSlot<WorldsDataManager.WorldLevelData[]>(Slots.WorldSettings).Single(w => w.Level == one.Level).LevelStars);
        Assert.Equal(60, LoadSlot<WorldsDataManager.WorldLevelData[]>(Slots.WorldSettings).Single(w => w.Level == three.Level).LeaderboardScore);
    }

    [Fact]
    public void ACloudLoadThatFailsLeavesTheCloudSlotsAsTheyWereAndStillSavesLocally()
    {
        BootGame();
        SignInToGoogle();
        WorldLevel one = new WorldLevel(LevelSequence.Worlds.Temple, Levels.LevelOne);
        SaveSlot(Slots.PlayerData, new PlayerDataManager.PlayerData { Highscore = 900 });
        SaveSlot(Slots.WorldSettings, new[] { new WorldsDataManager.WorldLevelData(one, 800) });
        SaveSlot(Slots.Inventory, new[] { new InventoryDataManager.InventoryItemData(Items.Scarab, 500) });
        // Cloud loads fail from here, so Init and the Both saves below run without cloud access.
        PlayGameServices.SetServerReachable(false);

        Host.Run(() => Data.Init(null));
        Data.PlayerData.SetHighscore(300);
        Data.PlayerData.Save(DataProcessType.Both);
        Data.Worlds.UnlockWorldLevel(one, 200);
        Data.Worlds.Save(DataProcessType.Both);
        // Reachability is restored only so that LoadSlot can read the slots. They must still hold
        // 900, 800 and 500 while the local files hold 300 and 200.
        PlayGameServices.SetServerReachable(true);

        Assert.Equal(900, LoadSlot<PlayerDataManager.PlayerData>(Slots.PlayerData).Highscore);
        Assert.Equal(800, LoadSlot<WorldsDataManager.WorldLevelData[]>(Slots.WorldSettings).Single().HighScore);
        Assert.Equal(500, LoadSlot<InventoryDataManager.InventoryItemData[]>(Slots.Inventory).Single().Amount);
        Assert.Equal(300, new LocalDataHandler("PLAYERDATA.settings").LoadFile<PlayerDataManager.PlayerData>().Highscore);
        Assert.Equal(200, new LocalDataHandler("WORLDSDATA.settings").LoadFile<WorldsDataManager.WorldLevelData[]>().Single().HighScore);
    }

    [Fact]
    public void ScarabTransactionsAreSentToParseWhenSignedInAndThenClearedLocally()
    {
        BootGame();
        SignInToGoogle();
        ScarabTransactionsDataManager transactions = Data.ScarabTransactions;
        transactions.AddScarabTransaction(-200, "World unlock");
        transactions.AddScarabTransaction(50, "Achievement");
        LocalDataHandler localFile = new LocalDataHandler("SCARTRANDATA.settings");

        // Without a Parse account, nothing is stored on Parse and both transactions stay in the
        // local file.
        Host.Run(() => transactions.Save(DataProcessType.Both));
        Assert.Empty(Stored("ScarabTransactions"));
        Assert.Equal(2, localFile.LoadFile<ScarabTransactionsDataManager.ScarabTransactionData[]>().Length);

        CreateParseAccount();
        Host.Run(() => transactions.Save(DataProcessType.Both));
        // Once signed in, both transactions are sent in the order added and the local file is
        // emptied.
        Assert.Equal(new[] { -200, 50 }, Stored("ScarabTransactions").Select(fields => Convert.ToInt32(fields["scarabAmount"])));
        Assert.Empty(localFile.LoadFile<ScarabTransactionsDataManager.ScarabTransactionData[]>());
    }

    /// <summary>
    /// Shortcut to the DataManager singleton, which holds every data manager used by the tests.
    /// </summary>
    private static DataManager Data
    {
        get { return DataManager.Instance; }
    }

    private static SignInManager Accounts
    {
        get { return SignInManager.Instance; }
    }

    /// <summary>
    /// Reads the amount from the in-memory inventory, not from a cloud slot.
    /// </summary>
    private static int Amount(Items item)
    {
        return Data.Inventory.GetItemAmount(item);
    }

    /// <summary>
    /// Data.Init runs after sign-in so that data is loaded and reconciled with the cloud slots of
    /// the signed-in account.
    /// </summary>
    private static void SignInToGoogle()
    {
        Accounts.GoogleGameService.SignIn(null, null);
        Host.Run(() => Data.Init(null));
    }

    /// <summary>
    /// Signs up PLAYER_ID with visual name ramses. Five frames let the sign-up and its follow-up
    /// work finish.
    /// </summary>
    private static void CreateParseAccount()
    {
        Host.Run(() => Accounts.ParseSignUp(PLAYER_ID, "ramses", "ramses@example.com", null, null));
        Host.Step(5);
    }

    /// <summary>
    /// Writes a leaderboard row straight to Parse, blocking until saved, so later queries see it.
    /// </summary>
    private static void AddScore(string username, int score)
    {
        new LeaderboardDataManager.Leaderboard { Username = username, Score = score }.SaveAsync().Wait();
    }

    private static int RowScore()
    {
        // Blocks on the query. Assumes a row with PLAYER_ID as Username exists.
        return new ParseQuery<LeaderboardDataManager.Leaderboard>().WhereEqualTo("Username", PLAYER_ID).FirstAsync().Result.Score;
    }

    private static void SaveSlot(Slots slot, object data)
    {
        // Serializes with JsonWriter into the same slot format the game reads back during Init.
        new GoogleGameServicesDataHandler(slot).SaveSlot(JsonWriter.Serialize(data));
    }

    private static T LoadSlot<T>(Slots slot)
    {
        string json = null;
        // Relies on LoadSlot calling the callback before it returns; the assigned string is
        // deserialized right after.
        new GoogleGameServicesDataHandler(slot).LoadSlot(data => json = data, null);
        return new JsonReader(json).Deserialize<T>();
    }

    private static List<Dictionary<string, object>> Stored(string className)
    {
        // Reaches the Parse store through reflection. Its static All(className) returns the
        // records, and each record's Fields dictionary is copied out.
        Type store = typeof(ParseObject).Assembly.GetType("Parse.ParseStore");
        List<Dictionary<string, object>> records = new List<Dictionary<string, object>>();
        foreach (object record in (IEnumerable)store.GetMethod("All").Invoke(null, new object[] { className }))
        {
            records.Add((Dictionary<string, object>)record.GetType().GetField("Fields").GetValue(record));
        }
        return records;
    }

    private static UIDialogBoxHandler Dialog(string body)
    {
        // Matches on a prefix of the body label. Returns null when no dialog matches, so callers
        // can assert on absence.
        return Object.FindObjectsOfType<UIDialogBoxHandler>().FirstOrDefault(dialog => GetField<UILabel>(dialog, "_body").text.StartsWith(body));
    }

    private static UIAchievementsItem Item(string title)
    {
        // Single() throws if no item or more than one item has a title starting with the given
        // text.
        return Object.FindObjectsOfType<UIAchievementsItem>().Single(item => item._achievementTitle.text.StartsWith(title));
    }

    private static UIController BootWithUI()
    {
        BootGame();
        GameObject audio = NewObject("Audio", false, typeof(AudioSource), typeof(SceneAudioManager));
        audio.GetComponent<AudioSource>().volume = 0.8f;
        audio.GetComponent<SceneAudioManager>()._music = audio.GetComponent<AudioSource>();
        // The audio object is activated only after its source volume and _music are set.
        audio.SetActive(true);

        UIController ui = NewUIRoot();
        ui._settingsPrefab = Prefab("Settings");
        // Each name must be a public field of UISettingsController, because Wire looks it up with
        // Type.GetField.
        Wire(ui._settingsPrefab.AddComponent<UISettingsController>(), "_graphicsSlider", "_googleSignInSlider", "_powerUpSlider", "_facebookSignInSlider", "_soundsVoumeSlider", "_musicVolumeSlider");
        foreach (UIOnOff onOff in ui._settingsPrefab.GetComponentsInChildren<UIOnOff>(true))
        {
            // Every UIOnOff created under the settings prefab gets its own _on and _off children.
            Wire(onOff, "_on", "_off");
        }
        ui._signUpScreenPrefab = Host.NewPrefab("SignUp");
        Wire(ui._signUpScreenPrefab.AddComponent<UISignUpHandler>(), "_username", "_email");

        GameObject item = Host.NewPrefab("AchievementItem");
        UIAchievementsItem entry = Wire(item.AddComponent<UIAchievementsItem>(), "_achievementTitle", "_achievementDescription", "_achievementSlider", "_achievementProgress",
            "_prizeIcon", "_achievementPrizeCount", "_achievementIcon", "_lock", "_claimButton", "_pyramidLeft", "_pyramidRight", "_pyramidMiddle");
        // Items start with the lock and claim button hidden, so visibility in the tests comes only
        // from the achievements code.
        entry._lock.gameObject.SetActive(false);
        entry._claimButton.SetActive(false);
        ui._achievementsPrefab = Prefab("Achievements");
        UIAchievementsHandler achievements = Wire(ui._achievementsPrefab.AddComponent<UIAchievementsHandler>(), "_achievementsScrollView");
        achievements._achievementsItemPrefab = item;
        achievements._achievementsGridPrefab = Prefab("Grid", typeof(UIGrid));

        ui._leaderboardPrefab = Prefab("Leaderboard");
        UILeaderboardHandler board = Wire(ui._leaderboardPrefab.AddComponent<UILeaderboardHandler>(), "_tab1Button", "_tab2Button", "_tab3Button", "_tab4Button",
            "_tab1DivisionName", "_tab1DivisionIcon", "_tab1ScrollView", "_tab2ScrollView", "_loader", "_retryLoad");
        foreach (UIButton tab in ui._leaderboardPrefab.GetComponentsInChildren<UIButton>(true))
        {
            // Each tab button gets a sprite tinted with the board's disabled colour, plus a Label
            // child.
            tab.gameObject.AddComponent<UISprite>().color = board._disabledColor;
            Child(tab.gameObject, "Label", typeof(UILabel));
        }
        Child(board._retryLoad, "Label", typeof(UILabel));
        board._leaderboardGridPrefab = Prefab("Grid", typeof(UIGrid));
        // The row prefabs are wired the same way, and only their GameObjects are handed to the
        // board.
        board._leaderboardItemPrefab = Wire(Prefab("Row", typeof(UILeaderboardItem)).GetComponent<UILeaderboardItem>(), "_rankIDLabel", "_nicknameLabel", "_scoreLabel").gameObject;
        board._leaderboardTopPlayersItemPrefab = Wire(Prefab("TopRow", typeof(UILeaderboardTopPlayersItem)).GetComponent<UILeaderboardTopPlayersItem>(),
            "_rankIDLabel", "_nicknameLabel", "_scoreLabel", "_divisionIcon").gameObject;
        // The root is activated last, after every prefab is assigned.
        ui.gameObject.SetActive(true);
        return ui;
    }

    private static GameObject Prefab(string name, params Type[] components)
    {
        // Adds a click sound to every prefab before the extra components.
        GameObject prefab = Host.NewPrefab(name);
        ClickSound(prefab);
        foreach (Type component in components)
        {
            prefab.AddComponent(component);
        }
        return prefab;
    }

    /// <summary>
    /// For each field name, creates a child of that name on the component's object. For a
    /// GameObject or Transform field the child gets no extra component; otherwise it gets a
    /// component of the field's type. The field then receives the child, its transform or that
    /// component. Fields must be public, since Type.GetField(string) finds only public members; any
    /// other name throws. The component is returned so calls can be chained.
    /// </summary>
    private static T Wire<T>(T component, params string[] fields) where T : Component
    {
        foreach (string field in fields)
        {
            Type type = typeof(T).GetField(field).FieldType;
            bool plain = type == typeof(GameObject) || type == typeof(Transform);
            GameObject child = Child(component.gameObject, field, plain ? new Type[0] : new[] { type });
            SetField(component, field, type == typeof(GameObject) ? child : type == typeof(Transform) ? child.transform : (object)child.GetComponent(type));
        }
        return component;
    }
}
