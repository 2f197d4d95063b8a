/*
 * Two-stage spell: it plays a first cast animation, then after a configured delay restarts the
 * cast with a second animation. The first FinishCast releases the movement and rotation locks,
 * marks the first stage done and relaunches StartCast, while the second FinishCast goes to the
 * base. ResetTimer returns the spell to the first stage and animation, and Interrupt cancels a
 * pending delay.
 */
using System;
using Cysharp.Threading.Tasks;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;
using System.Threading;
using Helper;


namespace CombatSystem.Scripts
{
    public class CackingSkill04 : Spell
    {
        bool isComplete;
        string firstCastAnim;
        string secondCastAnim;
        int timeDelayBetweenAnim;
        CancellationTokenSource cancleToken;
        public CackingSkill04(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }
        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            firstCastAnim = GameHelper.GetDataValueByName("first_anim", data.AdditionalDatas);
            secondCastAnim = GameHelper.GetDataValueByName("second_anim", data.AdditionalDatas);
            // This value is in milliseconds, because UniTask.Delay takes it directly.
            timeDelayBetweenAnim = Convert.ToInt32(GameHelper.GetDataValueByName("time_delay_between_anim", data.AdditionalDatas));
        }

        protected override void StartCast()
        {
            base.StartCast();
        }
        protected override async void FinishCast()
        {
            if (isComplete)
            {
                base.FinishCast();
            }
            else
            {
                // The base FinishCast is skipped on the first stage, so the locks the spell data
                // asked for are released here by hand.
                if (SpellData.CastCancelMovement)
                {
                    Owner.Status.LockMovement.RemoveModifier(true);
                }
                if (SpellData.CastLockRotation)
                {
                    Owner.Status.LockRotation.RemoveModifier(true);
                }
                isComplete = true;
                cancleToken = new CancellationTokenSource();
                await UniTask.Delay(timeDelayBetweenAnim, cancellationToken: cancleToken.Token);
                // Resetting active time, the indicator and the casted flag, then swapping the
                // animation, lets StartCast run the second stage as a fresh cast.
                CurrentActiveTime = 0f;
                ActivatedSpellIndicator = 0;
                SpellData.CastAnimation = secondCastAnim;
                casted = false;
                StartCast();
            }
        }
        public override void Interrupt()
        {
            base.Interrupt();
            // Cancelling the token stops a pending delay, so the second stage does not start after
            // an interrupt.
            if (cancleToken != null) cancleToken.Cancel();
        }
        protected override void ResetTimer()
        {
            base.ResetTimer();
            isComplete = false;
            SpellData.CastAnimation = firstCastAnim;
        }
    }
}
