/*
 * Drives one pooled visual effect from loading its data until it returns to the pool. LoadVfxData
 * sets the lifetime, offset, rotation and optional plugin. AttachToObject then parents the effect
 * to a bone or holder, makes it follow a transform, or just offsets it, and sets its rotation.
 * OnUpdate counts down the lifetime and, when it runs out, marks the effect dead and asks the
 * spawn manager to remove it. OnRemoved then releases the effect, immediately or after a delay,
 * and Release unsubscribes and resets state for reuse.
 */
using Helper;
using UnityEngine;
using CombatSystem.Core;

namespace CombatSystem.GamePlay
{
    public class VfxHandler : InGameObject, IVfxHandler
    {
        /// <summary>
        /// Set when the lifetime ends, so OnUpdate stops ticking while removal is pending; cleared
        /// again in Release.
        /// </summary>
        private bool isDied;
        private Vector3 vfxPositionOffset;
        private Quaternion vfxRotation;
        private Transform attachedTransform;
        public IGraphicObject AttachedObject { get; private set; }
        public IVfxData VfxData { get; private set; }
        public float CurrentLifeTime { get; private set; }
        public float LifeTime { get; private set; }
        public IVfxHandlerPlugin HandlerPlugin { get; private set; }

        public void LoadVfxData(IVfxData vfxData, float? overrideLifeTime = null)
        {
            this.VfxData = vfxData;
            // An override replaces the data's lifetime, and CurrentLifeTime starts full and counts
            // down from there.
            LifeTime = overrideLifeTime ?? vfxData.LifeTime;
            CurrentLifeTime = LifeTime;
            vfxPositionOffset = new Vector3(vfxData.OffsetX, vfxData.OffsetY, vfxData.OffsetZ);
            vfxRotation = Quaternion.Euler(vfxData.RotationX, vfxData.RotationY, vfxData.RotationZ);
            HandlerPlugin = VfxHandlerPluginLoader.LoadVfxHandlerPlugin(vfxData.PluginName);
            HandlerPlugin?.LoadData(vfxData);
        }

        public bool IsAlive()
        {
            // A lifetime of -1 counts as alive forever; otherwise both values must be positive, so
            // a lifetime of 0 or any other negative value reports not alive.
            return LifeTime == -1 || (CurrentLifeTime > 0 && LifeTime > 0);
        }

        public override void OnUpdate(float deltaTime)
        {
            if (isDied || VfxData == null)
                return;

            if (LifeTime > 0)
            {
                // The countdown is clamped at 0; for example, 0.05 left with a 0.1 frame becomes 0
                // and triggers removal in the same frame.
                CurrentLifeTime = Mathf.Max(0, CurrentLifeTime - deltaTime);
                if (CurrentLifeTime <= 0)
                {
                    SetDie();
                    RemoveEffect();
                    transform.SetParent(null);
                    return;
                }
            }
            HandlerPlugin?.OnVfxUpdate();
            if (VfxData.AttachType == VfxAttachType.FollowObject)
            {
                // attachedTransform is the target or its bone, set in AttachToObject; the effect
                // moves toward it plus the offset at FollowSpeed.
                MoveController.MoveToPosition(attachedTransform.position + vfxPositionOffset, VfxData.FollowSpeed);
            }
            if (VfxData.RotationAttachType == VfxRotationAttachType.IgnoreRotation)
                MoveController.SetRotation(vfxRotation);
        }

        private void RemoveEffect()
        {
            GameSpawnManager.Instance.RemoveObject(this);
        }

        public override void OnRemoved(bool intermediate = false)
        {
            if(intermediate)
            {
                PoolRelease();
                return;
            }
            // A non-intermediate removal waits for the data's DelayDeadTime, or 0 once VfxData has
            // been cleared, before returning to the pool.
            GameHelper.DelayAction(VfxData?.DelayDeadTime ?? 0, PoolRelease , false);
        }

        public void SetDie()
        {
            isDied = true;
        }

        public void AttachToObject(IGraphicObject actor, IGraphicObject target)
        {
            // The plugin is notified first, even when the target turns out to be unusable and
            // attachment is skipped.
            HandlerPlugin?.OnVfxAttachToObject(this, actor, target);
            // Only in-game objects with a GameObject and transform get attached; otherwise the
            // effect stays where it was spawned.
            if (target as InGameObject == null)
                return;
            AttachedObject = target;
            if (AttachedObject.GameObject == null)
                return;
            attachedTransform = AttachedObject.GameObject.transform;
            if (attachedTransform == null)
                return;

            // Registered here and removed in Release, so the effect can react when its target is
            // removed.
            APIEventManager.Dispatcher.RegisterListener(EventID.ObjectRemoved, OnObjectRemoved);

            var parent = target.VfxHolder;
            switch (VfxData.AttachType)
            {
                case VfxAttachType.AttachToBone:
                    if (VfxDataHelper.HasBoneName(VfxData))
                    {
                        var bone = target.FindBone(VfxData.AttachBoneName);
                        if (bone)
                            parent = bone;
                    }
                    // Scale is saved and restored because SetParent keeps the world scale, which
                    // would otherwise change the local scale under a scaled parent.
                    var localScale = transform.localScale;
                    transform.SetParent(parent);
                    transform.localPosition = vfxPositionOffset;
                    transform.localScale = localScale;
                    break;
                case VfxAttachType.FollowObject:
                    attachedTransform = target.GameObject.transform;
                    if(VfxDataHelper.HasBoneName(VfxData))
                    {
                        var bone = target.FindBone(VfxData.AttachBoneName);
                        if (bone)
                            attachedTransform = bone;
                    }
                    break;
                default:
                    transform.position += vfxPositionOffset;
                    break;
            }

            switch (VfxData.RotationAttachType)
            {
                case VfxRotationAttachType.FaceToActor:
                    if (actor == null)
                        break;
                    var direction = actor.Position - transform.position;
                    // Yaw comes from the direction back toward the actor, with the data rotation
                    // added on each axis.
                    transform.rotation = Quaternion.Euler(new Vector3(0 + VfxData.RotationX, GameHelper.Angle(direction) + VfxData.RotationY, 0 + VfxData.RotationZ));
                    break;
                case VfxRotationAttachType.UseActorFaceDirection:
                    if (actor == null)
                        break;
                    var faceDirection = actor.GraphicHolder.forward;
                    transform.forward = faceDirection;
                    break;
                case VfxRotationAttachType.IgnoreRotation:
                    break;
                default:
                    transform.localRotation = vfxRotation;
                    break;
            }
        }

        public override void Init(Vector3 position, Quaternion rotation, object additionalData)
        {
            base.Init(position, rotation, additionalData);
            AttachedObject = null;
        }

        public override void Release(bool shouldDestroy = false)
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.ObjectRemoved, OnObjectRemoved);
            HandlerPlugin?.OnVfxRelease(this);
            base.Release(shouldDestroy);
            if (shouldDestroy)
                return;
            AttachedObject = null;
            VfxData = null;
            CurrentLifeTime = 0;
            isDied = false;
            transform.localScale = Vector3.one;
            transform.rotation = Quaternion.identity;
        }

        private void OnObjectRemoved(object e)
        {
            // Reacts only to removal of its own target, and effects not flagged to stop keep
            // playing unparented from nothing.
            if (e != AttachedObject)
                return;
            if (VfxData.StopVisualizeWhenAttachObjectRemove)
            {
                transform.SetParent(null);
                StopVisualize();
            }
        }

        public void StopVisualize()
        {
            RemoveEffect();
        }
    }
}
