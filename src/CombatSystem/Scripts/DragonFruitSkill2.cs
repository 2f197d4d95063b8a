/*
 * Plays a leap-and-slam sequence when the cast starts. The owner's graphic rises, an effect plays
 * at the cast position, and the graphic drops back to the ground. The head UI and all colliders
 * are off while airborne.
 */
using System.Collections.Generic;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class DragonFruitSkill2 : Spell
    {
        public DragonFruitSkill2(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        protected override void StartCast()
        {
            base.StartCast();
            // Puts the cast target on the owner's own position.
            castInfo.TargetPosition = Owner.Position;

            // Fly is async void and not awaited, so StartCast returns while the sequence keeps
            // running.
            Fly();
        }

        private async void Fly()
        {
            var graphicTrf = Owner.GraphicHolder;
            // x and z are fixed here; the tweens change only y. The whole sequence takes about
            // 3.92 seconds.
            var curPos = graphicTrf.position;

            await UniTask.Delay(1100);

            (Owner.HeadUI as CharacterHeadUI).gameObject.SetActive(false);
            Owner.ColliderController.SetAllColliderActive(false);
           
            await DOVirtual.Float(curPos.y, 6, 1.1f, v =>
            {
                curPos.y = v;
                graphicTrf.position = curPos;
            }).SetEase(Ease.OutCubic);

            await UniTask.Delay(750);

            // Re-read so the descent starts from wherever the rise finished.
            curPos = graphicTrf.position;

            PlayVfxs(new List<int> { 157 }, GetCastPosition(castInfo), Quaternion.identity, Owner, target: castInfo.Target);

            await UniTask.Delay(400);

            Owner.PlayAnimation("end_skill2");

           
            await DOVirtual.Float(curPos.y, 0, 0.57f, v =>
            {
                curPos.y = v;
                graphicTrf.position = curPos;
            }).SetEase(Ease.InCubic);

            (Owner.HeadUI as CharacterHeadUI).gameObject.SetActive(true);
            Owner.ColliderController.SetAllColliderActive(true);
        }
    }
}
