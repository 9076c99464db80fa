/*
 * Tracks one play of a level: scarabs collected, seconds elapsed while the level is unfinished,
 * and a final score. Each scarab pickup calls AddScarab, which also refreshes the UI count.
 * CompleteLevel stops the clock and computes TotalPoints once. The inspector targets give
 * MaxLevelPoints, and the best scores are read from saved world data for the current level.
 */
using UnityEngine;

/// <summary>
/// Holds a level's targets and counts its scarabs, time and points.
/// </summary>
public class LevelProperties : MonoBehaviour
{
	public int _targetScarabsCount = 50;
	public float _targetTimeSeconds = 180f;
	public int _lives = 3;
	public int _reviveCost = 50;
	public int _pointsPerScarab = 100;
	public int _pointsPerSecondLeft = 10;

	private float _timeElapsed;

	#region Properties
	public int TargetScarabsCount
	{
		get { return _targetScarabsCount; }
	}

	public float TargetTimeSeconds
	{
		get { return _targetTimeSeconds; }
	}

	public int LivesRemaining
	{
		get { return _lives; }
		set { _lives = value; }
	}

	public int ReviveCost
	{
		get { return _reviveCost; }
	}

	public int ScarabsCollected { get; private set; }

	public int TimeElapsed
	{
		// Truncated to whole seconds, so 12.9 s reads as 12.
		get { return (int)_timeElapsed; }
	}

	public bool IsLevelCompleted { get; private set; }

	public int TotalPoints { get; private set; }

	public int MaxLevelPoints
	{
		// The score for collecting every target scarab with the whole target time left; with the
		// defaults, 50 × 100 + 180 × 10 = 6800.
		get { return _targetScarabsCount * _pointsPerScarab + (int)_targetTimeSeconds * _pointsPerSecondLeft; }
	}

	public int HighestScore
	{
		get { return DataManager.Instance.Worlds.GetHighscore(GameManager.Instance.LevelSequence.CurrentLevel); }
	}

	public int LeaderboardHighestScore
	{
		get { return DataManager.Instance.Worlds.GetLeaderboardScore(GameManager.Instance.LevelSequence.CurrentLevel); }
	}
	#endregion Properties

	public void AddScarab()
	{
		ScarabsCollected++;
		GameManager.Instance.UIContoller.UpdateScarabCount();
	}

	public void CompleteLevel()
	{
		// A repeated call keeps the first score, so later scarabs or time no longer change it.
		if (IsLevelCompleted)
		{
			return;
		}

		IsLevelCompleted = true;

		// Time left is clamped at zero, so an over-time run scores scarabs only; 40 scarabs after
		// 200 s gives 40 × 100 + 0 × 10 = 4000.
		int secondsLeft = Mathf.Max(0, (int)_targetTimeSeconds - TimeElapsed);
		TotalPoints = ScarabsCollected * _pointsPerScarab + secondsLeft * _pointsPerSecondLeft;
	}

	#region Unity Events
	protected void OnEnable()
	{
		if (_targetScarabsCount <= 0)
		{
			Debug.LogError(string.Format("LevelProperties: Target scarabs count must be greater than zero in gameObject {0}.", gameObject.name));
		}

		if (_targetTimeSeconds <= 0)
		{
			Debug.LogError(string.Format("LevelProperties: Target time must be greater than zero in gameObject {0}.", gameObject.name));
		}
	}

	protected void Update()
	{
		if (!IsLevelCompleted)
		{
			_timeElapsed += Time.deltaTime;
		}
	}
	#endregion Unity Events
}
