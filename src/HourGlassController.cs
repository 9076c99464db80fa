/*
 * Runs a level countdown display while the component is enabled. One coroutine steps an hourglass
 * sprite so its frames span the level's target time. Another refreshes a minutes:seconds label
 * each second from the level's elapsed time. Near the end that second coroutine plays a scale
 * tween once, then starts a per-second tick sound that stops when the level completes or little
 * time remains.
 */
using UnityEngine;
using System;
using System.Collections;

public class HourGlassController : MonoBehaviour
{
	public SoundEffectManager _tickTock;
	public SoundEffectManager _tickTockEnd;
	
	public int _timeToStartBeepAnimation = 15;
	public int _timeToStartBeepSound = 5;
	
	private float _time;
	private float _currentTime;
	
	private UISpriteSteppedAnimation _steppedSpriteAnimation;
	private UILabel _elapsedTimeLabel;
	
	private TweenScale _tweenScale;
	
	private bool _tweenScalePlayed;
	private bool _soundStarted;
	
	public void StartTimer()
	{
		// Spreads the sprite frames evenly over the target time; for example, a 60 second target
		// with 12 frames gives one frame every 5 seconds.
		float timeToWait = GameManager.Instance.LevelProperties.TargetTimeSeconds / _steppedSpriteAnimation.SpriteCount;
		
		StartCoroutine(StartSpriteLooperCoroutine(timeToWait));
		StartCoroutine(TimerCoroutine());
	}
	
	private IEnumerator TimerCoroutine()
	{
		// Starts high so the loop is entered, and so TimerBeep's check passes until the first real
		// remaining time is computed.
		_currentTime = int.MaxValue;
		
		_elapsedTimeLabel.text = ConvertSecondsToMinutes(GameManager.Instance.LevelProperties.TargetTimeSeconds);
		
		while(_currentTime > 0)
		{
			yield return new WaitForSeconds(1);
			_currentTime = GameManager.Instance.LevelProperties.TargetTimeSeconds - GameManager.Instance.LevelProperties.TimeElapsed;
			_elapsedTimeLabel.text = ConvertSecondsToMinutes(_currentTime);
			
			// With a 60 second target and the default 15, the tween starts once elapsed reaches
			// 45; the flag, only ever set true, keeps it from restarting.
			if(GameManager.Instance.LevelProperties.TimeElapsed >= GameManager.Instance.LevelProperties.TargetTimeSeconds - _timeToStartBeepAnimation && _tweenScalePlayed == false)
			{
				_tweenScale.PlayForward();
				_tweenScalePlayed = true;
			}
			
			if(GameManager.Instance.LevelProperties.TimeElapsed >= GameManager.Instance.LevelProperties.TargetTimeSeconds - _timeToStartBeepSound && _soundStarted == false)
			{
				StartCoroutine(TimerBeep());
				_soundStarted = true;
			}
		}
		
		_tweenScale.enabled = false;
		_tweenScale.value = new Vector3(1f, 1f, 1f);
	}
	
	private IEnumerator TimerBeep()
	{
		while (_currentTime > 1 && GameManager.Instance.LevelProperties.IsLevelCompleted == false)
		{
			_tickTock.Play();
			yield return new WaitForSeconds(1);
		}
		
		if (GameManager.Instance.LevelProperties.IsLevelCompleted == false)
			_tickTockEnd.Play();
	}

	private IEnumerator StartSpriteLooperCoroutine(float timeToWait)
	{
		while (true)
		{
			yield return new WaitForSeconds(timeToWait);
			_steppedSpriteAnimation.GoToNextFrame();
		}
	}
	
	private string ConvertSecondsToMinutes(float timeInSeconds)
	{
		// Seconds are padded to two digits, minutes are not, and hours are dropped; for example,
		// 65 gives 1:05 and 59.7 gives 0:59.
		TimeSpan timeSpan = TimeSpan.FromSeconds(timeInSeconds);
		string seconds = timeSpan.Seconds.ToString();
		if (timeSpan.Seconds.ToString().Length <= 1)
			seconds = string.Format("0{0}", timeSpan.Seconds.ToString());
		
		return string.Format("{0}:{1}", timeSpan.Minutes, seconds);
	}

	protected void Awake()
	{
		GameObject gameObject = this.transform.gameObject;
		
		_steppedSpriteAnimation = gameObject.GetComponent<UISpriteSteppedAnimation>();
		_elapsedTimeLabel = gameObject.GetComponentInChildren<UILabel>();
		_tweenScale = gameObject.GetComponentInChildren<TweenScale>();
	}
	
	protected void OnEnable()
	{
		StartTimer();
	}
}
