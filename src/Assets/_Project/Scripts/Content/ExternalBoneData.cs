/*
 * Serializable bone entries that pair a name with a Transform.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content
{
    [System.Serializable]
    public class ExternalBoneData : IBoneData
    {
        [SerializeField]
        private ExternalBones boneType;
        /// <summary>
        /// The name comes from the enum member's identifier, while ExternalMonsterBoneData keeps an
        /// editable string, so monster bones are not limited to the enum's values.
        /// </summary>
        public string Name => boneType.ToString();
        [field: SerializeField]
        public Transform Bone { get; set; }
    }

    [System.Serializable]
    public class ExternalMonsterBoneData : IBoneData
    {
        [field: SerializeField]
        public string Name { get; set; }
        [field: SerializeField]
        public Transform Bone { get; set; }
    }
}
