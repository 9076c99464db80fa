/*
 * Shows a bar of powerup buttons, each labelled with the player's remaining count from the sibling
 * PowerupsHandler, and activates a powerup when its button calls one of the public handlers. The
 * stored game setting AlwaysShowPowerupBar, which defaults to true, is both the user's preference
 * and the bar's current shown state. TogglePowerup reads it, while ShowPowerUpBar and
 * HidePowerUpBar play the position tween and write it. When the setting is false, using a powerup
 * hides the bar, unpauses a paused game and re-enables the listed buttons before activation.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerupBarUI : MonoBehaviour
{
	/// <summary>
	/// Played forward to show the bar and in reverse to hide it.
	/// </summary>
	private TweenPosition _powerBarTween;
	/// <summary>
	/// Supplies counts and performs activation; read from this same object in Awake.
	/// </summary>
	private PowerupsHandler _powerupsHandler;

	/// <summary>
	/// Each count label is found among the children of its matching button in Awake.
	/// </summary>
	private UILabel _doubleLengthBandageLabel;
	private UILabel _featherFallLabel;
	private UILabel _stunBandageLabel;
	private UILabel _armourLabel;
	private UILabel _floatingBalloonLabel;
	private UILabel _maduFlyLabel;
	private UILabel _strongBandageLabel;

	/// <summary>
	/// These must be assigned in the Inspector, because Awake reads each button's child label and
	/// an unassigned button fails there.
	/// </summary>
	public UIButton _doubleLengthBandageButton;
	public UIButton _featherFallButton;
	public UIButton _stunBandageButton;
	public UIButton _armourButton;
	public UIButton _floatingBalloonButton;
	public UIButton _maduFlyButton;
	public UIButton _strongBandageButton;

	/// <summary>
	/// Buttons switched back on by EnableButtons after a powerup is used while the bar auto-hides;
	/// only entries currently off are touched.
	/// </summary>
	public List<UIButton> _disabledButtons;

	public SoundEffectManager _powerupSound;

	/// <summary>
	/// Rebuilds every count label and enables each button only when its count is nonzero; for
	/// example, a FeatherFall count of 0 greys its button and shows 0. OnEnable calls this so the
	/// bar matches the inventory each time it appears.
	/// </summary>
	public void RefreshPowerupBar()
	{
		// Only switches the tween component on when the bar should stay visible; nothing here
		// hides the bar when the setting is false.
		if (DataManager.Instance.GameSettings.Get<bool>("AlwaysShowPowerupBar", true) == true)
			_powerBarTween.enabled = true;
		
		int doubleLengthBandage = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.DoubleLengthBandage);
		if (doubleLengthBandage == 0)
			_doubleLengthBandageButton.isEnabled = false;
		else
			_doubleLengthBandageButton.isEnabled = true;
		_doubleLengthBandageLabel.text = doubleLengthBandage.ToString();

		int featherFall = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.FeatherFall);
		if (featherFall == 0)
			_featherFallButton.isEnabled = false;
		else
			_featherFallButton.isEnabled = true;
		_featherFallLabel.text = featherFall.ToString();
		
		int stunBandage = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.StunBandage);
		if (stunBandage == 0)
			_stunBandageButton.isEnabled = false;
		else
			_stunBandageButton.isEnabled = true;
		_stunBandageLabel.text = stunBandage.ToString();

		int armour = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.Armour);
		if (armour == 0)
			_armourButton.isEnabled = false;
		else
			_armourButton.isEnabled = true;
		_armourLabel.text = armour.ToString();

		// Despite the variable name, this row is the FloatingBalloon count and button.
		int floatingBandage = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.FloatingBalloon);
		if (floatingBandage == 0)
			_floatingBalloonButton.isEnabled = false;
		else
			_floatingBalloonButton.isEnabled = true;
		_floatingBalloonLabel.text = floatingBandage.ToString();

		int maduFly = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.MaduFly);
		if (maduFly == 0)
			_maduFlyButton.isEnabled = false;
		else
			_maduFlyButton.isEnabled = true;
		_maduFlyLabel.text = maduFly.ToString();

		int strongBandage = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.StrongBandage);
		if (strongBandage == 0)
			_strongBandageButton.isEnabled = false;
		else
			_strongBandageButton.isEnabled = true;
		_strongBandageLabel.text = strongBandage.ToString();
	}
	
	/// <summary>
	/// Every activation handler follows this order: sound, optional auto-hide, then StartPowerup.
	/// Because the hide and unpause come first, they happen even when activation is refused.
	/// </summary>
	public void StunBandage()
	{
		_powerupSound.Play();
		
		if (DataManager.Instance.GameSettings.Get<bool>("AlwaysShowPowerupBar", true) == false)
		{
			HidePowerUpBar();
			UnPause();
			EnableButtons();
		}
		
		// A false result means the powerup is already running, so the message is shown and the
		// count is left unchanged.
		if (_powerupsHandler.StartPowerup(InventoryDataManager.Items.StunBandage) == false)
		{
			GameManager.Instance.UIContoller.ShowMessage(string.Format("{0} powerup already activated!", "Stun Bandage"));
			return;
		}

		// Only disables the button when the count reaches zero; re-enabling is left to
		// RefreshPowerupBar.
		int stunBandage = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.StunBandage);
		if (stunBandage == 0)
			_stunBandageButton.isEnabled = false;
		_stunBandageLabel.text = stunBandage.ToString();
	}
	
	public void Armour()
	{
		_powerupSound.Play();

		if (DataManager.Instance.GameSettings.Get<bool>("AlwaysShowPowerupBar", true) == false)
		{
			HidePowerUpBar();
			UnPause();
			EnableButtons();
		}
		
		if (_powerupsHandler.StartPowerup(InventoryDataManager.Items.Armour) == false)
		{
			GameManager.Instance.UIContoller.ShowMessage(string.Format("{0} powerup already activated!", "Armour"));
			return;
		}

		int armour = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.Armour);
		if (armour == 0)
			_armourButton.isEnabled = false;
		_armourLabel.text = armour.ToString();
	}
	
	public void DoubleLengthBandage()
	{
		_powerupSound.Play();

		if (DataManager.Instance.GameSettings.Get<bool>("AlwaysShowPowerupBar", true) == false)
		{
			HidePowerUpBar();
			UnPause();
			EnableButtons();
		}

		if (_powerupsHandler.StartPowerup(InventoryDataManager.Items.DoubleLengthBandage) == false)
		{
			GameManager.Instance.UIContoller.ShowMessage(string.Format("{0} powerup already activated!", "Double Length Bandage"));
			return;
		}

		int doubleLengthBandage = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.DoubleLengthBandage);
		if (doubleLengthBandage == 0)
			_doubleLengthBandageButton.isEnabled = false;
		_doubleLengthBandageLabel.text = doubleLengthBandage.ToString();
	}
	
	public void StrongBandage()
	{
		_powerupSound.Play();
		
		if (DataManager.Instance.GameSettings.Get<bool>("AlwaysShowPowerupBar", true) == false)
		{
			HidePowerUpBar();
			UnPause();
			EnableButtons();
		}
		
		if (_powerupsHandler.StartPowerup(InventoryDataManager.Items.StrongBandage) == false)
		{
			GameManager.Instance.UIContoller.ShowMessage(string.Format("{0} powerup already activated!", "Strong Bandage"));
			return;
		}

		int strongBandage = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.StrongBandage);
		if (strongBandage == 0)
			_strongBandageButton.isEnabled = false;
		_strongBandageLabel.text = strongBandage.ToString();
	}
	
	public void FeatherFall()
	{
		_powerupSound.Play();

		if (DataManager.Instance.GameSettings.Get<bool>("AlwaysShowPowerupBar", true) == false)
		{
			HidePowerUpBar();
			UnPause();
			EnableButtons();
		}
		
		if (_powerupsHandler.StartPowerup(InventoryDataManager.Items.FeatherFall) == false)
		{
			GameManager.Instance.UIContoller.ShowMessage(string.Format("{0} powerup already activated!", "Feather Fall"));
			return;
		}

		int featherFall = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.FeatherFall);
		if (featherFall == 0)
			_featherFallButton.isEnabled = false;
		_featherFallLabel.text = featherFall.ToString();
	}
	
	public void FloatingBandage()
	{
		_powerupSound.Play();

		if (DataManager.Instance.GameSettings.Get<bool>("AlwaysShowPowerupBar", true) == false)
		{
			HidePowerUpBar();
			UnPause();
			EnableButtons();
		}
		
		if (_powerupsHandler.StartPowerup(InventoryDataManager.Items.FloatingBalloon) == false)
		{
			GameManager.Instance.UIContoller.ShowMessage(string.Format("{0} powerup already activated!", "Floating Bandage"));
			return;
		}

		int floatingBandage = _powerupsHandler.GetPowerupCount(InventoryDataManager.Items.FloatingBalloon);
		if (floatingBandage == 0)
			_floatingBalloonButton.isEnabled = false;
		_floatingBalloonLabel.text = floatingBandage.ToString();
	}

	/// <summary>
	/// Guarded so Unpause is only called while the game is paused.
	/// </summary>
	private void UnPause()
	{
		if (GameManager.Instance.PauseGame.IsPaused)
			GameManager.Instance.PauseGame.Unpause();
	}
	
	private void EnableButtons()
	{
		foreach (UIButton button in _disabledButtons)
		{
			if (button.isEnabled == false)
				button.isEnabled = true;
		}
	}
	
	/// <summary>
	/// Decides from the stored setting rather than the tween's state; for example, a stored true
	/// hides the bar and stores false.
	/// </summary>
	public void TogglePowerup()
	{
		if (DataManager.Instance.GameSettings.Get<bool>("AlwaysShowPowerupBar", true) == true)
			HidePowerUpBar();
		else
			ShowPowerUpBar();
	}
	
	public void ShowPowerUpBar()
	{
		_powerBarTween.PlayForward();
		// Persisting the flag lets RefreshPowerupBar and the activation handlers see the new
		// state.
		DataManager.Instance.GameSettings.Set<bool>("AlwaysShowPowerupBar", true);
	}
	
	public void HidePowerUpBar()
	{
		_powerBarTween.PlayReverse();
		DataManager.Instance.GameSettings.Set<bool>("AlwaysShowPowerupBar", false);
	}
	
	/// <summary>
	/// Awake runs before OnEnable, so the references RefreshPowerupBar needs exist on its first
	/// call.
	/// </summary>
	protected void Awake()
	{
		Transform thisTransform = this.transform;
		
		_powerBarTween = thisTransform.GetComponent<TweenPosition>();
		_powerupsHandler = thisTransform.GetComponent<PowerupsHandler>();
		
		_doubleLengthBandageLabel = _doubleLengthBandageButton.GetComponentInChildren<UILabel>();
		_featherFallLabel = _featherFallButton.GetComponentInChildren<UILabel>();
		_stunBandageLabel = _stunBandageButton.GetComponentInChildren<UILabel>();
		_armourLabel = _armourButton.GetComponentInChildren<UILabel>();
		_floatingBalloonLabel = _floatingBalloonButton.GetComponentInChildren<UILabel>();
		_maduFlyLabel = _maduFlyButton.GetComponentInChildren<UILabel>();
		_strongBandageLabel = _strongBandageButton.GetComponentInChildren<UILabel>();
	}

	protected void OnEnable()
	{
		RefreshPowerupBar();
	}
}
