/*
 * Runs a timed self-buff skill that, while its buff lasts, attaches a script to the owner's normal
 * attack and swaps that attack's hit effect, then restores both and starts the cooldown once the
 * buff's elapsed time reaches its duration. Casting stores the buff's debuff-adjusted duration in
 * curDuration and hides HitStack, and post-cast wires the script in. A CharacterDie listener,
 * added on construction and Active and removed on Disable and finalization, passes 1f to the owned
 * buff's UpdateDuration whenever another unit dies, until curDuration reaches maxDuration. GetBuff
 * finds that owned buff from the spell's first cast buff id.
 */
using System;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
namespace CombatSystem.Scripts
{
    public class LySkill3 : Spell
    {
        /// <summary>
        /// Last known buff duration; it is compared against maxDuration to stop death-based
        /// extensions.
        /// </summary>
        public float curDuration;
        public float maxDuration;
        public Buff curBuff;
        private int idProjectile;
        private ISpellScript lySkill3SpellScript;
        private int normalImpactVfx;
        private int buffImpactVfx;

        public LySkill3(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
            Owner = owner;
            APIEventManager.Dispatcher.RegisterListener(EventID.CharacterDie, OnCharacterDie);
            var buffs = Owner.CharacterBuff.Buffs;
            if (buffs.Count > 0)
            {
                // Takes whichever buff is first on the owner at construction; if the owner has
                // none, OnUpdate later adopts the one GetBuff finds.
                curBuff = (Buff)buffs[0];
            }
            maxDuration = 18f;
            idProjectile = 65;
            lySkill3SpellScript = new LySkill3SpellScript(this, idProjectile);
        }

        ~LySkill3()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.CharacterDie, OnCharacterDie);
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
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            // Both ids come from named extra values in the spell data: normalImpactVfx is restored
            // on expiry, and buffImpactVfx is shown while the buff lasts.
            normalImpactVfx = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("impact_vfx_normal_id", data.AdditionalDatas));
            buffImpactVfx = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("impact_vfx_buff_id", data.AdditionalDatas));
        }

        public override void OnSpellCast()
        {
            if (curBuff != null)
            {
                var percentageDecreaseDebuff = Owner.Stats.GetAdditionalStat(AdditionalStatDefinitions.decrease_debuff_time).Total;
                // The owner's decrease_debuff_time total is passed to the buff data's own
                // adjustment, so curDuration starts from the adjusted duration rather than the raw
                // one.
                var curBuffDuration = curBuff.BuffData.GetBuffTimeUnderDebuffTime(percentageDecreaseDebuff);
                curDuration = curBuffDuration;
            }
            // HitStack stays hidden for the buff window and is reactivated in OnUpdate on expiry.
            HitStack.SetActive(false);
            base.OnSpellCast();
        }

        public override void OnSpellPostCast()
        {
            base.OnSpellPostCast();
            (lySkill3SpellScript as LySkill3SpellScript).SetNormalSpell(Owner.NormalAttackSpell);
            Owner.NormalAttackSpell.AddScript(lySkill3SpellScript);
            Owner.NormalAttackSpell.HitVfxIds.Clear();
            Owner.NormalAttackSpell.HitVfxIds.Add(buffImpactVfx);
        }

        private void OnCharacterDie(object e)
        {
            // Deaths only count while the spell is in Unknown, the state FinishCast switches to;
            // once curDuration reaches maxDuration (18), later deaths are ignored.
            if (this.State != SpellState.Unknown || curDuration >= maxDuration)
                return;
            if (curBuff == null)
            {
                return;
            }
            // An explicit cast throws if e is some other type, while a null e stays null and
            // returns below.
            ICharacterDieParameter model = (ICharacterDieParameter)e;
            if (model == null)
                return;
            if (model.Victim == null)
                return;
            if (Owner == null)
                return;
            // Only deaths of units other than the owner extend the buff.
            if (model.Victim != Owner)
            {
                if (Owner.CharacterBuff != null)
                {
                    var buffInList = GetBuff();
                    if (buffInList != null)
                    {
                        buffInList.UpdateDuration(1f);

                        // curDuration is re-read after the update so the next cap check in this
                        // method sees the new value.
                        curDuration = (buffInList as Buff).Duration;
                    }
                }

            }
        }

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            if (curBuff != null)
            {
                // Expiry is detected by comparing elapsed time with duration on each update.
                if (curBuff.TimeElapsed >= curBuff.Duration)
                {
                    StartCooldown();
                    Owner.NormalAttackSpell.RemoveScript(lySkill3SpellScript);
                    Owner.NormalAttackSpell.HitVfxIds.Clear();
                    Owner.NormalAttackSpell.HitVfxIds.Add(normalImpactVfx);
                    HitStack.SetActive(true);
                }
            }
            else
            {
                // Until a buff is tracked, GetBuff is polled on each update; the first buff it
                // finds gets 1f passed to UpdateDuration and becomes curBuff.
                var buffInList = GetBuff();
                if (buffInList != null)
                {
                    buffInList.UpdateDuration(1f);

                    curBuff = buffInList as Buff;
                }
            }
        }

        private IBuff GetBuff()
        {
            var result = CastBuffIds;
            if (result.Count > 0)
            {
                // Only the first cast buff id is used.
                var buffAddData = ContentManager.Instance.GetSpellBuffAddData(result.FirstOrDefault());
                if (buffAddData == null)
                    return null;

                // Target-type add data yields null, since only the owner's buffs are searched
                // below.
                if (buffAddData.BuffAddType == SpellBuffAddType.Target)
                    return null;

                var buffData = ContentManager.Instance.GetBuffData(buffAddData.BuffID);
                if (buffData == null)
                    return null;
                // Buff data with no effects yields null.
                if (buffData.EffectsID.Count() <= 0)
                    return null;
                var buffs = Owner.CharacterBuff.Buffs;
                IBuff buffInList = null;
                if (buffs.Count > 0)
                {
                    // The first owned buff with a matching id wins.
                    foreach (var buff in buffs)
                    {
                        if (buff.GetBuffID() == buffAddData.BuffID)
                        {
                            buffInList = buff;
                            break;
                        }
                    }
                }
                return buffInList;
            }
            return null;
        }

        protected override void FinishCast()
        {
            // While dashing, the finish animation and the switch to Unknown are skipped, so
            // OnCharacterDie keeps ignoring deaths.
            if (!CheckForDashing())
            {
                this.Owner.AnimationController?.ResetTriggerAnimation(CombatSystem.Core.AnimationStates.hit.ToString());
                this.Owner.PlayAnimation(this.SpellData.FinishCastAnimation, this.SpellData.FinishCastAnimationSpeed);
                this.SwitchState(CombatSystem.Core.SpellState.Unknown);
            }
            this.casted = false;
            // Reloading starts only for ammo-limited spells that are now empty.
            if (this.CalculatedMaxAmmo > 0 && this.CurrentAmmo == 0)
                this.StartReload();
            if ((double)this.SpellData.AfterCastSoftLockRotationTime > 0.0)
                this.Owner.ApplySoftLockRotation(this.Owner.Rotation.eulerAngles, this.SpellData.AfterCastSoftLockRotationTime);
            // Movement and rotation locks are released only when the matching SpellData flags are
            // set.
            if (this.SpellData.CastCancelMovement)
                this.Owner.Status.LockMovement.RemoveModifier(true);
            if (!this.SpellData.CastLockRotation)
                return;
            this.Owner.Status.LockRotation.RemoveModifier(true);
        }
    }
}
