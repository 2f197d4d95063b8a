/*
 * Keeps one typed configuration model per RemoteConfigType in a static dictionary. Init serializes
 * a freshly built model of each type to JSON, registers these as Firebase Remote Config defaults,
 * and on completion calls Fetch. Fetch pulls and activates server values, and each non-empty key
 * is deserialized back into its model type, replacing the stored one. Get<T> returns whatever
 * model is stored for a type: the built-in default until a fetch succeeds, the server value after
 * that.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.Extensions;
using Firebase.RemoteConfig;
using Game.Runtime;
using Newtonsoft.Json;
using UnityEngine;

namespace ThirdPartyServices.Firebase
{
    /// <summary>
    /// Common base so the dictionary can hold every model type and Get&lt;T&gt; can constrain its
    /// type argument.
    /// </summary>
    public abstract class ARemoteConfigModel
    {
    }

    public class FirebaseServiceRemoteConfig
    {
        // Model type - Data
        private static Dictionary<RemoteConfigType, ARemoteConfigModel> Data =
            new Dictionary<RemoteConfigType, ARemoteConfigModel>();

        /// <summary>
        /// Shared between Fetch and OnFetchCompleted; calling Fetch again before the first one
        /// finishes replaces it, so only the latest caller is notified.
        /// </summary>
        private static Action<bool> _callback;

        public static void Init(Action<bool> callback)
        {
            var config = new Dictionary<string, object>();

            // Casting the loop index to the enum relies on its values running from 0 to count-1
            // without gaps; a member with any other value would be skipped.
            var lengthTypes = Enum.GetNames(typeof(RemoteConfigType)).Length;
            for (int i = 0; i < lengthTypes; i++)
            {
                var type = (RemoteConfigType)i;
                // The same conversion is applied in the fetch loop, so each default and its
                // fetched value share one key.
                var key = type.ToString().PascalToSnake();
                // Types with no entry in GetModel return null, so they get neither a default nor a
                // dictionary entry, and Get reports them as not found.
                var model = GetModel(type);
                if (model != null)
                {
                    config.Add(key, JsonConvert.SerializeObject(model));
                    // Guards against a second Init throwing from Dictionary.Add; an entry already
                    // present, fetched or not, is kept.
                    if (!Data.ContainsKey(type))
                    {
                        Data.Add(type, model);
                    }
                }
            }

            // Each default is the JSON of a new model, so a key with no server value reads back as
            // that model's field initializers.
            FirebaseRemoteConfig.DefaultInstance.SetDefaultsAsync(config)
                .ContinueWithOnMainThread(task =>
                {
                    if (task.IsCompleted)
                    {
                        // The caller's callback goes on to Fetch, so on this path it is invoked
                        // once, with the fetch outcome.
                        Fetch(callback);
                        return;
                    }

                    Debug.LogError($"FirebaseServiceRemoteConfig Init Error: {task.Exception}");
                    callback.Invoke(false);
                    return;
                });
        }

        /// <summary>
        /// Returns null for a type with no entry. The cast throws if T does not match the stored
        /// model, e.g. Get&lt;RemoteConfigIapModel&gt;(RemoteConfigType.Version).
        /// </summary>
        public static T Get<T>(RemoteConfigType type) where T : ARemoteConfigModel
        {
            if (!Data.ContainsKey(type))
            {
                Debug.LogError($"RemoteConfigType {type} not found.");
                return default;
            }

            return (T)Data[type];
        }

        #region Util

        public static void Fetch(Action<bool> callback)
        {
            _callback = callback;
            // A zero cache expiration asks for fresh values instead of reusing cached ones.
            FirebaseRemoteConfig.DefaultInstance.FetchAsync(TimeSpan.Zero)
                .ContinueWithOnMainThread(OnFetchCompleted);
        }

        private static void OnFetchCompleted(Task task)
        {
            if (!task.IsCompleted)
            {
                Debug.LogError("Retrieval hasn't finished.");
                _callback.Invoke(false);
                return;
            }

            var remoteConfig = FirebaseRemoteConfig.DefaultInstance;
            var info = remoteConfig.Info;

            // Only Success moves on; a failed or throttled fetch reports false and leaves Data
            // unchanged.
            if (info.LastFetchStatus != LastFetchStatus.Success)
            {
                Debug.LogError($"Fetch was unsuccessful\n{nameof(info.LastFetchStatus)}: {info.LastFetchStatus}");
                _callback.Invoke(false);
                return;
            }

            // Fetched values become visible to GetValue only after activation, so the loop reads
            // them inside this continuation.
            remoteConfig.ActivateAsync()
                .ContinueWithOnMainThread(task =>
                {
                    var lengthTypes = Enum.GetNames(typeof(RemoteConfigType)).Length;
                    for (int i = 0; i < lengthTypes; i++)
                    {
                        var type = (RemoteConfigType)i;
                        var key = type.ToString().PascalToSnake();
                        var config = remoteConfig.GetValue(key).StringValue;
                        // An empty value leaves the stored model in place instead of replacing it
                        // with nothing.
                        if (!string.IsNullOrEmpty(config))
                        {
                            // Sync stores a newly deserialized object, so a model a caller got
                            // earlier from Get keeps its old values.
                            Sync(type, config);
                        }
                    }

                    Debug.Log("RemoteConfig is ready! " + Data);
                    // Invoked after every type has been synced; true reports that activation
                    // completed.
                    _callback.Invoke(task.IsCompleted);
                    return;
                });
        }

        /// <summary>
        /// Maps each type to a default model; a new RemoteConfigType needs a case here and one in
        /// Sync, or it is left out of defaults and updates.
        /// </summary>
        private static ARemoteConfigModel GetModel(RemoteConfigType type)
        {
            var res = type switch
            {
                RemoteConfigType.CoreFeatureStatus => new RemoteConfigFeatureModel(),
                RemoteConfigType.Environment => new RemoteConfigEnvironmentModel(),
                RemoteConfigType.GuildSeasonPoolReward => new RemoteConfigGuildRewardModel(),
                RemoteConfigType.InAppPurchaseProduct => new RemoteConfigIapModel(),
                RemoteConfigType.KeyStoreConfig => new RemoteConfigKeystoreModel(),
                RemoteConfigType.MaintainingMode => new RemoteConfigMaintenanceModel(),
                RemoteConfigType.Version => new RemoteConfigVersionModel(),
                _ => (ARemoteConfigModel)null
            };

            return res;
        }

        /// <summary>
        /// Types without a case are ignored. Malformed JSON makes DeserializeObject throw, which
        /// ends the activation continuation before the callback runs; the JSON literal null stores
        /// a null model.
        /// </summary>
        private static void Sync(RemoteConfigType type, string config)
        {
            switch (type)
            {
                case RemoteConfigType.CoreFeatureStatus:
                    Data[type] = JsonConvert.DeserializeObject<RemoteConfigFeatureModel>(config);
                    break;
                case RemoteConfigType.Environment:
                    Data[type] = JsonConvert.DeserializeObject<RemoteConfigEnvironmentModel>(config);
                    break;
                case RemoteConfigType.GuildSeasonPoolReward:
                    Data[type] = JsonConvert.DeserializeObject<RemoteConfigGuildRewardModel>(config);
                    break;
                case RemoteConfigType.InAppPurchaseProduct:
                    Data[type] = JsonConvert.DeserializeObject<RemoteConfigIapModel>(config);
                    break;
                case RemoteConfigType.KeyStoreConfig:
                    Data[type] = JsonConvert.DeserializeObject<RemoteConfigKeystoreModel>(config);
                    break;
                case RemoteConfigType.MaintainingMode:
                    Data[type] = JsonConvert.DeserializeObject<RemoteConfigMaintenanceModel>(config);
                    break;
                case RemoteConfigType.Version:
                    Data[type] = JsonConvert.DeserializeObject<RemoteConfigVersionModel>(config);
                    break;
            }
        }

        #endregion
    }

    #region RemoteConfigEnvironment

    [Serializable]
    public class RemoteConfigEnvironmentModel : ARemoteConfigModel
    {
        /// <summary>
        /// Initialized to empty lists so the default JSON carries empty arrays instead of nulls.
        /// </summary>
        public RemoteConfigEnvironmentData android = new();
        public RemoteConfigEnvironmentData iOS = new();

        /// <summary>
        /// Returns the android data; the iOS field is not consulted here.
        /// </summary>
        public RemoteConfigEnvironmentData GetPlatform()
        {
            return android;
        }
    }

    [Serializable]
    public class RemoteConfigEnvironmentData
    {
        public List<string> production = new();
        public List<string> alpha_test = new();
    }

    #endregion

    #region RemoteConfigFeature

    [Serializable]
    public class RemoteConfigFeatureModel : ARemoteConfigModel
    {
        public bool guildStatus;
        public bool referralStatus;
        public bool guildSeasonStatus;
        public bool monsterDefeatStatus;
        public bool personalLeaderboardStatus;
        public bool petoRaceStatus;
        public bool worldBossStatus;
        /// <summary>
        /// Per-environment flags alongside the top-level ones; every flag defaults to false.
        /// </summary>
        public RemoteConfigFeatureByEnvModel dev = new();
        public RemoteConfigFeatureByEnvModel prod = new();
    }

    [Serializable]
    public class RemoteConfigFeatureByEnvModel
    {
        public bool guildStatus;
        public bool referralStatus;
        public bool guildSeasonStatus;
        public bool monsterDefeatStatus;
        public bool personalLeaderboardStatus;
        public bool petoRaceStatus;
        public bool worldBossStatus;
        public bool mysticalShop;
        public bool lunarEventShop;
        public bool lunarDailyCheckIn;
        public bool reneverseAd;
    }

    #endregion

    #region RemoteConfigGuildReward

    [Serializable]
    public class RemoteConfigGuildRewardModel : ARemoteConfigModel
    {
        /// <summary>
        /// Left null by default, so until a fetch supplies them callers see null lists.
        /// </summary>
        public List<RemoteConfigGuildRewardData> special_page;
        public List<RemoteConfigGuildRewardData> normal_page;
    }

    [Serializable]
    public class RemoteConfigGuildRewardData
    {
        public int rankPos;
        public string rewardValue;
        public float nftValue;
    }

    #endregion

    #region RemoteConfigIap

    [Serializable]
    public class RemoteConfigIapModel : ARemoteConfigModel
    {
        /// <summary>
        /// Both start null, so GetPlatform returns null until fetched JSON fills them.
        /// </summary>
        public RemoteConfigIapData android;
        public RemoteConfigIapData ios;

        public RemoteConfigIapData GetPlatform()
        {
            return android;
        }
    }

    [Serializable]
    public class RemoteConfigIapData
    {
        public List<string> consumable;
        public List<string> subscriptions;
        public List<string> nonconsumable;
    }

    #endregion

    #region RemoteConfigKeystore

    [Serializable]
    public class RemoteConfigKeystoreModel : ARemoteConfigModel
    {
        public string keyCheck;
    }

    #endregion

    #region RemoteConfigMaintenance

    [Serializable]
    public class RemoteConfigMaintenanceModel : ARemoteConfigModel
    {
        public RemoteConfigMaintenanceData production = new();
        public RemoteConfigMaintenanceData dev = new();

        /// <summary>
        /// Any environment other than Production gets the dev settings.
        /// </summary>
        public RemoteConfigMaintenanceData GetMaintainMode(VersionEnvironment.Env env)
        {
            if (env == VersionEnvironment.Env.Production)
            {
                return production;
            }

            return dev;
        }
    }

    public class RemoteConfigMaintenanceData
    {
        public bool ios;
        public bool android;
        public string message;
        public List<string> whitelist;

        /// <summary>
        /// Reports the android flag only; the ios flag is not read.
        /// </summary>
        public bool GetIsOnMaintainMode()
        {
            return android;
        }
    }

    #endregion

    #region RemoteConfigVersion

    [Serializable]
    public class RemoteConfigVersionModel : ARemoteConfigModel
    {
        /// <summary>
        /// None are initialized, so before a fetch each of these is null.
        /// </summary>
        public RemoteConfigEnvironmentVersionData dev;
        public RemoteConfigEnvironmentVersionData alpha_test;
        public RemoteConfigEnvironmentVersionData production;
    }

    [Serializable]
    public class RemoteConfigEnvironmentVersionData
    {
        public RemoteConfigVersionData android;
        public RemoteConfigVersionData iOS;

        public RemoteConfigVersionData GetPlatform()
        {
            return android;
        }
    }

    [Serializable]
    public class RemoteConfigVersionData
    {
        public string version;
        /// <summary>
        /// Nullable so that a missing forceUpdate in the JSON stays distinguishable from false.
        /// </summary>
        public bool? forceUpdate;
    }

    #endregion
}
