/*
 * Unity asset version of the medal rank config, created from the ScriptableContent/LevelEditor
 * menu. The field: SerializeField attribute makes each auto-property's backing field serialized
 * and editable in the Inspector.
 */
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewMedalRankConfig", menuName = "ScriptableContent/LevelEditor/MedalRankConfig")]
    public class ScriptableMedalRankConfig : ScriptableObject, Core.IMedalRankConfig
    {
        [field: SerializeField]public int ID { get; set; }
        [field: SerializeField]public int BeginCondition { get; set; }
        [field: SerializeField]public int EndCondition { get; set; }
        [field: SerializeField]public string IconPath { get; set; }
        [field: SerializeField]public string Name { get; set; }
    }
}
