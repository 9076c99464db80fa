/*
 * Runs the leaderboard panel's four tabs and tracks which one is open only through the enabled and
 * disabled button colours. Tabs 1 and 2 clear their old grid, show the loader and ask DataManager
 * to check the connection. With a connection, they request the player's division list or the top
 * players list. They then poll a flag each frame until a success or failure callback sets it, and
 * build a grid of rows from the list. Without a connection, they fall back to the list DataManager
 * already holds, or show the retry prompt, whose handler repeats the check for the open tab.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class UILeaderboardHandler : MonoBehaviour 
{	
	/// <summary>
	/// Tabs 3 and 4 only change colours and the loader; they build no rows.
	/// </summary>
	public UIButton _tab3Button;
	public UIButton _tab4Button;
	
	//My Rank Tab
	public UIButton _tab1Button;
	public UILabel _tab1DivisionName;
	public UISprite _tab1DivisionIcon;
	public UIGrid _tab1Rewards;
	/// <summary>
	/// Each build parents one grid here, and switching back to the tab destroys only child 0.
	/// </summary>
	public Transform _tab1ScrollView;
	
	//Top Players Tab
	public UIButton _tab2Button;
	public Transform _tab2ScrollView;
	
	public GameObject _loader;
	public GameObject _retryLoad;
	
	public GameObject _leaderboardGridPrefab;
	public GameObject _leaderboardItemPrefab;
	public GameObject _leaderboardTopPlayersItemPrefab;
	
	/// <summary>
	/// A button whose defaultColor equals _enabledColor marks the open tab; every EnableTab method
	/// and OnRetryLoadClick read the state from this comparison.
	/// </summary>
	public Color _enabledColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public Color _disabledColor = new Color(0.73f, 0.73f, 0.73f, 1.0f);
	
	/// <summary>
	/// Taken from DataManager.Instance.Leaderboard by the success and failure callbacks and by the
	/// no-connection fallbacks.
	/// </summary>
	private List<LeaderboardDataManager.Leaderboard> _leaderboardList;
	private List<LeaderboardDataManager.Leaderboard> _topLeaderboardList;
	
	/// <summary>
	/// False while a request is pending and set true once its success or failure callback runs; the
	/// wait coroutines poll them.
	/// </summary>
	private bool _waitingForCurrentPlayerData;
	private bool _waitingForTopPlayersData;
	
	private SoundEffectManager _buttonClickSound;
	
	/// <summary>
	/// Returns early if tab 1 already has the enabled colour, so clicking it again, or enabling the
	/// panel while tab 1 has that colour, loads nothing.
	/// </summary>
	public void EnableTab1()
	{
		if(_tab1Button.defaultColor == _enabledColor)
			return;
		
		_buttonClickSound.Play();
		
		_retryLoad.gameObject.SetActive(false);
		
		if(_tab1ScrollView.childCount > 0)
			Destroy(_tab1ScrollView.transform.GetChild(0).gameObject);
		
		_loader.SetActive(true);
		
		_tab1Button.defaultColor = _enabledColor;
		_tab2Button.defaultColor = _disabledColor;
		_tab3Button.defaultColor = _disabledColor;
		_tab4Button.defaultColor = _disabledColor;
		
		// The division and its header come from the stored highscore before the network check, so
		// they show even offline; the icon sprite name is "LeaderboardDivision" followed by the
		// division's enum name.
		LeaderboardDataManager.LeaderboardDivisions div = DataManager.Instance.Leaderboard.GetDivision(DataManager.Instance.PlayerData.Highscore);
		string divName = DataManager.Instance.Leaderboard.ConvertDivisionToString(div);
		
		_tab1DivisionName.text = divName;
		
		_tab1Button.GetComponentInChildren<UILabel>().text = divName;
		_tab1DivisionIcon.spriteName = string.Format("{0}{1}", "LeaderboardDivision", div);
		
		DataManager.Instance.CheckConnection(OnCurrentPlayerConnectionAvailable, OnCurrentPlayerConnectionUnavailable);
	}
	
	private IEnumerator WaitCurrentPlayerCoroutine()
	{
		// Checks once per frame until a callback sets the flag; an empty list leaves the scroll
		// view with no grid.
		while(_waitingForCurrentPlayerData == false)
			yield return new WaitForEndOfFrame();
		
		if(_leaderboardList.Count > 0)
			UpdateCurrentPlayerRankUI();
	}
	
	public void EnableTab2()
	{
		if(_tab2Button.defaultColor == _enabledColor)
			return;
		
		_buttonClickSound.Play();
		
		_retryLoad.gameObject.SetActive(false);
		
		// Only the first child is destroyed, which matches each build adding a single grid.
		if(_tab2ScrollView.childCount > 0)
			Destroy(_tab2ScrollView.transform.GetChild(0).gameObject);
		
		_loader.SetActive(true);
		
		_tab2Button.defaultColor = _enabledColor;
		_tab1Button.defaultColor = _disabledColor;
		_tab3Button.defaultColor = _disabledColor;
		_tab4Button.defaultColor = _disabledColor;
		
		DataManager.Instance.CheckConnection(OnTopPlayersConnectionAvailable, OnTopPlayersConnectionUnavailable);
	}
	
	private IEnumerator WaitTopPlayersCoroutine()
	{
		while(_waitingForTopPlayersData == false)
			yield return new WaitForEndOfFrame();
		
		if(_topLeaderboardList.Count > 0)
			UpdateTopPlayersRankUI();
	}
	
	public void EnableTab3()
	{
		if(_tab3Button.defaultColor == _enabledColor)
			return;
		
		_buttonClickSound.Play();
		
		_retryLoad.gameObject.SetActive(false);
		// Tab 3 loads nothing, so the loader is hidden rather than shown.
		_loader.SetActive(false);
		
		_tab3Button.defaultColor = _enabledColor;
		_tab1Button.defaultColor = _disabledColor;
		_tab2Button.defaultColor = _disabledColor;
		_tab4Button.defaultColor = _disabledColor;
	}
	
	public void EnableTab4()
	{
		if(_tab4Button.defaultColor == _enabledColor)
			return;
		
		_buttonClickSound.Play();
		
		_retryLoad.gameObject.SetActive(false);
		_loader.SetActive(true);

		_tab4Button.defaultColor = _enabledColor;
		_tab1Button.defaultColor = _disabledColor;
		_tab2Button.defaultColor = _disabledColor;
		_tab3Button.defaultColor = _disabledColor;
		
		// With a connection, the callback only hides the loader; without one, it needs cached top
		// players, or else it shows the retry prompt.
		DataManager.Instance.CheckConnection(OnTopFiveConnectionAvailable, OnTopFiveConnectionUnavailable);
	}
	
	public void Close()
	{
		// Runs as a coroutine so the close can wait for the click sound.
		StartCoroutine(DestroyLeaderboard());
	}
	
	private IEnumerator DestroyLeaderboard()
	{
		_buttonClickSound.Play();
		
		foreach(Transform child in transform)
			child.gameObject.SetActive(false);
		
		// Children are hidden first so the panel looks closed at once. The object is destroyed
		// only after the click sound's duration plus 0.1 s, since the sound's component lives on
		// this object.
		yield return StartCoroutine(GameManager.Instance.WaitForRealSeconds(_buttonClickSound.SoundDuration + .1f));
		
		Destroy(gameObject);
	}
	
	private void UpdateCurrentPlayerRankUI()
	{
		if(_leaderboardList.Count < 0)
			return;
		
		Debug.Log("Updating player info");
			
		Transform leaderboardGrid = ((GameObject)Instantiate(_leaderboardGridPrefab)).transform;

        //This is actually redudant but is fully necessary for UIIndependent to properly function.
        leaderboardGrid.GetComponent<UIGrid>().Reposition();

        //Displaying the Top 50 players.
		int count = 50;
        // At most 50 rows; a shorter list is shown in full, and each rank is the index plus one.
        if (_leaderboardList.Count < 50)
        {
            count = _leaderboardList.Count;
        }
		for(int i=0; i < count; ++i)
		{			
			int rank = i;
			rank += 1;
			
			Transform leaderboardItem = ((GameObject)Instantiate(_leaderboardItemPrefab)).transform;
			
			UILeaderboardItem item = leaderboardItem.GetComponent<UILeaderboardItem>();
			item._rankIDLabel.text = rank.ToString();
			item._nicknameLabel.text = _leaderboardList[i].Username;
            
            //This is to make sure the score displayed is the correct score. The score from the server sometimes is not updated.
            if (DataManager.Instance.Leaderboard.PlayerRank - 1 == i)
            {
                item._scoreLabel.text = DataManager.Instance.Leaderboard.CurrentPlayerHighscore.ToString();
            }
            else if (_leaderboardList[i].Score == -1)
				item._scoreLabel.text = "0";
            else
				item._scoreLabel.text = _leaderboardList[i].Score.ToString();
			
			// Setting parent keeps world scale, so local scale is reset to 1 afterwards.
			leaderboardItem.parent = leaderboardGrid;
			leaderboardItem.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
		
        //This is showing additional items if the player rank is out of the Top 50.
		Debug.Log("PlayerRank: " + DataManager.Instance.Leaderboard.PlayerRank);
		// PlayerRank is 1-based. Beyond 50, a blank row separates the top block from a window of
		// ranks around the player: PlayerRank 60 gives indices 57 to 61, which are ranks 58 to 62.
		if(DataManager.Instance.Leaderboard.PlayerRank > 50)
		{
            //Player Rank
            int playerRank = DataManager.Instance.Leaderboard.PlayerRank - 1;

			//Making the line break
			Transform lineBreakItem = ((GameObject)Instantiate(_leaderboardItemPrefab)).transform;
			UILeaderboardItem item = lineBreakItem.GetComponent<UILeaderboardItem>();
			item._rankIDLabel.text = string.Empty;
			item._nicknameLabel.text = string.Empty;
			item._scoreLabel.text = string.Empty;
			lineBreakItem.parent = leaderboardGrid;
			lineBreakItem.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			
			for(int i = playerRank - 2; i < playerRank + 3; ++i)
			{
                //Incase the rank is beyond the last, do not make item
                if (i >= _leaderboardList.Count)
                    continue;

				int rank = i;
				rank += 1;

				Transform leaderboardItem = ((GameObject)Instantiate(_leaderboardItemPrefab)).transform;
				
				UILeaderboardItem rankItem = leaderboardItem.GetComponent<UILeaderboardItem>();
				rankItem._rankIDLabel.text = rank.ToString();
				rankItem._nicknameLabel.text = _leaderboardList[i].Username;
				rankItem._scoreLabel.text = _leaderboardList[i].Score.ToString();

				leaderboardItem.parent = leaderboardGrid;
				leaderboardItem.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
		}
		
		// The grid is attached and reset only after all rows are added, then repositioned to lay
		// them out.
		leaderboardGrid.transform.parent = _tab1ScrollView;
		leaderboardGrid.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		leaderboardGrid.localPosition = Vector3.zero;
		leaderboardGrid.GetComponent<UIGrid>().Reposition();
	}
	
	private void UpdateTopPlayersRankUI()
	{
		Debug.Log("Updating top player info");
		
		// An empty list builds no grid.
		if(_topLeaderboardList.Count == 0)
			return;
		
		Transform leaderboardGrid = ((GameObject)Instantiate(_leaderboardGridPrefab)).transform;
		leaderboardGrid.GetComponent<UIGrid>().Reposition();
		
        //Setting the count to 50 by default. Make sure the count is never greater than the total items in the list.
		int count = 50;
        if (_topLeaderboardList.Count < 50)
        {
            count = _topLeaderboardList.Count;
        }
		for(int i=0; i < count; ++i)
		{			
			int rank = i;
			rank += 1;
			
			Transform leaderboardItem = ((GameObject)Instantiate(_leaderboardTopPlayersItemPrefab)).transform;
			
			UILeaderboardTopPlayersItem item = leaderboardItem.GetComponent<UILeaderboardTopPlayersItem>();
			item._rankIDLabel.text = rank.ToString();
			item._nicknameLabel.text = _topLeaderboardList[i].Username;
			if (_topLeaderboardList[i].Score == -1)
				item._scoreLabel.text = "0";
			else
				item._scoreLabel.text = _topLeaderboardList[i].Score.ToString();
			
			// Each row's icon comes from that row's score and uses the same sprite naming as the
			// tab 1 header.
			item._divisionIcon.spriteName = string.Format("{0}{1}", "LeaderboardDivision", DataManager.Instance.Leaderboard.GetDivision(_topLeaderboardList[i].Score));
			
			leaderboardItem.parent = leaderboardGrid;
			leaderboardItem.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
		
		leaderboardGrid.transform.parent = _tab2ScrollView;
		leaderboardGrid.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		// Placed 30 units up, unlike the tab 1 grid, which sits at the origin.
		leaderboardGrid.localPosition = new Vector3(0.0f, 30.0f, 0.0f);
		leaderboardGrid.GetComponent<UIGrid>().Reposition();
	}
	
	private void UpdateTopFiveRankUI()
	{
		
	}
	
	protected void Awake()
	{
		_buttonClickSound = GetComponent<SoundEffectManager>();
	}
	
	protected void OnEnable()
	{
		// Either missing reference stops OnEnable before EnableTab1, so no data is loaded.
		if(_tab1ScrollView == null)
		{
			Debug.LogError("Player Leaderboard Grid cannot be null.");
			return;
		}
		
		if(_leaderboardItemPrefab == null)
		{
			Debug.LogError(string.Format("Leaderboard Item in {0} cannot be null.", gameObject.name));
			return;
		}
		
		// Opening the panel starts on tab 1 and loads the player's division.
		EnableTab1();
	}
	
	/// <summary>
	/// With tab 3 open, nothing is reloaded.
	/// </summary>
	public void OnRetryLoadClick()
	{
		_retryLoad.SetActive(false);
		
		if(_tab1Button.defaultColor == _enabledColor)
		{
			_loader.SetActive(true);
			DataManager.Instance.CheckConnection(OnCurrentPlayerConnectionAvailable, OnCurrentPlayerConnectionUnavailable);
		}
		else if(_tab2Button.defaultColor == _enabledColor)
		{
			_loader.SetActive(true);
			DataManager.Instance.CheckConnection(OnTopPlayersConnectionAvailable, OnTopPlayersConnectionUnavailable);
		}
		else if(_tab4Button.defaultColor == _enabledColor)
		{
			_loader.SetActive(true);
			DataManager.Instance.CheckConnection(OnTopFiveConnectionAvailable, OnTopFiveConnectionUnavailable);
		}
	}
	
    #region Event Callbacks

    /// <summary>
    /// Both outcomes store the list and set the flag, so the wait coroutine ends either way, and
    /// the failure path shows whatever list DataManager already holds.
    /// </summary>
    private void OnCurrentPlayerRankLoadSuccess()
	{
		Debug.Log("Player Data loaded success");
		Debug.Log("ListCount: " + DataManager.Instance.Leaderboard.LeaderboardPlayerList.Count);
		_leaderboardList = DataManager.Instance.Leaderboard.LeaderboardPlayerList;
		_waitingForCurrentPlayerData = true;
		
		_loader.SetActive(false);		
	}
	
	private void OnCurrentPlayerRankLoadFailed()
	{
		Debug.Log("Player Data loaded failed");
		_leaderboardList = DataManager.Instance.Leaderboard.LeaderboardPlayerList;
		_waitingForCurrentPlayerData = true;
		
		_loader.SetActive(false);
	}
	
	private void OnTopPlayersLoadSuccess()
	{
		Debug.Log("Top Player Data loaded success");
		
		_topLeaderboardList = DataManager.Instance.Leaderboard.LeaderboardTopPlayersList;
		_waitingForTopPlayersData = true;
		
		_loader.SetActive(false);
	}
	
	private void OnTopPlayersLoadFailed()
	{
		Debug.Log("Top Player Data loaded failed");
		_topLeaderboardList = DataManager.Instance.Leaderboard.LeaderboardTopPlayersList;
		_waitingForTopPlayersData = true;
		
		_loader.SetActive(false);
	}
	
	private void OnCurrentPlayerConnectionAvailable()
	{
		// The flag is cleared before the request and the coroutine is started after it, so a stale
		// true from an earlier load cannot end the wait, and a callback that runs during the
		// request call is still seen.
		_waitingForCurrentPlayerData = false;
		DataManager.Instance.Leaderboard.GetCurrentPlayerDivisionList(
			DataManager.Instance.PlayerData.Highscore,
			OnCurrentPlayerRankLoadSuccess,
			OnCurrentPlayerRankLoadFailed
		);
		
		StartCoroutine(WaitCurrentPlayerCoroutine());
	}
	
	private void OnCurrentPlayerConnectionUnavailable()
	{
		_loader.SetActive(false);
		// Offline, a list left from an earlier load is shown instead of the retry prompt.
		if(DataManager.Instance.Leaderboard.LeaderboardPlayerList.Count > 0)
		{
			_leaderboardList = DataManager.Instance.Leaderboard.LeaderboardPlayerList;
			UpdateCurrentPlayerRankUI();
		}
		else
		{
			_retryLoad.gameObject.SetActive(true);
			_retryLoad.GetComponentInChildren<UILabel>().text = "Internet Connection is not Available";
		}
	}
	
	private void OnTopPlayersConnectionAvailable()
	{
		_waitingForTopPlayersData = false;
		DataManager.Instance.Leaderboard.GetTopPlayersList(
            OnTopPlayersLoadSuccess,
			OnTopPlayersLoadFailed
		);
		
		StartCoroutine(WaitTopPlayersCoroutine());
	}
	
	private void OnTopPlayersConnectionUnavailable()
	{
		_loader.SetActive(false);
		
		if(DataManager.Instance.Leaderboard.LeaderboardTopPlayersList.Count > 0)
		{
			_topLeaderboardList = DataManager.Instance.Leaderboard.LeaderboardTopPlayersList;
			UpdateTopPlayersRankUI();
		}
		else
		{
			_retryLoad.gameObject.SetActive(true);
			_retryLoad.GetComponentInChildren<UILabel>().text = "Internet Connection is not Available";
		}
	}
	
	/// <summary>
	/// Only hides the loader; no request is made for this tab.
	/// </summary>
	private void OnTopFiveConnectionAvailable()
	{
		_loader.SetActive(false);
	}
	
	private void OnTopFiveConnectionUnavailable()
	{
		_loader.SetActive(false);
		if(DataManager.Instance.Leaderboard.LeaderboardTopPlayersList.Count > 0)
		{
			_topLeaderboardList = DataManager.Instance.Leaderboard.LeaderboardTopPlayersList;
			UpdateTopFiveRankUI();
		}
		else
		{
			_retryLoad.gameObject.SetActive(true);
			_retryLoad.GetComponentInChildren<UILabel>().text = "Internet Connection is not Available";
		}
	}

    #endregion
}
