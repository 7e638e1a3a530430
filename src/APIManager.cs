/*
 * Resolves JSON for an API key from up to three sources in turn: a fresh web response, then the
 * copy saved in PlayerPrefs when the request reported an error, then a bundled Resources text
 * asset. Responses that parse are stored both in a static in-memory cache and in PlayerPrefs, and
 * cacheFileCheck reads the in-memory cache back.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class APIManager : MonoBehaviour
{
    /// <summary>
    /// Static, so shared by every instance; it holds raw JSON text per key, which is parsed again
    /// on each read.
    /// </summary>
    private static Dictionary<string, string> serverCache = new Dictionary<string, string> ();

    public static JSONNode cacheFileCheck (string apiKey)
    {
        if (!serverCache.ContainsKey (apiKey)) {
            return null;
        }

        return JSON.Parse (serverCache[apiKey]);
    }

    public static JSONNode loadFromCachefile (WWW request, string apiKey, bool force = false)
    {

        string jsonString = string.Empty;

        if (string.IsNullOrEmpty (request.error)) {
            jsonString = request.text;
            // A response that fails to parse is not cached and skips the PlayerPrefs fallback,
            // dropping straight to the bundled asset below.
            JSONNode jsonCheck = JSON.Parse (jsonString);
            if (jsonCheck != null) {
                if (serverCache.ContainsKey (apiKey)) {
                    serverCache[apiKey] = jsonString;
                } else {
                    serverCache.Add (apiKey, jsonString);
                }
                PlayerPrefs.SetString (apiKey, jsonString);
                request.Dispose ();
                return jsonCheck;
            }
        } else {
            jsonString = PlayerPrefs.GetString (apiKey);
            if (jsonString != null) {
                jsonString = PlayerPrefs.GetString (apiKey);
                JSONNode jsonFallbackCheck = JSON.Parse (jsonString);
                if (jsonFallbackCheck != null) {
                    return jsonFallbackCheck;
                }
            }
        }
        // Last resort, for example key "shop" loads Resources/apicache/shop; this returns null
        // when no such asset exists.
        TextAsset txt = (TextAsset)Resources.Load ("apicache/" + apiKey);
        if (txt == null) {
            return null;
        }
        jsonString = txt.text;
        return JSON.Parse (jsonString);

    }

}
