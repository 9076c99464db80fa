/*
 * Wraps two Facebook SDK calls, a wall feed post and a friend-selector app request, and reports
 * only successful results to the caller. Both callbacks go through GetResponse, which turns an SDK
 * error, unparseable text or a cancelled dialog into null, so the success action is skipped.
 */
using System;
using System.Collections.Generic;

using Facebook.MiniJSON;

using UnityEngine;

public class FacebookHandler
{
    #region FIELDS
    private const string APP_REQUEST_TITLE = "Bungee Mummy";
    private const string APP_REQUEST_MESSAGE = "Come and swing with me in Bungee Mummy!";
    #endregion

    #region FACEBOOK METHODS
    public void WallFeed(string toId, string linkName, string link, string linkCaption, string linkDescription, Action onSuccess)
    {
        // Null arguments are passed to the SDK as empty strings.
        FB.Feed(
            toId: toId ?? string.Empty,
            link: link ?? string.Empty,
            linkName: linkName ?? string.Empty,
            linkCaption: linkCaption ?? string.Empty,
            linkDescription: linkDescription ?? string.Empty,
            callback: result =>
            {
                if (GetResponse(result) == null)
                    return;

                Debug.Log("Facebook feed posted: " + result.Text);

                if (onSuccess != null)
                    onSuccess();
            });
    }

    public void AppRequestAsFriendSelector(Action<int> onSuccess)
    {
        FB.AppRequest(
            APP_REQUEST_MESSAGE,
            title: APP_REQUEST_TITLE,
            callback: result =>
            {
                Dictionary<string, object> response = GetResponse(result);
                if (response == null)
                    return;

                // The response's "to" entry lists the invited friends. When it is missing or is
                // not a list, the count is 0; inviting three friends reports 3.
                var friends = response.ContainsKey("to") ? response["to"] as List<object> : null;
                int friendsCount = friends != null ? friends.Count : 0;

                Debug.Log(String.Format("Facebook app request sent to {0} friends.", friendsCount));

                if (onSuccess != null)
                    onSuccess(friendsCount);
            });
    }

    private Dictionary<string, object> GetResponse(FBResult result)
    {
        if (!String.IsNullOrEmpty(result.Error))
        {
            Debug.LogError("Facebook request failed: " + result.Error);
            return null;
        }

        // Text that does not parse to a JSON object counts as cancelled, as does an object that
        // has a "cancelled" key.
        var response = Json.Deserialize(result.Text) as Dictionary<string, object>;
        if (response == null || response.ContainsKey("cancelled"))
        {
            Debug.Log("Facebook request cancelled.");
            return null;
        }

        return response;
    }
    #endregion
}
