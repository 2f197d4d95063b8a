/*
 * Builds the scene's environment lights from a config, drawing LightObject instances from a pool
 * parented to this object. Start creates the pooler, and ApplyConfig and Clear need it to exist
 * first. ApplyConfig returns all lights to the pool, then takes one pooled light for each config
 * entry and applies that entry's data.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

namespace CombatSystem.GamePlay
{
public class EnvironmentLightsManager : MonoBehaviour, IEnvironmentLightManager
{
public const string ENVIRONMENT_LIGHT_OBJECT = "EnvironmentLightObject";
    [SerializeField]
    private LightObject lightPrefabs;
    private ObjectPooler lightPooler;
    public IEnvironmentLightConfig CurrentConfig { get; protected set; }

    public void Start()
    {
        // Creates the pooler only if none exists, so calling Start again keeps existing pooled
        // lights.
        if(lightPooler == null)
            lightPooler = new ObjectPooler(lightPrefabs, CreateLightObject);
    }
    public void ApplyConfig(IEnvironmentLightConfig config)
    {

        CurrentConfig = config;
        Clear();
        foreach (ILightConfig item in config.LightConfig)
        {

            IPoolableObject iPool = lightPooler.GetObject();
            // LightObject.Init ignores these arguments; position and rotation come from
            // ApplyLightData instead.
            iPool.Init(Vector3.zero, Quaternion.identity, null as EnvironmentLightsManager);
            ((LightObject)iPool).ApplyLightData(item);
        }
    }
    public void Clear(bool hardClear = false)
    {
        // A hard clear calls ClearPool rather than returning lights through ReleaseAll.
        if (hardClear)
            lightPooler.ClearPool();
        else
            lightPooler.ReleaseAll();
    }
    IPoolableObject CreateLightObject()
    {
        return Instantiate(lightPrefabs, transform);
    }

}
}
