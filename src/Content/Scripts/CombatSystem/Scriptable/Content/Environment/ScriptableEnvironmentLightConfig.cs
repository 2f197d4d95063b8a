/*
 * Editor-made asset naming an environment lighting setup by ID and name. Its light entries are
 * serialized as concrete LightConfig values but exposed as ILightConfig.
 */
using System.Linq;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewEnvironmentLightConfig", menuName = "ScriptableContent/EnvironmentLightConfig", order = 0)]
    public class ScriptableEnvironmentLightConfig : ScriptableObject, IEnvironmentLightConfig
    {
        [field: SerializeField] public int ID { get; set; }
        [field: SerializeField] public string Name { get; set; }
        [SerializeField]  private LightConfig[] lightConfigs;
        public ILightConfig[] LightConfig
        {
            // Every assigned entry must be a LightConfig, because any other ILightConfig
            // implementation fails the cast. Assigning a null array throws inside Select.
            set => lightConfigs = value.Select(config => (LightConfig)config).ToArray();
            get
            {
                // Array covariance lets the stored array be returned as ILightConfig[] without
                // building a new array.
                ILightConfig[] result = lightConfigs;
                return result;
            }
        }
    }
}
