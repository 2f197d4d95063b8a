/*
 * Contracts for spell actions and spell phase hooks. An action gets one parameter object holding
 * cast info, spell, owner, projectile, targets and a damage-logic flag, and its Callback takes a
 * sequence of callback parameters, each naming owner, target, action type and projectile.
 * ISpellBehavior groups the hooks a spell exposes for the cast, channel, projectile collision and
 * trigger, reload and dash phases.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface ISpellAction
    {
        /// <summary>
        /// All inputs arrive in one parameter object, so adding an input means widening
        /// ISpellActionParameter rather than this signature.
        /// </summary>
        public void ExecuteAction(ISpellActionParameter parameter);
    }

    public interface ISpellActionCallbackParameters
    {
        /// <summary>
        /// Projectile is the only settable member here, so it can be filled in after owner, target
        /// and action type are fixed.
        /// </summary>
        ISpellProjectile Projectile { get; set; }
        IAttackableUnit Owner { get;}
        IAttackableUnit Target { get; }

        SpellActionType ActionType { get; }
    }

    public interface ISpellActionParameter
    {
        ICastInfo CastInfo { get; }

        ISpell Spell { get; }

        /// <summary>
        /// Unlike the rest of the context, Projectile and DaggerNftDame have setters and can change
        /// after the parameter is built.
        /// </summary>
        ISpellProjectile Projectile { get; set; }

        IAttackableUnit Owner { get; }

        /// <summary>
        /// A sequence rather than one unit, so a single action call can cover several targets.
        /// </summary>
        IEnumerable<IAttackableUnit> Targets { get; }

        bool UseNormalAttackDamageLogic { get; }

        CombatSystem.Content.DaggerNftDame DaggerNftDame { get; set; }

        /// <summary>
        /// Takes a sequence of results instead of one, so one callback call can report on every
        /// target.
        /// </summary>
        System.Action<IEnumerable<ISpellActionCallbackParameters>> Callback { get; }
    }

    public interface ISpellBehavior
    {
        #region Cast Phase

        void OnSpellPreCast();
        void OnSpellCast();
        void OnSpellPostCast();

        #endregion

        #region Cast Channel Phase

        void OnSpellPreChannel();
        void OnSpellChanneling();
        void OnSpellPostChanneling();

        #endregion  

        #region Launch projectile , bullet
        /// <summary>
        /// The collision hooks receive the Unity Collision, while the trigger hooks below get only
        /// the detector and the projectile.
        /// </summary>
        void OnSpellProjectileCollideHit(ICollisionDetector detector, Collision other, ISpellProjectile spellProjectile);
        void OnSpellProjectileCollideHitStay(ICollisionDetector hitObject, Collision other, ISpellProjectile projectile);
        void OnSpellProjectileCollideHitExit(ICollisionDetector hitObject, Collision other, ISpellProjectile projectile);

        void OnSpellProjectileTriggerHit(ICollisionDetector hitObject, ISpellProjectile projectile);
        void OnSpellProjectileTriggerHitStay(ICollisionDetector hitObject, ISpellProjectile projectile);
        void OnSpellProjectileTriggerHitExit(ICollisionDetector hitObject, ISpellProjectile projectile);

        void OnSpellProjectileReachedDestination(bool isInterrupted, ISpellProjectile projectile);
        void OnSpellProjectileMove(ISpellProjectile projectile);

        #endregion

        #region Reload
        void OnSpellReloading();


        void OnSpellAmmoLoaded();
        void OnSpellReloadDone();

        #endregion

        #region Dashing
        /// <summary>
        /// All three dash hooks share one IDashMetadata shape for the start, the ongoing dash and
        /// the stop.
        /// </summary>
        void OnSpellStartDashing(IDashMetadata dashMetadata);
        void OnSpellStopDashing(IDashMetadata dashMetadata);
        void OnSpellDashing(IDashMetadata dashMetadata);
        #endregion


        /// <summary>
        /// Sits outside the phase regions and takes no arguments.
        /// </summary>
        void LaunchProjectiles();

        
    }

}
