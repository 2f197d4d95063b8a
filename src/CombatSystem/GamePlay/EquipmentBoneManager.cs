/*
 * Fills the base bone dictionary from bones set in the Inspector, typed as monster bone data and
 * keyed by name, then marks the bones initialized.
 */
using CombatSystem.Content;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    /// <summary>
    /// Bone manager for equipment.
    /// </summary>
    public class EquipmentBoneManager : BaseBoneManager
    {
        [SerializeField] ExternalMonsterBoneData[] externalBones;
        public override void InitBones()
        {
            if (Bones != null)
                Bones.Clear();

            // Dictionary.Add throws when two bones share a name, and the bones then stay unmarked.
            foreach (ExternalMonsterBoneData bone in externalBones)
                Bones.Add(bone.Name, bone);
            base.InitBones();
        }
    }
}
