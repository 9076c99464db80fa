/*
 * Offers three free scarab rewards in the store: watching an advert, posting a Facebook feed entry
 * and inviting friends, each with its own timestamp in game settings and a shared six-hour
 * cooldown. Each public entry point first checks connectivity through DataManager. The online
 * callback then compares the time since the last recorded use against the cooldown. When the user
 * is signed out of Facebook, sign-in runs behind an activity indicator and its success callback
 * resumes the same action. Rewards add scarabs, save locally, refresh the on-screen counters and
 * record the new timestamp.
 */
using UnityEngine;
using System;

public class UIStoreEarnHandler : MonoBehaviour {
    private const int EARN_TOTAL_SCARABS_FROM_ADVERT = 50;                          //The total amount to earn watching an advert
    private const int EARN_TOTAL_SCARABS_FROM_SHARING_ON_FACEBOOK = 20;             //The total amount to earn sharing on Facebook
    /// <summary>
    /// 21600 is 6 × 3600 seconds; the three actions share this value but keep separate keys, so
    /// each cools down on its own.
    /// </summary>
    private const int TOTAL_SECONDS_BEFORE_REVIEW_ITEMS_IN_FREE = 21600;              //Total seconds of waiting before allow the user to do any of these actions again, watching an advert or posting on Facebook / Inviting Friends (currently 6 hours)
    
    public GameObject _shareOnFacebook;
    public GameObject _watchAdvert;
    public GameObject _inviteFriends;
    //Own FB Instance to avoid conflicts
    private FacebookHandler _facebook;
	
	/// <summary>
	/// Button entry points pass one callback for the online case and one for the offline case to
	/// CheckConnection.
	/// </summary>
	public void ShareOnFacebook() {
		DataManager.Instance.CheckConnection(FBShareInternetAvailable, InternetUnavailable);
	}
	
	public void InviteFacebookFriends() {
		DataManager.Instance.CheckConnection(FBInviteInternetAvailable, InternetUnavailable);
	}
	
	public void WatchAdvert() {
        DataManager.Instance.CheckConnection(AdvertInternetAvailable, InternetUnavailable);
	}
	
	/// <summary>
	/// Called after each reward so every TotalScarabsUI in the scene shows the new total.
	/// </summary>
	private void UpdateScarabCount() {
		TotalScarabsUI[] scarabsInUI = FindObjectsOfType<TotalScarabsUI>();
		foreach(TotalScarabsUI scarabs in scarabsInUI){
            scarabs.UpdateScarabsCount();
		}
	}
	
	/// <summary>
	/// Gives H:MM:SS with minutes and seconds zero-padded but hours not; for example 3725 seconds
	/// becomes 1:02:05. Days are dropped, which is fine here because the value passed in is always
	/// under six hours.
	/// </summary>
	private string ConvertSecondsToMinutes(float timeInSeconds) {
        TimeSpan t = TimeSpan.FromSeconds( timeInSeconds );

        string seconds = t.Seconds.ToString();
        if(seconds.ToString().Length <= 1){
            seconds = string.Format("0{0}", t.Seconds.ToString());
        }
        string minutes = t.Minutes.ToString();
        if(minutes.ToString().Length <= 1){
            minutes = string.Format("0{0}", t.Minutes.ToString());
        }
        
        return string.Format("{0}:{1}:{2}", t.Hours, minutes, seconds);
	}
	
	/// <summary>
	/// A fresh FacebookHandler is made on every enable and replaces the previous one.
	/// </summary>
	void OnEnable() {
	    _facebook = new FacebookHandler();    
	}
	
	private void FBShareInternetAvailable() {
	    // With no stored StoreShareDone, the default is one day ago, giving about 86400 seconds,
	    // so the first share is allowed.
	    double timeFromLastPosting = (DateTime.Now - DataManager.Instance.GameSettings.Get<DateTime>("StoreShareDone", DateTime.Now.AddDays(-1))).TotalSeconds;
        
        // For example, a share two hours ago gives 7200 seconds, so the dialog shows 14400
        // remaining as 4:00:00.
        if(timeFromLastPosting >= TOTAL_SECONDS_BEFORE_REVIEW_ITEMS_IN_FREE) {
			if ( SignInManager.Instance.Facebook.IsSignedIn ) {
				// The timestamp is written only in OnShareSucceeded, so a post that never succeeds
				// leaves the cooldown open.
				_facebook.WallFeed(null, "Bungee Mummy", "www.game-site.example", "Swing and bungee launch to solve ridiculous puzzles, complete exciting challenges and win real-life 3D printable rewards in this awesome, fast-paced, adventure game.", null, OnShareSucceeded);
			} else {
				// The indicator is hidden by both the success and the failure sign-in callback.
				GameManager.Instance.UIContoller.ShowActivityIndicator();
				SignInManager.Instance.Facebook.SignIn( OnFacebookSignInShareSuccess, OnFacebookSignInFailed );
			}
        } else {
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", string.Format("You can share your next post in {0}.", ConvertSecondsToMinutes((float)(TOTAL_SECONDS_BEFORE_REVIEW_ITEMS_IN_FREE - timeFromLastPosting))), "Ok", string.Empty, false, null, null);
        }
	}
	
	/// <summary>
	/// Offline handler shared by all three actions; it records nothing.
	/// </summary>
	private void InternetUnavailable() {
		GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Internet connection is not available.", "Ok", string.Empty, false, null, null);
	}
	
	private void AdvertInternetAvailable() {
		double totalSecondsFromLastAdvert = (DateTime.Now - DataManager.Instance.GameSettings.Get<DateTime>("StoreWatchAdvertDone", DateTime.Now.AddDays(-1))).TotalSeconds;
        
        if(totalSecondsFromLastAdvert >= TOTAL_SECONDS_BEFORE_REVIEW_ITEMS_IN_FREE) {
            // The reward and the cooldown stamp both wait for OnWatchAdvertCompleted.
            AdvertManager.Instance.ShowStoreAd( AdvertManager.InterstitialAdvertProvider.Random, OnWatchAdvertCompleted );
        } else {
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", string.Format("You can watch another advert in {0}.", ConvertSecondsToMinutes((float)(TOTAL_SECONDS_BEFORE_REVIEW_ITEMS_IN_FREE - totalSecondsFromLastAdvert))), "Ok", string.Empty, false, null, null);
        }
	}
	
	/// <summary>
	/// Same flow as sharing, under its own StoreInviteDone key.
	/// </summary>
	private void FBInviteInternetAvailable() {
        double totalSecondsFromLastInvite = (DateTime.Now - DataManager.Instance.GameSettings.Get<DateTime>("StoreInviteDone", DateTime.Now.AddDays(-1))).TotalSeconds;
        
        if(totalSecondsFromLastInvite >= TOTAL_SECONDS_BEFORE_REVIEW_ITEMS_IN_FREE) {
            if ( SignInManager.Instance.Facebook.IsSignedIn ) {
				_facebook.AppRequestAsFriendSelector(OnFriendInvitationSucceeded);
			} else {
				GameManager.Instance.UIContoller.ShowActivityIndicator();
				SignInManager.Instance.Facebook.SignIn( OnFacebookSignInInviteSuccess, OnFacebookSignInFailed );
			}
        } else {
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", string.Format("You can invite friends in {0}.", ConvertSecondsToMinutes((float)(TOTAL_SECONDS_BEFORE_REVIEW_ITEMS_IN_FREE - totalSecondsFromLastInvite))), "Ok", string.Empty, false, null, null);
        }
	}
	
	/// <summary>
	/// A skipped or unavailable video shows a retry dialog and leaves the cooldown unstamped.
	/// </summary>
	private void OnWatchAdvertCompleted(bool watchedVideo) {
		 if ( watchedVideo ) {
            DataManager.Instance.Inventory.SetItemGained( InventoryDataManager.Items.Scarab , EARN_TOTAL_SCARABS_FROM_ADVERT );
            // Inventory is saved before the separate GameSettings save that holds the timestamp.
            DataManager.Instance.SaveAllLocal();
			UpdateScarabCount();
			DataManager.Instance.GameSettings.Set<DateTime>("StoreWatchAdvertDone", DateTime.Now);
			DataManager.Instance.GameSettings.Save();
        } else {
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Video is not available, please try again later.", "Ok", string.Empty, false, null, null);
        }
	}
	
	private void OnFacebookSignInShareSuccess() {
		GameManager.Instance.UIContoller.HideActivityIndicator();
		_facebook.WallFeed(null, "Bungee Mummy", "www.game-site.example", "Swing and bungee launch to solve ridiculous puzzles, complete exciting challenges and win real-life 3D printable rewards in this awesome, fast-paced, adventure game.", null, OnShareSucceeded);
	}
	
	private void OnFacebookSignInInviteSuccess() {
		GameManager.Instance.UIContoller.HideActivityIndicator();
		_facebook.AppRequestAsFriendSelector(OnFriendInvitationSucceeded);
	}
	
	/// <summary>
	/// The pending action is dropped and no timestamp is recorded.
	/// </summary>
	private void OnFacebookSignInFailed(){
		GameManager.Instance.UIContoller.HideActivityIndicator();
	}
	
	private void OnShareSucceeded() {
		DataManager.Instance.Inventory.SetItemGained( InventoryDataManager.Items.Scarab , EARN_TOTAL_SCARABS_FROM_SHARING_ON_FACEBOOK );
        DataManager.Instance.SaveAllLocal();
        UpdateScarabCount();
        DataManager.Instance.GameSettings.Set<DateTime>("StoreShareDone", DateTime.Now);
        DataManager.Instance.GameSettings.Save();
	}
	
	private void OnFriendInvitationSucceeded( int friendsAppRequestsCount ) {
		// Caps the reward at 100 scarabs, one per request; for example, 150 requests grant 100.
		if( friendsAppRequestsCount > 100 ) {
            friendsAppRequestsCount = 100;
        }

        // A count of zero grants no scarabs and skips the inventory save.
        if( friendsAppRequestsCount > 0 ) {
            DataManager.Instance.Inventory.SetItemGained( InventoryDataManager.Items.Scarab, (1 * friendsAppRequestsCount) );
            DataManager.Instance.SaveAllLocal();
        }

        // The invite timestamp is written even when no requests were sent, so a zero count still
        // starts the six-hour wait.
        UpdateScarabCount();
        DataManager.Instance.GameSettings.Set<DateTime>("StoreInviteDone", DateTime.Now);
        DataManager.Instance.GameSettings.Save();
	}
}
