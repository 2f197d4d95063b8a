/*
 * Applies environment lighting from a ScriptableEnvironmentLightConfig. It looks up the config by
 * ID in ContentManager, stores it in the serialized field and passes it to the serialized
 * EnvironmentLightsManager.
 */
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Content.Scriptable;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class NormalGameLightHandler : AGameLightHandler
    {
        public override IEnvironmentLightConfig CurrentLightConfig
        {
            get => currentLightConfig;
            // The explicit cast throws InvalidCastException if the value is an
            // IEnvironmentLightConfig that is not a ScriptableEnvironmentLightConfig.
            protected set => currentLightConfig = (ScriptableEnvironmentLightConfig)value;
        }
        
        public override IEnvironmentLightManager EnvironmentLightManager => lightsManager;
        
        [SerializeField]
        private ScriptableEnvironmentLightConfig currentLightConfig;

        [SerializeField]
        private EnvironmentLightsManager lightsManager;

        public override async Task InitializeLightAsync(int environmentLightConfigID)
        {
            // Goes through the casting setter, so the config returned by ContentManager must be
            // the scriptable type.
            CurrentLightConfig = ContentManager.Instance.GetEnvironmentLightConfig(environmentLightConfigID);
            lightsManager.ApplyConfig(CurrentLightConfig);
            // The config is applied synchronously. The awaiting caller then resumes at the
            // LastPostLateUpdate point of the player loop.
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        }
    }
}
