// Stand-in for AdColony (Unity plug-in 2.x demo): ADCAdManager.
public class ADCAdManager
{
    public static bool IsVideoAvailableByZoneKey(string zoneKey)
    {
        return AdColony.IsVideoAvailable(zoneKey);
    }
}
