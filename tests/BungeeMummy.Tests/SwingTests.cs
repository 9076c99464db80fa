/*
 * Drives the bandage-swinging gameplay end to end in a simulated scene. BuildLevel assembles a
 * camera, a gesture surface and a fully wired player. Each test then feeds synthetic TouchScript
 * gestures and collision messages, steps the host, and checks the resulting state. Tap raises a
 * tap on the level areas and returns the one Bandage it spawned, and Stick delivers the collision
 * that attaches it. Swipe and the player's own PanGesture drive cutting and the slingshot. Every
 * test calls BuildLevel first, because the helpers reach the gesture, camera and player objects it
 * stores in fields.
 */
using System.Collections.Generic;
using System.Linq;
using TouchScript.Gestures;
using UnityEngine;
using Xunit;

public class SwingTests : GameTest
{
    private GameObject _areas;
    private GameObject _camera;
    private GameObject _player;
    private BandageManager _bandages;
    private SlingshotHandler _slingshot;

    /// <summary>
    /// Builds the shared scene. The player stays inactive while its components are added and wired,
    /// and Unity defers their start-up callbacks on an inactive object. So those callbacks only run
    /// once the bandage and cut-effect prefab fields are set, when SetActive(true) is called at the
    /// end.
    /// </summary>
    private void BuildLevel()
    {
        NewObject("GameManager", true, typeof(GameManager));
        _areas = new GameObject("LevelAreas");
        _areas.tag = "LevelAreas";
        _areas.AddComponent<TapGesture>();
        _areas.AddComponent<PanGesture>();
        _areas.AddComponent<ScaleGesture>();
        _camera = new GameObject("Main Camera");
        _camera.tag = "MainCamera";
        _camera.AddComponent<Camera>();
        // The camera sits at z = -10 so the z = 0 play plane is in front of it, which ScreenAt
        // needs to project world points to screen points.
        _camera.transform.position = new Vector3(0f, 0f, -10f);

        GameObject cutEffectPrefab = Host.NewPrefab("CutEffect");
        cutEffectPrefab.AddComponent<ParticleSystem>();

        _player = new GameObject("Player");
        _player.tag = "Player";
        _player.SetActive(false);
        Child(_player, "BandagePoint");
        _player.AddComponent<Rigidbody>();
        // The player gets two sphere colliders, a solid one and then a trigger.
        // PinchZoomStaysWithinLimits reads index 1 to check the trigger's radius.
        _player.AddComponent<SphereCollider>();
        _player.AddComponent<SphereCollider>().isTrigger = true;
        _player.AddComponent<PanGesture>();
        _bandages = _player.AddComponent<BandageManager>();
        _bandages._bandagePrefab = BandagePrefab();
        _slingshot = _player.AddComponent<SlingshotHandler>();
        _player.AddComponent<BandageCutter>()._cutEffectPrefab = cutEffectPrefab;
        _player.AddComponent<ActionManager>();
        _player.SetActive(true);
    }

    private static Vector2 ScreenAt(float x, float y)
    {
        return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f));
    }

    /// <summary>
    /// Returns the one Bandage that did not exist before the tap, or null when the tap was refused.
    /// SingleOrDefault throws if a single tap spawns more than one bandage, so that case fails the
    /// test.
    /// </summary>
    private Bandage Tap(float x, float y)
    {
        Bandage[] before = Object.FindObjectsOfType<Bandage>();
        _areas.GetComponent<TapGesture>().RaiseTapped(ScreenAt(x, y));
        return Object.FindObjectsOfType<Bandage>().Except(before).SingleOrDefault();
    }

    /// <summary>
    /// Fakes the end point hitting the target by sending OnCollisionEnter with the target's
    /// collider, then steps once so the attachment settles. The target must already carry a
    /// collider.
    /// </summary>
    private static void Stick(Bandage bandage, GameObject target)
    {
        bandage.EndPoint.gameObject.SendMessage("OnCollisionEnter", new Collision(target.collider));
        Host.Step();
    }

    private static GameObject Pole(float x, float y)
    {
        GameObject pole = new GameObject("Pole");
        // The Poles layer is what makes a bandage attach and swing rather than lift, as the pickup
        // test shows with a different layer.
        pole.layer = LayerMask.NameToLayer("Poles");
        pole.transform.position = new Vector3(x, y, 0f);
        pole.AddComponent<BoxCollider>();
        return pole;
    }

    /// <summary>
    /// The pole is placed exactly at the tap point, so the end point lands where it was aimed.
    /// </summary>
    private Bandage TapAndStick(float x, float y)
    {
        Bandage bandage = Tap(x, y);
        Stick(bandage, Pole(x, y));
        return bandage;
    }

    /// <summary>
    /// Only start and move are raised on the level-area PanGesture, with no completion. The cut is
    /// expected to happen on the move alone.
    /// </summary>
    private void Swipe(float fromX, float fromY, float toX, float toY)
    {
        PanGesture swipe = _areas.GetComponent<PanGesture>();
        swipe.RaisePanStarted(ScreenAt(fromX, fromY));
        swipe.RaisePanned(ScreenAt(toX, toY));
    }

    private static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.001f, "expected " + expected + " but was " + actual);
    }

    private CameraController AddCameraController()
    {
        return _camera.AddComponent<CameraController>();
    }

    [Fact]
    public void TapShootsBandageThatSticksToPoleAndDetachButtonLetsGo()
    {
        BuildLevel();
        GameObject sound = NewObject("ClickSound", true, typeof(SoundEffectManager));
        GameObject button = new GameObject("DetachButton");
        button.SetActive(false);
        button.AddComponent<DetachButton>()._buttonClickSound = sound.GetComponent<SoundEffectManager>();
        button.SetActive(true);

        Bandage bandage = Tap(3f, 4f);

        // The player sits at the origin, so tapping (3, 4) must fire the end point along that
        // line: positive x, and y/x = 4/3.
        Assert.Equal(Bandage.BandageState.Shooting, bandage.CurrentBandageState);
        Vector3 flight = bandage.EndPoint.rigidbody.velocity;
        Assert.True(flight.x > 0f && System.Math.Abs(flight.y / flight.x - 4f / 3f) < 0.001f);
        ParticleSystem touchEffect = bandage.transform.FindChild("TouchEffect").GetComponent<ParticleSystem>();
        Assert.True(touchEffect.isPlaying);
        AssertNear(new Vector3(3f, 4f, 0f), touchEffect.transform.position);

        GameObject pole = Pole(3f, 4f);
        Stick(bandage, pole);

        Assert.Equal(Bandage.BandageState.Attached, bandage.CurrentBandageState);
        Assert.Same(pole, bandage.AttachedTo);
        // Once attached, the end point snaps to the pole, and a SpringJoint ties it to the
        // player's rigidbody.
        AssertNear(pole.transform.position, bandage.EndPoint.position);
        Assert.Same(_player.rigidbody, bandage.EndPoint.GetComponent<SpringJoint>().connectedBody);
        Assert.Equal(new[] { bandage }, _bandages.GetAttachedBandages());

        button.SendMessage("OnClick");

        Assert.Empty(_bandages.GetAttachedBandages());
        Assert.Equal(Bandage.BandageState.Detached, bandage.CurrentBandageState);
        // A detached bandage is not destroyed at once. Ten steps are enough for it to be gone.
        Host.Step(10);
        Assert.True(bandage == null);

        // _enableActions is changed while the player is inactive, so reactivation picks it up.
        // With actions off a tap spawns nothing, and EnableActions(true) brings taps back.
        ActionManager actions = _player.GetComponent<ActionManager>();
        _player.SetActive(false);
        actions._enableActions = false;
        _player.SetActive(true);
        Assert.Null(Tap(1f, 1f));
        actions.EnableActions(true);
        Assert.NotNull(Tap(1f, 1f));
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void AttachedAndFlyingBandagesAreCapped()
    {
        BuildLevel();
        Bandage first = TapAndStick(-3f, 4f);
        Bandage second = TapAndStick(3f, 4f);
        // Two attached bandages reach the cap. A third stick drops the oldest, so the list becomes
        // second and third, and first goes Detached.
        Assert.True(_bandages.MaxBandagesAttached);

        Bandage third = TapAndStick(0f, 5f);

        Assert.Equal(new[] { second, third }, _bandages.GetAttachedBandages());
        Assert.Equal(Bandage.BandageState.Detached, first.CurrentBandageState);
        Host.Step(10);
        Assert.True(first == null);

        // With _maxBandageCount at one, the first tap fires. The second tap, made before any step
        // lets the first land, is refused.
        _bandages._maxBandageCount = 1;
        Assert.NotNull(Tap(1f, 1f));
        Assert.Null(Tap(2f, 1f));
    }

    [Fact]
    public void SwipeAcrossBandageCutsOnlyThatBandage()
    {
        BuildLevel();
        Bandage left = TapAndStick(-3f, 4f);
        Bandage right = TapAndStick(3f, 4f);

        // This swipe runs below the player and crosses neither bandage, so both stay attached.
        Swipe(-1f, -1f, 1f, -2f);
        Assert.Equal(new[] { left, right }, _bandages.GetAttachedBandages());

        // The swipe lies on x + y = 3. It meets the right bandage's line y = 4x/3 at about (1.29,
        // 1.71), inside both segments. It meets the left bandage's line y = -4x/3 only at x = -9,
        // outside the swipe, so only the right bandage is cut.
        Swipe(0f, 3f, 3f, 0f);

        Assert.Equal(new[] { left }, _bandages.GetAttachedBandages());
        Assert.Equal(Bandage.BandageState.Detached, right.CurrentBandageState);
        Host.Step();
        // The cut spawns an instance of the cut-effect prefab, which carries the "(Clone)" suffix.
        Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), effect => effect.name == "CutEffect(Clone)");
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void OneBandageCarriesAPickUpObjectAndDropOffButtonSwapsBack()
    {
        BuildLevel();
        GameObject jar = new GameObject("Jar");
        jar.layer = LayerMask.NameToLayer("PickUpObjects");
        jar.transform.position = new Vector3(2f, -1f, 0f);
        jar.AddComponent<BoxCollider>();
        jar.AddComponent<Rigidbody>();
        SoundEffectManager sound = NewObject("ClickSound", true, typeof(SoundEffectManager)).GetComponent<SoundEffectManager>();
        GameObject pickUp = new GameObject("PickUpButton");
        pickUp.SetActive(false);
        GameObject dropOff = new GameObject("DropOffButton");
        dropOff.SetActive(false);
        PickUpButton pickUpButton = pickUp.AddComponent<PickUpButton>();
        pickUpButton._dropOffButton = dropOff;
        pickUpButton._buttonClickSound = sound;
        DropOffButton dropOffButton = dropOff.AddComponent<DropOffButton>();
        dropOffButton._pickUpButton = pickUp;
        dropOffButton._buttonClickSound = sound;
        pickUp.SetActive(true);

        // Sticking to an object on the PickUpObjects layer makes this the pickup bandage. It goes
        // Lifting, is hinged to the jar's rigidbody, is not listed as attached, and the pick-up
        // button swaps for the drop-off button.
        Bandage carry = Tap(2f, -1f);
        Stick(carry, jar);

        Assert.True(dropOff.activeSelf);
        Assert.False(pickUp.activeSelf);
        Assert.Same(carry, _bandages.PickupBandage);
        Assert.Empty(_bandages.GetAttachedBandages());
        Assert.Equal(Bandage.BandageState.Lifting, carry.CurrentBandageState);
        Assert.Same(jar.rigidbody, carry.EndPoint.GetComponent<HingeJoint>().connectedBody);

        // Only one pickup bandage at a time: a second one hitting the jar goes Detached, and the
        // first stays the pickup.
        Bandage another = Tap(2f, -1f);
        Stick(another, jar);
        Assert.Equal(Bandage.BandageState.Detached, another.CurrentBandageState);
        Assert.Same(carry, _bandages.PickupBandage);

        // The swipe on y = x - 2 crosses the carry bandage's line y = -x/2 at (4/3, -2/3), so it
        // cuts the carry bandage and clears the pickup.
        Swipe(0f, -2f, 2f, 0f);
        Assert.False(_bandages.HasPickupBandage);
        Assert.Equal(Bandage.BandageState.Detached, carry.CurrentBandageState);

        dropOff.SendMessage("OnClick");
        Assert.False(dropOff.activeSelf);
        Assert.True(pickUp.activeSelf);
    }

    [Fact]
    public void PanOnPlayerWithTwoBandagesPullsBackAndShoots()
    {
        BuildLevel();
        TapAndStick(-3f, 4f);
        TapAndStick(3f, 4f);
        PanGesture pull = _player.GetComponent<PanGesture>();

        // The player follows the pan point until the offset reaches length 3. At (-1, -2) the
        // length is about 2.24 and the offset is kept. At (-3, -4) the length is 5, so the offset
        // is scaled to 3, giving (-1.8, -2.4).
        pull.RaisePanStarted(ScreenAt(0f, 0f));
        Assert.True(_slingshot.IsSlinging);
        pull.RaisePanned(ScreenAt(-1f, -2f));
        Host.Step();
        AssertNear(new Vector3(-1f, -2f, 0f), _player.transform.position);
        pull.RaisePanned(ScreenAt(-3f, -4f));
        Host.Step();
        AssertNear(new Vector3(-1.8f, -2.4f, 0f), _player.transform.position);

        // Releasing launches the player opposite the pull and lets both bandages go. The expected
        // (18, 24) is ten times the clamped offset (-1.8, -2.4), reversed.
        pull.RaisePanCompleted(ScreenAt(-3f, -4f));

        Assert.False(_slingshot.IsSlinging);
        AssertNear(new Vector3(18f, 24f, 0f), _player.rigidbody.velocity);
        Assert.Empty(_bandages.GetAttachedBandages());
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void SlingshotNeedsTwoBandagesIgnoresTapsAndCancelsWhenOneIsCut()
    {
        BuildLevel();
        PanGesture pull = _player.GetComponent<PanGesture>();
        TapAndStick(-3f, 4f);
        // With only one bandage attached, a pan on the player does not start slinging.
        pull.RaisePanStarted(ScreenAt(0f, 0f));
        Assert.False(_slingshot.IsSlinging);
        pull.RaisePanCompleted(ScreenAt(0f, 0f));

        TapAndStick(3f, 4f);
        pull.RaisePanStarted(ScreenAt(0f, 0f));
        Assert.True(_slingshot.IsSlinging);
        // While slinging, taps on the level are refused.
        Assert.Null(Tap(0f, 5f));

        pull.RaisePanned(ScreenAt(-1f, -1f));
        // Cutting one of the two bandages mid-pull cancels the slingshot. Completing the pan
        // afterwards launches nothing and leaves one bandage attached.
        Swipe(0f, 3f, 3f, 0f);
        Host.Step();

        Assert.False(_slingshot.IsSlinging);
        pull.RaisePanCompleted(ScreenAt(-1f, -1f));
        Assert.Equal(Vector3.zero, _player.rigidbody.velocity);
        Assert.Single(_bandages.GetAttachedBandages());
    }

    [Fact]
    public void CartPulledByBandageForbidsSlingshotUntilItStops()
    {
        BuildLevel();
        Cart cart = NewCart(new Vector3(3f, 4f, 0f));
        GameObject cartObject = cart.gameObject, body = cart._cart, wheel = cart._wheel;

        TapAndStick(-3f, 4f);
        Bandage hook = Tap(3f, 4f);
        // Both sides get a collision message: the hook's end point from the body, and the body
        // from the hook. After that the cart must report IsMoving.
        Stick(hook, body);
        body.SendMessage("OnCollisionEnter", new Collision(hook.EndPoint.collider));

        Assert.True(cart.IsMoving);
        // While the cart is moving, a pan on the player must not start slinging.
        _player.GetComponent<PanGesture>().RaisePanStarted(ScreenAt(0f, 0f));
        Assert.False(_slingshot.IsSlinging);

        // The wheel spins for two steps and then rests for two. Once stopped, the slingshot is
        // allowed again, the hook is Detached and the cart object is destroyed.
        wheel.rigidbody.velocity = new Vector3(2f, 0f, 0f);
        Host.Step(2);
        wheel.rigidbody.velocity = Vector3.zero;
        Host.Step(2);

        Assert.True(_slingshot.AllowSlingshot);
        Assert.Equal(Bandage.BandageState.Detached, hook.CurrentBandageState);
        Assert.True(cartObject == null);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void CameraFollowsPlayerAndLevelWideEffectTracksCamera()
    {
        BuildLevel();
        GameObject dust = new GameObject("LevelWideEffect");
        dust.SetActive(false);
        ParticleSystem effect = new GameObject("Dust").AddComponent<ParticleSystem>();
        dust.AddComponent<LevelWideEffect>()._sceneEffect = effect;
        dust.SetActive(true);

        CameraController cameraController = AddCameraController();
        // Adding the controller moves the camera at once to z = -80, the starting distance this
        // test expects.
        AssertNear(new Vector3(0f, 0f, -80f), _camera.transform.position);

        _player.transform.position = new Vector3(20f, 0f, 0f);

        // The player jumps to x = 20. The camera catches up but trails by at most MaxDistance, 6,
        // so it settles between 13.5 and 14.001 (20 - 6 plus tolerance).
        Assert.True(Host.RunUntil(() => _camera.transform.position.x > 13.5f, 1000));
        Assert.Equal(6f, cameraController.MaxDistance, 3);
        Assert.True(_camera.transform.position.x <= 14.001f);
        // The level-wide dust plays and follows the camera in x and y while staying on z = 0.
        Assert.True(effect.isPlaying);
        AssertNear(new Vector3(_camera.transform.position.x, _camera.transform.position.y, 0f), effect.transform.position);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void PinchZoomStaysWithinLimits()
    {
        BuildLevel();
        CameraController cameraController = AddCameraController();
        ScaleGesture pinch = _areas.GetComponent<ScaleGesture>();

        // The zoom distance moves by the opposite of the change in finger spread. The first pinch
        // only records a spread of 80. The second widens it to 100, so the distance drops from 80
        // to 60.
        pinch.RaiseScaled(new Vector2(600f, 360f), new Vector2(680f, 360f));
        pinch.RaiseScaled(new Vector2(590f, 360f), new Vector2(690f, 360f));
        Assert.Equal(60f, cameraController.ZoomDistance, 3);

        // A spread of 1100 would push far below the lower limit, so the distance clamps at 50.
        // Shrinking the spread to 1 would push far above, so it clamps at 100.
        pinch.RaiseScaled(new Vector2(100f, 360f), new Vector2(1200f, 360f));
        Assert.Equal(50f, cameraController.ZoomDistance, 3);
        pinch.RaiseScaled(new Vector2(640f, 360f), new Vector2(641f, 360f));
        Assert.Equal(100f, cameraController.ZoomDistance, 3);

        // A one-finger update resets the recorded spread, so the next wide pinch only sets a new
        // baseline. Without the reset it would drop the distance to 50.
        pinch.RaiseScaled(new Vector2(640f, 360f));
        pinch.RaiseScaled(new Vector2(100f, 360f), new Vector2(1200f, 360f));
        Assert.Equal(100f, cameraController.ZoomDistance, 3);
        // With zooming disabled, pinches leave the distance untouched.
        cameraController.IsZoomingEnabled = false;
        pinch.RaiseScaled(new Vector2(40f, 360f), new Vector2(1240f, 360f));
        Assert.Equal(100f, cameraController.ZoomDistance, 3);

        // Once the camera has drawn back past z = -99, the player's trigger collider must have
        // radius 1.5 × 2^1.5, about 4.24.
        Assert.True(Host.RunUntil(() => _camera.transform.position.z < -99f, 1000));
        Assert.Equal(1.5f * Mathf.Pow(2f, 1.5f), _player.GetComponents<SphereCollider>()[1].radius, 3);
    }

    [Fact]
    public void PausingWithMarkersToursThemAndUnpausingReturnsToPlayer()
    {
        BuildLevel();
        GameObject markers = new GameObject("LevelMarkers");
        markers.SetActive(false);
        List<LevelMarker> tour = new List<LevelMarker>();
        foreach (float x in new[] { 1f, 10f, 20f })
        {
            LevelMarker marker = new GameObject("Marker").AddComponent<LevelMarker>();
            marker.transform.position = new Vector3(x, 0f, 0f);
            tour.Add(marker);
        }
        markers.AddComponent<LevelMarkerManager>()._levelMarkers = tour;
        markers.SetActive(true);
        CameraController cameraController = AddCameraController();
        PauseGame pauseGame = GameManager.Instance.PauseGame;

        // Pausing without a tour keeps the camera target on the player, even after many steps.
        pauseGame.Pause(false);
        Host.Step(150);
        // _target is private, so it is read through GetField.
        Assert.Same(_player.transform, GetField<Transform>(cameraController, "_target"));
        pauseGame.Unpause();

        // Pausing with a tour sends the target straight to the first marker, then to each next
        // marker in list order, within 120 steps each. Unpausing snaps it back to the player.
        pauseGame.Pause(true);
        Assert.Same(tour[0].transform, GetField<Transform>(cameraController, "_target"));
        Assert.True(Host.RunUntil(() => GetField<Transform>(cameraController, "_target") == tour[1].transform, 120));
        Assert.True(Host.RunUntil(() => GetField<Transform>(cameraController, "_target") == tour[2].transform, 120));

        pauseGame.Unpause();
        Assert.Same(_player.transform, GetField<Transform>(cameraController, "_target"));
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void MaduFollowsPlayerButBacksAwayFromObstacles()
    {
        BuildLevel();
        GameObject madu = new GameObject("Madu");
        madu.transform.position = new Vector3(0f, 0f, -8f);
        MaduFollow follow = madu.AddComponent<MaduFollow>();
        follow._avoidanceLayerMask = 1 << LayerMask.NameToLayer("Traps");
        // Adding MaduFollow repositions the object at once, from (0, 0, -8) to five units above
        // the player at (0, 5, -8).
        AssertNear(new Vector3(0f, 5f, -8f), madu.transform.position);
        GameObject rock = new GameObject("Rock");
        rock.layer = LayerMask.NameToLayer("Traps");
        // The rock sits exactly where Madu stands, on the Traps layer that the avoidance mask
        // covers.
        rock.transform.position = new Vector3(0f, 5f, -8f);
        rock.AddComponent<BoxCollider>();

        // With the rock in the way, Madu does not follow the player in x, and instead backs away
        // to z below -8.
        _player.transform.position = new Vector3(30f, 0f, 0f);
        Host.Step(10);
        Assert.Equal(0f, madu.transform.position.x);
        Assert.True(madu.transform.position.z < -8f);

        Object.Destroy(rock);
        // Once the rock is gone, Madu must reach within 10 units of the player in x and y within
        // 300 steps.
        Assert.True(Host.RunUntil(() => Vector3.Distance(new Vector3(madu.transform.position.x, madu.transform.position.y, 0f), _player.transform.position) < 10f, 300));
    }
}
