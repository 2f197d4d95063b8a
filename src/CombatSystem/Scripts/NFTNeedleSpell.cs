/*
 * Extends the knife spell with a max-stack projectile. The constructor loads projectile data 65
 * once. Execute consumes an overflowing stack as the baton spell does, and buffs apply only at max
 * stack. At max stack, OnSpellCast fires that projectile from the owner's position in place of the
 * normal cast. ApplyDamageEffect adds last-hit bonus data only to hits delivered by a projectile.
 */
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class NFTNeedleSpell : WeaponKnifeSpell
    {
        private IProjectileData projectileAddData;
        private bool            isUsingMaxStackHit;
        /// <summary>
        /// Content id of the projectile fired at max stack.
        /// </summary>
        private int             idProjectile = 65;

        public NFTNeedleSpell(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data,
            equipment)
        {
            projectileAddData = ContentManager.Instance.GetProjectileData(idProjectile);
        }

        public override void Execute()
        {
            // Fires when the count exceeds MaxStack; with MaxStack 3 it triggers at a count of 4
            // or more.
            if (HitStack.Data != null && HitStack.Count >= HitStack.Data.MaxStack + 1)
            {
                HitStack.HitMaxStack();
            }

            base.Execute();
        }

        public override IEnumerable<int> GetListEffectBuffByPhase(IEnumerable<int> buffIds, ISpell spell,
            ApplyEffectType applyEffectType)
        {
            if (!HitStack.IsMaxStack())
                return new List<int>();

            return HitBuffIds;
        }

        public override void OnSpellCast()
        {
            // Below max stack the normal cast runs and nothing else happens here.
            if (!HitStack.IsMaxStack())
            {
                base.OnSpellCast();
                return;
            }

            isUsingMaxStackHit = true;

            // At max stack the base cast is skipped and only the extra projectile is launched.
            CastHitStackMaxSpell();
        }

        private async void CastHitStackMaxSpell()
        {
            var position = Owner.Position;
            // The projectile spawns at the owner's current position and flies on its direction,
            // using the current castInfo.
            await CreateProjectileAsync(projectileAddData, SpellProjectileFlyType.OnDirection, position, castInfo, 0);
        }

        protected override void ApplyDamageEffect(ISpellActionParameter actionParameter,
            IEnumerable<int> followingBuffs = null)
        {
            // Melee hits have no projectile and keep base damage; only projectile hits get the
            // last-hit bonus data.
            if (actionParameter.Projectile != null)
            {
                var data = HitStack.GetLastHitData();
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
