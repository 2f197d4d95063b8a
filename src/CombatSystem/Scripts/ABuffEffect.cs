/*
 * Base for buff effects. It holds the source and target units, the effect data and the owning
 * buff, adds up elapsed time on each update, and keeps a stack count. Its lifecycle hooks are
 * empty virtuals for subclasses to override. Each instance listens for the hero-revived event from
 * construction until finalization, so a revived unit replaces the stored references. Helper
 * methods play visual and sound effects.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public abstract class ABuffEffect : IBuffEffect, IUpdate
    {
        public IAttackableUnit FromUnit { get; set; }
        public IAttackableUnit TargetUnit { get; set; }
        public IBuffEffectData BuffEffectData { get; set; }
        public float TimeEslapse { get; private set; }
        public int StackCount { get; private set; }
        public IBuff Buff { get; private set; }
        
        public ABuffEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData)
        {
            FromUnit = fromUnit;
            TargetUnit = targetUnit;
            BuffEffectData = buffEffectData;
            Buff = buff;
            APIEventManager.Dispatcher.RegisterListener(EventID.HeroRevived, OnHeroRevived);
        }

        ~ABuffEffect()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.HeroRevived, OnHeroRevived);
        }

        protected virtual void OnHeroRevived(object obj)
        {
            // When the source equals the target (a self-applied effect), both references move to
            // the revived unit; otherwise only the source is rebound. A payload that is not an
            // IAttackableUnit sets the rebound references to null.
            if (FromUnit == TargetUnit)
            {
                TargetUnit = obj as IAttackableUnit;
            }
            FromUnit = obj as IAttackableUnit;
        }

        public abstract BuffEffectType GetType();

        public virtual void OnUpdate(float deltaTime)
        {
            // Grows by each frame's delta; nothing in this class resets it.
            TimeEslapse += deltaTime;
        }

        public virtual void OnAdd()
        {

        }

        public virtual void OnTrigger()
        {
            
        }

        public virtual void OnTrigger(IBuffEffectEventTriggerInfo triggerData = null)
        {
            
        }

        public virtual void OnEnd()
        {
            
        }

        public virtual void OnSetStack()
        {

        }

        public void SetStackCount(int newStackCount)
        {
            // The count is stored before OnSetStack runs, so overrides read the new value.
            StackCount = newStackCount;
            OnSetStack();
        }

        public void PlayVfx(int vfxID, Vector3 position, Quaternion rotation, IGraphicObject from, IGraphicObject target = null)
        {
            VfxManager.Instance.VisualizeVfx(vfxID, position, rotation, from, null, target);
        }

        public void PlaySfx(int playSfxID, Vector3 position, IGameObject target = null)
        {
            // Looks up play data by this ID. With no entry, nothing plays. Otherwise its SfxID and
            // settings go to the sound manager, and the target is attached only when the data's
            // AttachToObject flag is set.
            var sfxPlayData = CombatSystem.Content.ContentManager.Instance.GetSfxPlayData(playSfxID);
            if (sfxPlayData == null) return;
        
            SfxManager.Instance.PlaySfx(sfxPlayData.SfxID, new CombatSystem.Content.SfxPlayParameters()
            {
                AttachGameObject = sfxPlayData.AttachToObject ? target : null,
                Position = position,
                Delay = sfxPlayData.Delay,
                Duration = sfxPlayData.Duration,
                Loop = sfxPlayData.Loop,
                Pitch = sfxPlayData.Pitch,
                Volume = sfxPlayData.Volume
            });
        }

        public void PlayVfxs(int[] vfxIDs, Vector3 position, Quaternion rotation, IGraphicObject from, IGraphicObject target = null)
        {
            for (var i = 0; i < vfxIDs.Length; i++)
            {
                PlayVfx(vfxIDs[i], position, rotation, from, target);
            }
        }
    }
}
