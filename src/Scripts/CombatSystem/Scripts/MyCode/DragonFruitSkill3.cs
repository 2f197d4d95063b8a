/*
 * Runs a leap attack as a fire-and-forget async sequence once the base cast starts. Head UI and
 * colliders go off, and the graphic rises to height 15. An effect then marks the target's ground
 * point, and the unit slides there as the graphic drops. UI and colliders come back at the end,
 * about 2.92 s in all (0.9 + 0.3 + 0.75 + 0.4 + 0.57).
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using DG.Tweening;
using Cysharp.Threading.Tasks;
using GAME;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class DragonFruitSkill3 : Spell
    {
        public DragonFruitSkill3(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }
        
        protected override void StartCast()
        {
            base.StartCast();
            // Not awaited, so StartCast returns at once while the leap runs on its own.
            Fly();
        }

        private async void Fly()
        {
            var graphicTrf = Owner.GraphicHolder;
            var curPos = graphicTrf.position;
        
            await UniTask.Delay(900);
            (Owner.HeadUI as CharacterHeadUI).gameObject.SetActive(false);
            Owner.ColliderController.SetAllColliderActive(false);
        
            await DOVirtual.Float(curPos.y, 15, 0.3f, v =>
            {
                curPos.y = v;
                graphicTrf.position = curPos;
            });

            await UniTask.Delay(750);
            // The landing spot is read only now, after the climb and hover, so a moving target is
            // followed until this point; y is fixed at 0.1.
            castInfo.TargetPosition = new Vector3(castInfo.Target.Position.x, 0.1f, castInfo.Target.Position.z);
            curPos = graphicTrf.position;

            PlayVfxs(new[] { 157 }, GetCastPosition(castInfo),
                Quaternion.identity, Owner, null, castInfo.Target);
            await UniTask.Delay(400);
        
            Owner.PlayAnimation("end_skill3");
            DOVirtual.Float(0, 1, 0.57f, v =>
            {
                // Each frame lerps from the current, already moved position, so the approach is
                // not linear in v, yet v = 1 lands exactly on the target.
                var target = Vector3.Lerp(Owner.Position, castInfo.TargetPosition, v);
                Owner.Position = target;
            }).SetEase(Ease.InCubic);
            await graphicTrf.DOLocalMoveY(0, 0.57f).SetEase(Ease.InCubic);
            (Owner.HeadUI as CharacterHeadUI).gameObject.SetActive(true);
            Owner.ColliderController.SetAllColliderActive(true);
        }
    }
}
