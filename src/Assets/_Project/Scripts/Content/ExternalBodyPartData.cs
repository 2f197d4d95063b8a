/*
 * Serializable body part entries that pair a name with a GameObject.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content
{
    [System.Serializable]
    public class ExternalBodyPartData : IBodyPartData
    {
        [SerializeField]
        private ExternalBodyParts partType;
        /// <summary>
        /// The name is the identifier of the chosen enum member, so it can only be one of the
        /// ExternalBodyParts values; the monster variant below stores a free-form serialized name
        /// instead.
        /// </summary>
        public string Name => partType.ToString();
        [field: SerializeField]
        public GameObject Part { get; set; }
    }

    [System.Serializable]
    public class ExternalMonsterBodyPart : IBodyPartData
    {
        [field: SerializeField]
        public string Name { get; set; }
        [field: SerializeField]
        public GameObject Part { get; set; }
    }
}
