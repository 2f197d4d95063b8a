/*
 * Keeps a model's graphic parts in a name-keyed dictionary. GetGraphicPart returns the part's
 * renderer, or null for an unknown name, and InitParts is an empty hook that subclasses override
 * to fill the dictionary.
 */
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class BaseGraphicPartManager : MonoBehaviour, IGraphicPartManager
    {
        public Dictionary<string, IGraphicPartData> Parts { get; protected set; } = new Dictionary<string, IGraphicPartData>();

        public Renderer GetGraphicPart(string name)
        {
            if (Parts.TryGetValue(name, out var part))
            {
                return part.Graphic;
            }

            return null;
        }

        public virtual void InitParts()
        {
        }
    }
}
