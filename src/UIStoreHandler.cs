/*
 * Runs the store window's tab bar. Each Enable method highlights one tab button and greys the
 * other three, playing the click sound only when that tab was not already highlighted. The active
 * tab is known only through the buttons' default colors, which is why the early return compares
 * against the enabled color. OnEnable selects the powerups tab, and Close saves the inventory,
 * waits out the click sound, then destroys the window.
 */
using UnityEngine;

public class UIStoreHandler : MonoBehaviour{
    public UIButton _powerupsTab;
    public UIButton _skinsTab;
    public UIButton _bundlesTab;
    public UIButton _freeTab;
    private SoundEffectManager _buttonClickSound;
    
    /// <summary>
    /// Tab state is read back from these colors; if both were equal, after the first call every
    /// Enable method would return early.
    /// </summary>
    public Color _enabledColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
    public Color _disabledColor = new Color( 0.73f, 0.73f, 0.73f, 1.0f );
    
    public enum StoreTabs {
        Default,
        Powerups,
        Skins,
        Bundles,
        Free,
    }
    
    public void EnablePowerupsTab() {
        // A second click on the active tab plays no sound and recolors nothing.
        if( _powerupsTab.defaultColor == _enabledColor) 
            return;
        _buttonClickSound.Play();
        _powerupsTab.defaultColor = _enabledColor;
        _skinsTab.defaultColor = _disabledColor;
        _bundlesTab.defaultColor = _disabledColor;
        _freeTab.defaultColor = _disabledColor;
    }
    
    public void EnableSkinsTab() {
        if( _skinsTab.defaultColor == _enabledColor) 
            return;
        _buttonClickSound.Play();
        _powerupsTab.defaultColor = _disabledColor;
        _skinsTab.defaultColor = _enabledColor;
        _bundlesTab.defaultColor = _disabledColor;
        _freeTab.defaultColor = _disabledColor;
    }
    
    public void EnableBundlesTab() {
        if( _bundlesTab.defaultColor == _enabledColor) 
            return;
        _buttonClickSound.Play();
        _powerupsTab.defaultColor = _disabledColor;
        _skinsTab.defaultColor = _disabledColor;
        _bundlesTab.defaultColor = _enabledColor;
        _freeTab.defaultColor = _disabledColor;
    }
    
    public void EnableFreeTab() {
        if( _freeTab.defaultColor == _enabledColor) 
            return;
        _buttonClickSound.Play();
        _powerupsTab.defaultColor = _disabledColor;
        _skinsTab.defaultColor = _disabledColor;
        _bundlesTab.defaultColor = _disabledColor;
        _freeTab.defaultColor = _enabledColor;
    }
    
    public void Close() {
        DataManager.Instance.Inventory.Save(DataProcessType.Both);
        StartCoroutine(DestroyStore());
    }
    
    private System.Collections.IEnumerator DestroyStore(){
        _buttonClickSound.Play();

        // Waits the click sound's length plus 0.1 s before destroying, so the sound is not cut
        // off.
        yield return StartCoroutine(GameManager.Instance.WaitForRealSeconds(_buttonClickSound.SoundDuration + 0.1f));
        Destroy(gameObject);
    }

    void Awake() {
        _buttonClickSound = GetComponent<SoundEffectManager>();
    }
    
    void OnEnable() {
        // Runs each time the window is enabled; if the powerups button already has the enabled
        // color, nothing changes and no sound plays.
        EnablePowerupsTab();
    }
}
