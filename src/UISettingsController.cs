/*
 * Runs the settings panel. OnEnable loads each toggle and volume slider from the current sign-in
 * state and saved settings, and each change handler then applies the user's choice. Each toggle
 * handler returns without acting on its first call, using a per-toggle flag. The graphics and
 * powerup-bar handlers act only when the toggle differs from the saved setting. The Google and
 * Facebook handlers sign in or out, and put the toggle back when the user declines or sign-in
 * fails. Closing saves settings, hides the children, waits out the click sound, then destroys the
 * panel.
 */
using UnityEngine;

public class UISettingsController : MonoBehaviour {
	public GameObject _creditsPrefab;
	public UIOnOff _graphicsSlider;
	public UIOnOff _googleSignInSlider;
    public UIOnOff _powerUpSlider;
    public UIOnOff _facebookSignInSlider;
    public UISlider _soundsVoumeSlider;
    public UISlider _musicVolumeSlider;
	
	private SoundEffectManager _buttonClickSound;
	private PowerupBarUI _powerUpBar;
	private PowerUpButton _powerUpButton;
	
	/// <summary>
	/// Each flag stays true until its handler's first call clears it, and none is set back, so only
	/// that first call per toggle is ignored.
	/// </summary>
	private bool _graphicsInitialization = true;
	private bool _googleInitialization = true;
	private bool _powerupBarInitialization = true;
    private bool _facebookInitialization = true;
	/// <summary>
	/// Assigning Transform.parent keeps the world scale, so the credits instance's local scale is
	/// then reset to one and its position snapped onto this panel.
	/// </summary>
	private Vector3 _uiSize = new Vector3(1.0f, 1.0f, 1.0f);
	
	public void OnCreditsPressed(){
		Transform prefabInstance = (Instantiate(_creditsPrefab) as GameObject).transform;
		prefabInstance.parent = transform; 
		prefabInstance.localScale = _uiSize;
		prefabInstance.position = prefabInstance.parent.position;
	}
	
	public void SetGraphicsValue(){
		if(_graphicsInitialization){
			_graphicsInitialization = false;
			return;
		}
		
		// Compares against the stored setting, so a toggle value equal to what is saved plays no
		// sound and changes nothing.
		if(_graphicsSlider.Value != DataManager.Instance.GameSettings.Get<bool>("GraphicsQuality", true)){
			_buttonClickSound.Play();
            GameManager.Instance.GraphicsQuality.HighGraphics = _graphicsSlider.Value;
		}
	}
	
	public void SetGoogleSignInValue(){
		if(_googleInitialization){
			_googleInitialization = false;
			return;
		}
		

        // Turning on prompts only when not signed in, and turning off only when signed in, so a
        // toggle that matches the current state does nothing.
        if ( _googleSignInSlider.Value ) {
            if ( !SignInManager.Instance.GoogleGameService.IsSignedIn ) {
                _buttonClickSound.Play();
                GameManager.Instance.UIContoller.ShowDialog( "Bungee Mummy", "Do you want to connect to Google Play Game Services? Doing so will allow you to keep your data safe, and enable Powerups!", "Yes", "No", false, OnSignInAccepted, OnSignInUnAccepted );
            }
        } else {
            if ( SignInManager.Instance.GoogleGameService.IsSignedIn ) {
                _buttonClickSound.Play();
                GameManager.Instance.UIContoller.ShowDialog( "Bungee Mummy", "Are you sure you want to Sign Out from Google Play Game Services?", "Yes", "No", false, OnSignOutAccepted, OnSignOutUnAccepted );
            }
        }
	}
	
	private void OnSignInAccepted(){
		GameManager.Instance.UIContoller.ShowActivityIndicator();
		// Retry from the failure dialog re-enters here, so the indicator is shown again before
		// each attempt.
		SignInManager.Instance.GoogleGameService.SignIn( OnGoogleSignInSuccess, OnGoogleSignInFailed );
	}
	
	private void OnGoogleSignInFailed(string error){
		GameManager.Instance.UIContoller.HideActivityIndicator();
		GameManager.Instance.UIContoller.ShowDialog( "Bungee Mummy", "Failed to connect to Google Play Game Services! Do you want to retry, or cancel?", "Retry", "Cancel", false, OnSignInAccepted, OnFailedCancel );
		// Stored as not accepted on every failure, including ones followed by a retry.
		DataManager.Instance.GameSettings.Set<bool>("GoogleGameAuthAccepted", false);
	}
	
	private void OnGoogleSignInSuccess(string playerID){
		DataManager.Instance.GameSettings.Set<bool>("GoogleGameAuthAccepted", true);
		// Reloads data after linking; the activity indicator stays up until OnInitDone.
		DataManager.Instance.Init(OnInitDone);
	}
	
	private void OnInitDone(){
		GameManager.Instance.UIContoller.HideActivityIndicator();
		// Without a Parse account the sign-up screen opens; otherwise Parse sign-in runs with null
		// callbacks, so its result is not handled here.
		if(!DataManager.Instance.PlayerData.ParseAccountCreated){
			GameManager.Instance.UIContoller.ShowSignUp();
		} else {
			string username = DataManager.Instance.PlayerData.Username;
            Debug.Log(username);
            SignInManager.Instance.Parse.SignIn( username, string.Format( "{0}PASSWORD_SUFFIX_PLACEHOLDER", username ), null, null );
		} 
	}
	
	private void OnSignInUnAccepted(){
		// With the value off and no session, SetGoogleSignInValue takes no action.
		_googleSignInSlider.Value = false;
	}
	
	private void OnSignOutAccepted(){
		SignInManager.Instance.SignOut();
	}
	
	private void OnSignOutUnAccepted(){
		// Restores the on state; with the session still active, SetGoogleSignInValue shows no
		// dialog.
		_googleSignInSlider.Value = true;
	}
	
	private void OnFailedCancel(){
		_googleSignInSlider.Value = false;
	}
	
	public void SetFacebookSignInValue(){
		if(_facebookInitialization){
			_facebookInitialization = false;
			return;
		}
        if ( _facebookSignInSlider.Value ) {
            if ( !SignInManager.Instance.Facebook.IsSignedIn ) {
                _buttonClickSound.Play();
                // Facebook sign-in starts without a confirmation dialog, and sign-out below
                // happens at once.
                GameManager.Instance.UIContoller.ShowActivityIndicator();
                SignInManager.Instance.Facebook.SignIn( OnFacebookSignInSuccess, OnFacebookSignInFailed );
            }
        } else  {
            if ( SignInManager.Instance.Facebook.IsSignedIn ) {
                _buttonClickSound.Play();
                SignInManager.Instance.Facebook.SignOut();
            }
        }
	}
    
    private void OnFacebookSignInSuccess() {
        GameManager.Instance.UIContoller.HideActivityIndicator();
    }
    
    private void OnFacebookSignInFailed() {
        GameManager.Instance.UIContoller.HideActivityIndicator();
        // Turns the toggle off to match the failed sign-in.
        _facebookSignInSlider.Value = false;
    }
	
	public void SetPowerUpBarValue(){
		if(_powerupBarInitialization){
			_powerupBarInitialization = false;
			return;
		}
		
		if(_powerUpSlider.Value != DataManager.Instance.GameSettings.Get<bool>("AlwaysShowPowerupBar", true)){
			_buttonClickSound.Play();
			
			// The bar is shown or hidden only if both objects were found in Awake; the setting
			// itself is not written here.
			if(_powerUpBar != null && _powerUpButton != null){
				if(_powerUpSlider.Value){
					_powerUpBar.ShowPowerUpBar();
				}else{
					_powerUpBar.HidePowerUpBar();
				}
			}
		}
	}
	
	void Awake(){
		// Scene lookups done once; where no bar exists these stay null and SetPowerUpBarValue
		// skips the bar.
		_powerUpBar = FindObjectOfType(typeof(PowerupBarUI)) as PowerupBarUI;
		_powerUpButton = FindObjectOfType(typeof(PowerUpButton)) as PowerUpButton;
		_buttonClickSound = GetComponent<SoundEffectManager>();
	}
	
    void OnEnable() {
		_graphicsSlider.Value = GameManager.Instance.GraphicsQuality.HighGraphics;
		_googleSignInSlider.Value = SignInManager.Instance.GoogleGameService.IsSignedIn;
        _facebookSignInSlider.Value = SignInManager.Instance.Facebook.IsSignedIn;
		_powerUpSlider.Value = DataManager.Instance.GameSettings.Get<bool>("AlwaysShowPowerupBar", true);
		// Both volumes default to 1 when nothing is saved.
		_soundsVoumeSlider.value = DataManager.Instance.GameSettings.Get<float>("SoundsVolume", 1.0f);
		_musicVolumeSlider.value = DataManager.Instance.GameSettings.Get<float>("MusicVolume", 1.0f);
	}
	
	public void SetSoundVolume() {
        DataManager.Instance.GameSettings.Set("SoundsVolume", _soundsVoumeSlider.value);
        FindObjectOfType<SceneAudioManager>().SoundEffectsVolume = _soundsVoumeSlider.value;
        // The analytics event fires only when the slider sits at exactly zero.
        if ( _soundsVoumeSlider.value == 0.0f )
            GA.API.Design.NewEvent("Audio:SFXMuted");
    }
    
    public void SetMusicVolume() {
        DataManager.Instance.GameSettings.Set("MusicVolume", _musicVolumeSlider.value);
        FindObjectOfType<SceneAudioManager>().SetMusicVolume(_musicVolumeSlider.value);
        if ( _musicVolumeSlider.value == 0.0f )
            GA.API.Design.NewEvent("Audio:MusicMuted");
    }
	
	public void CloseSettings(){
		// Settings are saved before the close coroutine starts.
		DataManager.Instance.GameSettings.Save();
		StartCoroutine(DestroySettings());
	}
	
	private System.Collections.IEnumerator DestroySettings(){
		_buttonClickSound.Play();
		
		// Hiding the children makes the panel vanish at once while this object stays active, so
		// the coroutine and its click sound can finish.
		foreach (Transform child in transform) {
			child.gameObject.SetActive(false);
		}
	
		// Waits the click sound's length plus 0.1 s, so a 0.3 s sound gives 0.4 s before
		// destruction.
		yield return StartCoroutine(GameManager.Instance.WaitForRealSeconds(_buttonClickSound.SoundDuration + 0.1f));
		Destroy(gameObject);
	}
}
