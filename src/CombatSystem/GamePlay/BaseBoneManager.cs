using System.Collections.Generic;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    /// <summary>
    /// Base class for bone manager. 
    /// Developers should write another class for implementing process logic to initiate defined bone.
    /// </summary>
    public class BaseBoneManager : MonoBehaviour, IBoneManager
    {
        public Dictionary<string, IBoneData> Bones { get; protected set; } = new Dictionary<string, IBoneData>();
        /// <summary>
        /// Only the base InitBones sets this. Overrides must call base.InitBones() or every GetBone
        /// call rebuilds the table.
        /// </summary>
        private bool boneInitialized = false;
        public virtual Transform GetBone(string name)
        {
            // The table is built lazily on the first lookup.
            if (!boneInitialized) InitBones();
            if (Bones.TryGetValue(name, out IBoneData bone))
            {
                return bone.Bone;
            }
            return null;
        }

        public virtual void InitBones()
        {
            boneInitialized = true;
        }
    }
}
