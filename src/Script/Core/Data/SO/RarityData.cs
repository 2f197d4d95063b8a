/*
 * Holds the settings for one rarity level as a Unity asset made from the editor's create menu and
 * read through IRarityData. It carries an identifier and name, a level cap, three icon path
 * strings, three colours and two Spine skeleton assets. Each auto-property is serialized through
 * its backing field, so values set in the inspector are kept with the asset.
 */
using CombatSystem.Core;
using UnityEngine;
using Spine.Unity;

namespace CombatSystem.GamePlay
{
    [CreateAssetMenu(fileName = "RarityData", menuName = "ScriptableContent/RarityData", order = 0)]
    public class RarityData : ScriptableObject, IRarityData
    {
        [field: SerializeField]
        public int ID { get; set; }

        [field: SerializeField]
        public string Name { get; set; }

        [field: SerializeField]
        public int MaxLevelUnlock { get; set; }

        [field: SerializeField]
        public string HeroIconPath { get; set; }

        [field: SerializeField]
        public string EquipIconPath { get; set; }

        [field: SerializeField]
        public string HeroInfoIconPath { get; set; }

        [field: SerializeField]
        public Color color { get; set; }

        [field: SerializeField]
        public Color shopNameColor { get; set; }

        [field: SerializeField]
        public Color shopNameOutline { get; set; }

        [field: SerializeField]
        public SkeletonDataAsset boxShop { get; set; }

        [field: SerializeField]
        public SkeletonDataAsset boxOpen { get; set; }
    }
}
