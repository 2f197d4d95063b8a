/*
 * Picks the environment-specific part of remote config data from the static Environment value.
 * That value defaults to Dev and should be set before either lookup.
 */
using ThirdPartyServices.Firebase;
using UnityEngine;

public class VersionEnvironment 
{
    public enum Env
    {
        Dev,
        AlphaTest,
        Production,
    }

    public static Env Environment;

    public static RemoteConfigEnvironmentVersionData GetEnvironmentVersion(RemoteConfigVersionModel data)
    {
        return Environment switch
        {
            Env.AlphaTest => data.alpha_test,
            Env.Production => data.production,
            _ => data.dev
        };
    }

    /// <summary>
    /// AlphaTest shares the prod feature set with Production. Any other value, including Dev, falls
    /// back to dev.
    /// </summary>
    public static RemoteConfigFeatureByEnvModel GetEnvFeatureConfig(RemoteConfigFeatureModel config)
    {
        return Environment switch
        {
            Env.AlphaTest => config.prod,
            Env.Production => config.prod,
            _ => config.dev
        };
    }
}
