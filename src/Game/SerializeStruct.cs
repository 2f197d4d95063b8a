/*
 * Declares a serializable revive item entry with item ID, amount and priority, and an enum of prop
 * transform rules.
 */
using Game.Runtime;
using System;
using UnityEngine;

namespace LevelEditor.Core
{
    [Serializable]
    public struct DungeonReviveItemConfig
    {
        public int itemId;
        public int amount;
        public int priority;
    }
}

namespace LevelEditor
{
    public enum PropRuleTransform
    {
        Fixed,
        Rotated,
        MirrorX,
        MirrorY
    }
}
