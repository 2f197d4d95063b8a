/*
 * Adds stacks over time for a buff effect: each update adds the elapsed time, and each full
 * interval raises the stack count by one until the cap is reached. A trigger can reset both
 * counters. All settings are read once from the effect data in the constructor.
 */
using CombatSystem.Core;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class StackBuffEffect : ABuffEffect
    {
        private int buffShouldStack;
        private float timeStackInterval;
        private int maxStack;
        private bool resetOnEvent;

        private float currentTime;
        private int currentStack;
        
        public StackBuffEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            // Cookie values arrive as floats, so the integer settings are truncated by the casts;
            // any nonzero fourth cookie turns on reset-on-trigger.
            buffShouldStack = (int)BuffEffectData.Cookie1;
            timeStackInterval = BuffEffectData.Cookie2;
            maxStack = (int)BuffEffectData.Cookie3;
            resetOnEvent = BuffEffectData.Cookie4 != 0;
        }

        public override BuffEffectType GetType()
        {
            return BuffEffectType.AddBuff;
        }

        public override void OnTrigger()
        {
            base.OnTrigger();
            if (resetOnEvent)
            {
                currentStack = 0;
                currentTime = 0;
                
                Debug.Log("Reset buff");
            }
        }

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);

            // Once the cap is reached, time stops building up; with a cap of zero or less, no
            // stack is ever added.
            if (currentStack >= maxStack)
            {
                return;
            }
            
            // Clamping to the interval makes the equality check exact: with interval 1 and steps
            // of 0.4, time goes 0.4, 0.8, then 1.0 (clamped from 1.2), a stack is added and time
            // restarts at 0, dropping the 0.2 left over.
            currentTime = Mathf.Min(currentTime + deltaTime, timeStackInterval);
            if (currentTime == timeStackInterval)
            {
                currentTime = 0;
                currentStack++;
                
                Debug.Log("stack a buff");
            }
        }
    }
}
