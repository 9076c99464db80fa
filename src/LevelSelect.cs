/*
 * Drives a level button in the level select menu. On enable it validates its fields, works out the
 * scarab price, and shows the level as playable or locked, with pyramid sprites lit by the stars
 * earned. Clicking a playable level loads it. Clicking a locked one whose previous level is
 * unlocked opens a purchase dialog; confirming spends scarabs, unlocks and saves, then refreshes
 * the next level's button and, after level fifteen, the next world's button. Awake builds
 * _selectedLevel, which OnEnable then relies on.
 */
using UnityEngine;

/// <summary>
/// Represents a scene button that loads a level scene, if the player has unlocked it.
/// </summary>
public class LevelSelect : MonoBehaviour 
{ 					
  //==============================Members============================= 		
    public LevelSequence.Worlds _world = LevelSequence.Worlds.None;
	public LevelSequence.Levels _level = LevelSequence.Levels.None;
    public Color _glowingColor = new Color(0.85f, 0.71f, 0.21f);
	public UISprite _pyramidLeft = null;
	public UISprite _pyramidMiddle = null;
	public UISprite _pyramidRight = null;
	public GameObject _levelLabel = null;
	public GameObject _scarab = null;
	public UISprite _lock = null;
	public bool _glowButton = false;
	
	/// <summary>
	/// Price in scarabs, recomputed in OnEnable and UnlockLevel from the world and level enum
	/// values.
	/// </summary>
	private int _unlockCost = 0;
	private UIButton _button = null;
	private TweenColor  _tweener = null;
	private Color _enabledColor = new Color(1.0f, 1.0f, 1.0f);
	private Color _disabledColor = new Color(0.39f, 0.39f, 0.39f);
	private LevelSequence.WorldLevel _selectedLevel;
	/// <summary>
	/// Cached unlock state read by OnClick; set by RefreshButton, by the Temple level one case in
	/// OnEnable and after a purchase.
	/// </summary>
	private bool _isLevelUnlocked = false;
	
	
	
 //==============================Properties============================= 		
	public LevelSequence.Levels Level
	{
		get{return _level;}
	}
	
//==============================Methods=============================	
	//--------------------------------------------------------------------
	// ErrorCheck()
	//--------------------------------------------------------------------
	private bool ErrorCheck()
	{
      // Returns true on the first misconfigured field and logs it, so OnEnable stops before
      // touching saved data.
      if(_world == LevelSequence.Worlds.None)
      {
        Debug.LogError("World cannot be set to none!");
        return true;
      }
      
      if(_level == LevelSequence.Levels.None)
      {
        Debug.LogError("Level cannot be set to none!");
        return true;
      }
      
      if(_pyramidLeft == null)
      {
        Debug.LogError(string.Format("Pyramid Left in gameobject {0} cannot be null.", 
        gameObject.name));
        return true;
      }
      
      if(_pyramidRight == null)
      {
        Debug.LogError(string.Format("Pyramid Right in gameobject {0} cannot be null.", 
        gameObject.name));
        return true;
      }
      
      if(_pyramidMiddle == null)
      {
        Debug.LogError(string.Format("Pyramid Middle in gameobject {0} cannot be null.", 
        gameObject.name));
        return true;
      }
      
      return false;
	}
	
	
	//--------------------------------------------------------------------
	// UpdatePyramids()
	//--------------------------------------------------------------------
	private void UpdatePyramids()
	{
		WorldsDataManager WorldsTracker = DataManager.Instance.Worlds;
		WorldsDataManager.LevelStars stars = WorldsTracker.GetStars(_selectedLevel);
		
		// All three are dimmed first so a refresh never leaves a sprite lit from an earlier state.
		_pyramidLeft.color = _disabledColor;
		_pyramidRight.color = _disabledColor;
		_pyramidMiddle.color = _disabledColor;
		
		
		switch(stars)
		{
			case WorldsDataManager.LevelStars.ZeroStars:
				return;
			case WorldsDataManager.LevelStars.OneStars:
				_pyramidLeft.color = _enabledColor;
				return;
			case WorldsDataManager.LevelStars.TwoStars:
				_pyramidLeft.color = _enabledColor;
				// Two stars light the left and right sprites; the middle one is lit only at three
				// stars.
				_pyramidRight.color = _enabledColor;
				return;
			case WorldsDataManager.LevelStars.ThreeStars:
				_pyramidLeft.color = _enabledColor;
				_pyramidRight.color = _enabledColor;
				_pyramidMiddle.color = _enabledColor;
				return;
			default:
				return;
		}
		
	}
	
	//--------------------------------------------------------------------
	// UnlockLevel()
	//--------------------------------------------------------------------
	private void UnlockLevel()
	{
        // Calculate the cost to unlock
        _unlockCost = (((int)_world - 1) * 15 + (int)_level) * 10;

		
		LevelSequence.WorldLevel currentLevel = new LevelSequence.WorldLevel(_world, _level);
		// Unlock the level if the player has enough scarabs
        if (DataManager.Instance.Inventory.SetItemUsed (InventoryDataManager.Items.Scarab, _unlockCost))
        {
            // Reached only when SetItemUsed reported the scarabs as spent; the transaction is
            // logged, the level unlocked, the button updated and everything saved before
            // neighbouring buttons refresh.
            DataManager.Instance.ScarabTransactions.AddScarabTransaction(_unlockCost,
                string.Format("Unlocked {0} for {1} scarabs.", currentLevel.ToString(), _unlockCost));
            DataManager.Instance.Worlds.UnlockWorldLevel(currentLevel);
            EnableButton();
            DataManager.Instance.SaveAll();
            OnLevelUnlockDone();
            _isLevelUnlocked = true;
        }
        else
        {
            // The shortfall is the cost minus the scarabs held; with a cost of 180 and 50 scarabs
            // held, the dialog asks for 130 more.
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy",
                string.Format("You need {0} Scarabs more to unlock the level.", (
                    _unlockCost - DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab))),
                    "Get More", "Ok", false, OnGetMorePressed);
        }
		
	}
	
    private void OnGetMorePressed()
    {    }

    //--------------------------------------------------------------------
    // OnLevelUnlockDone()
    //--------------------------------------------------------------------
    private void OnLevelUnlockDone()
    {
        // Notify next level is unlocked
        LevelSelect[] levelSelectButtons = FindObjectsOfType<LevelSelect>();

        // Only the level enum is compared, so every LevelSelect in the scene whose level is one
        // above this one refreshes, whatever its world.
        foreach (LevelSelect button in levelSelectButtons)
        {
            int current = (int)_level;
            current++;
            if ( current == ((int)button.Level) )
            {
                button.RefreshButton();
            }
        }

        // Buying level fifteen also refreshes the WorldSelect button whose world enum value is one
        // higher.
        if (_level == LevelSequence.Levels.LevelFifteen)
        {
            WorldSelect[] worldSelectButtons = FindObjectsOfType<WorldSelect>();

            foreach (WorldSelect worldButton in worldSelectButtons)
            {
                int current = (int)_world;
                current++;
                if (current == (int)worldButton.World)
                {
                    worldButton.RefreshButton();
                }
            }
        }

    }
	
	
	//--------------------------------------------------------------------
	// EnableButton()
	//--------------------------------------------------------------------
	private void EnableButton()
	{
        _button.isEnabled = true;
		_button.defaultColor = _enabledColor;
		_button.hover = _enabledColor;
        _button.isEnabled = true;
        _levelLabel.SetActive(true);
        _lock.gameObject.SetActive(false);
        _scarab.SetActive(false);
		UpdatePyramids();
		
	}
	
	//--------------------------------------------------------------------
	// DisableButton()
	//--------------------------------------------------------------------
	private void DisableButton()
	{
		_button.defaultColor = _disabledColor;
		_button.hover = _disabledColor;
        _lock.gameObject.SetActive(true);
        _levelLabel.SetActive(false);
        // The price is shown only when the previous level is unlocked, the same condition OnClick
        // uses to offer the purchase; otherwise the pressed colour is dimmed as well.
        if (DataManager.Instance.Worlds.IsLevelUnlocked(
            GameManager.Instance.LevelSequence.GetPreviousLevel(_selectedLevel)))
        {
            _scarab.SetActive(true);
            _scarab.GetComponentInChildren<UILabel>().text = _unlockCost.ToString();
        }
        else
        {
            _button.pressed = _disabledColor;
        }
	}
	
	//--------------------------------------------------------------------
	// RefreshButton()
	//--------------------------------------------------------------------
	public void RefreshButton()
	{
		_isLevelUnlocked = DataManager.Instance.Worlds.IsLevelUnlocked(_selectedLevel);
        if (!_isLevelUnlocked)
        {
            DisableButton();
        }
        else
        {
            EnableButton();
        }
	}
	
//==============================Delegates============================= 		
  protected void Awake()
  {
	// Built once from the serialized world and level; later edits to those fields do not change
	// it.
	_selectedLevel = new LevelSequence.WorldLevel(_world, _level);
    _button = this.GetComponent<UIButton>();
    _tweener = GetComponentInChildren<TweenColor>();  
  }
  
  //--------------------------------------------------------------------
  // OnEnable()
  //--------------------------------------------------------------------
  protected void OnEnable()
  {
     if(ErrorCheck()) return;
	  
        // Same formula as UnlockLevel: if _world casts to 2 and _level to 3, the cost is ((2 - 1)
        // * 15 + 3) * 10 = 180.
        _unlockCost = (((int)_world - 1) * 15 + (int)_level) * 10;
		
        // Temple level one is unlocked in data whenever its button is enabled, so a new player has
        // a playable level.
        if (_selectedLevel.World == LevelSequence.Worlds.Temple && _selectedLevel.Level == LevelSequence.Levels.LevelOne)
        {
            DataManager.Instance.Worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(_world, LevelSequence.Levels.LevelOne));
            _isLevelUnlocked = true;
        }
	  
     
      if(_glowButton)
      {
        _tweener.enabled = true;
      }
      else
      {
        // Without glow, the tween's whole GameObject is deactivated rather than left idle.
        _tweener.gameObject.SetActive(false);
      }
      RefreshButton();
  }

  //--------------------------------------------------------------------
  // OnClick()
  //--------------------------------------------------------------------
  protected void OnClick()
  {
    if(!_isLevelUnlocked)
    {
        // A locked level whose predecessor is also locked does nothing on click.
        if (DataManager.Instance.Worlds.IsLevelUnlocked(
            GameManager.Instance.LevelSequence.GetPreviousLevel(_selectedLevel)))
        {
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", string.Format(
                    "Do you want to unlock Level {0} for {1} scarabs?",
                ((int)_level), _unlockCost), "Unlock", "Cancel", false, OnUnlockLevelPressed);
        }
      return;
    }
	GameManager.Instance.LevelSequence.LoadLevel(_selectedLevel);
  }

  private void OnUnlockLevelPressed()
  {
      UnlockLevel();
  }
}
