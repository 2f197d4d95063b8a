/*
 * On cast, fires a projectile from the owner's position through the normal attack spell given to
 * SetNormalSpell. The projectile data is looked up once in the constructor. Before firing, it
 * stores that spell's current total damage in its cast info so the projectile carries it. Every
 * other hook does nothing.
 */
using UnityEngine;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using CombatSystem.Content;

namespace CombatSystem.Scripts
{
    public class LySkill3SpellScript : ISpellScript, IUpdate, ISpellBehavior
    {
        /// <summary>
        /// Looked up once in the constructor. A null result makes every cast return without firing.
        /// </summary>
        private Core.IProjectileData projectileData;
        public Core.ISpell Spell { get; set; }

        /// <summary>
        /// Must be set through SetNormalSpell before a cast. OnSpellCast casts it to GamePlay.Spell
        /// and uses it without a null check.
        /// </summary>
        public Core.ISpell normalSpellAttack { get; set; }

        public LySkill3SpellScript(Core.ISpell spell, int projectileId)
        {
            this.Spell = spell;
            projectileData = CombatSystem.Content.ContentManager.Instance.GetProjectileData(projectileId);
        }

        public void SetNormalSpell(Core.ISpell spell)
        {
            this.normalSpellAttack = spell;
        }

        public void LaunchProjectiles()
        {
        }

        public void OnSpellAmmoLoaded()
        {
        }

        public async void OnSpellCast()
        {
            if(projectileData == null)
            {
                return;
            }

            // Only a GamePlay.Spell instance works here, because castInfo and
            // CreateProjectileAsync are read from that concrete type.
            var spell = normalSpellAttack as GamePlay.Spell;
            // Damage is refreshed at every cast, so buffs or stat changes since the last cast are
            // picked up.
            spell.castInfo.Damage = spell.GetSpellTotalDamage();

            var position = spell.Owner.Position;

            // The projectile flies along the normal spell's cast direction using its cast info.
            // The final 0 is the same slot RicochetSpellScript fills with RicochetTime + 1, so
            // here the count starts at zero.
            await spell.CreateProjectileAsync(projectileData, Core.SpellProjectileFlyType.OnDirection, position, spell.castInfo, 0);
        }

        public void OnSpellChanneling()
        {
        }

        public void OnSpellDashing(IDashMetadata dashMetadata)
        {
        }

        public void OnSpellPostCast()
        {
        }

        public void OnSpellPostChanneling()
        {
        }

        public void OnSpellPreCast()
        {
        }

        public void OnSpellPreChannel()
        {
        }

        public void OnSpellProjectileCollideHit(Core.ICollisionDetector detector, Collision other, Core.ISpellProjectile spellProjectile)
        {
            
        }

        public void OnSpellProjectileCollideHitExit(ICollisionDetector hitObject, Collision other, ISpellProjectile projectile)
        {
        }

        public void OnSpellProjectileCollideHitStay(ICollisionDetector hitObject, Collision other, ISpellProjectile projectile)
        {
        }

        public void OnSpellProjectileMove(ISpellProjectile projectile)
        {
        }

        public void OnSpellProjectileReachedDestination(bool isInterrupted, ISpellProjectile projectile)
        {
        }

        public void OnSpellProjectileTriggerHit(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
        }

        public void OnSpellProjectileTriggerHitExit(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
        }

        public void OnSpellProjectileTriggerHitStay(ICollisionDetector hitObject, ISpellProjectile projectile)
        {
        }

        public void OnSpellReloadDone()
        {
        }

        public void OnSpellReloading()
        {
        }

        public void OnSpellStartDashing(IDashMetadata dashMetadata)
        {
        }

        public void OnSpellStopDashing(IDashMetadata dashMetadata)
        {
        }

        public void OnUpdate(float deltaTime)
        {
        }
    }
}
