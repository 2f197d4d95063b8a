/*
 * Fills the base bone dictionary from bones set in the Inspector, keyed by name, then marks the
 * bones initialized so GetBone does not rebuild them.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using UnityEngine;


namespace CombatSystem.GamePlay
{
    /// <summary>
    /// Bone manager for player character.
    /// </summary>
    public class ChampionBoneManager : BaseBoneManager
    {
        [SerializeField] protected ExternalBoneData[] externalBones;
        public override void InitBones()
        {
            if (Bones != null)
                Bones.Clear();

            // A duplicate bone name throws from Dictionary.Add before base.InitBones runs, so the
            // bones stay unmarked.
            foreach (ExternalBoneData bone in externalBones)
                Bones.Add(bone.Name, (IBoneData)bone);
            base.InitBones();
        }
    }
}
