/*
 * Offers the player three ways to revive after death (spending scarabs, watching an advert or
 * using an elixir) and a fourth option that restarts the level. Every successful revive unpauses
 * the game if it is paused, calls RevivePlayer, increments the Resurrect achievement and destroys
 * the dialog. The two item paths save the inventory locally before reviving. OnEnable reads the
 * scarab cost from the level properties and shows it on the label, and UseScarabs relies on that
 * value.
 */
using UnityEngine;

public class UISaveMeDialogHandler : MonoBehaviour 
{
	public UIButton		_saveMe;
	public UILabel		_scarabLabel;
	private int			_reviveCost;

	public void UseScarabs()
	{
		// The revive only goes ahead when SetItemUsed returns true. If CheckErrors stopped
		// OnEnable early, _reviveCost keeps its previous value, which is 0 on the first enable.
		if (DataManager.Instance.Inventory.SetItemUsed(InventoryDataManager.Items.Scarab, _reviveCost))
		{
			if (GameManager.Instance.PauseGame.IsPaused)
			{
				GameManager.Instance.PauseGame.Unpause();
			}
			DataManager.Instance.Inventory.Save(DataProcessType.LocalOnly);
			GameManager.Instance.Player.GetComponent<PlayerHitPoints>().RevivePlayer();
			DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.Resurrect);
			Destroy(gameObject);
		}
		else
		{
			// On failure the dialog stays open, so the player can still choose another option.
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Not enough scarabs available.", "Ok", string.Empty);
		}
	}

	public void WatchAdvert()
	{
		// Nothing happens here until the advert provider calls OnSaveMeAdvertShown with the
		// result.
		AdvertManager.Instance.ShowSaveMeAd(AdvertManager.InterstitialAdvertProvider.Random, OnSaveMeAdvertShown);
	}

	public void UseElixirOfLife()
	{
		if (DataManager.Instance.Inventory.SetItemUsed(InventoryDataManager.Items.ElixirOfLife, 1))
		{
			if (GameManager.Instance.PauseGame.IsPaused)
			{
				GameManager.Instance.PauseGame.Unpause();
			}
			DataManager.Instance.Inventory.Save(DataProcessType.LocalOnly);
			GameManager.Instance.Player.GetComponent<PlayerHitPoints>().RevivePlayer();
			DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.Resurrect);
			Destroy(gameObject);
		}
		else
		{
			// When no elixir is available, the store opens over the dialog and nothing is
			// consumed.
			GameManager.Instance.UIContoller.ShowStore();
		}
	}

	public void RestartLevel()
	{
		if (GameManager.Instance.PauseGame.IsPaused)
		{
			GameManager.Instance.PauseGame.Unpause();
		}
		GameManager.Instance.LevelSequence.ReloadLevel();
		Destroy(gameObject);
	}
	
	private bool CheckErrors ()
	{
		if (_scarabLabel == null)
		{
			Debug.LogError(string.Format("Scarab label is null in gameObject: {0}", gameObject.name));
			return true;
		}
		return false;
	}
	
	protected void OnEnable()
	{
		if (CheckErrors()) return;
		_reviveCost = GameManager.Instance.LevelProperties.ReviveCost;
		_scarabLabel.text = _reviveCost.ToString();
	}

	/// <summary>
	/// No item is spent on this path, so there is no inventory save, unlike the other two revive
	/// paths.
	/// </summary>
	protected void OnSaveMeAdvertShown(bool watchedVideo)
	{
		if (watchedVideo)
		{
			if (GameManager.Instance.PauseGame.IsPaused)
			{
				GameManager.Instance.PauseGame.Unpause();
			}
			GameManager.Instance.Player.GetComponent<PlayerHitPoints>().RevivePlayer();
			DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.Resurrect);
			Destroy(gameObject);
		}
		else
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Video is not available, please try again later.", "Ok", string.Empty);
		}
	}
}
