/*
 * Spin-and-shoot spell. OnSpellCast plays a start animation, switches to a loop, fires projectiles
 * repeatedly from the owner's body part, and then plays an end animation. The isShoot flag blocks
 * re-entry until FinishCast clears it. Each awaited delay uses a new CancellationTokenSource,
 * which Disable cancels. Active and Disable add and remove a CharacterDie listener.
 */
using System;
using Cysharp.Threading.Tasks;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using System.Threading.Tasks;
using Helper;
using DG.Tweening;
using UnityEngine;
using System.Threading;

namespace CombatSystem.Scripts
{
    public class BomeGranadeSkill2 : Spell
    {
        float timeRotate;
        float intervalShoot;
        bool isShoot;
        CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        public BomeGranadeSkill2(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }
        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            // Both values are stored in milliseconds and converted to seconds.
            timeRotate = Convert.ToInt32(GameHelper.GetDataValueByName("timeRotate", data.AdditionalDatas)) / 1000f;
            intervalShoot = Convert.ToInt32(GameHelper.GetDataValueByName("intervalShoot", data.AdditionalDatas)) / 1000f;
        }
        public override async void OnSpellCast()
        {
            if (isShoot) return;
            isShoot = true;
            Owner.PlayAnimation("skill_2_start");
            cancellationTokenSource = new CancellationTokenSource();
            await UniTask.Delay(200, cancellationToken: cancellationTokenSource.Token);
            Owner.PlayAnimation("skill_2_loop");
            // Moves the cast animation's cancel point to the spin time plus 0.3 seconds, so it
            // covers the shooting loop.
            SpellData.AnimationCastCancelPoint = timeRotate + 0.3f;
            casted = true;
            cancellationTokenSource = new CancellationTokenSource();
            await UniTask.Delay(200, cancellationToken: cancellationTokenSource.Token);
            // The number of shots is the spin time divided by the interval, truncated: 2 seconds
            // at 0.3 seconds per shot gives 6.
            int numberShoot = (int)(timeRotate / intervalShoot);
            PlayVfxs(CastingVfxIds, GetCastPosition(castInfo), Quaternion.identity, Owner, null, castInfo.Target);
            Transform t = Owner.BodyPartManager.GetBodyPart(CombatSystem.Core.ExternalBodyParts.Body.ToString()).transform;
            for (int i = 0; i < numberShoot; i++)
            {
                // Each shot re-reads the body part's up vector and position, so projectiles follow
                // the body's current orientation.
                castInfo.CastDirection = t.up;
                castInfo.TargetPosition = t.position;
                LaunchProjectiles();
                // A new token source replaces the previous one before each wait, so Disable
                // cancels only the wait in progress.
                cancellationTokenSource = new CancellationTokenSource();
                await UniTask.Delay((int)(intervalShoot * 1000), cancellationToken: cancellationTokenSource.Token);
            }
            Owner.PlayAnimation("skill_2_end");
        }
        public async Task<CombatSystem.Core.IGameObject> Playvfx(int vfxID, Vector3 position, Quaternion rotation, IGraphicObject from, IGraphicObject projectile, IGraphicObject target)
        {
            return await VfxManager.Instance.VisualizeAVfx(vfxID, position, rotation, from, projectile, target);
        }
        private void Rotate()
        {
            Vector3 vector3 = Owner.GraphicHolder.eulerAngles;
            vector3.y += 360;
            Owner.GraphicHolder.DORotate(vector3, timeRotate, RotateMode.LocalAxisAdd).SetEase(Ease.Linear);
        }
        protected override void FinishCast()
        {
            base.FinishCast();
            isShoot = false;
        }
        public override void Active()
        {
            base.Active();
            APIEventManager.Dispatcher.RegisterListener(EventID.CharacterDie, OnCharacterDie);
        }
        public override void Disable()
        {
            base.Disable();
            APIEventManager.Dispatcher.RemoveListener(EventID.CharacterDie, OnCharacterDie);
            if (cancellationTokenSource != null) cancellationTokenSource.Cancel();
        }
        void OnCharacterDie(object e)
        {
            IAttackableUnit die = ((ICharacterDieParameter)e).Victim;
        }
    }
}
