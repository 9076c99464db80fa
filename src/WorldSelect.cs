/*
 * Drives a world button on the world map. From saved progress it shows one of three states: open,
 * purchasable or locked. On click it opens the world's level map, offers to buy the world for a
 * fixed scarab price, or shows a notice for unavailable worlds. On enable it validates its fields
 * and makes sure the Temple world and its first level are unlocked in data before refreshing. A
 * confirmed purchase unlocks the world marker and level one, spends scarabs, saves, and asks the
 * main menu loader to update.
 */
using UnityEngine;

/// <summary>
/// Represents a world button that leads to selecting a level inside a world.
/// </summary>
public class WorldSelect : MonoBehaviour 
{
  //==============================Constants============================= 
	private const int WORLD_UNLOCK_PRICE = 200;
	//==============================Members============================= 		
	public LevelSequence.Worlds _world = LevelSequence.Worlds.None;
	public bool _available = false;
	public UILabel _label = null;
	public UISprite _lock = null;
	public TweenAlpha _tweenWorldMapAlpha = null;
    public TweenAlpha _tweenInnerMapAlpha = null;


	
//==============================Properties=============================
	public LevelSequence.Worlds World
	{
		get{return _world;}
	}
	
	
//==============================Methods=============================	
	//--------------------------------------------------------------------
	// RefreshButton()
	//--------------------------------------------------------------------
	public void RefreshButton()
	{
        // A world counts as open once its level one is unlocked: label shown, lock hidden, button
        // enabled.
        if (DataManager.Instance.Worlds.IsLevelUnlocked(new LevelSequence.WorldLevel(_world, LevelSequence.Levels.LevelOne)))
        {
            _label.gameObject.SetActive(true);
            _lock.gameObject.SetActive(false);
            GetComponent<UIButton>().isEnabled = true;
        }
        else if (DataManager.Instance.Worlds.IsWorldUnlocked(_world) ||
            DataManager.Instance.Worlds.IsLevelUnlocked(
            GameManager.Instance.LevelSequence.GetPreviousLevel(new LevelSequence.WorldLevel(_world,
            LevelSequence.Levels.None))))
        {
            // Purchasable state: the world marker (level None) is unlocked, or the level before
            // this world's first is unlocked; the button stays enabled with the lock shown, so a
            // click can offer the purchase.
            _label.gameObject.SetActive(true);
            _lock.gameObject.SetActive(true);
            GetComponent<UIButton>().isEnabled = true;
        }
        else
        {
            // Otherwise the label is hidden and the button disabled, so OnClick is not reached.
            _label.gameObject.SetActive(false);
            _lock.gameObject.SetActive(true);
            GetComponent<UIButton>().isEnabled = false;
        }
	}
	
	
//==============================Delegates============================= 		
  
  //--------------------------------------------------------------------
  // OnEnable()
  //--------------------------------------------------------------------
  protected void OnEnable()
  {
    if(_world == LevelSequence.Worlds.None)
    {
      Debug.LogError("World cannot be set to none.");
      return;
    }
    
    if(_label == null)
    {
      Debug.LogError(string.Format("Label cannot be null in gameObject {0}.", gameObject.name));
      return;
    }
    
    if(_lock == null)
    {
      Debug.LogError(string.Format("Lock sprite cannot be null in gameObject {0}.", gameObject.name));
      return;
    }

        // The Temple world marker (level None) and Temple level one are unlocked in data here, so
        // Temple buttons refresh as open.
        if (!DataManager.Instance.Worlds.IsLevelUnlocked(new LevelSequence.WorldLevel(
            LevelSequence.Worlds.Temple, LevelSequence.Levels.None)))
        {
            DataManager.Instance.Worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(
                LevelSequence.Worlds.Temple, LevelSequence.Levels.None));
        }

        if (!DataManager.Instance.Worlds.IsLevelUnlocked(new LevelSequence.WorldLevel(
            LevelSequence.Worlds.Temple, LevelSequence.Levels.LevelOne)))
        {
            DataManager.Instance.Worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(
                LevelSequence.Worlds.Temple, LevelSequence.Levels.LevelOne));
        }
	  
	  RefreshButton();
  }
  
  
  //--------------------------------------------------------------------
  // OnClick()
  //--------------------------------------------------------------------  	
  protected void OnClick()
  {
      // _available is checked first, so a world set as unavailable shows the notice even when it
      // is unlocked in data.
      if (!_available)
      {
         GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy",
                    "Coming Soon", "OK");
        return;
      }
      if (DataManager.Instance.Worlds.IsLevelUnlocked(new 
          LevelSequence.WorldLevel(_world, LevelSequence.Levels.LevelOne)))
      {
          GetComponent<SoundEffectManager>().Play();
          // The inner map is activated before its fade-in tween plays forward together with the
          // world map's tween.
          _tweenInnerMapAlpha.gameObject.SetActive(true);
          _tweenWorldMapAlpha.PlayForward();
          _tweenInnerMapAlpha.PlayForward();
      }
      else if (DataManager.Instance.Worlds.IsWorldUnlocked(_world) ||
          DataManager.Instance.Worlds.IsLevelUnlocked(
          GameManager.Instance.LevelSequence.GetPreviousLevel(new LevelSequence.WorldLevel(
          _world, LevelSequence.Levels.None))))
      {
          GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy",
          string.Format("{0} scarabs are required to unlock this world.", WORLD_UNLOCK_PRICE),
                    "Unlock", "Cancel", false, OnUnlockButtonPressed);
      }
  }

  private void OnUnlockButtonPressed()
  {
      // The balance is checked here, before SetItemUsed is called.
      if (DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab) >= WORLD_UNLOCK_PRICE)
      {
          // Both the world marker and level one are unlocked, so RefreshButton and OnClick treat
          // the world as open afterwards.
          DataManager.Instance.Worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(
              _world, LevelSequence.Levels.None));
          DataManager.Instance.Worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(
              _world, LevelSequence.Levels.LevelOne));
          DataManager.Instance.Inventory.SetItemUsed(InventoryDataManager.Items.Scarab, WORLD_UNLOCK_PRICE);
          DataManager.Instance.ScarabTransactions.AddScarabTransaction(WORLD_UNLOCK_PRICE,
              string.Format("Unlocking new world {0}", _world));
          DataManager.Instance.SaveAll();
          _label.gameObject.SetActive(true);
          _lock.gameObject.SetActive(false);

          // Notify menu to update
          FindObjectOfType<MainMenuPrefabLoader>().UpdateMenu();
      }
      else
      {
          GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "You do not have enough scarabs to unlock this world.","Ok");
      }
  }
}
