// Stand-in for GameAnalytics (old GA Unity SDK): GA_Design, whose events are logged.
using System.Globalization;
using UnityEngine;

public class GA_Design
{
    public void NewEvent(string eventName)
    {
        Debug.Log(string.Format("GA Design event: {0}", eventName));
    }

    public void NewEvent(string eventName, float eventValue)
    {
        Debug.Log(string.Format(CultureInfo.InvariantCulture, "GA Design event: {0} = {1}", eventName, eventValue));
    }
}
