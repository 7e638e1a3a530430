// Stand-in for the Facebook SDK for Unity (FB, FBResult, Facebook.HttpMethod): no Facebook here. FB.Login signs in
// as the test user named by the setting FB_USER_ID (name from FB_USER_NAME, else "Test User"); with FB_USER_ID unset
// the login answers with an error. Graph calls and app requests answer plainly from the test friends in FB_FRIENDS
// ("id:name,id:name"), the user's page likes (me/likes) from FB_LIKES (the same form); posts are accepted. The
// access token names the user ("test-token:<id>"). Answers come on the next frame, as the SDK's do.
using System;
using System.Collections.Generic;
using System.Text;
using Facebook;
using UnityEngine;

namespace Facebook
{
	public enum HttpMethod { GET, POST }
	public delegate void FacebookDelegate(FBResult result);
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isGameShown);
}

public class FBResult
{
	public FBResult(string text, string error) { Text = text; Error = error; }
	public string Text { get; private set; }
	// null on success.
	public string Error { get; private set; }
}

public static class FB
{
	static int requests;

	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; } = string.Empty;
	public static string AccessToken { get; private set; } = string.Empty;
	public static string AppId { get { return "test-app"; } }

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
	{
		Debug.Log("FB.Init");
		PluginCallbacks.Post(() => { if (onInitComplete != null) onInitComplete(); });
	}

	public static void Login(string scope, FacebookDelegate callback = null)
	{
		Debug.Log("FB.Login (" + scope + ")");
		PluginCallbacks.Post(() =>
		{
			string id = Environment.GetEnvironmentVariable("FB_USER_ID");
			if (string.IsNullOrEmpty(id))
			{
				Debug.Log("FB.Login failed: no test user (FB_USER_ID unset)");
				Answer(callback, string.Empty, "Login failed: no test user (FB_USER_ID unset)");
				return;
			}
			IsLoggedIn = true;
			UserId = id;
			AccessToken = "test-token:" + id;
			Debug.Log("FB.Login: signed in as " + id);
			Answer(callback, "{\"is_logged_in\":true,\"user_id\":" + Q(id) + ",\"access_token\":" + Q(AccessToken) + "}", null);
		});
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		Debug.Log("FB.API " + method + " " + query);
		PluginCallbacks.Post(() =>
		{
			if (!IsLoggedIn) { Answer(callback, string.Empty, "Not logged in"); return; }
			string path = query.Trim('/');
			int q = path.IndexOf('?');
			if (q >= 0) path = path.Substring(0, q);
			if (path.StartsWith("v") && path.IndexOf('/') > 0 && char.IsDigit(path[1]))
				path = path.Substring(path.IndexOf('/') + 1);

			if (method == HttpMethod.POST)
				Answer(callback, "{\"success\":true}", null);
			else if (path == "me")
				Answer(callback, "{\"id\":" + Q(UserId) + ",\"name\":" + Q(UserName()) + "}", null);
			else if (path == "me/friends")
				Answer(callback, PairList("FB_FRIENDS", true, null), null);
			else if (path == "me/invitable_friends")
				Answer(callback, PairList("FB_FRIENDS", false, null), null);
			else if (path.StartsWith("me/likes"))
				Answer(callback, PairList("FB_LIKES", false, path == "me/likes" ? null : path.Substring("me/likes/".Length)), null);
			else
				Answer(callback, string.Empty, "Unknown graph path: " + path);
		});
	}

	// The answer lists the recipients: {"request":"<id>","to":["id",...]}; with none chosen it is {"cancelled":true}.
	public static void AppRequest(string message, string actionType, string objectId, string[] to, string data, string title, FacebookDelegate callback = null)
	{
		string[] chosen = to ?? new string[0];
		Debug.Log("FB.AppRequest to " + string.Join(",", chosen) + ": " + message);
		PluginCallbacks.Post(() =>
		{
			if (!IsLoggedIn) { Answer(callback, string.Empty, "Not logged in"); return; }
			if (chosen.Length == 0) { Answer(callback, "{\"cancelled\":true}", null); return; }
			var sb = new StringBuilder("{\"request\":\"" + (++requests) + "\",\"to\":[");
			for (int i = 0; i < chosen.Length; i++) sb.Append(i > 0 ? "," : string.Empty).Append(Q(chosen[i]));
			Answer(callback, sb.Append("]}").ToString(), null);
		});
	}

	static void Answer(FacebookDelegate callback, string text, string error)
	{
		if (callback != null) callback(new FBResult(text, error));
	}

	static string UserName()
	{
		string name = Environment.GetEnvironmentVariable("FB_USER_NAME");
		return string.IsNullOrEmpty(name) ? "Test User" : name;
	}

	// {"data":[{"id":..,"name":..[,"installed":true]},...]} from the id:name pairs of a setting (FB_FRIENDS,
	// FB_LIKES); with `only` given, that id alone if listed (me/likes/<page id>).
	static string PairList(string setting, bool installed, string only)
	{
		var sb = new StringBuilder("{\"data\":[");
		string list = Environment.GetEnvironmentVariable(setting) ?? string.Empty;
		int n = 0;
		foreach (string pair in list.Split(','))
		{
			string p = pair.Trim();
			int c = p.IndexOf(':');
			string id = (c >= 0 ? p.Substring(0, c) : p).Trim();
			if (id.Length == 0 || (only != null && id != only)) continue;
			string name = c >= 0 ? p.Substring(c + 1).Trim() : id;
			sb.Append(n++ > 0 ? "," : string.Empty).Append("{\"id\":").Append(Q(id)).Append(",\"name\":").Append(Q(name));
			if (installed) sb.Append(",\"installed\":true");
			sb.Append('}');
		}
		return sb.Append("]}").ToString();
	}

	static string Q(string s) { return ((SimpleJSON.JSONNode)s).ToString(); }
}
