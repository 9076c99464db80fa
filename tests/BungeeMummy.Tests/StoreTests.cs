/*
 * Drives the game's store, powerup bar and skin code through a scripted host and checks the
 * inventory counts, player state, dialog texts and achievement states that result. Each test first
 * sets up a scene with the private builders at the bottom: players, Madu objects, the powerup bar,
 * a level manager with skin prefabs, and a store prefab opened through the UI controller. Where a
 * dialog appears, DialogBody reads its text and PressOk dismisses it. Clone then finds spawned
 * prefab instances by their "(Clone)" names. Host.Step and Host.Run advance or run game code, and
 * most tests end by checking that no script raised an exception.
 */
using System.Collections.Generic;
using System.IO;
using TouchScript.Gestures;
using UnityEngine;
using Xunit;
using Items = InventoryDataManager.Items;
using State = AchievementsManager.AchievementState;
using Achievement = AchievementsManager.Achievement;
using Skins = SkinsHandler.AvailableSkins;

public class StoreTests : GameTest
{
    /// <summary>
    /// Shortcut to the inventory held by the DataManager singleton; every read and write of item
    /// counts in these tests goes through it.
    /// </summary>
    private static InventoryDataManager Inventory { get { return DataManager.Instance.Inventory; } }

    /// <summary>
    /// Two feather falls are granted, so one use leaves the button enabled with the label going
    /// from "2" to "1". After 1260 host steps the effect has run out: drag is back to 0 and the
    /// FeatherFallPowerup component is gone.
    /// </summary>
    [Fact]
    public void FeatherFallButtonSlowsThePlayerForItsLifetimeAndUsesOne()
    {
        BootGame();
        Inventory.SetItemGained(Items.FeatherFall, 2);
        GameObject player = Phero("Player");
        PowerupBarUI bar = PowerupBar();
        Assert.Equal("2", Text(bar._featherFallButton));

        bar.FeatherFall();

        // Drag 3 is the slowed state, and the spawned effect is looked up by Unity's "(Clone)"
        // instance name.
        Assert.Equal(3f, player.rigidbody.drag);
        Assert.NotNull(player.FindChild("FeatherFallEffect(Clone)"));
        Assert.Equal("1", Text(bar._featherFallButton));
        Assert.True(bar._featherFallButton.isEnabled);
        Assert.Equal(1, Inventory.GetItemAmount(Items.FeatherFall));
        Host.Step(1260);
        Assert.Equal(0f, player.rigidbody.drag);
        // Compared with == rather than Assert.Null because Unity's overloaded == treats a
        // destroyed component as null.
        Assert.True(player.GetComponent<FeatherFallPowerup>() == null);
        Assert.Empty(Host.ScriptExceptions);
    }

    /// <summary>
    /// Using the only armour disables its button. A second armour is then granted and the bar
    /// refreshed, so the button is enabled again. Pressing it while armour is still worn shows the
    /// message only, and the count stays at 1.
    /// </summary>
    [Fact]
    public void ArmourWornAlreadyOnlySaysSoAndTheRefreshedBarShowsNewCounts()
    {
        BootGame();
        Inventory.SetItemGained(Items.Armour, 1);
        GameObject player = Phero("Player");
        PowerupBarUI bar = PowerupBar();
        UIController ui = UiRoot();

        bar.Armour();
        // Armour raises the player's hit points to 5 and hangs the model on the child tagged
        // ItemEquipmentLocationCentre, which Phero creates.
        Assert.Equal(5, player.GetComponent<PlayerHitPoints>().CurrentHitPoints);
        Assert.NotNull(player.FindChildByTag("ItemEquipmentLocationCentre").FindChild("ArmourModel(Clone)"));
        Assert.False(bar._armourButton.isEnabled);

        // The count has just dropped to 0. Granting one more and calling RefreshPowerupBarUI is
        // what re-enables the button; without the refresh it would stay disabled.
        Inventory.SetItemGained(Items.Armour, 1);
        ui.RefreshPowerupBarUI();
        Assert.True(bar._armourButton.isEnabled);
        bar.Armour();

        Assert.Equal("Armour powerup already activated!", Object.FindObjectOfType<UIMessageHandler>().GetComponentInChildren<UILabel>().text);
        Assert.Equal(1, Inventory.GetItemAmount(Items.Armour));
        Assert.Equal("1", Text(bar._armourButton));
    }

    /// <summary>
    /// The first feather fall unlocks IGotThePower. Armour used alone, after the feather fall has
    /// expired, leaves ElDouble locked. A second feather fall used while the armour is still active
    /// unlocks it.
    /// </summary>
    [Fact]
    public void PowerupUnlocksIGotThePowerAndElDoubleOnlyWhileAnotherIsActive()
    {
        SignInManager.Instance.GoogleGameService.SignIn(null, null);
        BootGame();
        // Two feather falls are granted because the bar is pressed twice for FeatherFall.
        Inventory.SetItemGained(Items.FeatherFall, 2);
        Inventory.SetItemGained(Items.Armour, 1);
        Phero("Player");
        PowerupBarUI bar = PowerupBar();

        bar.FeatherFall();
        Assert.Equal(State.Unclaimed, AchievementState(Achievement.IGotThePower));
        // 1260 steps is the feather fall's lifetime in the first test, so the armour below is used
        // alone.
        Host.Step(1260);
        bar.Armour();
        Assert.Equal(State.Locked, AchievementState(Achievement.ElDouble));
        bar.FeatherFall();
        Assert.Equal(State.Unclaimed, AchievementState(Achievement.ElDouble));
    }

    /// <summary>
    /// Sets up the state the bar leaves behind when it is shown while hidden by the setting: the
    /// game is paused and the pause button is disabled and listed in _disabledButtons. Using a
    /// powerup must then unpause the game, restore time scale 1 and re-enable the listed button,
    /// without turning the AlwaysShowPowerupBar setting on.
    /// </summary>
    [Fact]
    public void HiddenBarHidesAgainUnpausesAndRestoresButtonsAfterAPowerup()
    {
        BootGame();
        DataManager.Instance.GameSettings.Set("AlwaysShowPowerupBar", false);
        Inventory.SetItemGained(Items.FeatherFall, 1);
        Phero("Player");
        PowerupBarUI bar = PowerupBar();
        // A null parent puts the button at the scene root; it gets a child label and a UIButton
        // component.
        UIButton pause = Button(null, "Pause");
        pause.isEnabled = false;
        bar._disabledButtons.Add(pause);
        GameManager.Instance.PauseGame.Pause(false);

        bar.FeatherFall();

        Assert.False(GameManager.Instance.PauseGame.IsPaused);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(pause.isEnabled);
        // The default true in Get makes the check meaningful: it passes only if false is actually
        // stored.
        Assert.False(DataManager.Instance.GameSettings.Get("AlwaysShowPowerupBar", true));
    }

    /// <summary>
    /// The selected skin is stored before the level manager exists, so the skin is applied on the
    /// first step. MetalSkin puts its own textures on the player and the Madu body, sets 5 hit
    /// points, adds an armour model and sets the bump effect used by ParticleEffectPlayOnCollide.
    /// </summary>
    [Fact]
    public void LevelStartDressesThePlayerInTheSelectedSkin()
    {
        DataManager.Instance.GameSettings.Set("SelectedSkin", (int)Skins.MetalSkin);
        GameObject player = Phero("Player");
        GameObject madu = Madu("Madu");
        SkinsHandler skins = LevelManager();

        Host.Step();

        // Reads the textures from the component on the prefab LevelManager built. The Same checks
        // then show that the renderers were given those exact Texture2D objects.
        MetalSkin metal = skins._metalSkinPrefab.GetComponent<MetalSkin>();
        Assert.Equal(Skins.MetalSkin, skins.CurrentSkin);
        Assert.Same(metal._tutSkin, player.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture);
        Assert.Same(metal._maduSkin, madu.FindChild("MaduBody").GetComponent<MeshRenderer>().material.mainTexture);
        Assert.Equal(5, player.GetComponent<PlayerHitPoints>().CurrentHitPoints);
        Assert.NotNull(player.FindChild("ArmourModel(Clone)"));
        Assert.Same(metal._bumpEffect, player.GetComponent<ParticleEffectPlayOnCollide>()._collisionEffectPrefab);
        Assert.Empty(Host.ScriptExceptions);
    }

    /// <summary>
    /// Changing from the metal skin to the astronaut skin must remove everything the metal skin
    /// added: hit points go back to 1 with no respawn handler, and both the armour model and the
    /// collide effect disappear. At the same time the astronaut's own changes apply: drag 3, the
    /// Madu lamp renderer hidden, and a Ufo clone under the object tagged Madu.
    /// </summary>
    [Fact]
    public void AnotherSkinTakesOffTheExtrasOfTheLast()
    {
        DataManager.Instance.GameSettings.Set("SelectedSkin", (int)Skins.MetalSkin);
        GameObject player = Phero("Player");
        // The lamp is taken from the Madu built here; its MeshRenderer is checked after the skin
        // change.
        GameObject lamp = Madu("Madu").FindChild("Lamp");
        SkinsHandler skins = LevelManager();
        Host.Step();

        skins.ActivateSkin(Skins.AstronautSkin);
        Host.Step();

        Assert.Equal(1, player.GetComponent<PlayerHitPoints>().CurrentHitPoints);
        Assert.Null(player.GetComponent<PlayerHitPoints>().OnRespawn);
        Assert.True(player.FindChild("ArmourModel(Clone)") == null);
        Assert.True(player.GetComponent<ParticleEffectPlayOnCollide>() == null);
        Assert.Equal(3f, player.rigidbody.drag);
        Assert.False(lamp.GetComponent<MeshRenderer>().enabled);
        Assert.NotNull(GameObject.FindGameObjectWithTag("Madu").FindChild("Ufo(Clone)"));
        Assert.Empty(Host.ScriptExceptions);
    }

    /// <summary>
    /// With the ninja skin selected, a bandage that hits an enemy spawns the strong-hit sound at
    /// the enemy's position and plays it. The prefab fields are filled and put on the skins handler
    /// before the first step, because the skin is applied during that step.
    /// </summary>
    [Fact]
    public void NinjaSkinStrongBandageHitsAnEnemyWithItsSound()
    {
        DataManager.Instance.GameSettings.Set("SelectedSkin", (int)Skins.NinjaSkin);
        SkinsHandler skins = LevelManager();
        BandageManager bandages = BandagePlayer();
        // Tags the bandage player's Back child as ItemEquipmentLocationBack, which the ninja skin
        // setup looks up by tag.
        Child(bandages.gameObject, "Back").tag = "ItemEquipmentLocationBack";
        Madu("Madu");
        NinjaSkin ninja = SkinPrefab<NinjaSkin>("NinjaSkin");
        ninja._ninjaSwordsPrefab = Host.NewPrefab("NinjaSwords");
        ninja._strongBandageMaterial = new Material(Shader.Find("Diffuse"));
        ninja._strongBandageEffect = Effect("StrongEffect");
        ninja._strongBandageHitSfx = ClickSound(Host.NewPrefab("StrongHit")).gameObject;
        skins._ninjaSkinPrefab = ninja.gameObject;
        // The enemy is built inactive, placed on the Enemies layer at (3, 4, 0) and only then
        // activated.
        GameObject enemy = NewObject("Mummy", false, typeof(BoxCollider), typeof(Rigidbody), typeof(EnemyHitPoints));
        enemy.layer = LayerMask.NameToLayer("Enemies");
        enemy.transform.position = new Vector3(3f, 4f, 0f);
        enemy.SetActive(true);
        Host.Step();

        // Aims at the enemy's screen position. The collision is then sent by hand to the bandage
        // end point, so the hit does not depend on physics.
        bandages.ShootNewBandage(Camera.main.WorldToScreenPoint(enemy.transform.position));
        Bandage bandage = Object.FindObjectOfType<Bandage>();
        Host.Step();
        bandage.EndPoint.gameObject.SendMessage("OnCollisionEnter", new Collision(enemy.collider));

        Assert.Equal(Skins.NinjaSkin, skins.CurrentSkin);
        Assert.Equal(enemy.transform.position, Clone("StrongHit").transform.position);
        Assert.True(Clone("StrongHit").GetComponent<AudioSource>().isPlaying);
        Assert.Empty(Host.ScriptExceptions);
    }

    /// <summary>
    /// Starting from 250 scarabs, the shop centres on the Armour item (price 120, pack size 2) and
    /// buys it: 250 - 120 = 130 scarabs and 0 + 2 = 2 armour. The labels and the TotalScarabsUI
    /// counter must show the new values.
    /// </summary>
    [Fact]
    public void StoreSellsAPowerupForScarabsAndSavesTheInventoryOnClose()
    {
        BootGame();
        Inventory.SetItemGained(Items.Scarab, 250);
        GameObject store = OpenStore();
        UIStoreHandler tabs = store.GetComponent<UIStoreHandler>();
        tabs.EnableSkinsTab();
        // EnableSkinsTab gives the skins tab the enabled colour and the powerups tab the disabled
        // colour.
        Assert.Equal(tabs._enabledColor, tabs._skinsTab.defaultColor);
        Assert.Equal(tabs._disabledColor, tabs._powerupsTab.defaultColor);
        Assert.Equal("Feather Fall", Label(store, "PowerupTitle"));
        Assert.Equal("You Have:  0", Label(store, "Amount"));
        UIStorePowerupHandler powerups = store.GetComponentInChildren<UIStorePowerupHandler>();
        // The grid children are named after the item enum by StorePowerup, so "Armour" finds the
        // second item. One step lets the centring update the shared title label.
        powerups._grid.GetComponent<UICenterOnChild>().CenterOn(powerups._grid.transform.FindChild("Armour"));
        Host.Step();
        Assert.Equal("Armour", Label(store, "PowerupTitle"));

        powerups.BuyPowerup();
        Assert.Equal("Confirm purchase of 120 scarabs.", DialogBody());
        PressOk();

        Assert.Equal(130, Inventory.GetItemAmount(Items.Scarab));
        Assert.Equal(2, Inventory.GetItemAmount(Items.Armour));
        Assert.Equal(0, Inventory.GetItemAmount(Items.FeatherFall));
        Assert.Equal("You Have:  2", Label(store, "Amount"));
        Assert.Equal("130", Object.FindObjectOfType<TotalScarabsUI>().GetComponent<UILabel>().text);

        // The inventory file is deleted before Close, so finding Armour = 2 in it afterwards shows
        // that closing the store wrote it. Twenty steps give the store time to be destroyed.
        string file = Path.Combine(DataPath, "INVENTORYDATA.settings");
        File.Delete(file);
        tabs.Close();
        Host.Step(20);

        Assert.True(store == null);
        InventoryDataManager.InventoryItemData[] saved = new LocalDataHandler("INVENTORYDATA.settings").LoadFile<InventoryDataManager.InventoryItemData[]>();
        Assert.Contains(saved, item => item.Item == Items.Armour && item.Amount == 2);
        Assert.Empty(Host.ScriptExceptions);
    }

    /// <summary>
    /// 90 scarabs is below the 100-scarab feather fall that is shown first and the 500-scarab metal
    /// skin. Each purchase must show the shortage message and change no count.
    /// </summary>
    [Fact]
    public void TooFewScarabsOnlySaysSoAndBuysNothing()
    {
        BootGame();
        Inventory.SetItemGained(Items.Scarab, 90);
        GameObject store = OpenStore();

        store.GetComponentInChildren<UIStorePowerupHandler>().BuyPowerup();
        Assert.Equal("You do not have enough scarabs to buy this item.", DialogBody());
        PressOk();
        store.GetComponentInChildren<UIStoreSkinHandler>().BuySkin();
        Assert.Equal("You do not have enough scarabs to buy this item.", DialogBody());
        PressOk();

        Assert.Equal(90, Inventory.GetItemAmount(Items.Scarab));
        Assert.Equal(0, Inventory.GetItemAmount(Items.FeatherFall));
        Assert.Equal(0, Inventory.GetItemAmount(Items.MetalSkin));
    }

    /// <summary>
    /// Starting from 600 scarabs, the metal skin at 500 leaves 100. Before buying, the armour model
    /// appears only on the store's preview Phero, not on the scene player. After buying, the item
    /// swaps its Buy button for Select and unlocks SuitUp1 but not SuitUp2. Selecting it stores the
    /// skin id and gives the player 5 hit points.
    /// </summary>
    [Fact]
    public void SkinIsPreviewedOnlyInTheStoreThenBoughtCountingSuitUpAndSelectedToWear()
    {
        SignInManager.Instance.GoogleGameService.SignIn(null, null);
        BootGame();
        Inventory.SetItemGained(Items.Scarab, 600);
        GameObject player = Phero("Player");
        Madu("Madu");
        GameObject store = OpenStore();
        UIStoreSkinHandler skins = store.GetComponentInChildren<UIStoreSkinHandler>();
        StoreSkinItem metal = store.GetComponentInChildren<StoreSkinItem>();
        Assert.True(metal._buyButton.activeSelf);
        Assert.NotNull(skins._phero.FindChild("ArmourStoreModel(Clone)"));
        // The preview Phero is built with a parent, so it has no Rigidbody or hit points. The
        // scene player must stay untouched while the preview is shown.
        Assert.True(player.GetComponent<ArmourPowerup>() == null);

        skins.BuySkin();
        Assert.Equal("Confirm purchase of 500 scarabs.", DialogBody());
        PressOk();
        Assert.Equal(100, Inventory.GetItemAmount(Items.Scarab));
        Assert.Equal(1, Inventory.GetItemAmount(Items.MetalSkin));
        Assert.False(metal._buyButton.activeSelf);
        Assert.True(metal._selectButton.activeSelf);
        DataManager.Instance.Achievements.ConvertToAchievementData(null);
        Assert.Equal(State.Unclaimed, AchievementState(Achievement.SuitUp1));
        Assert.Equal(State.Locked, AchievementState(Achievement.SuitUp2));

        skins.SelectSkin();

        Assert.True(metal._selectedIcon.activeSelf);
        Assert.Equal((int)Skins.MetalSkin, DataManager.Instance.GameSettings.Get("SelectedSkin", 0));
        Assert.Equal(5, player.GetComponent<PlayerHitPoints>().CurrentHitPoints);
    }

    /// <summary>
    /// The first purchase is not approved, so confirming it adds nothing and shows the failure
    /// dialog, which is dismissed. After ApproveNextPurchase, the same button plus a single confirm
    /// adds the 500-scarab bundle.
    /// </summary>
    [Fact]
    public void ScarabBundleIsAddedOnlyWhenThePurchaseIsPaid()
    {
        BootGame();
        OpenStore();
        StoreBundleItem bundle = Object.FindObjectOfType<StoreBundleItem>();
        Assert.Equal("$0.99", Label(bundle.gameObject, "Price"));

        Host.Run(bundle.OnBuyButtonClick);
        Assert.Equal("Are you sure you want to buy 500 Scarabs?", DialogBody());
        PressOk();
        Assert.Equal(0, Inventory.GetItemAmount(Items.Scarab));
        Assert.Equal("The purchase was not completed, please try again later.", DialogBody());
        PressOk();

        Unibiller.ApproveNextPurchase();
        Host.Run(bundle.OnBuyButtonClick);
        PressOk();
        Assert.Equal(500, Inventory.GetItemAmount(Items.Scarab));
    }

    /// <summary>
    /// A purchase is pre-approved and an advert video is made available, so losing server reach is
    /// the only reason left for both failures. Nothing is credited, and the video stays available
    /// because it was not consumed.
    /// </summary>
    [Fact]
    public void WithoutConnectionBundlesAndAdvertsOnlySaySoAndGiveNothing()
    {
        BootGame();
        OpenStore();
        Unibiller.ApproveNextPurchase();
        AdColony.MakeVideoAvailable("YOUR_ADCOLONY_STORE_ZONE_ID", "Scarabs", 50);
        Parse.ParseClient.SetServerReachable(false);

        Host.Run(Object.FindObjectOfType<StoreBundleItem>().OnBuyButtonClick);
        // The first OK confirms the bundle purchase; the connection message appears only after
        // that.
        PressOk();
        Assert.Equal("You need to connect to the internet to buy Scarabs. Connect to WiFi, or Mobile Data and retry.", DialogBody());
        PressOk();
        Host.Run(Object.FindObjectOfType<UIStoreEarnHandler>().WatchAdvert);
        Host.Step(5);
        Assert.Equal("Internet connection is not available.", DialogBody());

        Assert.Equal(0, Inventory.GetItemAmount(Items.Scarab));
        Assert.True(AdColony.IsVideoAvailable("YOUR_ADCOLONY_STORE_ZONE_ID"));
        Assert.Empty(Host.ScriptExceptions);
    }

    /// <summary>
    /// Each earn action credits once: 50 for the advert, 20 for the share and 3 for the invite with
    /// three selected friends, 73 in all. Repeating all three right away credits nothing and shows
    /// a wait dialog each. Moving the stored advert time back six hours lets one more advert add
    /// 50, so 73 + 50 = 123.
    /// </summary>
    [Fact]
    public void AdvertShareAndInviteEachEarnScarabsOncePerSixHours()
    {
        BootGame();
        OpenStore();
        UIStoreEarnHandler earn = Object.FindObjectOfType<UIStoreEarnHandler>();
        AdColony.MakeVideoAvailable("YOUR_ADCOLONY_STORE_ZONE_ID", "Scarabs", 50);
        // Two videos are made available, so the second WatchAdvert is refused only by the six-hour
        // wait and not by a missing video.
        AdColony.MakeVideoAvailable("YOUR_ADCOLONY_STORE_ZONE_ID", "Scarabs", 50);
        FB.SelectFriends("1", "2", "3");

        Host.Run(earn.WatchAdvert);
        Host.Run(earn.ShareOnFacebook);
        Host.Run(earn.InviteFacebookFriends);
        Host.Step(5);
        Assert.Equal(50 + 20 + 3, Inventory.GetItemAmount(Items.Scarab));

        Host.Run(earn.WatchAdvert);
        Host.Run(earn.ShareOnFacebook);
        Host.Run(earn.InviteFacebookFriends);
        Host.Step(5);
        Assert.Equal(73, Inventory.GetItemAmount(Items.Scarab));
        // The dialogs are not dismissed, so all three wait messages are open at once. Each starts
        // with 5:59 because only a few steps have passed since the first round.
        List<string> waits = new List<UIDialogBoxHandler>(Object.FindObjectsOfType<UIDialogBoxHandler>()).ConvertAll(dialog => Label(dialog.gameObject, "BodyText"));
        Assert.Contains(waits, text => text.StartsWith("You can watch another advert in 5:59:"));
        Assert.Contains(waits, text => text.StartsWith("You can share your next post in 5:59:"));
        Assert.Contains(waits, text => text.StartsWith("You can invite friends in 5:59:"));

        DataManager.Instance.GameSettings.Set("StoreWatchAdvertDone", System.DateTime.Now.AddHours(-6));
        Host.Run(earn.WatchAdvert);
        Host.Step(5);
        Assert.Equal(123, Inventory.GetItemAmount(Items.Scarab));
        Assert.Empty(Host.ScriptExceptions);
    }

    /// <summary>
    /// The double-length, strong and stun powerups are each used once before one shot: two of them
    /// use up their single item and the stun count drops from 2 to 1. The shot must reach 10 units
    /// with the double-length effect at its end and the strong material. On the hit, the enemy
    /// drops to 1 hit point, the strong-hit sound plays there, and the enemy is stunned with body
    /// and collider off and a stun model placed on it. After 260 steps the stun ends and the model
    /// is removed.
    /// </summary>
    [Fact]
    public void BandagePowerupsLengthenAndStrengthenTheNextShotWhichStunsTheEnemyItHitsEachUsingOne()
    {
        BootGame();
        Inventory.SetItemGained(Items.DoubleLengthBandage, 1);
        Inventory.SetItemGained(Items.StrongBandage, 1);
        Inventory.SetItemGained(Items.StunBandage, 2);
        BandageManager bandages = BandagePlayer();
        PowerupBarUI bar = PowerupBar();
        PowerupsHandler handler = bar.GetComponent<PowerupsHandler>();
        handler._doubleLengthEffectPrefab = Effect("DoubleLengthEffect");
        handler._strongBandageMaterial = new Material(Shader.Find("Diffuse"));
        handler._strongBandageEffect = Effect("StrongEffect");
        handler._strongBandageHitSfx = ClickSound(Host.NewPrefab("StrongHit")).gameObject;
        // The stun model prefab needs a SphereCollider, and the mist and torn-bandage effects need
        // particle systems; these are set on the handler before the first use.
        handler._stunBandageModelPrefab = Host.NewPrefab("StunModel").AddComponent<SphereCollider>().gameObject;
        handler._stunBandageMistEffectPrefab = Effect("Mist");
        handler._tornBandageModelEffectPrefab = Effect("TornBandage");
        GameObject enemy = NewObject("Mummy", false, typeof(BoxCollider), typeof(Rigidbody), typeof(EnemyHitPoints));
        enemy.layer = LayerMask.NameToLayer("Enemies");
        enemy.transform.position = new Vector3(3f, 4f, 0f);
        // The enemy starts kinematic. The drop-zone trigger sent below must not turn that off
        // while the enemy is stunned.
        enemy.rigidbody.isKinematic = true;
        MeshRenderer body = Add<MeshRenderer>(enemy, "Body");
        GameObject dropZone = Child(enemy, "DropZone", typeof(SphereCollider), typeof(EnemyDropOnPlayer));
        enemy.SetActive(true);

        bar.DoubleLengthBandage();
        bar.StrongBandage();
        bar.StunBandage();
        Assert.Equal(0, Inventory.GetItemAmount(Items.DoubleLengthBandage));
        Assert.Equal(0, Inventory.GetItemAmount(Items.StrongBandage));
        Assert.Equal(1, Inventory.GetItemAmount(Items.StunBandage));

        bandages.ShootNewBandage(Camera.main.WorldToScreenPoint(enemy.transform.position));
        Bandage bandage = Object.FindObjectOfType<Bandage>();
        Host.Step();
        // _maxDistance is private, so it is read by name from the bandage.
        Assert.Equal(10f, GetField<float>(bandage, "_maxDistance"));
        Assert.Equal(bandage.EndPoint.position, Clone("DoubleLengthEffect").transform.position);
        Assert.Same(handler._strongBandageMaterial, bandage.GetComponent<LineRenderer>().material);

        bandage.EndPoint.gameObject.SendMessage("OnCollisionEnter", new Collision(enemy.collider));
        Assert.Equal(1, enemy.GetComponent<EnemyHitPoints>().CurrentHitPoints);
        Assert.Equal(enemy.transform.position, Clone("StrongHit").transform.position);
        Assert.True(Clone("StrongHit").GetComponent<AudioSource>().isPlaying);
        Assert.False(body.enabled);
        Assert.False(enemy.collider.enabled);
        Assert.Equal(enemy.transform.position, Clone("StunModel").transform.position);
        dropZone.SendMessage("OnTriggerEnter", bandages.collider);
        Assert.True(enemy.rigidbody.isKinematic);

        Host.Step(260);
        Assert.True(body.enabled);
        Assert.True(enemy.collider.enabled);
        Assert.Null(Clone("StunModel"));
        Assert.Empty(Host.ScriptExceptions);
    }

    /// <summary>
    /// Two enemies are hit 100 steps apart and each stun runs for its own 260 steps. Enemy 0, hit
    /// at step 0, is free at step 260, while enemy 1, hit at step 100, is still stunned. It is free
    /// 100 steps later, at step 360. A bandage that hits after the powerup was destroyed stuns
    /// nothing, and destroying the powerup again after a fresh use raises no exception.
    /// </summary>
    [Fact]
    public void StunBandageStunsTwoEnemiesEachForItsOwnTimeAndNoneOnceRemoved()
    {
        BootGame();
        Inventory.SetItemGained(Items.StunBandage, 2);
        BandageManager bandages = BandagePlayer();
        PowerupBarUI bar = PowerupBar();
        PowerupsHandler handler = bar.GetComponent<PowerupsHandler>();
        handler._stunBandageModelPrefab = Host.NewPrefab("StunModel").AddComponent<SphereCollider>().gameObject;
        handler._stunBandageMistEffectPrefab = Effect("Mist");
        handler._tornBandageModelEffectPrefab = Effect("TornBandage");
        Bandage shot = null;
        // OnBandageShot keeps the latest bandage in shot, so after each ShootNewBandage it points
        // to the bandage just fired.
        bandages.OnBandageShot += bandage => shot = bandage;
        // Each enemy is kinematic on the Enemies layer at height 4, at x = 3, -3 and 0.
        GameObject[] enemies = { StunnableEnemy(3f), StunnableEnemy(-3f), StunnableEnemy(0f) };
        bar.StunBandage();

        for (int i = 0; i < 2; i++)
        {
            bandages.ShootNewBandage(Camera.main.WorldToScreenPoint(enemies[i].transform.position));
            shot.EndPoint.gameObject.SendMessage("OnCollisionEnter", new Collision(enemies[i].collider));
            Host.Step(100);
        }
        Host.Step(60);
        // A stun must leave the enemy where it was.
        Assert.Equal(new Vector3(3f, 4f, 0f), enemies[0].transform.position);
        Assert.True(enemies[0].collider.enabled);
        Assert.False(enemies[1].collider.enabled);
        Assert.NotNull(Clone("StunModel"));
        Host.Step(100);
        Assert.True(enemies[1].collider.enabled);

        bandages.ShootNewBandage(Camera.main.WorldToScreenPoint(enemies[2].transform.position));
        // Keeps the first of two bandages fired at enemy 2. The powerup is then destroyed, and the
        // hit on this earlier bandage must not stun.
        Bandage early = shot;
        bandages.ShootNewBandage(Camera.main.WorldToScreenPoint(enemies[2].transform.position));
        bandages.GetComponent<StunBandagePowerup>().DestroyPowerup();
        early.EndPoint.gameObject.SendMessage("OnCollisionEnter", new Collision(enemies[2].collider));
        Assert.True(enemies[2].collider.enabled);
        Host.Step();
        // Uses the second of the two granted stun bandages. The powerup is then destroyed before
        // any shot, which must raise no exception.
        bar.StunBandage();
        bandages.GetComponent<StunBandagePowerup>().DestroyPowerup();
        Assert.Empty(Host.ScriptExceptions);
    }

    /// <summary>
    /// Builds an enemy that StunBandageStunsTwoEnemies can hit and stun, at (x, 4, 0). It is
    /// assembled inactive and activated last, after its layer, position and kinematic flag are set.
    /// </summary>
    private static GameObject StunnableEnemy(float x)
    {
        GameObject enemy = NewObject("Mummy", false, typeof(BoxCollider), typeof(Rigidbody), typeof(EnemyHitPoints));
        enemy.layer = LayerMask.NameToLayer("Enemies");
        enemy.transform.position = new Vector3(x, 4f, 0f);
        enemy.rigidbody.isKinematic = true;
        enemy.SetActive(true);
        return enemy;
    }

    /// <summary>
    /// The balloon prefab gets a spring joint, a line renderer, a tap gesture and a pop effect with
    /// sound. Using the powerup spends the only balloon and ties the joint to the player's
    /// rigidbody. After 10 steps the balloon rises faster than 3.9. A tap hides it, plays the pop,
    /// removes the player's FloatingBandagePowerup, and the balloon must be destroyed within 300
    /// steps.
    /// </summary>
    [Fact]
    public void FloatingBalloonPullsThePlayerUpUntilTappedThenPopsAndUsesOne()
    {
        BootGame();
        Inventory.SetItemGained(Items.FloatingBalloon, 1);
        GameObject player = BandagePlayer().gameObject;
        PowerupBarUI bar = PowerupBar();
        GameObject prefab = Host.NewPrefab("Balloon");
        ClickSound(Child(prefab, "PopEffect", typeof(ParticleSystem)));
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<SpringJoint>();
        prefab.AddComponent<LineRenderer>();
        prefab.AddComponent<MeshRenderer>();
        prefab.AddComponent<TapGesture>();
        prefab.AddComponent<PlayerHitPoints>();
        bar.GetComponent<PowerupsHandler>()._floatingBandagePrefab = prefab;

        bar.FloatingBandage();
        Host.Step(10);

        GameObject balloon = Clone("Balloon");
        Assert.Equal(0, Inventory.GetItemAmount(Items.FloatingBalloon));
        Assert.Same(player.rigidbody, balloon.GetComponent<SpringJoint>().connectedBody);
        Assert.True(balloon.rigidbody.velocity.y > 3.9f);
        balloon.GetComponent<TapGesture>().RaiseTapped(new Vector2(0f, 0f));
        Host.Step();

        Assert.False(balloon.GetComponent<MeshRenderer>().enabled);
        Assert.True(balloon.FindChild("PopEffect").particleSystem.isPlaying);
        Assert.True(player.GetComponent<FloatingBandagePowerup>() == null);
        Assert.True(Host.RunUntil(() => balloon == null, 300));
        Assert.Empty(Host.ScriptExceptions);
    }

    /// <summary>
    /// Looks up the entry for one achievement in the DataManager's achievement list and returns its
    /// state.
    /// </summary>
    private static State AchievementState(Achievement achievement)
    {
        return DataManager.Instance.Achievements.AchievementsDataList.Find(data => data.Achievement == achievement).State;
    }

    /// <summary>
    /// Makes a child named name under parent, at the scene root when parent is null. The child gets
    /// a "Label" child with a UILabel, which Text reads, and a UIButton component that is returned.
    /// </summary>
    private static UIButton Button(GameObject parent, string name)
    {
        GameObject button = Child(parent, name);
        Add<UILabel>(button, "Label");
        return button.AddComponent<UIButton>();
    }

    private static string Text(UIButton button)
    {
        return button.GetComponentInChildren<UILabel>().text;
    }

    /// <summary>
    /// Finds the named child of root and returns the text of its UILabel.
    /// </summary>
    private static string Label(GameObject root, string name)
    {
        return root.FindChild(name).GetComponent<UILabel>().text;
    }

    /// <summary>
    /// Builds a Phero with a skinned body and a child tagged ItemEquipmentLocationCentre, the tag
    /// that armour lookups use. Only a scene-root Phero gets a Rigidbody and PlayerHitPoints; the
    /// store preview passes a parent and so has neither.
    /// </summary>
    private static GameObject Phero(string tag, GameObject parent = null)
    {
        GameObject phero = Child(parent, "Phero");
        phero.tag = tag;
        Child(phero, "Body").AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
        Child(phero, "Centre").tag = "ItemEquipmentLocationCentre";
        if (parent == null)
        {
            phero.AddComponent<Rigidbody>();
            phero.AddComponent<PlayerHitPoints>();
        }
        return phero;
    }

    /// <summary>
    /// Builds a Madu object with a textured MaduBody, a Lamp that has a Flame child, a renderer and
    /// a collider, and a centre equipment point. The astronaut skin hides the Lamp renderer.
    /// </summary>
    private static GameObject Madu(string tag, GameObject parent = null)
    {
        GameObject madu = Child(parent, "Madu");
        madu.tag = tag;
        Child(madu, "MaduBody").AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
        GameObject lamp = Child(madu, "Lamp");
        Child(lamp, "Flame");
        lamp.AddComponent<MeshRenderer>();
        lamp.AddComponent<CapsuleCollider>();
        Child(madu, "Centre").tag = "ItemEquipmentLocationCentre";
        return madu;
    }

    /// <summary>
    /// The bar is kept inactive while it is assembled, so that PowerupsHandler and PowerupBarUI
    /// start only when SetActive(true) runs, with all prefabs, buttons and lists already set. Each
    /// button field is set by name: "featherFall" becomes _featherFallButton, and so on for all
    /// seven.
    /// </summary>
    private static PowerupBarUI PowerupBar()
    {
        GameObject bar = new GameObject("PowerupBar");
        bar.SetActive(false);
        bar.AddComponent<TweenPosition>();
        PowerupsHandler handler = bar.AddComponent<PowerupsHandler>();
        handler._featherFallEffectPrefab = Host.NewPrefab("FeatherFallEffect");
        handler._armourModelPrefab = Host.NewPrefab("ArmourModel");
        handler._hitEffectPrefab = Host.NewPrefab("HitEffect");
        PowerupBarUI ui = bar.AddComponent<PowerupBarUI>();
        foreach (string name in new[] { "doubleLengthBandage", "featherFall", "stunBandage", "armour", "floatingBalloon", "maduFly", "strongBandage" })
            SetField(ui, "_" + name + "Button", Button(bar, name));
        ui._disabledButtons = new List<UIButton>();
        ui._powerupSound = ClickSound(Child(bar, "PowerupSound"));
        bar.SetActive(true);
        return ui;
    }

    /// <summary>
    /// Puts a main camera at z = -10 looking at the z = 0 plane, so WorldToScreenPoint gives usable
    /// aim points for enemies there. The player stands at (1, -2, 0) on the Player layer. Its
    /// bandage end point sticks only to the Poles layer and has empty renderer and effect lists for
    /// HitObject.
    /// </summary>
    private static BandageManager BandagePlayer()
    {
        new GameObject("Camera", typeof(Camera)).tag = "MainCamera";
        Camera.main.transform.position = new Vector3(0f, 0f, -10f);
        GameObject player = Phero("Player");
        player.layer = LayerMask.NameToLayer("Player");
        player.transform.position = new Vector3(1f, -2f, 0f);
        player.AddComponent<SphereCollider>();
        Child(player, "BandagePoint");
        GameObject bandage = BandagePrefab();
        GameObject end = bandage.FindChild("EndPoint");
        end.layer = LayerMask.NameToLayer("Bandages");
        end.GetComponent<BandageEndPoint>()._sticksTo = 1 << LayerMask.NameToLayer("Poles");
        end.GetComponent<HitObject>()._disableRenderers = new List<Renderer>();
        end.GetComponent<HitObject>()._stopEffects = new List<ParticleSystem>();
        BandageManager bandages = player.AddComponent<BandageManager>();
        bandages._bandagePrefab = bandage;
        return bandages;
    }

    private static GameObject Effect(string name)
    {
        return Host.NewPrefab(name).AddComponent<ParticleSystem>().gameObject;
    }

    /// <summary>
    /// Returns the first scene object named prefab + "(Clone)", or null if there is none. When
    /// several clones share a name, which one comes back depends on the order FindObjectsOfType
    /// returns.
    /// </summary>
    private static GameObject Clone(string prefab)
    {
        Transform clone = new List<Transform>(Object.FindObjectsOfType<Transform>()).Find(found => found.name == prefab + "(Clone)");
        return clone == null ? null : clone.gameObject;
    }

    /// <summary>
    /// GameManager and SkinsHandler are added while the object is inactive, so they start only
    /// after SkinPrefabs has filled in the prefab fields.
    /// </summary>
    private static SkinsHandler LevelManager()
    {
        GameObject manager = new GameObject("GameManager");
        manager.SetActive(false);
        manager.AddComponent<GameManager>();
        SkinsHandler skins = manager.AddComponent<SkinsHandler>();
        SkinPrefabs(skins);
        manager.SetActive(true);
        return skins;
    }

    /// <summary>
    /// Fills the default, metal and astronaut skin prefab fields. The metal skin gets armour
    /// models, a hit effect and a "Sparks" bump effect. The astronaut skin uses the same Ufo
    /// prefab, with a Light child, both in the level and in the store.
    /// </summary>
    private static void SkinPrefabs(SkinsHandler skins)
    {
        skins._defaultSkinPrefab = SkinPrefab<DefaultSkin>("DefaultSkin").gameObject;
        MetalSkin metal = SkinPrefab<MetalSkin>("MetalSkin");
        metal._armourModelPrefab = Host.NewPrefab("ArmourModel");
        metal._armourModelStorePrefab = Host.NewPrefab("ArmourStoreModel");
        metal._armourHitEffectPrefab = Host.NewPrefab("HitEffect");
        metal._hasBumpEffect = true;
        metal._bumpEffect = Host.NewPrefab("Sparks");
        skins._metalSkinPrefab = metal.gameObject;
        AstronautSkin astronaut = SkinPrefab<AstronautSkin>("AstronautSkin");
        astronaut._maduUfoPrefab = Host.NewPrefab("Ufo");
        Child(astronaut._maduUfoPrefab, "Light").AddComponent<Light>();
        astronaut._maduUfoStorePrefab = astronaut._maduUfoPrefab;
        skins._astronautPrefab = astronaut.gameObject;
    }

    /// <summary>
    /// Turns on both texture flags and gives distinct new textures for the Phero and the Madu, so
    /// tests can check which texture ended up on each renderer.
    /// </summary>
    private static T SkinPrefab<T>(string name) where T : SkinBase
    {
        T skin = Host.NewPrefab(name).AddComponent<T>();
        skin._hasTutSkin = skin._hasMaduSkin = true;
        skin._tutSkin = new Texture2D(64, 64);
        skin._maduSkin = new Texture2D(32, 32);
        return skin;
    }

    /// <summary>
    /// Also creates the root TotalScarabs label that shows the scarab total after purchases. The UI
    /// root is activated only after its store prefab is set.
    /// </summary>
    private static UIController UiRoot()
    {
        Add<UILabel>(null, "TotalScarabs").gameObject.AddComponent<TotalScarabsUI>();
        UIController ui = NewUIRoot();
        ui._storePrefab = StorePrefab();
        ui.gameObject.SetActive(true);
        return ui;
    }

    /// <summary>
    /// Builds a store with four tabs, the first white and the others grey. The powerups panel holds
    /// Feather Fall (100, pack of 3) and Armour (120, pack of 2), and both items write to one
    /// shared set of title, price and amount labels. The skins panel has one Metal item priced 500
    /// with its own preview Phero and Madu. There is also a bundle item and a free panel for
    /// UIStoreEarnHandler.
    /// </summary>
    private static GameObject StorePrefab()
    {
        GameObject store = Host.NewPrefab("Store");
        UIButton[] tabs = { Button(store, "PowerupsTab"), Button(store, "SkinsTab"), Button(store, "BundlesTab"), Button(store, "FreeTab") };
        foreach (UIButton tab in tabs)
            tab.gameObject.AddComponent<UISprite>().color = tab == tabs[0] ? new Color(1f, 1f, 1f, 1f) : new Color(0.73f, 0.73f, 0.73f, 1f);

        GameObject powerups = Child(store, "PowerupsPanel");
        GameObject grid = Child(powerups, "Grid");
        UILabel title = Add<UILabel>(powerups, "PowerupTitle");
        UILabel price = Add<UILabel>(powerups, "Price");
        UILabel amount = Add<UILabel>(powerups, "Amount");
        foreach (StorePowerupItem powerup in new[] { StorePowerup(grid, Items.FeatherFall, "Feather Fall", 100, 3), StorePowerup(grid, Items.Armour, "Armour", 120, 2) })
        {
            powerup._titleLabel = title;
            // Both the description and the price field point to the same Price label.
            powerup._descrptionLabel = powerup._priceLabel = price;
            powerup._currentAmount = amount;
        }
        grid.AddComponent<UICenterOnChild>();
        powerups.AddComponent<UISpriteAnimation>();
        UIStorePowerupHandler powerupHandler = powerups.AddComponent<UIStorePowerupHandler>();
        powerupHandler._grid = grid;
        powerupHandler._buyingSound = ClickSound(Child(powerups, "BuySound"));

        GameObject skins = Child(store, "SkinsPanel");
        GameObject skinGrid = Child(skins, "Grid");
        GameObject skinItem = Child(skinGrid, "Metal");
        StoreSkinItem skin = skinItem.AddComponent<StoreSkinItem>();
        skin._selectButton = Child(skinItem, "Select");
        skin._buyButton = Child(skinItem, "Buy");
        skin._selectedIcon = Child(skinItem, "Selected");
        skin._selectedIcon.SetActive(false);
        skinItem.AddComponent<UISprite>();
        skin._item = Items.MetalSkin;
        skin._skin = Skins.MetalSkin;
        skin._title = "Metal";
        skin._price = 500;
        skin._titleLabel = skin._descrptionLabel = skin._priceLabel = Add<UILabel>(skins, "SkinText");
        skinGrid.AddComponent<UICenterOnChild>();
        UIStoreSkinHandler skinHandler = skins.AddComponent<UIStoreSkinHandler>();
        skinHandler._grid = skinGrid;
        skinHandler._phero = Phero("Untagged", skins);
        skinHandler._madu = Madu("Untagged", skins);
        skinHandler._buyingSound = ClickSound(Child(skins, "BuySound"));

        GameObject bundle = Child(store, "SmallBundle");
        StoreBundleItem bundleItem = bundle.AddComponent<StoreBundleItem>();
        bundleItem._name = Add<UILabel>(bundle, "Name");
        bundleItem._scarabAmountLabel = Add<UILabel>(bundle, "ScarabAmount");
        bundleItem._priceLabel = Add<UILabel>(bundle, "Price");
        Child(store, "FreePanel").AddComponent<UIStoreEarnHandler>();

        ClickSound(store);
        UIStoreHandler handler = store.AddComponent<UIStoreHandler>();
        handler._powerupsTab = tabs[0];
        handler._skinsTab = tabs[1];
        handler._bundlesTab = tabs[2];
        handler._freeTab = tabs[3];
        return store;
    }

    /// <summary>
    /// Names the grid child after the item enum value, which lets a test centre on an item by that
    /// name.
    /// </summary>
    private static StorePowerupItem StorePowerup(GameObject grid, Items item, string title, int price, int packSize)
    {
        GameObject itemObject = Child(grid, item.ToString());
        Add<UILabel>(itemObject, "PackSize");
        itemObject.AddComponent<UISprite>();
        StorePowerupItem powerup = itemObject.AddComponent<StorePowerupItem>();
        powerup._item = item;
        powerup._title = title;
        powerup._price = price;
        powerup._packSize = packSize;
        return powerup;
    }

    /// <summary>
    /// Relies on GameManager.Instance, which each caller creates with BootGame first, so the skin
    /// prefabs can be put on its SkinsHandler before the store opens. Two steps let ShowStore build
    /// the store before it is looked up.
    /// </summary>
    private static GameObject OpenStore()
    {
        UIController ui = UiRoot();
        SkinPrefabs(GameManager.Instance.SkinsHandler);
        ui.ShowStore();
        Host.Step(2);
        return Object.FindObjectOfType<UIStoreHandler>().gameObject;
    }

    /// <summary>
    /// Returns the body text of the first dialog found, or null when none is open.
    /// </summary>
    private static string DialogBody()
    {
        UIDialogBoxHandler dialog = Object.FindObjectOfType<UIDialogBoxHandler>();
        return dialog == null ? null : Label(dialog.gameObject, "BodyText");
    }

    /// <summary>
    /// Presses OK on the open dialog. The 20 steps let any follow-up code run, such as the
    /// purchase, its message or the dialog closing, before the next check.
    /// </summary>
    private static void PressOk()
    {
        Host.Run(Object.FindObjectOfType<UIDialogBoxHandler>().OnOkButtonPress);
        Host.Step(20);
    }
}
