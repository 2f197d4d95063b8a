/*
 * Adds max-stack bonus damage to the knife spell. LoadAdditionalData reads a whole-number
 * percentage from the spell data. When the hit stack is full, ApplyDamageEffect consumes it and
 * attaches the last hit's damage increase and last-hit HP values to the damage parameters before
 * the base damage runs.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;

namespace CombatSystem.Scripts
{
    public class NFTDaggerSpell : WeaponKnifeSpell
    {
        private float dameIncrease;

        public NFTDaggerSpell(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data,
            equipment)
        {
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            // The stored value is a whole-number percentage turned into a fraction, so 25 becomes
            // 0.25.
            dameIncrease = Convert.ToInt32(GameHelper.GetDataValueByName("percentDamageAdd", data.AdditionalDatas)) *
                           0.01f;
        }

        protected override void ApplyDamageEffect(ISpellActionParameter actionParameter,
            IEnumerable<int> followingBuffs = null)
        {
            if (HitStack.IsMaxStack())
            {
                // The max stack is consumed before the last-hit data is read.
                HitStack.HitMaxStack();
                var data = HitStack.GetLastHitData();
                // Without last-hit data the damage goes through the base path unchanged.
                if (data != null)
                {
                    actionParameter.DaggerNftDame = new DaggerNftDame
                    {
                        IsDaggerNft           = true,
                        percentIncreaseDamage = data.damageIncrease,
                        hpCatch               = data.percentLastHit
                    };
                }
            }

            base.ApplyDamageEffect(actionParameter, followingBuffs);
        }
    }
}
