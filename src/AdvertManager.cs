/*
 * A lazily created singleton that sends interstitial and rewarded adverts through one
 * AdColonyHandler and hands each result to the caller's callback. Each Show method stores its
 * callback, then starts the advert with a private completion handler. Rewarded results can also
 * arrive through the AdColony V4VC event that Init subscribes to. Only one callback of each kind
 * is held, so a new request replaces one that is still waiting.
 */
using System;
using UnityEngine;

public class AdvertManager
{
    public enum InterstitialAdvertProvider
    {
        Random
    }

    #region FIELDS
    private static AdvertManager _instance;

    private AdColonyHandler _adColony;
    private Action _onInterstitialDone;
    private Action<bool> _onRewardedAdvertDone;
    #endregion

    #region PROPERTIES
    public static AdvertManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AdvertManager();
            }

            return _instance;
        }
    }

    public AdColonyHandler AdColony
    {
        get { return _adColony; }
    }
    #endregion

    #region CONSTRUCTOR
    private AdvertManager()
    {
        _adColony = new AdColonyHandler();
    }
    #endregion

    #region ADVERT METHODS
    public void Init()
    {
        _adColony.Init();

        // A result reported by this event ends the pending rewarded request the same way the
        // handler's own completion does.
        global::AdColony.OnV4VCResult += OnV4VCResult;
    }

    public void ShowInterstitial(InterstitialAdvertProvider provider, Action onDone)
    {
        _onInterstitialDone = onDone;

        _adColony.ShowAdvert(OnInterstitialDone);
    }

    public void ShowSaveMeAd(InterstitialAdvertProvider provider, Action<bool> onDone)
    {
        _onRewardedAdvertDone = onDone;

        _adColony.ShowSaveMeAdvert(OnRewardedAdvertDone);
    }

    public void ShowStoreAd(InterstitialAdvertProvider provider, Action<bool> onDone)
    {
        _onRewardedAdvertDone = onDone;

        _adColony.ShowStoreAdvert(OnRewardedAdvertDone);
    }
    #endregion

    #region EVENT HANDLERS
    private void OnInterstitialDone(bool adShown)
    {
        Action onDone = _onInterstitialDone;
        _onInterstitialDone = null;

        if (onDone != null)
            onDone();
    }

    private void OnRewardedAdvertDone(bool watchedVideo)
    {
        // The field is cleared before the callback is invoked, so the callback runs at most once
        // per request even if both this path and the V4VC event report the same advert; the second
        // call finds null.
        Action<bool> onDone = _onRewardedAdvertDone;
        _onRewardedAdvertDone = null;

        if (onDone != null)
            onDone(watchedVideo);
    }

    private void OnV4VCResult(bool success, string currencyName, int currencyAwarded)
    {
        Debug.Log(string.Format("AdvertManager: Rewarded advert finished. Success: {0}", success));
        OnRewardedAdvertDone(success);
    }
    #endregion
}
