/*
 * Wraps AdColony video ads for three advert kinds: interstitial, save-me and earn, the last two
 * played as rewarded (V4VC) videos. Init picks app and zone identifiers by billing platform,
 * configures AdColony and hooks its callbacks, so it must run before any readiness check or show
 * call. Each Show method stores the caller's callback only when a video can play, and otherwise
 * reports false at once. When AdColony signals a finished video, OnVideoFinished hands the result
 * to one stored callback and clears all of them.
 */
using UnityEngine;

public class AdColonyHandler
{
	public enum AdvertType
	{
		SaveMe,
		Earn,
		Interstitial
	}

	public string appVersion = "1.0";

	private string appId = string.Empty;
	private string zoneId = string.Empty;
	private string zoneSaveMeId = string.Empty;
	private string zoneStoreId = string.Empty;

	private System.Action<bool> _onAdvertFinished;
	private System.Action<bool> _onSaveMeAdvertFinished;
	private System.Action<bool> _onStoreAdvertFinished;

	/// <summary>
	/// OnV4VCResult and OnVideoFinished are assigned rather than added to, so calling Init replaces
	/// any handler already set on those two.
	/// </summary>
	public void Init()
	{
		if(Unibiller.BillingPlatform == Unibill.Impl.BillingPlatform.AmazonAppStore){
			appId = "YOUR_AMAZON_ADCOLONY_APP_ID";
			zoneId = "YOUR_AMAZON_ADCOLONY_ZONE_ID";
		} else {
			appId = "YOUR_ADCOLONY_APP_ID";
			zoneSaveMeId = "YOUR_ADCOLONY_SAVE_ME_ZONE_ID";
			zoneStoreId = "YOUR_ADCOLONY_STORE_ZONE_ID";
			zoneId = "YOUR_ADCOLONY_ZONE_ID";
		}

		AdColony.Configure(appVersion, appId, new string[] {zoneId});
		AdColony.Configure(appVersion, appId, new string[] {zoneSaveMeId});
		AdColony.Configure(appVersion, appId, new string[] {zoneStoreId});

		// Initialize for the various events that we can subscribe to.
		AdColony.OnAdAvailabilityChange += OnAdAvailabilityChange; 
		AdColony.OnV4VCResult = UpdateCurrency; 
		AdColony.OnVideoFinished = OnVideoFinished;

		// Initial queries.    
		InitializeZone(ADCAdManager.IsVideoAvailableByZoneKey(zoneId)); 
		InitializeZone(ADCAdManager.IsVideoAvailableByZoneKey(zoneSaveMeId));
		InitializeZone(ADCAdManager.IsVideoAvailableByZoneKey(zoneStoreId));
	}

	public void InitializeZone(bool availability) 
	{
		if (availability) 
		{ 
			Debug.Log("Video is Available");
		}
		else 
		{
			Debug.Log("Video is Unavailable");
		} 
	}

	/// <summary>
	/// Reports ready only for the interstitial zone, so an available save-me or store video still
	/// logs not ready.
	/// </summary>
	public void OnAdAvailabilityChange(bool available, string zoneIdChanged) 
	{    
		if (available && zoneId == zoneIdChanged) 
			{ 
				Debug.Log("Video Ad is ready"); 
			} 
		else 
			{ 
				Debug.Log("Video is not ready"); 
			} 
	}

	public void UpdateCurrency(bool success, string currencyName, int currencyAwarded) 
	{ 
		Debug.Log("OnV4VCResult was Successful: " + success + " Currency Awarded: " + currencyAwarded); 
	}

	/// <summary>
	/// SaveMe and Earn check rewarded-video availability, while Interstitial checks plain video
	/// availability; any other value returns false.
	/// </summary>
	public bool IsVideoReady (AdvertType advertZone)
	{
		switch (advertZone) {
		case AdvertType.SaveMe:
			return AdColony.IsV4VCAvailable(zoneSaveMeId);
		case AdvertType.Earn:
			return AdColony.IsV4VCAvailable(zoneStoreId);
		case AdvertType.Interstitial:
			return AdColony.IsVideoAvailable(zoneId);
				default:
					break;
			}

			return false;
	}

	/// <summary>
	/// When no video is available, the callback is invoked with false immediately and is not
	/// stored, so it never fires twice.
	/// </summary>
	public void ShowAdvert (System.Action<bool> onAdvertFinished)
	{
		if (AdColony.IsVideoAvailable(zoneId)) 
		{ 
			_onAdvertFinished = onAdvertFinished;
			Debug.Log("AdColony triggered playing a video ad."); 
			AdColony.ShowVideoAd(zoneId); 
		} 
		else 
		{ 
			Debug.Log("AdColony tried to trigger playing an ad, but the video is not available yet.");
			if (onAdvertFinished != null) {
				onAdvertFinished(false);
			}
		}
	}

	public void ShowSaveMeAdvert (System.Action<bool> onAdvertFinished)
	{
		if (AdColony.IsV4VCAvailable(zoneSaveMeId)) 
		{ 
			_onSaveMeAdvertFinished = onAdvertFinished;
			Debug.Log("AdColony triggered playing a save me video ad."); 
			AdColony.ShowV4VC(false, zoneSaveMeId); 
		} 
		else 
		{ 
			Debug.Log("AdColony tried to trigger playing a save me video ad, but the video is not available yet."); 
			if (onAdvertFinished != null) {
				onAdvertFinished(false);
			}
		}
	}

	public void ShowStoreAdvert (System.Action<bool> onAdvertFinished)
	{
		if (AdColony.IsV4VCAvailable(zoneStoreId)) 
		{ 
			_onStoreAdvertFinished = onAdvertFinished;
			Debug.Log("AdColony triggered playing an earn video ad."); 
			AdColony.ShowV4VC(false, zoneStoreId); 
		} 
		else 
		{ 
			Debug.Log("AdColony tried to trigger playing an earn ad, but the video is not available yet."); 
			if (onAdvertFinished != null) {
				onAdvertFinished(false);
			}
		}
	}

	/// <summary>
	/// Takes the first non-null callback in the order interstitial, save-me, store. All three are
	/// cleared before the call, so each fires at most once; for example, with save-me and store
	/// both pending, only save-me's runs and store's is dropped. Clearing first also means a
	/// callback that starts a new advert keeps its newly stored callback.
	/// </summary>
	private void OnVideoFinished (bool adShown)
	{
		System.Action<bool> onAdvertFinished = _onAdvertFinished ?? _onSaveMeAdvertFinished ?? _onStoreAdvertFinished;
		_onAdvertFinished = _onSaveMeAdvertFinished = _onStoreAdvertFinished = null;
		if (onAdvertFinished != null) {
			onAdvertFinished(adShown);
		}
	}
}
