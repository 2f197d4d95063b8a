/*
 * Plain holder that pairs a name with a bone Transform, satisfying IBoneData.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content
{
    [System.Serializable]
    public class BoneData : IBoneData
    {
        public string Name { get; set; }
        public Transform Bone { get; set; }
    }
}
