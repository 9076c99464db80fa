// Stand-in for AdColony (Unity plug-in 2.x): AdColony, with the stand-in-only MakeVideoAvailable and ResetStandIn for tests.
using System.Collections.Generic;

public class AdColony
{
    public delegate void VideoFinishedDelegate(bool ad_was_shown);

    public delegate void V4VCResultDelegate(bool success, string name, int amount);

    public delegate void AdAvailabilityChangeDelegate(bool available, string zone_id);

    private class Video
    {
        public bool IsV4VC;
        public string CurrencyName;
        public int CurrencyAmount;
    }

    public static VideoFinishedDelegate OnVideoFinished;
    public static V4VCResultDelegate OnV4VCResult;
    public static AdAvailabilityChangeDelegate OnAdAvailabilityChange;

    private static readonly HashSet<string> _configuredZones = new HashSet<string>();
    private static readonly Dictionary<string, Queue<Video>> _videos = new Dictionary<string, Queue<Video>>();

    public static void Configure(string app_version, string app_id, params string[] zone_ids)
    {
        foreach (var zoneId in zone_ids)
        {
            if (_configuredZones.Add(zoneId) && NextVideo(zoneId) != null && OnAdAvailabilityChange != null)
                OnAdAvailabilityChange(true, zoneId);
        }
    }

    public static bool IsVideoAvailable(string zone_id)
    {
        return _configuredZones.Contains(zone_id) && NextVideo(zone_id) != null;
    }

    public static bool IsV4VCAvailable(string zone_id)
    {
        return IsVideoAvailable(zone_id) && NextVideo(zone_id).IsV4VC;
    }

    public static bool ShowVideoAd(string zone_id)
    {
        if (!IsVideoAvailable(zone_id))
            return false;
        Play(zone_id);
        return true;
    }

    public static bool ShowV4VC(bool popup_result, string zone_id)
    {
        if (!IsV4VCAvailable(zone_id))
            return false;
        Play(zone_id);
        return true;
    }

    public static void OfferV4VC(bool popup_result, string zone_id)
    {
        ShowV4VC(popup_result, zone_id);
    }

    public static void MakeVideoAvailable(string zoneId)
    {
        AddVideo(zoneId, new Video());
    }

    public static void MakeVideoAvailable(string zoneId, string currencyName, int currencyAmount)
    {
        AddVideo(zoneId, new Video { IsV4VC = true, CurrencyName = currencyName, CurrencyAmount = currencyAmount });
    }

    public static void ResetStandIn()
    {
        OnVideoFinished = null;
        OnV4VCResult = null;
        OnAdAvailabilityChange = null;
        _configuredZones.Clear();
        _videos.Clear();
    }

    private static void AddVideo(string zoneId, Video video)
    {
        bool wasAvailable = IsVideoAvailable(zoneId);
        Queue<Video> videos;
        if (!_videos.TryGetValue(zoneId, out videos))
        {
            videos = new Queue<Video>();
            _videos[zoneId] = videos;
        }
        videos.Enqueue(video);

        if (!wasAvailable && IsVideoAvailable(zoneId) && OnAdAvailabilityChange != null)
            OnAdAvailabilityChange(true, zoneId);
    }

    private static Video NextVideo(string zoneId)
    {
        Queue<Video> videos;
        if (zoneId == null || !_videos.TryGetValue(zoneId, out videos) || videos.Count == 0)
            return null;
        return videos.Peek();
    }

    private static void Play(string zoneId)
    {
        var video = _videos[zoneId].Dequeue();

        if (video.IsV4VC && OnV4VCResult != null)
            OnV4VCResult(true, video.CurrencyName, video.CurrencyAmount);

        if (OnVideoFinished != null)
            OnVideoFinished(true);

        if (!IsVideoAvailable(zoneId) && OnAdAvailabilityChange != null)
            OnAdAvailabilityChange(false, zoneId);
    }
}
