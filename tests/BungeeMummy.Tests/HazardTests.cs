/*
 * Checks hazards and level mechanics in a hand-built Temple level three scene rather than a booted
 * game. These include deaths, checkpoints and respawns, payments in the save-me dialog, level
 * restarts, a boss's death, enemies that follow and shoot, pressure plates, activation relations,
 * a zoom zone, a crate spawner, a falling platform, a mine cart and a gravity well. All but the
 * gravity-well test build the scene with BuildLevel, which fills the four fields. Collisions and
 * triggers arrive through SendMessage, and waits are capped by the step counts passed to
 * Host.RunUntil.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TouchScript.Gestures;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Items = InventoryDataManager.Items;
using Rule = ActivationRelation.ActionRequirements;

public class HazardTests : GameTest
{
    /// <summary>
    /// Looked up by name once, when the class is first used; the tests use them as layer numbers
    /// and, shifted, as mask bits.
    /// </summary>
    private static readonly int PlayerLayer = LayerMask.NameToLayer("Player");
    private static readonly int EnemyLayer = LayerMask.NameToLayer("Enemies");

    /// <summary>
    /// Replaced by every BuildLevel call, including those the scene builder makes on a reload, so
    /// tests copy _player to a local to tell the old player from the new one.
    /// </summary>
    private GameObject _player;
    private PlayerHitPoints _hitPoints;
    private GameObject _ui;
    private UILabel _livesLabel;

    [Fact]
    public void EnemyHitLetsBandagesGoKillsAndRespawnsAtTheLastCheckpoint()
    {
        // With 1 hit point and 3 lives, a single enemy hit is fatal yet leaves lives to spare.
        BuildLevel();
        Checkpoint checkpoint = NewCheckpoint();
        ActivatableObject door = NewObject("Door", true, typeof(BoxCollider), typeof(ActivatableInvisibleObject), typeof(ActivatableObjectCheckpointSave)).GetComponent<ActivatableObject>();
        _player.AddComponent<PlayerCheckpointSave>();
        // The checkpoint is reached before the door opens and the bandage attaches, so both happen
        // after the save.
        checkpoint.gameObject.SendMessage("OnTriggerEnter", _player.collider);
        door.Activate();
        Bandage bandage = AttachBandage(new GameObject("Pole", typeof(BoxCollider)));
        Assert.Equal("Checkpoint   Reached!", Object.FindObjectOfType<UIMessageHandler>().GetComponent<UILabel>().text);

        // The Mummy is on the Enemies layer and survives its hit, so this one collision is the
        // fatal blow.
        NewHitObject("Mummy", EnemyLayer).SendMessage("OnCollisionEnter", new Collision(_player.collider));

        Assert.Equal(0, _hitPoints.CurrentHitPoints);
        Assert.Empty(Attached());
        Assert.Equal(Bandage.BandageState.Detached, bandage.CurrentBandageState);
        // Just after death, the player is hidden and has let go of every bandage, and the Death
        // prefab's clone is playing; the player is shown again within 200 steps.
        Assert.False(Shown());
        Assert.True(Object.FindObjectsOfType<ParticleSystem>().Single(effect => effect.name == "Death(Clone)").isPlaying);
        Assert.True(Host.RunUntil(Shown, 200));
        Host.Step(2);
        // After the respawn, the player stands at the spawn point (5, 2, 0) with physics on and 1
        // hit point. The door, opened after the save, is closed again, and the label shows 3 - 1 =
        // 2 lives.
        Assert.Equal(checkpoint.SpawnPoint, _player.transform.position);
        Assert.False(_player.rigidbody.isKinematic);
        Assert.Equal(1, _hitPoints.CurrentHitPoints);
        Assert.False(door.IsActivated);
        Assert.Equal("2", _livesLabel.text);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void OutOfLivesTheSaveMeDialogRevivesForScarabsOrAnElixirOnlyWhenThereAreEnough()
    {
        // No lives and 2 hit points, so the first death opens the save-me dialog, which pauses the
        // game and shows a price of 50.
        BuildLevel(0, 2);
        Checkpoint checkpoint = NewCheckpoint(true);
        UISaveMeDialogHandler saveMe = DieToSaveMe();
        Assert.True(GameManager.Instance.PauseGame.IsPaused);
        Assert.Equal("50", saveMe.GetComponent<UILabel>().text);
        InventoryDataManager inventory = DataManager.Instance.Inventory;

        // 49 scarabs are one short of 50, so paying fails with a dialog; with no elixir held, the
        // elixir button opens the store under the UI root.
        inventory.SetItemGained(Items.Scarab, 49);
        saveMe.UseScarabs();
        Assert.Equal("Not enough scarabs available.", DialogBody());
        saveMe.UseElixirOfLife();
        Assert.NotNull(_ui.transform.FindChild("Store(Clone)"));

        // 49 + 11 = 60 scarabs; paying 50 leaves 10, unpauses the game and, once the dialog is
        // gone, shows the player at the spawn point.
        inventory.SetItemGained(Items.Scarab, 11);
        saveMe.UseScarabs();
        Assert.Equal(10, inventory.GetItemAmount(Items.Scarab));
        Assert.False(GameManager.Instance.PauseGame.IsPaused);
        Assert.True(Host.RunUntil(() => saveMe == null && Shown(), 200));
        Assert.Equal(checkpoint.SpawnPoint, _player.transform.position);
        // Reviving restores the 2 starting hit points but adds no lives.
        Assert.Equal("0", _livesLabel.text);
        Assert.Equal(2, _hitPoints.CurrentHitPoints);

        inventory.SetItemGained(Items.ElixirOfLife, 1);
        DieToSaveMe().UseElixirOfLife();
        Assert.Equal(0, inventory.GetItemAmount(Items.ElixirOfLife));
        Assert.True(Host.RunUntil(Shown, 200));
    }

    [Fact]
    public void DeathBeforeAnyCheckpointRestartsTheLevelAsDoesTheSaveMeDialogWhenNoAdvertPlays()
    {
        // Every level load rebuilds this scene with no lives, so a restart yields a fresh player
        // without a boot.
        Host.SceneBuilder = level => BuildLevelWithCamera(0);
        BuildLevelWithCamera(0);
        GameObject player = _player;
        // With no checkpoint reached, the trap's kill reloads the current level,
        // Temple_LevelThree, and destroys the old player.
        NewHitObject("Spikes", LayerMask.NameToLayer("Traps")).SendMessage("OnCollisionEnter", new Collision(_player.collider));
        // player == null goes through UnityEngine.Object's equality, under which a destroyed
        // object equals null.
        Assert.True(Host.RunUntil(() => player == null && Application.loadedLevelName == "Temple_LevelThree", 200));

        // The rebuilt scene has a reached checkpoint, so this death opens the save-me dialog
        // instead of reloading.
        NewCheckpoint(true);
        UISaveMeDialogHandler saveMe = DieToSaveMe();
        saveMe.WatchAdvert();
        Assert.Equal("Video is not available, please try again later.", DialogBody());
        player = _player;
        // Restarting unpauses the game and replaces the player within 100 steps.
        saveMe.RestartLevel();
        Assert.False(GameManager.Instance.PauseGame.IsPaused);
        Assert.True(Host.RunUntil(() => player == null && _player != null, 100));
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void TrapHitsKillTheL15BossWhoseDeathStopsItDropsTheLampAndOpensTheDoors()
    {
        // The player has 3 hit points, and the boss, built inactive, gets 2 and is switched on
        // once its path, kill effect and skin are set.
        BuildLevel(3, 3);
        GameObject boss = NewObject("Chameleon", false, typeof(BoxCollider), typeof(Rigidbody), typeof(EnemyHitPoints), typeof(EnemyFollowPath));
        boss.layer = EnemyLayer;
        Child(boss, "Skin", typeof(MeshRenderer));
        boss.GetComponent<EnemyFollowPath>()._pathPoints = new List<Transform> { new GameObject("PathEnd").transform };
        EnemyHitPoints bossHitPoints = boss.GetComponent<EnemyHitPoints>();
        bossHitPoints._startingHitPoints = 2;
        bossHitPoints._killEffect = Child(boss, "Smoke", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        boss.SetActive(true);
        AnimatedActivatableObject door = new GameObject("Door", typeof(AnimatedActivatableObject)).GetComponent<AnimatedActivatableObject>();
        // The lamp hangs on a hinge and hits the player for 1; its drop component watches the
        // boss's hit points and owns the door list.
        GameObject lamp = NewObject("Lamp", false, typeof(Rigidbody), typeof(HingeJoint), typeof(HitOtherOnCollide), typeof(L15ChameleonDropLampOnDeath));
        lamp.GetComponent<HitOtherOnCollide>()._playerToHit = _hitPoints;
        lamp.GetComponent<HitOtherOnCollide>().amount = 1;
        L15ChameleonDropLampOnDeath drop = lamp.GetComponent<L15ChameleonDropLampOnDeath>();
        drop._enemyHitPoints = bossHitPoints;
        drop._doorsToOpen = new List<AnimatedActivatableObject> { door };
        lamp.SetActive(true);
        GameObject boulder = NewHitObject("Boulder", LayerMask.NameToLayer("Traps"));
        bool hitOther = false;
        boulder.GetComponent<HitObject>().OnHitOther += (hit, other) => hitOther = true;

        // The lamp takes the player from 3 to 2; the first boulder hit takes the boss from 2 to 1,
        // so it lives.
        lamp.SendMessage("OnCollisionEnter", new Collision(_player.collider));
        boulder.SendMessage("OnCollisionEnter", new Collision(boss.collider));
        Assert.Equal(2, _hitPoints.CurrentHitPoints);
        Assert.True(bossHitPoints.IsAlive);
        // The second hit brings the boss to 0. Thirty steps later, it has stopped, lost its
        // collider and skin, the door's Activated flag is set, the hinge is gone and OnHitOther
        // never fired.
        boulder.SendMessage("OnCollisionEnter", new Collision(boss.collider));
        Host.Step(30);

        Assert.False(bossHitPoints.IsAlive);
        Assert.False(boss.GetComponent<EnemyFollowPath>().IsMoving);
        Assert.False(boss.collider.enabled);
        Assert.False(boss.GetComponentInChildren<MeshRenderer>().enabled);
        Assert.True(door.GetComponent<Animator>().GetBool("Activated"));
        Assert.True(lamp.GetComponent<HingeJoint>() == null);
        Assert.False(hitOther);
        // Once dropped, the lamp no longer hurts the player, who stays at 2.
        lamp.SendMessage("OnCollisionEnter", new Collision(_player.collider));
        Assert.Equal(2, _hitPoints.CurrentHitPoints);
        // Respawn restores 2 hit points, so one more boulder hit leaves the boss alive at 1.
        bossHitPoints.Respawn();
        boulder.SendMessage("OnCollisionEnter", new Collision(boss.collider));
        Assert.True(bossHitPoints.IsAlive);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void EnemyWalksItsPathChasesThePlayerInRangeAndPausesAfterAHit()
    {
        // The player is at x = 20 with 5 hit points, and the enemy starts at the origin with its
        // path end at x = -20 on a wide ground box.
        BuildLevel(3, 5);
        _player.transform.position = new Vector3(20f, 0f, 0f);
        GameObject ground = new GameObject("Ground", typeof(BoxCollider));
        ground.transform.position = new Vector3(0f, -1f, 0f);
        ground.transform.localScale = new Vector3(100f, 1f, 1f);
        GameObject enemy = NewObject("Scorpion", false, typeof(BoxCollider), typeof(SphereCollider), typeof(Rigidbody), typeof(HitObject), typeof(EnemyFollowPath), typeof(EnemyFollowPlayer));
        enemy.layer = EnemyLayer;
        enemy.GetComponent<SphereCollider>().isTrigger = true;
        enemy.GetComponent<HitObject>()._destroyOnHit = false;
        enemy.GetComponent<EnemyFollowPath>()._pathPoints = new List<Transform> { new GameObject("PathEnd").transform };
        enemy.GetComponent<EnemyFollowPath>()._pathPoints[0].position = new Vector3(-20f, 0f, 0f);
        enemy.SetActive(true);
        EnemyFollowPlayer chase = enemy.GetComponent<EnemyFollowPlayer>();
        Func<float> x = () => enemy.transform.position.x;

        // Alone, the enemy walks toward its path end past x = -0.5; once the player enters its
        // trigger, it gains over 0.5 toward x = 20 in ten steps.
        Host.Step(10);
        Assert.True(x() < -0.5f);
        enemy.SendMessage("OnTriggerEnter", _player.collider);
        float before = x();
        Host.Step(10);
        Assert.True(x() > before + 0.5f);

        // A collision takes the player from 5 to 4 and pauses the chase, which resumes within 100
        // steps.
        enemy.SendMessage("OnCollisionEnter", new Collision(_player.collider));
        Assert.Equal(4, _hitPoints.CurrentHitPoints);
        Assert.False(chase.IsFollowing);
        Assert.True(Host.RunUntil(() => chase.IsFollowing, 100));
        // After the player leaves the trigger, the enemy heads back toward x = -20.
        enemy.SendMessage("OnTriggerExit", _player.collider);
        before = x();
        Host.Step(10);
        Assert.True(x() < before - 0.5f);
    }

    [Fact]
    public void EnemyShootsWhileThePlayerIsInRangeAndAGrappleShotHitsAndPullsThem()
    {
        // The player at x = 6 falls inside the archer's 10-unit trigger once it enters; each shot
        // is given 20 s to live.
        BuildLevel(3, 5);
        _player.transform.position = new Vector3(6f, 0f, 0f);
        GameObject hook = Host.NewPrefab("Hook");
        hook.layer = EnemyLayer;
        hook.AddComponent<SphereCollider>();
        hook.AddComponent<Rigidbody>();
        hook.AddComponent<HitObject>()._destroyOnHit = false;
        hook.AddComponent<LineRenderer>();
        hook.AddComponent<Grapple>();
        GameObject archer = NewObject("Archer", false, typeof(SphereCollider), typeof(Rigidbody), typeof(EnemyShoot), typeof(EnemyHitPoints));
        archer.GetComponent<SphereCollider>().isTrigger = true;
        archer.GetComponent<SphereCollider>().radius = 10f;
        EnemyShoot shoot = archer.GetComponent<EnemyShoot>();
        shoot._shotPrefab = hook;
        shoot._shootPoint = Child(archer, "Bow").transform;
        shoot._shotLastsFor = 20f;
        EnemyHitPoints archerHitPoints = archer.GetComponent<EnemyHitPoints>();
        archerHitPoints._killEffect = Child(archer, "Smoke", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        archer.SetActive(true);
        archerHitPoints.Respawn();

        // No shots are fired while the player is out of range; 55 steps in range, then 50 out of
        // it, leave exactly three shots.
        Host.Step(10);
        Assert.Empty(Object.FindObjectsOfType<Grapple>());
        archer.SendMessage("OnTriggerEnter", _player.collider);
        Host.Step(55);
        archer.SendMessage("OnTriggerExit", _player.collider);
        Host.Step(50);
        Grapple[] shots = Object.FindObjectsOfType<Grapple>();
        Assert.Equal(3, shots.Length);
        // The first shot found has flown past x = 3, toward the player.
        Assert.True(shots[0].transform.position.x > 3f);

        // A hit takes the player from 5 to 4 and fixes the shot to the player's rigidbody; within
        // 5 steps, its spring joint pulls with a positive spring.
        shots[0].gameObject.SendMessage("OnCollisionEnter", new Collision(_player.collider));
        Assert.Equal(4, _hitPoints.CurrentHitPoints);
        Assert.Same(_player.rigidbody, shots[0].GetComponent<FixedJoint>().connectedBody);
        Host.Step(5);
        Assert.True(shots[0].GetComponent<SpringJoint>().spring > 0f);
        // With the player in range again but the archer dead, 50 more steps add no shot.
        archer.SendMessage("OnTriggerEnter", _player.collider);
        archerHitPoints.Kill();
        Host.Step(50);
        Assert.Equal(3, Object.FindObjectsOfType<Grapple>().Length);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void PlayerOnBothPressurePlatesOpensTheDoorAndLeavingOneClosesIt()
    {
        // The door needs both plates on.
        BuildLevel();
        ActivatableObject left = NewPlate("Left");
        ActivatableObject right = NewPlate("Right");
        AnimatedActivatableObject door = new GameObject("Door", typeof(AnimatedActivatableObject)).GetComponent<AnimatedActivatableObject>();
        Relate(door, Rule.RequiresAll, 0, left, right);
        Func<bool> open = () => door.GetComponent<Animator>().GetBool("Activated");

        left.gameObject.SendMessage("OnTriggerEnter", _player.collider);
        // The rock is not on the Player layer, so the right plate stays off and the door stays
        // shut.
        right.gameObject.SendMessage("OnTriggerEnter", new GameObject("Rock", typeof(BoxCollider)).collider);
        Host.Step(40);
        Assert.True(left.IsActivated);
        Assert.False(right.IsActivated);
        Assert.False(open());

        // The player on both plates opens the door. Forcing the left plate off closes it, and
        // after the player's stay and exit messages that plate is still off.
        right.gameObject.SendMessage("OnTriggerEnter", _player.collider);
        Assert.True(Host.RunUntil(open, 50));
        left.Deactivate();
        Assert.True(Host.RunUntil(() => !left.IsActivated, 5));
        left.gameObject.SendMessage("OnTriggerStay", _player.collider);
        left.gameObject.SendMessage("OnTriggerExit", _player.collider);
        Assert.True(Host.RunUntil(() => !open(), 50));
        Assert.False(left.IsActivated);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void ZoomZoneTriggeredByEverythingRestoresTheCameraZoomWhenThePlayerLeaves()
    {
        // The zone is switched off and on once after setup, and the player's enter and exit must
        // still work afterwards.
        CameraController camera = BuildLevelWithCamera(3);
        GameObject zone = NewObject("ZoomZone", false, typeof(BoxCollider), typeof(ActivatableCameraFOV), typeof(ActivateByTrigger));
        zone.GetComponent<ActivatableObject>()._autoDeactivate = true;
        zone.SetActive(true);
        zone.SetActive(false);
        zone.SetActive(true);

        // Inside, the camera zooms to 120; after the player leaves, the zone switches off within 5
        // steps and the camera is back at 80 with zooming enabled.
        zone.SendMessage("OnTriggerEnter", _player.collider);
        Assert.Equal(120f, camera.ZoomDistance);
        zone.SendMessage("OnTriggerExit", _player.collider);
        Assert.True(Host.RunUntil(() => !zone.GetComponent<ActivatableObject>().IsActivated, 5));
        Assert.Equal(80f, camera.ZoomDistance);
        Assert.True(camera.IsZoomingEnabled);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void RelationsFireWhenAllOneOrTheirNumberOfActionsAreOn()
    {
        BuildLevel();
        // Three lamps each depend on all three levers, needing one, any 2, or all; a fourth
        // relation asks for 0 with RequiresNumber.
        ActivatableObject[] levers = Enumerable.Range(0, 3).Select(i => NewSwitch("Lever")).ToArray();
        ActivatableObject[] lamps = new[] { Rule.RequiresOne, Rule.RequiresNumber, Rule.RequiresAll }
            .Select(rule => Relate(NewSwitch("Lamp"), rule, 2, levers).GetComponent<ActivationRelation>()._reactions[0]).ToArray();
        GameObject broken = Relate(NewSwitch("Lamp"), Rule.RequiresNumber, 0, levers);

        List<string> seen = new List<string>();
        // Levers come on one at a time, 40 steps apart; each reading lists the lamps in the order
        // one, number, all.
        for (int on = 0; on <= levers.Length; on++)
        {
            if (on > 0)
            {
                levers[on - 1].Activate();
            }
            Host.Step(40);
            seen.Add(string.Concat(lamps.Select(lamp => lamp.IsActivated ? "1" : "0")));
        }

        // No lever lights nothing, 1 lights the one-lever lamp, 2 meet the count of 2, and 3
        // satisfy all.
        Assert.Equal(new[] { "000", "100", "110", "111" }, seen);
        // The relation asking for 0 actions ends with its own object inactive.
        Assert.False(broken.activeSelf);
    }

    [Fact]
    public void SpawnerMakesTimedCratesWhileOnThatCountDownAndBreak()
    {
        BuildLevel();
        GameObject crate = Host.NewPrefab("Crate");
        UILabel timer = Child(crate, "Timer", typeof(UILabel)).GetComponent<UILabel>();
        Transform dust = Child(crate, "Dust", typeof(ParticleSystem)).transform;
        crate.AddComponent<BoxCollider>();
        crate.AddComponent<Rigidbody>();
        ActivatableTimedObject timed = crate.AddComponent<ActivatableTimedObject>();
        timed._autoDeactivate = true;
        timed._timerLabels = new List<UILabel> { timer };
        timed._destroyEffectPrefab = dust;
        ActivatableSpawnableObject spawner = NewObject("Chute", false, typeof(ActivatableSpawnableObject)).GetComponent<ActivatableSpawnableObject>();
        spawner._frequency = 1f;
        // Each spawned crate starts a 3 s countdown, and the chute has frequency 1.
        spawner._spawnableObject = new ActivatableSpawnableObject.SpawnObject { spawnableObject = crate, timedObjectTimer = 3 };
        spawner.gameObject.SetActive(true);
        Func<ActivatableTimedObject[]> crates = () => Object.FindObjectsOfType<ActivatableTimedObject>();

        spawner.Activate();
        // After 55 steps there are two crates, and one shows 0:02, one second into its 3 s.
        Host.Step(55);
        Assert.Equal(2, crates().Length);
        Assert.Contains(crates(), c => c.GetComponentInChildren<UILabel>().text == "0:02");
        // Once deactivated, the chute adds nothing: the two crates remain after 75 steps, and all
        // are gone within 200.
        spawner.Deactivate();
        Host.Step(75);

        Assert.Equal(2, crates().Length);
        Assert.True(Host.RunUntil(() => crates().Length == 0, 200));
        // Switching the chute's object off and on while it is activated does not stop it; three
        // crates appear within 100 steps.
        spawner.Activate();
        spawner.gameObject.SetActive(false);
        spawner.gameObject.SetActive(true);
        Assert.True(Host.RunUntil(() => crates().Length == 3, 100));
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void BandagedPlatformWarnsFallsAndRespawnsAndBandagedCartRollsUntilItStopsBothLettingGo()
    {
        BuildLevel();
        GameObject platform = NewObject("Ledge", false, typeof(BoxCollider), typeof(FallingPlatform));
        GameObject slab = Child(platform, "Slab", typeof(MeshRenderer), typeof(Rigidbody));
        slab.tag = "FallingPlatforms";
        FallingPlatform falling = platform.GetComponent<FallingPlatform>();
        falling._warningEffect = Child(platform, "Dust", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        falling._breakingEffect = Child(platform, "Rubble", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        falling._fallOffTimeSeconds = 1f;
        falling._respawnTimeSeconds = 1f;
        platform.SetActive(true);
        Cart cart = NewCart(Vector3.zero);
        Rigidbody wheel = cart._wheel.rigidbody;
        slab.rigidbody.isKinematic = true;

        // A bandage end point landing on the platform starts its warning. After the player lands
        // 30 steps later, and 25 more steps pass, the collider is off, the slab falls and the
        // bandage is released.
        platform.SendMessage("OnCollisionEnter", new Collision(AttachBandage(platform).EndPoint.collider));
        Assert.True(falling._warningEffect.isPlaying);
        Host.Step(30);
        platform.SendMessage("OnCollisionEnter", new Collision(_player.collider));
        Host.Step(25);
        Assert.False(platform.collider.enabled);
        Assert.False(slab.rigidbody.isKinematic);
        Assert.Empty(Attached());
        // The slab is moved away by hand and its effect is stopped, so the check afterwards shows
        // the respawn putting the slab back at its start without replaying the effect.
        slab.transform.position = new Vector3(0f, -30f, 0f);
        falling._breakingEffect.Stop();
        Host.Step(50);
        Assert.True(platform.collider.enabled);
        Assert.Equal(Vector3.zero, slab.transform.position);
        Assert.False(falling._breakingEffect.isPlaying);

        // With a bandage on the cart and the wheel at 3, the cart moves, the wheel turns
        // non-kinematic and slingshots are blocked. At 0.2, slingshots return, the bandage goes
        // and the cart is destroyed.
        cart._cart.SendMessage("OnCollisionEnter", new Collision(AttachBandage(cart._cart).EndPoint.collider));
        wheel.velocity = new Vector3(3f, 0f, 0f);
        Host.Step(3);
        Assert.True(cart.IsMoving);
        Assert.False(wheel.isKinematic);
        Assert.False(_player.GetComponent<SlingshotHandler>().AllowSlingshot);
        wheel.velocity = new Vector3(0.2f, 0f, 0f);
        Host.Step(3);
        Assert.True(_player.GetComponent<SlingshotHandler>().AllowSlingshot);
        Assert.Empty(Attached());
        Assert.True(cart == null);
    }

    [Fact]
    public void GravityWellLiftsWhatIsInsideOnlyWhileOn()
    {
        GameObject well = NewObject("Well", false, typeof(BoxCollider), typeof(SoundEffectManager), typeof(GravityWell));
        Child(well, "Stream", typeof(ParticleSystem));
        well.collider.isTrigger = true;
        well.SetActive(true);
        Rigidbody crate = new GameObject("Crate", typeof(BoxCollider), typeof(Rigidbody)).rigidbody;

        // The rock has no rigidbody and must cause no exception; while the well is off, the crate
        // keeps its gravity.
        well.SendMessage("OnTriggerEnter", crate.collider);
        well.SendMessage("OnTriggerEnter", new GameObject("Rock", typeof(BoxCollider)).collider);
        Host.Step(5);
        Assert.True(crate.useGravity);
        // While on, the well drops the crate's gravity, sets drag 5 and lifts it; once off,
        // gravity returns and drag is back to 0.
        well.GetComponent<GravityWell>().Activate();
        Host.Step(5);
        Assert.False(crate.useGravity);
        Assert.Equal(5f, crate.drag);
        Assert.True(crate.velocity.y > 0f);
        well.GetComponent<GravityWell>().Deactivate();
        Host.Step(2);
        Assert.True(crate.useGravity);
        Assert.Equal(0f, crate.drag);
        Assert.Empty(Host.ScriptExceptions);
    }

    /// <summary>
    /// Adds a scale gesture, a player trigger sphere and a CameraController on the main camera,
    /// which is returned.
    /// </summary>
    private CameraController BuildLevelWithCamera(int lives)
    {
        BuildLevel(lives);
        GameObject.FindGameObjectWithTag("LevelAreas").AddComponent<ScaleGesture>();
        _player.AddComponent<SphereCollider>().isTrigger = true;
        return Camera.main.gameObject.AddComponent<CameraController>();
    }

    /// <summary>
    /// Default: 3 lives and 1 hit point; the player gets its bandage prefab, groan, 1 s restart
    /// wait and death effect before it is switched on.
    /// </summary>
    private void BuildLevel(int lives = 3, int hitPoints = 1)
    {
        // The property is set by reflection so that reloads and restarts target Temple_LevelThree.
        typeof(LevelSequence).GetProperty("CurrentLevel").SetValue(LevelSequence.Instance, new LevelSequence.WorldLevel(LevelSequence.Worlds.Temple, LevelSequence.Levels.LevelThree));
        new GameObject("GameManager", typeof(GameManager));
        new GameObject("Camera", typeof(Camera)).tag = "MainCamera";
        new GameObject("LevelAreas", typeof(TapGesture), typeof(PanGesture)).tag = "LevelAreas";
        new GameObject("Level", typeof(LevelProperties)).GetComponent<LevelProperties>()._lives = lives;

        _player = NewObject("Player", false, typeof(BoxCollider), typeof(Rigidbody), typeof(PanGesture), typeof(BandageManager), typeof(SlingshotHandler),
            typeof(ShowPlayer), typeof(BandageCutter), typeof(ActionManager), typeof(SoundEffectPlayRandom), typeof(PlayerHitPoints));
        _player.tag = "Player";
        _player.layer = PlayerLayer;
        Child(_player, "BandagePoint");
        Child(_player, "Body", typeof(MeshRenderer));
        _player.GetComponent<BandageManager>()._bandagePrefab = BandagePrefab();
        _player.GetComponent<SoundEffectPlayRandom>()._soundEffects = new List<AudioClip> { AudioClip.Create("Groan", 4410, 1, 44100, false) };
        _hitPoints = _player.GetComponent<PlayerHitPoints>();
        _hitPoints._startingHitPoints = hitPoints;
        _hitPoints._waitBeforeRestart = 1f;
        _hitPoints._killSound = _player.GetComponent<SoundEffectPlayRandom>();
        _hitPoints._playerDeathEffectPrefab = Host.NewPrefab("Death").AddComponent<ParticleSystem>();
        _player.SetActive(true);
        new GameObject("Madu", typeof(MaduFollow)).tag = "Madu";

        UIController controller = NewUIRoot();
        _ui = controller.gameObject;
        controller._saveMeScreenPrefab = Host.NewPrefab("SaveMe");
        // The scarab label sits on the prefab's root, where the tests read the price.
        controller._saveMeScreenPrefab.AddComponent<UISaveMeDialogHandler>()._scarabLabel = controller._saveMeScreenPrefab.AddComponent<UILabel>();
        controller._storePrefab = Host.NewPrefab("Store");
        controller._loadingScreenPrefab = LoadingScreenPrefab(new UILoadingScreenHandler.Hints { toWorld = LevelSequence.Worlds.SnowyCity, toLevel = LevelSequence.Levels.HubWorld, hint = "Swing!" });
        _ui.SetActive(true);
        _livesLabel = new GameObject("Lives", typeof(UILabel), typeof(UILivesController)).GetComponent<UILabel>();
    }

    private static string DialogBody()
    {
        return Object.FindObjectOfType<UIDialogBoxHandler>().GetComponentsInChildren<UILabel>().First(label => label.name == "BodyText").text;
    }

    private Bandage[] Attached()
    {
        return _player.GetComponent<BandageManager>().GetAttachedBandages();
    }

    /// <summary>
    /// The player has no MeshRenderer of its own, so this reads the Body child's.
    /// </summary>
    private bool Shown()
    {
        return _player.GetComponentInChildren<MeshRenderer>().enabled;
    }

    /// <summary>
    /// The spawn point is at (5, 2, 0); with reached set, the player passes through the trigger at
    /// once.
    /// </summary>
    private Checkpoint NewCheckpoint(bool reached = false)
    {
        GameObject spot = new GameObject("Checkpoint");
        spot.SetActive(false);
        Child(spot, "SpawnPoint").transform.position = new Vector3(5f, 2f, 0f);
        Child(spot, "ActivatedEffect", typeof(ParticleSystem));
        Child(spot, "SmokeEffect", typeof(ParticleSystem));
        Child(spot, "Torch", typeof(Light));
        spot.AddComponent<BoxCollider>().isTrigger = true;
        spot.AddComponent<SoundEffectManager>();
        Checkpoint checkpoint = spot.AddComponent<Checkpoint>();
        checkpoint._respawnEffectPrefab = Host.NewPrefab("Respawn");
        checkpoint._respawnEffectPrefab.AddComponent<ParticleSystem>().duration = 0.2f;
        spot.SetActive(true);
        if (reached)
        {
            spot.SendMessage("OnTriggerEnter", _player.collider);
        }
        return checkpoint;
    }

    /// <summary>
    /// Hits for all remaining hit points, then waits up to 100 steps for the save-me dialog.
    /// </summary>
    private UISaveMeDialogHandler DieToSaveMe()
    {
        _hitPoints.HitPlayer(_hitPoints.CurrentHitPoints);
        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<UISaveMeDialogHandler>() != null, 100));
        return Object.FindObjectOfType<UISaveMeDialogHandler>();
    }

    /// <summary>
    /// A tap at (100, 100) fires a bandage; Single throws unless exactly one is shooting, and that
    /// one is stuck to target.
    /// </summary>
    private Bandage AttachBandage(GameObject target)
    {
        GameObject.FindGameObjectWithTag("LevelAreas").GetComponent<TapGesture>().RaiseTapped(new Vector2(100f, 100f));
        Bandage bandage = Object.FindObjectsOfType<Bandage>().Single(shot => shot.CurrentBandageState == Bandage.BandageState.Shooting);
        bandage.EndPoint.gameObject.SendMessage("OnCollisionEnter", new Collision(target.collider));
        Host.Step(2);
        Assert.Single(Attached());
        return bandage;
    }

    /// <summary>
    /// Hitters survive their hits, so one can strike twice, as the boulder does.
    /// </summary>
    private static GameObject NewHitObject(string name, int layer)
    {
        GameObject hitter = NewObject(name, false, typeof(BoxCollider), typeof(Rigidbody), typeof(HitObject));
        hitter.layer = layer;
        hitter.GetComponent<HitObject>()._destroyOnHit = false;
        hitter.SetActive(true);
        return hitter;
    }

    private static ActivatableObject NewSwitch(string name)
    {
        return NewObject(name, true, typeof(BoxCollider), typeof(ActivatableInvisibleObject)).GetComponent<ActivatableObject>();
    }

    /// <summary>
    /// Plates switch themselves off and answer only to the Player layer.
    /// </summary>
    private static ActivatableObject NewPlate(string name)
    {
        GameObject plate = NewObject(name, false, typeof(BoxCollider), typeof(ActivatableInvisibleObject), typeof(ActivateByTrigger));
        plate.GetComponent<ActivatableObject>()._autoDeactivate = true;
        plate.GetComponent<ActivateByTrigger>()._activatedBy = 1 << PlayerLayer;
        plate.SetActive(true);
        return plate.GetComponent<ActivatableObject>();
    }

    /// <summary>
    /// number counts only for RequiresNumber; returns the relation's object, not its component.
    /// </summary>
    private static GameObject Relate(ActivatableObject reaction, Rule rule, int number, params ActivatableObject[] actions)
    {
        GameObject link = NewObject("Relation", false, typeof(ActivationRelation));
        ActivationRelation relation = link.GetComponent<ActivationRelation>();
        relation._actions.AddRange(actions);
        relation._reactions.Add(reaction);
        relation._requirements = rule;
        relation._requiresNumberAmount = number;
        relation._activationShow = false;
        link.SetActive(true);
        return link;
    }
}
