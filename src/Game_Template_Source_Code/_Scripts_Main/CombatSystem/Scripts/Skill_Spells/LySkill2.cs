/*
 * Gives the owner a temporary shield of virtual HP and ends it when incoming damage uses it up or
 * a timer runs out. On cast it plays the configured VFX, adds virtual HP worth half the owner's
 * health, and starts a delay of timeArmor milliseconds. The TakeDamageEvent listener subtracts
 * each hit on the owner from the remaining shield. EndArmor is shared by both paths, and the
 * IsHaveArmor flag lets it clear the shield, start the cooldown and remove the VFX only once per
 * cast.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using Helper;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using System;
using CacheComponent;

namespace CombatSystem.Scripts
{
    public class LySkill2 : Spell
    {
        /// <summary>
        /// Shield HP still left. It is set on cast and reduced by hits, and it can go negative
        /// because hits keep subtracting after the shield ends; the next cast overwrites it.
        /// </summary>
        public int HpIncrease = 0;
        public bool IsHaveArmor = false;
        IGameObject vfx;
        List<int> vfxId = new List<int>();
        /// <summary>
        /// Shield duration in milliseconds. The start event converts it to seconds by multiplying
        /// by 0.001.
        /// </summary>
        public float timeArmor = 3000f;
        public LySkill2(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
            APIEventManager.Dispatcher.RegisterListener(EventID.TakeDamageEvent, OnTakeDamage);
            IsHaveArmor = false;
            HpIncrease = 0;
            timeArmor = 3000;
        }
        ~LySkill2()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.TakeDamageEvent, OnTakeDamage);
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            // Only the single "vfx_id" entry is kept, so the list holds exactly one id after
            // loading.
            int vfxid = Convert.ToInt32(GameHelper.GetDataValueByName("vfx_id", data.AdditionalDatas));
            vfxId.Clear();
            vfxId.Add(vfxid);
        }

        private void OnTakeDamage(object e)
        {
            var castInfomation = (IDamageInfo)e;
            if (castInfomation.TargetUnit != Owner) return;
            // Example: with a 400 shield, a hit of 150 physical plus 100 magic leaves 150. A later
            // hit of 200 leaves -50, so EndArmor ends the shield.
            HpIncrease -= (int)(castInfomation.MagicDamage + castInfomation.PhysicDamage);
            EndArmor();
        }
        public async Task<IGameObject> Playvfx(int vfxID, Vector3 position, Quaternion rotation, IGraphicObject from, IGraphicObject projectile, IGraphicObject target)
        {
            return await VfxManager.Instance.VisualizeAVfx(vfxID, position, rotation, from, projectile, target);
        }
        public async Task PlayvfxAsync(IEnumerable<int> vfxIDs, Vector3 position, Quaternion rotation, IGraphicObject from, IGraphicObject projectile, IGraphicObject target)
        {
            foreach (var vfxID in vfxIDs)
            {
                // Each call overwrites vfx, so only the object from the last id is kept for
                // removal in EndArmor.
                vfx = await Playvfx(vfxID, position, rotation, from, projectile, target);
            }
        }
        public override async void OnSpellCast()
        {
            base.OnSpellCast();
            // The VFX task is not awaited, so the shield starts without waiting for the effect to
            // appear.
            _ = PlayvfxAsync(vfxId, GetCastPosition(castInfo), Quaternion.identity, Owner, null, Owner);
            HpIncrease = (int)Owner.Stats.AddHpVirtualByPercent(0.5f);
            IsHaveArmor = true;
            APIEventManager.Dispatcher.PostEvent(EventID.OnBuffDuration, new BuffDurationParam(true, this, timeArmor * 0.001f));
            // If the shield already ended from damage, HpIncrease is 0 or less, so after the delay
            // no self-damage is applied and EndArmor returns without doing anything.
            await UniTask.Delay((int)(timeArmor), false, PlayerLoopTiming.Update);
            {
                var metadata = new DamageInfoMetadata();
                metadata.IsBlockedFromBodyShield = false;
                // Any shield left when time runs out is removed by dealing that amount as physical
                // damage to the owner, and the counter is then zeroed so EndArmor can finish.
                if (HpIncrease > 0)
                {
                    IDamageInfo castInfomation = new DamageInfo
                    {
                        FromUnit = Owner,
                        TargetUnit = Owner,
                        SpellSource = this,
                        PhysicDamage = HpIncrease,
                        MagicDamage = 0,
                        IsCrit = false,
                        IsMissed = false,
                        IsBlocked = false,
                        Metadata = metadata,
                    };
                    castInfomation.TargetUnit.TakeDamage(castInfomation);
                    HpIncrease = 0;
                }
                EndArmor();
            }

        }

        private void EndArmor()
        {
            // IsHaveArmor keeps the cooldown and end event from firing again when more hits arrive
            // or the timer ends after the shield is gone.
            if (HpIncrease <= 0 && IsHaveArmor == true)
            {
                IsHaveArmor = false;
                HpIncrease = 0;
                StartCooldown();
                APIEventManager.Dispatcher.PostEvent(EventID.OnBuffDuration, new BuffDurationParam(false, this, timeArmor));
                if (vfx != null)
                {
                    GameSpawnManager.Instance.RemoveObject(vfx);
                }
            }
        }

        protected override void FinishCast()
        {
            if (!CheckForDashing())
            {
                Owner.AnimationController?.ResetTriggerAnimation(AnimationStates.hit.ToString());
                Owner.PlayAnimation(SpellData.FinishCastAnimation, SpellData.FinishCastAnimationSpeed);
                SwitchState(SpellState.Unknown);
            }
            casted = false;
            // A reload starts only for spells that use ammo and have no ammo left.
            if (CalculatedMaxAmmo > 0 && CurrentAmmo == 0)
            {
                StartReload();
            }
            if (SpellData.AfterCastSoftLockRotationTime > 0)
            {
                Owner.ApplySoftLockRotation(Owner.Rotation.eulerAngles, SpellData.AfterCastSoftLockRotationTime);
            }
            if (SpellData.CastCancelMovement)
            {
                Owner.Status.LockMovement.RemoveModifier();
            }
            if (SpellData.CastLockRotation)
            {
                Owner.Status.LockRotation.RemoveModifier();
            }
        }

        public override void Interrupt()
        {
            base.Interrupt();
            // The shield flag is not cleared here. A later EndArmor call can still start the
            // cooldown again.
            StartCooldown();
            APIEventManager.Dispatcher.PostEvent(EventID.OnBuffDuration, new BuffDurationParam(false, this, timeArmor));
        }
    }
}
