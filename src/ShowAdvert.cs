using System;
using UnityEngine;

public class ShowAdvert : MonoBehaviour {
	// your ADC app version
	public string appVersion = "1.0";
	
	private string appId = string.Empty;
	private string zoneId = string.Empty;
	
	public string AndroidAppId = string.Empty;
	public string AndroidZoneId = string.Empty;
	public string IOSAppId = string.Empty;
	public string IOSZoneId = string.Empty;
	
	
	/// <summary>
	/// Copies the Android IDs into the working fields. Start calls this before Configure, because
	/// appId and zoneId are still empty until it runs.
	/// </summary>
	public void ConfigureZoneString () {
			appId = AndroidAppId;
			zoneId = AndroidZoneId;
	}
	
	// Use this for initialization
	protected void Start () {
		// This has to come before AdColony.Configure, or Configure receives empty app and zone
		// IDs.
		ConfigureZoneString();
		
		// Ad Colony Configuration Step 3 of 3
		// The Configure() method must be called in the Start() method as well.
		// When you Configure(), pass in your Application ID as a string (seperated by commas if you specify more than one zone). 
		// The array's first element should always be your "main zone ID."
		AdColony.Configure(
			appVersion, // version of app
			appId, // ADC ID
			new string[1] { zoneId } // Array of zones
		);
		
		// Set callbacks for listening in to ADC event notifications		
		AdColony.OnAdAvailabilityChange = OnAdAvailabilityChange;
		AdColony.OnV4VCResult = UpdateCurrency;
		
		// Logs availability once at startup. Later changes arrive through OnAdAvailabilityChange.
		InitializeZone(ADCAdManager.IsVideoAvailableByZoneKey(zoneId));
	}
	
	
	/*
	* Initialize Ad Zone using updated value
	*/
	public void InitializeZone(bool availability){
		if(availability == true)
        {
            Debug.Log("Video is Available");
        }
        else
        {
            Debug.Log("Video is Unavailable");
        }
	}
	
	
	/*
	* OnAdAvailabilityChange is a delegate that is automatically called when 
	* a video advertisement becomes available or unavailable.
	*/
	public void OnAdAvailabilityChange (bool available, string zoneIdChanged) {
		// Only a change for this script's own zone that reports availability takes the first
		// branch. Other zones and unavailability both log here2.
		if(available == true && zoneId == zoneIdChanged)
        {
            Debug.Log("here");
        }
        else
        {
            Debug.Log("here2");
        }
	}
	
	
	/*
	 * This function is used to handle the virtual currency award.
	 * This function is the OnV4VCResult delegate.
	 */
	public void UpdateCurrency (bool success, string currencyName, int currencyAwarded) {
	    Debug.Log("OnV4VCResult was Successful: " + success + " Currency Awarded: " + currencyAwarded);
		// Currency is credited only when the result reports success. The amount comes from the
		// callback, and the inventory is saved locally only.
		if (success) {
			DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab ,currencyAwarded);
			DataManager.Instance.Inventory.Save(DataProcessType.LocalOnly);
		}
	}
	
	
	/*
	 * When the user clicks the button attached to this script, show an ad if it is available.
	 * Otherwise, log information to the console that the video is not available.
	 */
	protected void OnClick () {
	    // Offers the ad only when the zone reports a video ready. Any reward arrives later through
	    // UpdateCurrency.
	    if (AdColony.IsVideoAvailable(zoneId)) {
	        Debug.Log(this.gameObject.name + " triggered playing a video ad.");
	        AdColony.OfferV4VC(true, zoneId);
	    } else {
	        Debug.Log(this.gameObject.name + " tried to trigger playing an ad, but the video is not available yet.");
	    }
	}
}
