/*
 * Survival settings asset holding an integer wave increase and a float percent increase. Both are
 * serialized through their backing fields, and the asset is created from the SurvivalConfig menu
 * entry.
 */
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [CreateAssetMenu(fileName = "SurvivalConfig", menuName = "ScriptableContent/LevelEditor/SurvivalConfig")]
    public class ScriptableSurvivalConfig : ScriptableObject, Core.ISurvivalConfig
    {
        [field: SerializeField]public int ID { get; set; }
        [field: SerializeField]public int waveIncrease { get; set; }
        [field: SerializeField]public float percentIncrease { get; set; }
    }
}
