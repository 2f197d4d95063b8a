/*
 * Serializable graphic part entries that pair a name with a Renderer.
 */
using CombatSystem.Core;
using System;
using UnityEngine;

namespace CombatSystem.Content
{
    [System.Serializable]
    public class ExternalGraphicPartData : IGraphicPartData
    {
        [SerializeField]
        private ExternalGraphicParts partType;
        /// <summary>
        /// The name is the identifier of the selected ExternalGraphicParts member, whereas
        /// ExternalMonsterGraphicPart stores a free-form serialized name, so monster parts are not
        /// bound to the enum.
        /// </summary>
        public string Name => this.partType.ToString();
        [field: SerializeField]
        public Renderer Graphic { get; set; }
    }

    [System.Serializable]
    public class ExternalMonsterGraphicPart : IGraphicPartData
    {
        [field: SerializeField]
        public string Name { get; set; }
        [field: SerializeField]
        public Renderer Graphic { get; set; }
    }
}
