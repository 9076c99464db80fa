/*
 * Ends a level when the player reaches this platform. Activation turns on the light and the end
 * particle effects. When the player enters the trigger while the platform is active,
 * MovePlayerToEndPosition records completion, sends analytics events, updates achievement
 * counters, disables player actions and pulls the player onto the end point. It then starts
 * LiftAndRotate and IncreaseGlitterSpeed together, and IncreaseGlitterSpeed unlocks the next level
 * and shows the end-level screen. Awake must run before OnEnable, because OnEnable reapplies the
 * activation state using the light and effects that Awake found by child name.
 */
using UnityEngine;
using System;
using System.Collections;

[ExecuteInEditMode]
public class EndPlatform : ActivatableObject
{
    /// <summary>
    /// Names of child transforms looked up in Awake; each must exist under this object for its
    /// position or ParticleSystem to be read.
    /// </summary>
    private const string END_POINT_NAME = "EndPoint";
    private const string END_EFFECT_SMOKE = "EndEffectSmoke";
    private const string END_EFFECT_GLITTERS = "EndEffectGlitters";
    private const string FINISH_EFFECT_GLITTERS = "FinishEffectGlitters";
    private const string FINISH_EFFECT_SMOKE = "FinishEffectSmoke";

    /// <summary>
    /// Scales each approach Lerp and the growth of spin and glitter speed; with a step time of 0.02
    /// the default moves the player 8% of the remaining distance per step.
    /// </summary>
    public float _animSpeed = 4.0F;
    public float _waitBeforeEndLevelScreen = 1.0F;

    private Transform _playerTrans;
    /// <summary>
    /// Captured in OnEnable and used as the rotation the player eases back to on the way to the end
    /// point.
    /// </summary>
    private Quaternion _originalPlayerRotation;
    private Vector3 _endPoint;
    /// <summary>
    /// Set once the ending starts and never reset here, so later trigger entries stop at the guard
    /// below.
    /// </summary>
    private bool _isEndingLevel = false;

    private Light _endPlatformLight;
    private ParticleSystem _endEffectSmoke;
    private ParticleSystem _endEffectGlitters;
    private ParticleSystem _finishEffectGlitters;
    private ParticleSystem _finishEffectSmoke;

    private IEnumerator MovePlayerToEndPosition()
    {
        if (!IsActivated)
            yield break;

        // Lock any out of Sync Calls from happening
        if (_isEndingLevel)
            yield break;
        _isEndingLevel = true;

        GameManager.Instance.LevelProperties.CompleteLevel();

        // Send Game Analytics events with the level results
        GA.API.Design.NewEvent(GameManager.Instance.LevelSequence.CurrentLevel.ToString() + "_EndLevel:ScarabsCollected", GameManager.Instance.LevelProperties.ScarabsCollected);
        // Remaining time is target minus elapsed and goes negative when the level overran its
        // target.
        GA.API.Design.NewEvent(GameManager.Instance.LevelSequence.CurrentLevel.ToString() + "_EndLevel:TimeRemaining", GameManager.Instance.LevelProperties.TargetTimeSeconds - GameManager.Instance.LevelProperties.TimeElapsed);
        GA.API.Design.NewEvent(GameManager.Instance.LevelSequence.CurrentLevel.ToString() + "_EndLevel:Score", GameManager.Instance.LevelProperties.TotalPoints);

        GA.API.Design.NewEvent("Monetization:ScarabsCollected", GameManager.Instance.LevelProperties.ScarabsCollected);
        GA.API.Design.NewEvent("Monetization:ScarabsNotCollected", GameManager.Instance.LevelProperties.TargetScarabsCount - GameManager.Instance.LevelProperties.ScarabsCollected);

        // Scarab Per Second
        float sps = (float)GameManager.Instance.LevelProperties.ScarabsCollected / (float)GameManager.Instance.LevelProperties.TimeElapsed;
        Debug.Log("Scarab per Second = " + sps.ToString("N5"));

        // Scarab Per Minute
        float spm = sps * 60;
        Debug.Log("Scarab per Minute = " + spm.ToString("N5"));

        // Scarab per Hour
        float sph = spm * 60;
        Debug.Log("Scarab per Hour = " + sph.ToString("N5"));
        // The hourly rate is the per-second rate times 3600: 30 scarabs over 120 s gives 0.25 per
        // second, 15 per minute and 900 per hour.
        GA.API.Design.NewEvent("Monetization:ScarabsPerHour", sph);

        // Trigger VO
        GetComponent<SoundEffectManager>().Play();

        // Check achievements
        float levelTimeLeft = GameManager.Instance.LevelProperties.TargetTimeSeconds - GameManager.Instance.LevelProperties.TimeElapsed;
        // More than 60 s left earns Speedy; a remaining time of exactly 1 earns PhotoFinish.
        if (levelTimeLeft > 60)
            DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.Speedy, null);

        if (levelTimeLeft == 1)
            DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.PhotoFinish, null);

        // A familiar face
        DateTime familiarFaceDate = DataManager.Instance.GameSettings.Get<DateTime>("AchievementFamiliarFaceDate", DateTime.MinValue);
        // Daily streak: finishing the day after the stored date adds one and moves the date to
        // today. A first run stores count 0 for today, so four consecutive days give 3 and the
        // tier 1 award, day six gives 5 and day eleven gives 10. A second finish on the same day
        // matches neither branch and changes nothing.
        if (DateTime.Today.AddDays(-1) == familiarFaceDate)
        {
            int daysCount = DataManager.Instance.GameSettings.Get<int>("AchievementFamiliarFaceCount", 0);
            DataManager.Instance.GameSettings.Set<int>("AchievementFamiliarFaceCount", ++daysCount);
            DataManager.Instance.GameSettings.Set<DateTime>("AchievementFamiliarFaceDate", DateTime.Today);

            if (daysCount == 10)
                DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.AFamiliarFace3, null);
            else if (daysCount == 5)
                DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.AFamiliarFace2, null);
            else if (daysCount == 3)
                DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.AFamiliarFace1, null);
        }
        else if (familiarFaceDate != DateTime.Today)
        {
            // A gap of more than one day, or the initial MinValue, restarts the streak at 0 from
            // today.
            DataManager.Instance.GameSettings.Set<int>("AchievementFamiliarFaceCount", 0);
            DataManager.Instance.GameSettings.Set<DateTime>("AchievementFamiliarFaceDate", DateTime.Today);
        }

        // Input is disabled and bandages are detached before the player is made kinematic and
        // moved by code.
        GameManager.Instance.ActionManager.EnableActions(false);
        GameManager.Instance.ActionManager.BandageManager.DetachAll();
        float distanceToEndPoint = Vector3.Distance(_playerTrans.position, _endPoint);
        // The Lerp covers a fixed fraction of the gap each step, so the distance shrinks
        // geometrically: 2 units at 8% per step fall under 0.1 after about 36 steps.
        while (distanceToEndPoint > 0.1F)
        {
            _playerTrans.rigidbody.isKinematic = true;
            _playerTrans.position = Vector3.Lerp(_playerTrans.position, _endPoint, Time.deltaTime * _animSpeed);
            _playerTrans.rotation = Quaternion.Lerp(_playerTrans.rotation, _originalPlayerRotation, Time.deltaTime * _animSpeed);
            distanceToEndPoint = Vector3.Distance(_playerTrans.position, _endPoint);
            yield return new WaitForFixedUpdate();
        }

        // Both run in parallel; LiftAndRotate only animates, while IncreaseGlitterSpeed carries
        // the level to its end screen.
        StartCoroutine(LiftAndRotate());
        StartCoroutine(IncreaseGlitterSpeed());
    }

    private IEnumerator LiftAndRotate()
    {
        _endEffectSmoke.Stop(true);
        _finishEffectGlitters.Play(true);

        float rotationSpeed = _animSpeed;
        Vector3 liftTo = _endPoint + (Vector3.up * 5.0F);
        // Measured from _endPoint, so it starts at exactly 5 and the lift loop always runs at
        // least once.
        float distanceToLiftTo = Vector3.Distance(_endPoint, liftTo);
        while (distanceToLiftTo > 0.1F)
        {
            // The lift uses deltaTime alone as its Lerp factor, slower than the approach, while
            // the spin per step grows by deltaTime times _animSpeed.
            _playerTrans.position = Vector3.Lerp(_playerTrans.position, liftTo, Time.deltaTime);
            _playerTrans.Rotate(Vector3.up * rotationSpeed);
            rotationSpeed += Time.deltaTime * _animSpeed;
            distanceToLiftTo = Vector3.Distance(_playerTrans.position, liftTo);

            yield return new WaitForFixedUpdate();
        }

        // After the lift the player keeps spinning at the final speed every fixed step until this
        // component is disabled.
        while (enabled)
        {
            _playerTrans.Rotate(Vector3.up * rotationSpeed);
            yield return new WaitForFixedUpdate();
        }
    }

    private IEnumerator IncreaseGlitterSpeed()
    {
        // Each step adds deltaTime times _animSpeed (0.08 with the defaults above) until playback
        // speed reaches 10.
        while (_endEffectGlitters.playbackSpeed < 10.0F)
        {
            _endEffectGlitters.playbackSpeed += (Time.deltaTime * _animSpeed);
            yield return new WaitForFixedUpdate();
        }
        _finishEffectSmoke.Play(true);
        // The player is hidden halfway through the finish smoke's duration, and the end glitters
        // stop at the same moment.
        yield return new WaitForSeconds(_finishEffectSmoke.duration / 2);
        GameManager.Instance.ActionManager.ShowPlayer.Show(false);
        _endEffectGlitters.Stop(true);
        yield return new WaitForSeconds(_waitBeforeEndLevelScreen);
        // The next level is unlocked before the end-level screen is shown.
        GameManager.Instance.LevelSequence.UnlockLevel(GameManager.Instance.LevelSequence.NextLevel);
        GameManager.Instance.UIContoller.ShowEndLevel();
    }

    /// <summary>
    /// With _autoDeactivate set, Deactivate is called right after the effects start.
    /// </summary>
    public override void Activate()
    {
        IsActivated = true;
        _endPlatformLight.enabled = true;
        _endEffectGlitters.Play(true);
        _endEffectSmoke.Play(true);
        if (_autoDeactivate)
            Deactivate();
    }

    /// <summary>
    /// Reverses Activate; the finish effects are not touched.
    /// </summary>
    protected override void DeactivateNow()
    {
        IsActivated = false;
        _endPlatformLight.enabled = false;
        _endEffectGlitters.Stop(true);
        _endEffectSmoke.Stop(true);
    }

    protected void Awake()
    {
        Transform trans = transform;
        _endPoint = trans.FindChild(END_POINT_NAME).position;
        // The true argument also finds a light on an inactive child.
        _endPlatformLight = trans.GetComponentInChildren<Light>(true);

        _endEffectGlitters = trans.FindChild(END_EFFECT_GLITTERS).GetComponent<ParticleSystem>();
        _endEffectSmoke = trans.FindChild(END_EFFECT_SMOKE).GetComponent<ParticleSystem>();
        _finishEffectGlitters = trans.FindChild(FINISH_EFFECT_GLITTERS).GetComponent<ParticleSystem>();
        _finishEffectSmoke = trans.FindChild(FINISH_EFFECT_SMOKE).GetComponent<ParticleSystem>();
    }

    protected void OnEnable()
    {
        // The player transform and its rotation at enable time are cached here. The stored
        // IsActivated value is then reapplied so the light and effects match it.
        _playerTrans = GameManager.Instance.Player.transform;
        _originalPlayerRotation = _playerTrans.rotation;

        if (IsActivated)
            Activate();
        else
            DeactivateNow();
    }

    protected void OnTriggerEnter(Collider collider)
    {
        // Only an activated platform reacts, and only to the Player tag.
        if (collider.tag.Equals("Player") && IsActivated)
        {
            StartCoroutine(MovePlayerToEndPosition());
        }
    }
}
