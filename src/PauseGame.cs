using UnityEngine;
using System;

/// <summary>
/// Stops and restores game time, and tells listeners when the game is paused or unpaused.
/// </summary>
public class PauseGame
{
	private static PauseGame _instance;
	public static PauseGame Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new PauseGame();
			}

			return _instance;
		}
	}

	public event Action<bool> OnPaused;
	public event Action OnUnPaused;

	private float _previousTimeScale = 1f;

	public bool IsPaused { get; private set; }

	public void Pause(bool showMarker)
	{
		if (!IsPaused)
		{
			_previousTimeScale = Time.timeScale;
		}

		Time.timeScale = 0f;
		IsPaused = true;

		if (OnPaused != null)
		{
			OnPaused(showMarker);
		}
	}

	public void Unpause()
	{
		Time.timeScale = _previousTimeScale;
		IsPaused = false;

		if (OnUnPaused != null)
		{
			OnUnPaused();
		}
	}
}
