// Stand-in for the Facebook SDK for Unity: FB (init, log-in/out, feed and app-request dialogs answered in process).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

public static class FB
{
	private const string DEFAULT_USER_ID = "100000000000001";

	private static readonly object _sync = new object();
	private static bool _isInitialized;
	private static bool _isLoggedIn;
	private static int _postCount;
	private static int _requestCount;
	private static string[] _friendsToSelect = new string[0];

	public static bool IsInitialized
	{
		get { lock (_sync) return _isInitialized; }
	}

	public static bool IsLoggedIn
	{
		get { lock (_sync) return _isLoggedIn; }
	}

	public static string UserId
	{
		get { lock (_sync) return _isLoggedIn ? DEFAULT_USER_ID : string.Empty; }
	}

	/// <summary>
	/// Calls onInitComplete at once and ignores onHideUnity and authResponse.
	/// </summary>
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		lock (_sync)
			_isInitialized = true;

		if (onInitComplete != null)
			onInitComplete();
	}

	/// <summary>
	/// Logs in at once with a fixed user id and grants every scope asked for; the Facebook SDK
	/// shows a login dialog the player can decline.
	/// </summary>
	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		FBResult result;
		lock (_sync)
		{
			if (!_isInitialized)
			{
				result = new FBResult(string.Empty, "FB.Init() has not been called");
			}
			else
			{
				_isLoggedIn = true;
				result = new FBResult(JsonConvert.SerializeObject(new Dictionary<string, object>
				{
					{ "is_logged_in", true },
					{ "user_id", DEFAULT_USER_ID },
					{ "access_token", "access-token-" + DEFAULT_USER_ID },
					{ "permissions", scope.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray() }
				}));
			}
		}

		if (callback != null)
			callback(result);
	}

	public static void Logout()
	{
		lock (_sync)
			_isLoggedIn = false;
	}

	public static void Feed(
		string toId = "",
		string link = "",
		string linkName = "",
		string linkCaption = "",
		string linkDescription = "",
		string picture = "",
		string mediaSource = "",
		string actionName = "",
		string actionLink = "",
		string reference = "",
		Dictionary<string, string[]> properties = null,
		FacebookDelegate callback = null)
	{
		FBResult result;
		lock (_sync)
		{
			if (!_isInitialized)
			{
				result = new FBResult(string.Empty, "FB.Init() has not been called");
			}
			else
			{
				_postCount++;
				string owner = string.IsNullOrEmpty(toId) ? DEFAULT_USER_ID : toId;
				result = new FBResult(JsonConvert.SerializeObject(new Dictionary<string, object> { { "id", string.Format("{0}_{1}", owner, _postCount) } }));
			}
		}

		if (callback != null)
			callback(result);
	}

	public static void AppRequest(
		string message,
		string[] to = null,
		List<object> filters = null,
		string[] excludeIds = null,
		int? maxRecipients = null,
		string data = "",
		string title = "",
		FacebookDelegate callback = null)
	{
		FBResult result;
		lock (_sync)
		{
			// Recipients come from to or from SelectFriends, with no dialog for choosing friends
			// as in the Facebook SDK; Feed likewise posts without a dialog.
			string[] recipients = to ?? _friendsToSelect;
			if (excludeIds != null)
				recipients = recipients.Where(id => !excludeIds.Contains(id)).ToArray();
			if (maxRecipients.HasValue)
				recipients = recipients.Take(maxRecipients.Value).ToArray();

			if (!_isInitialized)
			{
				result = new FBResult(string.Empty, "FB.Init() has not been called");
			}
			else if (recipients.Length == 0)
			{
				result = new FBResult(JsonConvert.SerializeObject(new Dictionary<string, object> { { "cancelled", true } }));
			}
			else
			{
				_requestCount++;
				result = new FBResult(JsonConvert.SerializeObject(new Dictionary<string, object>
				{
					{ "request", string.Format("request-{0}", _requestCount) },
					{ "to", recipients }
				}));
			}
		}

		if (callback != null)
			callback(result);
	}

	public static void SelectFriends(params string[] friendIds)
	{
		lock (_sync)
			_friendsToSelect = friendIds ?? new string[0];
	}

	public static void ResetStandIn()
	{
		lock (_sync)
		{
			_isInitialized = false;
			_isLoggedIn = false;
			_postCount = 0;
			_requestCount = 0;
			_friendsToSelect = new string[0];
		}
	}
}
