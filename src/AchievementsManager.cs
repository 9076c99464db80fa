/*
 * Keeps the game's own list of achievements, built from the achievement metadata that a Google
 * game services handler returns, and forwards unlock and increment requests to that handler.
 * ConvertToAchievementData turns each metadata entry into an AchievementData. It drops any entry
 * whose ID matches no constant below or whose achievement has no prize. It then replaces the
 * shared _cloudData list, which SearchAchievement, IncrementAchievement and the two completion
 * handlers all read and change. A load through Init, Load or ConvertToAchievementData must run
 * before IncrementAchievement, because until then the list is empty and every lookup fails. After
 * a successful unlock or increment, the matching completion handler updates the local entry,
 * invokes the caller's callback and asks the handler to reload.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AchievementsManager 
{
	/// <summary>
	/// Each constant is matched exactly against the achievementId strings in the metadata by
	/// ConvertToAchievement. An ID that equals none of them maps to Achievement.None and is left
	/// out of the list.
	/// </summary>
	private const string GOLDRUSH_1_ID = "YOUR_GOLDRUSH_1_ACHIEVEMENT_ID";
	private const string GOLDRUSH_2_ID = "YOUR_GOLDRUSH_2_ACHIEVEMENT_ID";
	private const string GOLDRUSH_3_ID = "YOUR_GOLDRUSH_3_ACHIEVEMENT_ID";
	private const string SPIKED_ID = "YOUR_SPIKED_ACHIEVEMENT_ID";
	private const string HAT_TRICK_ID = "YOUR_HAT_TRICK_ACHIEVEMENT_ID";
	private const string THE_PERFECT_PYRAMID_1_ID = "YOUR_THE_PERFECT_PYRAMID_1_ACHIEVEMENT_ID";
	private const string THE_PERFECT_PYRAMID_2_ID = "YOUR_THE_PERFECT_PYRAMID_2_ACHIEVEMENT_ID";
	private const string THE_PERFECT_PYRAMID_3_ID = "YOUR_THE_PERFECT_PYRAMID_3_ACHIEVEMENT_ID";
	private const string PUNISHER_1_ID = "YOUR_PUNISHER_1_ACHIEVEMENT_ID";
	private const string PUNISHER_2_ID = "YOUR_PUNISHER_2_ACHIEVEMENT_ID";
	private const string PUNISHER_3_ID = "YOUR_PUNISHER_3_ACHIEVEMENT_ID";
	private const string FLAMING_PHERO_ID = "YOUR_FLAMING_PHERO_ACHIEVEMENT_ID";
	private const string CRUSHING_BLOW = "YOUR_CRUSHING_BLOW_ACHIEVEMENT_ID";
	private const string INVINCIBLE_1_ID = "YOUR_INVINCIBLE_1_ACHIEVEMENT_ID";
	private const string INVINCIBLE_2_ID = "YOUR_INVINCIBLE_2_ACHIEVEMENT_ID";                  
	private const string INVINCIBLE_3_ID = "YOUR_INVINCIBLE_3_ACHIEVEMENT_ID";
	private const string SNAKE_SMASH_1_ID = "YOUR_SNAKE_SMASH_1_ACHIEVEMENT_ID";
	private const string SNAKE_SMASH_2_ID = "YOUR_SNAKE_SMASH_2_ACHIEVEMENT_ID";
	private const string SNAKE_SMASH_3_ID = "YOUR_SNAKE_SMASH_3_ACHIEVEMENT_ID";
	private const string SPEEDY_ID = "YOUR_SPEEDY_ACHIEVEMENT_ID";
	private const string WHOOPSY_ID = "YOUR_WHOOPSY_ACHIEVEMENT_ID";
	private const string I_GOT_THE_POWER_ID = "YOUR_I_GOT_THE_POWER_ACHIEVEMENT_ID";
	private const string PHOTO_FINISH_ID = "YOUR_PHOTO_FINISH_ACHIEVEMENT_ID";
	private const string POWER_PUNCH_1_ID = "YOUR_POWER_PUNCH_1_ACHIEVEMENT_ID";
	private const string POWER_PUNCH_2_ID = "YOUR_POWER_PUNCH_2_ACHIEVEMENT_ID";
	private const string POWER_PUNCH_3_ID = "YOUR_POWER_PUNCH_3_ACHIEVEMENT_ID";
	private const string A_FAMILIAR_FACE_1_ID = "YOUR_A_FAMILIAR_FACE_1_ACHIEVEMENT_ID";
	private const string A_FAMILIAR_FACE_2_ID = "YOUR_A_FAMILIAR_FACE_2_ACHIEVEMENT_ID";
	private const string A_FAMILIAR_FACE_3_ID = "YOUR_A_FAMILIAR_FACE_3_ACHIEVEMENT_ID";
	private const string EL_DOUBLE_ID = "YOUR_EL_DOUBLE_ACHIEVEMENT_ID";
	private const string AIR_TIME_ID = "YOUR_AIR_TIME_ACHIEVEMENT_ID";
	private const string SNEAKY_SNAPPER_ID = "YOUR_SNEAKY_SNAPPER_ACHIEVEMENT_ID";
	private const string SUIT_UP_1_ID = "YOUR_SUIT_UP_1_ACHIEVEMENT_ID";
                            
	private const string SUIT_UP_2_ID = "YOUR_SUIT_UP_2_ACHIEVEMENT_ID";
                             
	private const string SUIT_UP_3_ID = "YOUR_SUIT_UP_3_ACHIEVEMENT_ID";
                        
	private const string SHOW_STOPPER_1_ID = "YOUR_SHOW_STOPPER_1_ACHIEVEMENT_ID";
	private const string SHOW_STOPPER_2_ID = "YOUR_SHOW_STOPPER_2_ACHIEVEMENT_ID";
	private const string SHOW_STOPPER_3_ID = "YOUR_SHOW_STOPPER_3_ACHIEVEMENT_ID";

	private const string THE_GREAT_TEMPLE_ESCAPE_ID = "YOUR_THE_GREAT_TEMPLE_ESCAPE_ACHIEVEMENT_ID";
	private const string RESURRECT_ID = "YOUR_RESURRECT_ACHIEVEMENT_ID";
	private const string POWER_TRIP_ID = "YOUR_POWER_TRIP_ACHIEVEMENT_ID";
	private const string HOLY_SMOKES_ID = "YOUR_HOLY_SMOKES_ACHIEVEMENT_ID";
	private const string MILLIONAIRES_CLUB_ID = "YOUR_MILLIONAIRES_CLUB_ACHIEVEMENT_ID";
	private const string THE_ULTIMATE_PHERO_ID = "YOUR_THE_ULTIMATE_PHERO_ACHIEVEMENT_ID";
	private const string BUNGEE_MUMMY_ID = "YOUR_BUNGEE_MUMMY_ACHIEVEMENT_ID";
	private const string THE_PERFECT_MINE_1_ID = "YOUR_THE_PERFECT_MINE_1_ACHIEVEMENT_ID";
	private const string THE_PERFECT_MINE_2_ID = "YOUR_THE_PERFECT_MINE_2_ACHIEVEMENT_ID";
	private const string THE_PERFECT_MINE_3_ID = "YOUR_THE_PERFECT_MINE_3_ACHIEVEMENT_ID";
	private const string BANDIT_BASH_ID = "YOUR_BANDIT_BASH_ACHIEVEMENT_ID";

	/// <summary>
	/// Stored by Init and invoked only there, right after the load; no other method in this class
	/// calls it.
	/// </summary>
	System.Action _onDone;

	/// <summary>
	/// Supplies the achievement metadata and receives the unlock, increment and reload requests.
	/// </summary>
	GoogleGameServicesAchievementsHandler _googleHandler;
	/// <summary>
	/// Holds the achievements the game knows and rewards. It starts empty, so lookups made before
	/// the first load return null instead of throwing.
	/// </summary>
	List<AchievementData> _cloudData;	

	public AchievementsManager()
	{
		_googleHandler = new GoogleGameServicesAchievementsHandler();
		_cloudData = new List<AchievementData> ();
	}

	/// <summary>
	/// While true, IncrementAchievement refuses new requests with a warning. The setter is private
	/// and the value starts as false.
	/// </summary>
	public bool IsProcessing
	{
		get;
		private set;
	}

	/// <summary>
	/// Returns the live list, not a copy. Each conversion assigns a new list to the field, so a
	/// reference taken before a reload keeps showing the old entries.
	/// </summary>
	public List<AchievementData> AchievementsDataList
	{ 
		get{ return _cloudData; }
	}	

	/// <summary>
	/// Loads the list, then invokes onDone synchronously, so the callback sees whatever the
	/// conversion built from the metadata available at that moment. A null onDone is allowed.
	/// </summary>
	public void Init(System.Action onDone)
	{
		_onDone = onDone;

		LoadFromCloud();

		if (_onDone != null)
			_onDone();
	}

	/// <summary>
	/// Wrapper function for easy use of loading achievements
	/// </summary>
	/// <param name="loadType">Defines from which source we want to load from. [Cloud]</param>
	public void Load(DataProcessType loadType)
	{
		// Only a request equal to LocalOnly, and not to CloudOnly, is rejected with an error.
		// Every other value falls through to the cloud load.
		if (DataProcessType.CloudOnly != loadType && DataProcessType.LocalOnly == loadType )
		{
			Debug.LogError("Achievements can only be loaded from the cloud!");
			return;
		}

		LoadFromCloud();
	}

	// Load achievements. This function will try to get the achievements from the cloud
	private void LoadFromCloud()
	{
		// Passes no callback, so a caller of Load learns nothing about completion from this
		// method.
		ConvertToAchievementData(_googleHandler.GetAllAchievementMetadata(), null);
	}

	/// <summary>
	/// Fetches the current metadata from the handler and rebuilds the list, then invokes onDone,
	/// which may be null.
	/// </summary>
	public void ConvertToAchievementData(System.Action onDone)
	{
		ConvertToAchievementData( _googleHandler.GetAllAchievementMetadata(), onDone );
	}

	private void ConvertToAchievementData(List<GPGAchievementMetadata> googleData, System.Action onDone)
	{
		// Conver the Google Achievements Data to AchievementData
		List<AchievementData> achievementList = new List<AchievementData> ();
		// Builds a fresh list rather than editing _cloudData, so local changes made by the
		// completion handlers are replaced by whatever the metadata reports now.
		foreach( GPGAchievementMetadata metaData in googleData )
		{
			Achievement achievement = ConvertToAchievement (metaData.achievementId);

			// A null prize keeps an achievement out of the list just as an unknown ID does. For
			// example, HatTrick maps to a real enum value but has no prize, so it is skipped, and
			// a later IncrementAchievement for it logs "not found".
			AchievementPrize prize = GetAchievementPrize(achievement);

			// Such achievements don't exist in the game.
			if (Achievement.None == achievement || prize == null)
			{
				continue;
			}

			AchievementData myAchievementData = new AchievementData ();
			myAchievementData.Achievement = achievement;
			myAchievementData.AchievementID = metaData.achievementId;
			myAchievementData.Name = metaData.name;
			myAchievementData.Description = metaData.achievementDescription;
			// The raw type is cast directly: 0 becomes Unlock and 1 becomes Incremental.
			// IncrementAchievement sends every value other than Unlock down the increment path.
			myAchievementData.Type = (AchievementType) metaData.type;
			myAchievementData.CompletedSteps = metaData.completedSteps;
			myAchievementData.NumberOfSteps = metaData.numberOfSteps;
			myAchievementData.Prize = GetAchievementPrize(achievement);

			// If prize has been taken, then its unlocked
			if (DataManager.Instance.PlayerData.IsAchievementClaimed(achievement))
			{
				myAchievementData.State = AchievementState.Unlocked;
			}
			else // apparently google metaData(which gets the states from the google servers), assigns the 
				// achievement with UNLOCKED if it is incremental/ even if it wasn't finished. so we set it as Unclaim
				// which then allow the player to take his award. 
			if (metaData.state == 1 )
			{
				myAchievementData.State = AchievementState.Locked;
			}
			else
			{
				// Any reported state other than 1 lands here, which makes the reward claimable.
				myAchievementData.State = AchievementState.Unclaimed;
			}

			achievementList.Add (myAchievementData);
		}

		// The field is assigned only after the whole list is built, so a lookup never sees a list
		// that is half filled.
		_cloudData = achievementList;

		// if we have a function to run afterwards. unlike OnDone which.
		// runs anyawy - hopefully once
		if (onDone != null)
			onDone();
	}	

	/// <summary>
	/// Sequrich through the achievement lists
	/// </summary>
	/// <returns>The achievement.</returns>
	/// <param name="achievement">Achievement.</param>
	private AchievementData SearchAchievement(Achievement achievement)
	{
		// List.Find returns the first entry with that enum value, or null when there is none.
		// Callers must handle the null.
		return _cloudData.Find(
			delegate(AchievementData cloudAchievementData) 
			{
				return cloudAchievementData.Achievement == achievement;
			}
		);
	}

	private Achievement ConvertToAchievement(string achievementID)
	{
		// A switch on a string uses exact, case-sensitive comparison. An ID with no matching case,
		// including null, falls through to the return of None.
		switch (achievementID)
		{
		case GOLDRUSH_1_ID:	
			return Achievement.GoldRush1;

		case GOLDRUSH_2_ID:	
			return Achievement.GoldRush2;

		case GOLDRUSH_3_ID:	
			return Achievement.GoldRush3;

		case SPIKED_ID:	
			return Achievement.Spiked;

		case HAT_TRICK_ID:	
			return Achievement.HatTrick;

		case THE_PERFECT_PYRAMID_1_ID:	
			return Achievement.ThePerfectPyramid1;

		case THE_PERFECT_PYRAMID_2_ID:	
			return Achievement.ThePerfectPyramid2;

		case THE_PERFECT_PYRAMID_3_ID:	
			return Achievement.ThePerfectPyramid3;

		case PUNISHER_1_ID:	
			return Achievement.Punisher1;

		case PUNISHER_2_ID:	
			return Achievement.Punisher2;

		case PUNISHER_3_ID:	
			return Achievement.Punisher3;

		case FLAMING_PHERO_ID:	
			return Achievement.FlamingPhero;

		case CRUSHING_BLOW:	
			return Achievement.CrushingBlow;

		case INVINCIBLE_1_ID:	
			return Achievement.Invincible1;

		case INVINCIBLE_2_ID:	
			return Achievement.Invincible2;

		case INVINCIBLE_3_ID:	
			return Achievement.Invincible3;

		case SNAKE_SMASH_1_ID:	
			return Achievement.SnakeSmash1;

		case SNAKE_SMASH_2_ID:	
			return Achievement.SnakeSmash2;

		case SNAKE_SMASH_3_ID:	
			return Achievement.SnakeSmash3;

		case SPEEDY_ID:	
			return Achievement.Speedy;

		case WHOOPSY_ID:	
			return Achievement.Whoopsy;

		case I_GOT_THE_POWER_ID:	
			return Achievement.IGotThePower;

		case PHOTO_FINISH_ID:	
			return Achievement.PhotoFinish;

		case POWER_PUNCH_1_ID:	
			return Achievement.PowerPunch1;

		case POWER_PUNCH_2_ID:	
			return Achievement.PowerPunch2;

		case POWER_PUNCH_3_ID:	
			return Achievement.PowerPunch3;

		case A_FAMILIAR_FACE_1_ID:	
			return Achievement.AFamiliarFace1;

		case A_FAMILIAR_FACE_2_ID:	
			return Achievement.AFamiliarFace2;

		case A_FAMILIAR_FACE_3_ID:	
			return Achievement.AFamiliarFace3;

		case EL_DOUBLE_ID:	
			return Achievement.ElDouble;

		case AIR_TIME_ID:	
			return Achievement.AirTime;

		case SNEAKY_SNAPPER_ID:	
			return Achievement.SneakySnapper;

		case SUIT_UP_1_ID:	
			return Achievement.SuitUp1;

		case SUIT_UP_2_ID:	
			return Achievement.SuitUp2;

		case SUIT_UP_3_ID:	
			return Achievement.SuitUp3;

		case SHOW_STOPPER_1_ID:	
			return Achievement.ShowStopper1;

		case SHOW_STOPPER_2_ID:	
			return Achievement.ShowStopper2;

		case SHOW_STOPPER_3_ID:	
			return Achievement.ShowStopper3;

		case THE_GREAT_TEMPLE_ESCAPE_ID:	
			return Achievement.TheGreatTempleEscape;

		case RESURRECT_ID:	
			return Achievement.Resurrect;

		case POWER_TRIP_ID:	
			return Achievement.PowerTrip;

		case HOLY_SMOKES_ID:	
			return Achievement.HolySmokes;

		case MILLIONAIRES_CLUB_ID:	
			return Achievement.MillionairesClub;

		case THE_ULTIMATE_PHERO_ID:	
			return Achievement.TheUltimatePhero;

		case BUNGEE_MUMMY_ID:	
			return Achievement.BungeeMummy;

		case THE_PERFECT_MINE_1_ID:	
			return Achievement.ThePerfectMine1;

		case THE_PERFECT_MINE_2_ID:	
			return Achievement.ThePerfectMine2;

		case THE_PERFECT_MINE_3_ID:	
			return Achievement.ThePerfectMine3;

		case BANDIT_BASH_ID:	
			return Achievement.BanditBash;
		}

		// Apparently, not all achievements (from the old system)
		// are used in the game. so I return Achievement.NONE for such cases
		return Achievement.None;
	}	

	/// <summary>
	/// Convenience overload that advances an incremental achievement by one step, or unlocks a
	/// one-shot achievement.
	/// </summary>
	public void IncrementAchievement(Achievement achievement, System.Action<Achievement, AchievementState> onDone = null)
	{
		IncrementAchievement(achievement, 1, onDone);
	}

	/// <summary>
	/// Increments an achievement state.
	/// </summary>
	/// <param name="achievement">Achievement.</param>
	/// <param name="onDone">On done.</param>
	public void IncrementAchievement(Achievement achievement, int numSteps, System.Action<Achievement, AchievementState> onDone)
	{
		// Does nothing while the player is not signed in. The handler is not called and onDone
		// never runs.
		if (!SignInManager.Instance.GoogleGameService.IsSignedIn)
		{
			return;
		}

		if ( IsProcessing )
		{
			Debug.LogWarning("Achievements Manager is currently processing");
			return;
		}
			
		// Needs a loaded list: before the first conversion, or for achievements filtered out
		// there, this lookup returns null and the request ends with an error log.
		AchievementData achievementData = SearchAchievement(achievement);

		if (achievementData == null)
		{
			Debug.LogError( string.Format("Achievement {0} was not found!", achievement));
			return;
		}

		// Claimed achievements need no more progress. Unclaimed ones still pass this check, so a
		// repeated request reaches the handler again.
		if (achievementData.State == AchievementState.Unlocked)
		{
			return;
		}

		if( achievementData.Type == AchievementType.Unlock )
		{
			// onDone is not called here. It travels inside the lambda, which maps the returned id
			// back to the enum and runs the completion handler when the handler invokes it.
			_googleHandler.UnlockAchievement(achievementData.AchievementID, id => OnAchievementUnlockDone(id, onDone), null);
		}
		else  
		{
			// The lambda captures numSteps, so the local step count advances by the same amount
			// the handler was asked for once it reports back.
			_googleHandler.IncrementAchievement(achievementData.AchievementID, numSteps, id => OnAchievementIncrementDone(id, numSteps, onDone), null);
		}
	}

	/// <summary>
	/// Builds a new prize object on each call. None and eight achievements (HatTrick, Invincible1
	/// to Invincible3, AirTime, PowerTrip, MillionairesClub, TheUltimatePhero) break out to return
	/// null, which keeps them out of the list. Most prizes are a count of Scarab items, for example
	/// 1000 for GoldRush3. SnakeSmash3, TheGreatTempleEscape, BungeeMummy and BanditBash each give
	/// one specific item with its own icon name.
	/// </summary>
	public AchievementPrize GetAchievementPrize(Achievement achievement)
	{
		switch (achievement)
		{
			case Achievement.None:
				break;
			case Achievement.GoldRush1:
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);
			case Achievement.GoldRush2:
				return new AchievementPrize(25, "Scarab_09", InventoryDataManager.Items.Scarab);
			case Achievement.GoldRush3:
				return new AchievementPrize(1000, "Scarab_09", InventoryDataManager.Items.Scarab);
			case Achievement.Spiked:
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);
			case Achievement.HatTrick:
			break;
			case Achievement.ThePerfectPyramid1:
				return new AchievementPrize(10, "Scarab_09", InventoryDataManager.Items.Scarab);
		
			case Achievement.ThePerfectPyramid2:
				return new AchievementPrize(25, "Scarab_09", InventoryDataManager.Items.Scarab);
	
			case Achievement.ThePerfectPyramid3:
				return new AchievementPrize(150, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.Punisher1:
				return new AchievementPrize(10, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.Punisher2:
				return new AchievementPrize(20, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.Punisher3:
				return new AchievementPrize(50, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.FlamingPhero:
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.CrushingBlow:
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.Invincible1:
			break;
			case Achievement.Invincible2:
			break;
			case Achievement.Invincible3:
			break;

			case Achievement.SnakeSmash1:
				return new AchievementPrize(15, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.SnakeSmash2:
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.SnakeSmash3:
				return new AchievementPrize(1, "snakeEnemy", InventoryDataManager.Items.SnakeSTL);

			case Achievement.Speedy:
				return new AchievementPrize(15, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.Whoopsy:
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.IGotThePower:
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.PhotoFinish:
				return new AchievementPrize(20, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.PowerPunch1:
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.PowerPunch2:
				return new AchievementPrize(50, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.PowerPunch3:
				return new AchievementPrize(150, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.AFamiliarFace1:
				return new AchievementPrize(20, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.AFamiliarFace2:
				return new AchievementPrize(50, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.AFamiliarFace3:
				return new AchievementPrize(100, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.ElDouble:
				return new AchievementPrize(20, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.AirTime:
			break;

			case Achievement.SneakySnapper:
				return new AchievementPrize(20, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.SuitUp1:
				return new AchievementPrize(50, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.SuitUp2:
				return new AchievementPrize(100, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.SuitUp3:
				return new AchievementPrize(500, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.ShowStopper1:
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.ShowStopper2:
				return new AchievementPrize(50, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.ShowStopper3:
				return new AchievementPrize(150, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.TheGreatTempleEscape:
				return new AchievementPrize(1, "cobraBoss", InventoryDataManager.Items.CobraBossSTL);

			case Achievement.Resurrect:
				return new AchievementPrize(10, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.PowerTrip:
			break;

			case Achievement.HolySmokes:
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.MillionairesClub:
				break;

			case Achievement.TheUltimatePhero:
				break;

			case Achievement.BungeeMummy:
				return new AchievementPrize(1, "bmLogo", InventoryDataManager.Items.BungeeMummySTL);

			case Achievement.ThePerfectMine1:
				return new AchievementPrize(10, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.ThePerfectMine2:
				return new AchievementPrize(25, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.ThePerfectMine3:
				return new AchievementPrize(150, "Scarab_09", InventoryDataManager.Items.Scarab);

			case Achievement.BanditBash:
				return new AchievementPrize(1, "chameleonBoss", InventoryDataManager.Items.ChameleonBossSTL);
		}

		return null;
	}

	/// <summary>
	/// Runs when the handler reports an unlock. It looks the entry up again by converting the
	/// returned id, so the id must map to an achievement that is still in the current list.
	/// </summary>
	private void OnAchievementUnlockDone(string achievementID, System.Action<Achievement, AchievementState> onDone)
	{
		AchievementData achievementData = SearchAchievement(ConvertToAchievement(achievementID));
		// Set to Unclaimed, not Unlocked, because the conversion reserves Unlocked for
		// achievements whose prize the player has already claimed.
		achievementData.State  = AchievementState.Unclaimed;

		if( onDone != null)
			onDone(achievementData.Achievement, achievementData.State);

		// Requested after onDone has seen the local state. This only asks the handler to reload;
		// _cloudData is rebuilt only by ConvertToAchievementData.
		_googleHandler.ReloadAchievements();
	}

	/// <summary>
	/// Called when the achievement was incremented
	/// </summary>
	/// <param name="achievementID">Achievement ID.</param>
	private void OnAchievementIncrementDone(string achievementID, int numSteps, System.Action<Achievement, AchievementState> onDone)
	{
		// Runs when the handler reports an increment. Like the unlock handler, it looks the entry
		// up again by the returned id.
		AchievementData achievementData = SearchAchievement( ConvertToAchievement(achievementID));
		// Clamps progress at the total. For example, with 8 of 10 steps done and numSteps 5,
		// Math.Min(13, 10) gives 10; with numSteps 1 it gives 9.
		achievementData.CompletedSteps = Math.Min(achievementData.CompletedSteps + numSteps, achievementData.NumberOfSteps);

		// check if the achievements was completed (reached its max value);
		// if it is, the change the state to unclaimed.
		// otherwise, the achievement remains the same.
		if (achievementData.CompletedSteps == achievementData.NumberOfSteps )
		{
			// Reached only when the clamped count equals the total, as in the 10 of 10 case.
			// Otherwise the state stays as it was, so a Locked entry remains Locked.
			achievementData.State = AchievementState.Unclaimed;
		}

		Debug.Log("Achievement State: " + achievementData.State);

		if( onDone != null)
			onDone(achievementData.Achievement, achievementData.State);

		_googleHandler.ReloadAchievements();
	}

	/// <summary>
	/// Reward attached to an achievement: how many of an inventory item to grant and the icon name
	/// to show with it.
	/// </summary>
	public class AchievementPrize
	{
		public int PrizeCount;
		public string PrizeIconName;
		public InventoryDataManager.Items Item;

		public AchievementPrize(int prizeCount, string prizeIconName, InventoryDataManager.Items item)
		{
			PrizeCount = prizeCount;
			PrizeIconName = prizeIconName;
			Item = item;
		}
	}

	/// <summary>
	/// One achievement as the game sees it. It combines the reported ID, name, description, type
	/// and step counts with the enum value, the local state and the prize.
	/// </summary>
	public class AchievementData
	{
		public Achievement Achievement;
		public string AchievementID;
		public string Name;
		public string Description;
		public AchievementType Type;
		public int CompletedSteps;
		public int NumberOfSteps;
		public AchievementState State;
		public AchievementPrize Prize;

		/// <summary>
		/// Leaves every field at its default: State is Locked, Achievement is None and Prize is
		/// null until the conversion fills them in.
		/// </summary>
		public AchievementData()
		{
			
		}

		public AchievementData(
			Achievement achievement,
			string achievementID,
			string name,
			string description,
			AchievementType type,
			int completedSteps,
			int numberOfSteps, 
			AchievementState state,
			AchievementPrize prize)
		{
			this.Achievement = achievement;
			this.AchievementID = achievementID;
			this.Name = name;
			this.Description = description;
			this.Type= type;
			this.CompletedSteps= completedSteps;
			this.NumberOfSteps= numberOfSteps;
			this.State = state;
			this.Prize = prize;
		}
	}

	/// <summary>
	/// Locked means not yet earned, Unclaimed means earned with the reward still to take, and
	/// Unlocked means the reward was claimed. The conversion sets all three, and the completion
	/// handlers move entries to Unclaimed.
	/// </summary>
	public enum AchievementState {
		Locked = 0,
		Unclaimed = 1,
		Unlocked = 2 
	}

	/// <summary>
	/// Decides the handler call in IncrementAchievement: Unlock sends a single unlock, and anything
	/// else sends a step increment.
	/// </summary>
	public enum AchievementType
	{
		Unlock = 0,
		Incremental = 1
	}

	public const string ACHIEVEMENT_FAMILIAR_FACE_DATE = "AchievementFamiliarFaceDate";
	public const string ACHIEVEMENT_FAMILIAR_FACE_COUNT = "AchievementFamiliarFaceCount";

	/// <summary>
	/// None is first, so it has the value 0 and is the default. It is what ConvertToAchievement
	/// returns for unknown IDs, and GetAchievementPrize maps it to null.
	/// </summary>
	public enum Achievement 
	{
		None,
		GoldRush1,
		GoldRush2,
		GoldRush3,
		Spiked,
		HatTrick,
		ThePerfectPyramid1,
		ThePerfectPyramid2,
		ThePerfectPyramid3,
		Punisher1,
		Punisher2,
		Punisher3,
		FlamingPhero,
		CrushingBlow,
		Invincible1,
		Invincible2,
		Invincible3,
		SnakeSmash1,
		SnakeSmash2,
		SnakeSmash3,
		Speedy,
		Whoopsy,
		IGotThePower,
		PhotoFinish,
		PowerPunch1,
		PowerPunch2,
		PowerPunch3,
		AFamiliarFace1,
		AFamiliarFace2,
		AFamiliarFace3,	
		ElDouble,
		AirTime,
		SneakySnapper,
		SuitUp1,
		SuitUp2,
		SuitUp3,
		ShowStopper1,
		ShowStopper2,
		ShowStopper3,
		TheGreatTempleEscape,
		Resurrect,
		PowerTrip,
		HolySmokes,
		MillionairesClub,
		TheUltimatePhero,
		BungeeMummy,
		ThePerfectMine1,
		ThePerfectMine2,
		ThePerfectMine3,
		BanditBash
	}
}
