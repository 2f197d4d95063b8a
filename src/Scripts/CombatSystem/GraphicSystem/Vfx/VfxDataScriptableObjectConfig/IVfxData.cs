/*
 * Data for one visual effect: identity and asset path, how it attaches and to which actor, its
 * local offset, rotation and scale, its lifetime and follow speed, and extra key-value data. The
 * three enums choose the attach mode, the object it attaches to and how its rotation is derived.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.Core
{
    public enum VfxAttachType
    {
        None = 0,
        AttachToBone = 1, // chạm xương đối tượng
        FollowObject = 2  // di chuyển theo đối tượng, không theo xương
    }

    public enum VfxAttachTarget
    {
        None = 0,
        AttachOnCaster = 1,
        AttachOnTarget = 2, // sử dụng cho attach on hit
        AttachOnProjectile = 3
    }

    public enum VfxRotationAttachType
    {
        None = 0,
        FaceToActor,
        UseActorFaceDirection,
        IgnoreRotation
    }    
    public interface IVfxData : IObjectData
    {
        int VfxID { get; set; }
        int VariantID { get; set; }
        string Name { get; set; }
        string Path { get; set; }
        string PluginName { get; }
        /// <summary>
        /// AttachBoneName below gives the bone used with AttachToBone.
        /// </summary>
        VfxAttachType AttachType { get; set; }
        VfxAttachTarget AttachTarget { get; set; }
        string AttachBoneName { get; set; }
        float LifeTime { get; set; }
        float FollowSpeed { get; set; } // horizontal movement
        /// <summary>
        /// Offset, rotation and scale are stored as separate per-axis floats rather than as
        /// vectors.
        /// </summary>
        float OffsetX { get; set; }
        float OffsetY { get; set; }
        float OffsetZ { get; set; }
        float RotationX { get; set; }
        float RotationY { get; set; }
        float RotationZ { get; set; }

        float ScaleX { get; set; }
        float ScaleY { get; set; }
        float ScaleZ { get; set; }

        bool IgnoreAttachModelScale { get; set; }
        /// <summary>
        /// Getter-only, like PluginName, unlike the other settings.
        /// </summary>
        bool StopVisualizeWhenAttachObjectRemove { get; }

        VfxRotationAttachType RotationAttachType { get; set; }
        float DelayDeadTime { get; set; }
        IEnumerable<AdditionalKeyValue> AdditionalDatas { get; set; }
    }
}
