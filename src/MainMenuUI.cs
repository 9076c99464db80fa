using UnityEngine;

public class MainMenuUI : MonoBehaviour
{
	/*
	 * Main Menu UI Script
	 * This script allows the user to open different menus or execute different functionalities if he/she presses a button.
	 * Methods are:
	 *  ShowWorldMap() - Displays the world map view.
	 *  HideWorldMap() - Updates the scarab counters and hides the world map view.
	 *  ShowSettings() - Displays the settings view.
	 *  SocialShare() - Opens the friend request selector, signing in to Facebook first if needed.
	 *  ShowStore() - Displays the store view.
	 *  ShowLeaderboard() - Shows a notice that the leaderboard is under construction.
	 *  ShowAchievements() - Displays the achievements view if the user is signed in.
	 */
	
	#region Fields
	
	public GameObject _worldMap;
	public SoundEffectManager _buttonClick;
	
	private FacebookHandler _facebook = new FacebookHandler();
	
	#endregion
	
	#region Methods

	public void ShowWorldMap()
	{
		_buttonClick.Play();
		_worldMap.SetActive(true);
	}
	
	public void HideWorldMap()
	{
		_buttonClick.Play();
		
		// Update Scarabs count
		TotalScarabsUI[] totalScarabsUI = GameObject.FindObjectsOfType<TotalScarabsUI>();
		foreach (TotalScarabsUI ui in totalScarabsUI)
		{
			ui.UpdateScarabsCount();
		}

		_worldMap.SetActive(false);
	}
	
	public void ShowSettings()
	{
		_buttonClick.Play();
		
		GameManager.Instance.UIContoller.ShowSettings();
	}
	
	public void SocialShare()
	{
		_buttonClick.Play();

		if (SignInManager.Instance.Facebook.IsSignedIn == true)
		{
			_facebook.AppRequestAsFriendSelector(null);
		}
		else
		{
			GameManager.Instance.UIContoller.ShowActivityIndicator();
			SignInManager.Instance.Facebook.SignIn(OnFacebookSignInSuccess, OnFacebookSignInFailed);
		}
	}
	
	private void OnFacebookSignInSuccess()
	{				
		GameManager.Instance.UIContoller.HideActivityIndicator();
		_facebook.AppRequestAsFriendSelector(null);
	}
	
	private void OnFacebookSignInFailed()
	{				
		GameManager.Instance.UIContoller.HideActivityIndicator();
	}
	
	public void ShowStore()
	{
		_buttonClick.Play();

		GameManager.Instance.UIContoller.ShowStore();
	}
	
	public void ShowLeaderboard()
	{
		_buttonClick.Play();
		
		GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", 
            "The leaderboard is currently under construction.",
            "OK",
            string.Empty,
            false);
	}
	
	public void ShowAchievements()
	{
		_buttonClick.Play();
		
		if (SignInManager.Instance.GoogleGameService.IsSignedIn == true)
		{
			GameManager.Instance.UIContoller.ShowAchievements();
		}
		else 
		{	
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", 
                "Please log in to access the achievements.",
                "OK",
                string.Empty,
                false);
		}
	}
	
	#endregion
	
	#region MonoBehaviour Functions
	
	protected void OnEnable()
	{
		if(_worldMap == null)
		{
			Debug.LogError(string.Format("WorldMap cannot be set to null!! GameObject {0} requires it.", gameObject));
			return;
		}
		
		if(_buttonClick == null)
		{
			Debug.LogError(string.Format("Button Click cannot be set to null!! GameObject {0} requires it.", gameObject));
			return;
		}
		
		if(GameManager.Instance.CurrentMenu == GameManager.MenuLoader.MainMenu)
			_worldMap.SetActive(false);
		else
			_worldMap.SetActive(true);
	}
	
	#endregion
}
