/*
 * Holds the backend layer's process-wide state. APIManager keeps the cached data object, which a
 * logout swaps out, and loads the server settings lazily the first time Config is read. APIConfig
 * is read from a JSON text asset named APIConfig under Resources, and falls back to its built-in
 * defaults when that asset is absent. Each ServerEndpoint then picks one of its three URLs from
 * the configured environment.
 */
using System;
using UnityEngine;

/// Entry point of the game's backend layer: the cached view models (Data) and the server settings (Config).
public static class APIManager
{
    public static APIData Data { get; private set; } = new APIData();

    private static APIConfig _config;
    /// <summary>
    /// Loaded on the first read and cached after that; ClearLogout does not reset it, so the
    /// settings last for the whole process.
    /// </summary>
    public static APIConfig Config => _config ??= APIConfig.Load();

    /// Wipes the tokens and every cached view model after a logout.
    public static void ClearLogout()
    {
        // Replaces the whole object instead of clearing its fields, so code still holding the old
        // APIData keeps seeing its old contents.
        Data = new APIData();
    }
}

/// Server settings, shipped as Resources/APIConfig.json.
[Serializable]
public class APIConfig
{
    public VersionEnvironment.Env Environment = VersionEnvironment.Env.Dev;
    public bool ignoreMaintain;
    public bool forceDev;
    public bool isActiveLog = true;
    public ServerEndpoint game = new ServerEndpoint();
    public ServerEndpoint matchMaking = new ServerEndpoint();
    public TrackingConfig tracking = new TrackingConfig();

    public static APIConfig Load()
    {
        var asset = Resources.Load<TextAsset>("APIConfig");
        return asset == null ? new APIConfig() : JsonUtility.FromJson<APIConfig>(asset.text);
    }

    [Serializable]
    public class ServerEndpoint
    {
        public string devUrl;
        public string alphaTestUrl;
        public string productionUrl;
        public string socketPath = "";
        public string authorizationHeader = "Authorization";

        public string GetFinalUrl(VersionEnvironment.Env env)
        {
            // Any environment other than AlphaTest and Production, Dev included, falls through to
            // devUrl.
            return env switch
            {
                VersionEnvironment.Env.AlphaTest => alphaTestUrl,
                VersionEnvironment.Env.Production => productionUrl,
                _ => devUrl,
            };
        }

        public string GetFinalSocketUrl(VersionEnvironment.Env env)
        {
            // Plain concatenation with no separator inserted, so socketPath must supply any slash
            // the base URL lacks.
            return GetFinalUrl(env) + socketPath;
        }
    }

    [Serializable]
    public class TrackingConfig
    {
        public int numOfEventsPerRequest = 20;
        public string key;
        public string iv;

        /// <summary>
        /// A null key reads as empty and gives a zero-length array instead of throwing.
        /// </summary>
        public byte[] Key => System.Text.Encoding.UTF8.GetBytes(key ?? "");
        public byte[] Iv => System.Text.Encoding.UTF8.GetBytes(iv ?? "");
    }
}
