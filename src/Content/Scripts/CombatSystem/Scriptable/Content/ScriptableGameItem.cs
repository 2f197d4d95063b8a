/*
 * Defines an editor-creatable asset holding one game item's catalogue entry: id, display text,
 * rarity, icon path, stack limit and box-opening animation, all exposed through IGameItem. The
 * field-targeted SerializeField attributes let Unity serialize the auto-property backing fields,
 * so values set in the inspector persist.
 */
using CombatSystem.Core;
using Spine.Unity;
using UnityEngine;

namespace CombatSystem.Content.Scriptable
{
    [CreateAssetMenu(fileName = "GameItem", menuName = "ScriptableContent/GameItem", order = 0)]
    public class ScriptableGameItem : ScriptableObject, IGameItem
    {
        [field: SerializeField] public int ID { get; set; }
        [field: SerializeField] public string Name { get; set; }
        [field: SerializeField] public string Description { get; set; }
        [field: SerializeField] public EquipmentRarity Rarity { get; set; }
        [field: SerializeField] public string IconPath { get; set; }
        [field: SerializeField] public uint Limit { get; set; }
        [field: SerializeField] public bool HasLimitation { get; set; }
        [field: SerializeField] public int IdPackageItem { get; set; }
        [field: SerializeField] public SkeletonDataAsset boxOpen { get; set; }
    }
}
