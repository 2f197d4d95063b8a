/*
 * Asset version of the object prop config with serialized auto-properties. Unlike the CSV class,
 * it defines no GetPrefabName method of its own.
 */
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewObjectPropConfig", menuName = "ScriptableContent/LevelEditor/ObjectPropConfig")]
    public class ScriptableObjectPropConfig : ScriptableObject, Core.IObjectPropConfig
    {
        [field: SerializeField]public int ID { get; set; }
        [field: SerializeField]public string ObjectType { get; set; }
        [field: SerializeField]public int SkillID { get; set; }
        [field: SerializeField]public int ThemeID { get; set; }
    }
}
