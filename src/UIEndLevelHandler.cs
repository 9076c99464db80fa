/*
 * Drives the end-of-level results panel. When enabled, it records the level's scarabs in the
 * inventory and starts three coroutines that run side by side, counting the scarab, score and time
 * labels up from zero in eased steps sized by RemainingCounterCalculator. The score coroutine
 * first writes any new leaderboard score, level highscore and star rating to DataManager. It then
 * reveals one pyramid per star band and finally fills the highscore label. Each button handler
 * plays the click sound cached in Awake, saves all data, then loads a level or the main menu.
 * Sharing posts the score, signing in to Facebook first when needed.
 */
using UnityEngine;

using System;
using System.Collections;

public class UIEndLevelHandler : MonoBehaviour 
{
	// Public Declarations
	public UILabel _time;
	public UILabel _scarabs;
	public UILabel _score;
	/// <summary>
	/// The three pyramids stand for the one-, two- and three-star bands; each needs TweenAlpha,
	/// TweenScale and SoundEffectManager components and a child ParticleSystem, all fetched when
	/// its band is first reached.
	/// </summary>
	public UISprite _pyramidLeft;
	public UISprite _pyramidRight;
	public UISprite _pyramidMiddle;
	/// <summary>
	/// Needs a UILabel, TweenScale, TweenColor and SoundEffectManager on the object and a
	/// ParticleSystem among its children.
	/// </summary>
	public GameObject _highscore;
	/// <summary>
	/// Stepped through frames 1 to 10 as the scarab count nears its target.
	/// </summary>
	public UISpriteSteppedAnimation _scarabAnimation;
	
	// Private Declarations
	private const float UPDATE_RATE = 0.25f;
	/// <summary>
	/// Fractions of MaxLevelPoints for the star bands, also reused as thresholds for the scarab
	/// frames and for the counter's pacing.
	/// </summary>
	private const float ONE_STAR	= 0.3f;
	private const float TWO_STAR  	= 0.6f;
	private const float THREE_STAR 	= 0.9f;
	
	/// <summary>
	/// Reset to ZeroStars in OnEnable and only raised when the level highscore is beaten, so a new
	/// best under 30 percent stores ZeroStars.
	/// </summary>
	private WorldsDataManager.LevelStars _starsObtained;
	
	/// <summary>
	/// Taken from this GameObject in Awake; every button handler below plays it without a null
	/// check.
	/// </summary>
	private SoundEffectManager _buttonClickSound;
	
	private FacebookHandler _facebook = new FacebookHandler();
	
	/// <summary>
	/// Saves everything before loading, as every navigation handler here does, then reloads the
	/// current level.
	/// </summary>
	public void RestartLevel()
	{
		_buttonClickSound.Play();
		DataManager.Instance.SaveAll();
		GameManager.Instance.LevelSequence.LoadLevel(GameManager.Instance.LevelSequence.CurrentLevel);
	}
	
	public void GoToWorldMap()
	{
		_buttonClickSound.Play();
        
		DataManager.Instance.SaveAll();
		
        GameManager.Instance.CurrentMenu = GameManager.MenuLoader.WorldMap;
        GameManager.Instance.LevelSequence.LoadMainMenu();
	}
	
	public void FacebookShare()
	{		
		_buttonClickSound.Play();
		
		// Already signed in: post at once. Otherwise the activity indicator is shown and the same
		// post is made from OnFacebookSignInSuccess.
		if(SignInManager.Instance.Facebook.IsSignedIn == true)
		{
			_facebook.WallFeed(
				string.Empty,
				"Bungee Mummy",
				"game.example",
				string.Format("Try and beat my score of {0}!", GameManager.Instance.LevelProperties.TotalPoints),
				string.Empty,
				null
			);
		}
		else
		{
			// Both sign-in callbacks hide the indicator, whether sign-in succeeds or fails.
			GameManager.Instance.UIContoller.ShowActivityIndicator();
			SignInManager.Instance.Facebook.SignIn(
				OnFacebookSignInSuccess,
				OnFacebookSignInFailed
			);
		}
	}
	
	private void OnFacebookSignInSuccess()
	{
		GameManager.Instance.UIContoller.HideActivityIndicator();
		
		_facebook.WallFeed(
			string.Empty,
			"Bungee Mummy",
			"game.example",
			string.Format("Try and beat my score of {0}!", GameManager.Instance.LevelProperties.TotalPoints),
			string.Empty,
			null
		);
	}
	
	private void OnFacebookSignInFailed()
	{
		GameManager.Instance.UIContoller.HideActivityIndicator();
	}
	
	public void GoToNextLevel()
	{
		_buttonClickSound.Play();
        
		DataManager.Instance.SaveAll();
		
        // When the next level is the hub world, it goes to the world map through the main menu, as
        // GoToWorldMap does, instead of loading it as a level.
        if(GameManager.Instance.LevelSequence.NextLevel.Level == LevelSequence.Levels.HubWorld)
        {
            GameManager.Instance.CurrentMenu = GameManager.MenuLoader.WorldMap;
            GameManager.Instance.LevelSequence.LoadMainMenu();
        }
        else
        {
            GameManager.Instance.LevelSequence.LoadLevel(GameManager.Instance.LevelSequence.NextLevel);
        }
	}
	
    private IEnumerator UpdateScarabsCoroutine()
    {
        // Pacing uses progress toward scarabsCollected, while the frame shown uses progress toward
        // targetScarabsCount.
        int scarabsCollected    = GameManager.Instance.LevelProperties.ScarabsCollected;
        int targetScarabsCount  = GameManager.Instance.LevelProperties.TargetScarabsCount;
        int scarabCount         = 0;
        
		_scarabs.text = string.Format("{0}/{1}", scarabCount, targetScarabsCount);
        
		// Each step adds at least 1 and never more than what remains, so the count stops exactly
		// at scarabsCollected; with zero collected the label stays at 0/target.
		while(scarabCount < scarabsCollected)
		{		
            float remainingScarabPercentage = (float)scarabCount / (float)scarabsCollected;
            
            scarabCount += RemainingCounterCalculator(remainingScarabPercentage, scarabsCollected - scarabCount);
			
			// Float division, so a zero target gives infinity rather than an exception and picks
			// frame 10.
			float currentScarabPercentage = (float)scarabCount / (float)targetScarabsCount;
			
			_scarabs.text = string.Format("{0}/{1}", scarabCount, targetScarabsCount);
			
			// Frames step every tenth: 7 of 10 scarabs is 0.7 and shows frame 7; below 0.1 the
			// frame is left unchanged.
			if(currentScarabPercentage >= 1.0f)
				_scarabAnimation.GoToFrame(10);
			else if(currentScarabPercentage >= THREE_STAR)
				_scarabAnimation.GoToFrame(9);
			else if(currentScarabPercentage >= 0.8f)
				_scarabAnimation.GoToFrame(8);
			else if(currentScarabPercentage >= 0.7f)
				_scarabAnimation.GoToFrame(7);
			else if(currentScarabPercentage >= TWO_STAR)
				_scarabAnimation.GoToFrame(6);
			else if(currentScarabPercentage >= 0.5f)
				_scarabAnimation.GoToFrame(5);
			else if(currentScarabPercentage >= 0.4f)
				_scarabAnimation.GoToFrame(4);
			else if(currentScarabPercentage >= ONE_STAR)
				_scarabAnimation.GoToFrame(3);
			else if(currentScarabPercentage >= 0.2f)
				_scarabAnimation.GoToFrame(2);
			else if(currentScarabPercentage >= 0.1f)
				_scarabAnimation.GoToFrame(1);
			
			yield return new WaitForSeconds(0.05f);
		}
    }
    
    private IEnumerator UpdateTimeCoroutine()
    {
        // Counts up to the time saved under the target, not the time taken: with a target of 120 s
        // and 75 s elapsed, it counts to 45 and shows 0:45.
        int playerTime      = GameManager.Instance.LevelProperties.TimeElapsed;
        int targetTime      = (int)GameManager.Instance.LevelProperties.TargetTimeSeconds;
        int timeCount       = 0;
        
		_time.text = "0:00";
        
		// If the player took at least the target time, the loop never runs and the label stays at
		// 0:00.
		while(timeCount < targetTime - playerTime)
		{		
            // Pacing here divides by the full target rather than by the amount being counted, so
            // progress reads lower and the larger early steps last longer.
            float remainingTimePercentage = (float)timeCount / (float)targetTime;
            
            timeCount += RemainingCounterCalculator(remainingTimePercentage, targetTime - playerTime - timeCount);
            
			TimeSpan time = TimeSpan.FromSeconds(timeCount);
			
			string seconds = time.Seconds.ToString();
			// Pads single-digit seconds, so 65 s shows 1:05; Minutes excludes hours, so 3700 s
			// shows 1:40.
			if(time.Seconds.ToString().Length <= 1) seconds = string.Format("0{0}", time.Seconds);
			
			_time.text = string.Format("{0}:{1}", time.Minutes, seconds);
			
			yield return new WaitForSeconds(0.05f);
		}
        
        // Reached even when the loop was skipped, so the parent animation stops looping either
        // way.
        _time.parent.GetComponent<UISpriteAnimation>().loop = false;
    }
    
    private IEnumerator UpdateScoreCoroutine()
    {
        //If the total points that is obtained is higher than the Leaderboard Score, that means you have a new personal highscore for that level
        if(GameManager.Instance.LevelProperties.TotalPoints > GameManager.Instance.LevelProperties.LeaderboardHighestScore)
        {
            // Stores this level's leaderboard score, then saves the total from
            // GetLeaderboardTotalScore as both the player's and the leaderboard's highscore.
            DataManager.Instance.Worlds.UpdateLeaderboardScore(GameManager.Instance.LevelSequence.CurrentLevel, GameManager.Instance.LevelProperties.TotalPoints);
            
            int highscore = DataManager.Instance.Worlds.GetLeaderboardTotalScore();
            
            DataManager.Instance.PlayerData.SetHighscore(highscore);
            DataManager.Instance.Leaderboard.SetHighscore(highscore);
        }
        
        // Only a new level best changes stored stars: with MaxLevelPoints at 1000, 650 points
        // gives TwoStars and 250 points leaves ZeroStars.
        if(GameManager.Instance.LevelProperties.TotalPoints > GameManager.Instance.LevelProperties.HighestScore)
        {
            DataManager.Instance.Worlds.UpdateHighscore(GameManager.Instance.LevelSequence.CurrentLevel, GameManager.Instance.LevelProperties.TotalPoints);

            //Achievement Updating
            if(GameManager.Instance.LevelProperties.TotalPoints >= GameManager.Instance.LevelProperties.MaxLevelPoints * THREE_STAR)
                _starsObtained = WorldsDataManager.LevelStars.ThreeStars;
            else if(GameManager.Instance.LevelProperties.TotalPoints >= GameManager.Instance.LevelProperties.MaxLevelPoints * TWO_STAR)
                _starsObtained = WorldsDataManager.LevelStars.TwoStars;
            else if(GameManager.Instance.LevelProperties.TotalPoints >= GameManager.Instance.LevelProperties.MaxLevelPoints * ONE_STAR)
                _starsObtained = WorldsDataManager.LevelStars.OneStars;
            
            DataManager.Instance.Worlds.UpdateStars(GameManager.Instance.LevelSequence.CurrentLevel, _starsObtained);
            
            // Three stars also run the three-star achievement check for the level's world.
            if(_starsObtained == WorldsDataManager.LevelStars.ThreeStars)
                DataManager.Instance.Worlds.NumberOfThreeStarsInWorldAchievement(GameManager.Instance.LevelSequence.CurrentLevel.World);
		}
		
		int scoreObtained   = GameManager.Instance.LevelProperties.TotalPoints;
		int scoreGiven      = 0;
		
		UILabel highscoreLabel = _highscore.GetComponent<UILabel>();
		
		bool oneStarPlayed = false;
		bool twoStarPlayed = false;
		bool threeStarPlayed = false;
		
		// Zero points skip the loop, leaving the score label as it was.
		while(scoreGiven < scoreObtained)
		{
            float givenScorePercentage      = (float)scoreGiven / (float)scoreObtained;
			// Measured before this step's increment and against MaxLevelPoints, so the pyramids
			// trail the label by one step.
			float currentScorePercentage	= (float)scoreGiven / (float)GameManager.Instance.LevelProperties.MaxLevelPoints;
            
            //This counter will make the number counter based on the percentage
            int remainingScore              = scoreObtained - scoreGiven;
            scoreGiven                      += RemainingCounterCalculator(givenScorePercentage, remainingScore);

            //For showing the pyramids depending on score.
			if(currentScorePercentage > THREE_STAR)
			{
                if(!threeStarPlayed)
                {
                    _pyramidMiddle.GetComponent<TweenAlpha>().PlayForward();
                    _pyramidMiddle.GetComponent<TweenScale>().PlayForward();
                    _pyramidMiddle.GetComponent<SoundEffectManager>().PlayDelayed(1.0f);
                    _pyramidMiddle.GetComponentInChildren<ParticleSystem>().Play();
                    threeStarPlayed = true;
                }
			}
			else if(currentScorePercentage > TWO_STAR)
			{
                if(!twoStarPlayed)
                {
                    _pyramidRight.GetComponent<TweenAlpha>().PlayForward();
                    _pyramidRight.GetComponent<TweenScale>().PlayForward();
                    _pyramidRight.GetComponent<SoundEffectManager>().PlayDelayed(0.5f);
                    _pyramidRight.GetComponentInChildren<ParticleSystem>().Play();
                    twoStarPlayed = true;
                }
			}
			else if(currentScorePercentage > ONE_STAR)
			{
                if(!oneStarPlayed)
                {
                    _pyramidLeft.GetComponent<TweenAlpha>().PlayForward();
                    _pyramidLeft.GetComponent<TweenScale>().PlayForward();
                    _pyramidLeft.GetComponent<SoundEffectManager>().Play();
                    _pyramidLeft.GetComponentInChildren<ParticleSystem>().Play();
                    oneStarPlayed = true;
                }
			}
			
			_score.text = scoreGiven.ToString();
            _score.GetComponent<SoundEffectManager>().Play();
			// The delay shrinks as more remains: 100 remaining waits 0.0025 s and 1 remaining
			// waits 0.25 s, so the ticking slows near the end.
			yield return new WaitForSeconds(UPDATE_RATE / remainingScore);
		}
		
		// Ties count here, so matching the stored best also plays the highscore effects.
		if(GameManager.Instance.LevelProperties.TotalPoints >= GameManager.Instance.LevelProperties.HighestScore)
		{
			highscoreLabel.text = GameManager.Instance.LevelProperties.TotalPoints.ToString();
			_highscore.GetComponent<TweenScale>().PlayForward();
			_highscore.GetComponent<TweenColor>().PlayForward();
			_highscore.GetComponent<SoundEffectManager>().Play();
			_highscore.GetComponentInChildren<ParticleSystem>().Play();
		}
		else 
		{
			highscoreLabel.text = GameManager.Instance.LevelProperties.HighestScore.ToString();
		}
    }

    #region Helper Methods

    /// <summary>
    /// Used to increment the nubmer based on the percentage. The lower the percentage the smaller the number added.
    /// </summary>
    private int RemainingCounterCalculator(float givenPercent, int remainingScore)
    {
        // The step is a rounded share of what remains, shrinking as progress grows: with 100
        // remaining at 0 percent it adds 25, leaving 75; at 25 percent it then adds 19 (18.75
        // rounded).
        int incremenetNumber = 0;

        if (givenPercent < ONE_STAR)
        {
            // Convert.ToInt32 rounds to nearest with ties to even, so 2 remaining gives 0.5, which
            // rounds to 0, and the minimum below lifts it to 1.
            incremenetNumber = Convert.ToInt32(remainingScore * UPDATE_RATE);
        }
        else if (givenPercent < TWO_STAR)
        {
            incremenetNumber = Convert.ToInt32(remainingScore * 0.15f);
        }
        else if (givenPercent < .999f)
        {
            incremenetNumber = Convert.ToInt32(remainingScore * .1f);
        }
        else
        {
            // At full progress the step is a single unit.
            incremenetNumber = 1;
        }

        //Setting at least 1 so the score will surely increment until it is done
        if(incremenetNumber < 1)
        {
            incremenetNumber = 1;
        }

        return incremenetNumber;        
    }

    #endregion
	
	/// <summary>
	/// Destroys the whole panel object, which also stops its running coroutines.
	/// </summary>
	public void Close()
    {        
        Destroy(gameObject);
    }
	
	protected void Awake()
	{
		_buttonClickSound	= GetComponent<SoundEffectManager>();		
	}
	
	/// <summary>
	/// Missing references are only logged; the coroutines still start, so a null label fails later
	/// inside them.
	/// </summary>
	protected void OnEnable()
	{
		if(_time == null)
		{
			Debug.LogError("Time Label cannot be null.");
		}
		
		if(_scarabs  == null)
		{
			Debug.LogError("Scarabs Label cannot be null.");
		}
		
		if(_score == null)
		{
			Debug.LogError("Score Label cannot be null.");
		}
		
		if(_pyramidLeft == null)
		{
			Debug.LogError("Left Pyramid Sprite cannot be null.");
		}
		
		if(_pyramidRight == null)
		{
			Debug.LogError("Right Pyramid Sprite cannot be null.");
		}
		
		if(_pyramidMiddle == null)
		{
			Debug.LogError("Middle Pyramid Sprite cannot be null.");
		}
		
		if(_highscore == null)
		{
			Debug.LogError("Highscore GameObject cannot be null.");
		}
		
		// Reset each time the panel is enabled, so an earlier rating never carries over.
		_starsObtained = WorldsDataManager.LevelStars.ZeroStars;
		
		// Records the collected scarabs as gained items before any counting starts.
		DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, GameManager.Instance.LevelProperties.ScarabsCollected);
		
		// The three coroutines run side by side; none waits for another.
		StartCoroutine(UpdateScarabsCoroutine());
		StartCoroutine(UpdateScoreCoroutine());
		StartCoroutine(UpdateTimeCoroutine());
	}
}
