/*
 * Editor-created asset mapping a theme ID to a color string. Both properties are serialized
 * through their backing fields.
 */
using UnityEngine;


namespace LevelEditor.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewPropShadowColorConfig", menuName = "ScriptableContent/LevelEditor/PropShadowColorConfig")]
    public class ScriptablePropShadowColorConfig : ScriptableObject, Core.IPropShadowColorConfig
    {
        [field: SerializeField] public int ThemeID { get; set; }
        [field: SerializeField] public string Color { get; set; }
    }
}
