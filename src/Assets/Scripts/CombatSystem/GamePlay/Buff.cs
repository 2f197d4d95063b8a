/*
 * Models one status effect on a target unit, built from IBuffData. The constructor sets the
 * duration, builds the add, trigger and end conditions and the effects, records the first stack,
 * and then tries Add. After that, events routed through ProcessEvent go to Trigger, which needs
 * the cooldown, a matching TriggerType and TriggerCondition, and sets IsActive. End can then call
 * ForceEnd. OnUpdate advances the cooldown while the buff is inactive, and advances ticks,
 * duration and effects while it is active. Stack changes, adds and losses are announced to other
 * buffs on the same target by the CheckExist scans, which trigger or end buffs whose cookies name
 * this buff's ID or BuffType.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.Scripts;
using Helper.Math;

namespace CombatSystem.GamePlay
{
    [System.Serializable]
    public class Buff : IBuff, IUpdate
    {
        /// <summary>
        /// Holds handlers spawned by Trigger for each stack source; StopVfx removes them from
        /// GameSpawnManager and empties the list.
        /// </summary>
        private readonly List<IVfxHandler> vfxHandlers = new List<IVfxHandler>();
        private ISpell ownSpell;

        public IBuffData BuffData { get; private set; }
        public IGroupStackBuff GroupStackBuff { get; private set; }
        public IGroupCooldownBuff GroupCooldownBuff { get; private set; }
        /// <summary>
        /// Maps each source unit to the stacks it contributed, while StackCount holds the total.
        /// SettingFirstStack uses Dictionary.Add, so the source must not already be a key, or it
        /// throws ArgumentException.
        /// </summary>
        public Dictionary<IAttackableUnit, int> StackSource { get; protected set; }
        public IAttackableUnit TargetUnit { get; set; }

        public IBuffCondition AddCondition { get; private set; }
        public IBuffCondition TriggerCondition { get; private set; }
        public IBuffCondition EndCondition { get; private set; }

        public List<IBuffEffect> BuffEffects { get; private set; }

        [field: SerializeField] public string Name { get; set; }
        [field: SerializeField] public float CurrentTickTime { get; private set; }
        [field: SerializeField] public float CurrentCooldownTime { get; private set; }
        [field: SerializeField] public float Duration { get; private set; }
        [field: SerializeField] public float TimeElapsed { get; private set; }

        [field: SerializeField] public int StackCount { get; protected set; }

        [field: SerializeField] public bool IsActive { get; protected set; }
        [field: SerializeField] public bool IsAdded { get; protected set; }

        /// <summary>
        /// A buff whose Add failed (condition or chance) is already ended right after construction,
        /// because neither flag was set.
        /// </summary>
        public bool IsEnded
        {
            get
            {
                return !IsAdded && !IsActive;
            }
        }

        [field: SerializeField] public bool IsEventBuff { get; protected set; }

        /// <summary>
        /// Receives (TimeElapsed, Duration) on each active update of a finite buff. ResetData
        /// removes all listeners, so subscribers must attach again after a re-add.
        /// </summary>
        public UnityEvent<float, float> OnBuffProgress { get; set; } = new UnityEvent<float, float>();

        /// <summary>
        /// Order matters. TargetUnit and BuffData must be set before InitDuration reads the
        /// target's stats, and BuffEffects must exist before SettingFirstStack pushes the stack
        /// count to them. GroupStackBuff is still null here because only InitializeGroup sets it,
        /// so the first stack is not counted in a group.
        /// </summary>
        public Buff(IBuffData buffData, IAttackableUnit fromUnit, IAttackableUnit targetUnit, ISpell ownSpell, bool isEventBuff = false, float? overrideDuration = null)
        {
            IsEventBuff = isEventBuff;
            Name = buffData.Name;
            this.ownSpell = ownSpell;
            BuffData = buffData;
            StackSource = new Dictionary<IAttackableUnit, int>();
            TargetUnit = targetUnit;
            TimeElapsed = 0;
            CurrentCooldownTime = 0;
            StackCount = 0;

            InitDuration(overrideDuration);
            CreateCondition(buffData, fromUnit, targetUnit);
            CreateBuffEffect(fromUnit);
            SettingFirstStack(fromUnit);
            Add();
            this.ownSpell = ownSpell;
        }

        public void Add()
        {
            // Both the condition and the MathHelper.Chance roll on BuffAddPercentage must pass.
            // Otherwise IsAdded stays false and no effect or event fires.
            if (AddCondition.IsSatisfy() && MathHelper.Chance(BuffData.BuffAddPercentage))
            {
                IsAdded = true;
                for (int i = 0; i < BuffEffects.Count; i++)
                {
                    BuffEffects[i].OnAdd();
                }

                // Lets a buff whose TriggerType is Immediately activate at once, and end in the
                // same call if its EndType also matches.
                ProcessEvent(BuffEventType.Immediately);

                CheckExistBuffTypeWhenAdded();
            }
        }

        /// <summary>
        /// Because this is async void, callers cannot await it. IsActive and every effect's
        /// OnTrigger run synchronously before the first await, and the VFX spawns finish later.
        /// </summary>
        public async void Trigger(BuffEventType buffEventType, IBuffEffectEventTriggerInfo triggerData)
        {
            var buffCooldownCheck = false;

            if (GroupCooldownBuff != null)
            {
                buffCooldownCheck = GroupCooldownBuff.IsAlreadyCooldown();
            }
            else
            {
                // Without a group, CurrentCooldownTime starts at 0, so a buff with Cooldown 0
                // passes at once. With Cooldown 500 and deltaTime 0.1, it needs five inactive
                // updates, since each adds 100.
                buffCooldownCheck = CurrentCooldownTime >= BuffData.Cooldown;
            }

            if (buffCooldownCheck)
                if (buffEventType == this.BuffData.TriggerType)
                    if (TriggerCondition.IsSatisfy())
                    {
                        IsActive = true;
                        for (int i = 0; i < BuffEffects.Count; i++)
                        {
                            BuffEffects[i].OnTrigger(triggerData);
                        }

                        // Spawns one VFX per source unit at the target's pose. When BuffTime is
                        // positive it passes -1 as the lifetime override, and null otherwise.
                        foreach (var item in StackSource)
                        {
                            if (BuffData.VfxTriggered > 0)
                            {
                                var vfxHandler = await PlayVfx(BuffData.VfxTriggered, TargetUnit.Position, TargetUnit.Rotation, item.Key, TargetUnit, BuffData.BuffTime > 0 ? -1 : null);
                                Debug.Log($"Create Vfx: {vfxHandler.GameID}");
                                vfxHandlers.Add(vfxHandler);
                            }
                        }
                    }
        }

        /// <summary>
        /// Same gate and sequence as the overload above, but effects receive OnTrigger with no
        /// event info.
        /// </summary>
        public async void Trigger(BuffEventType buffEventType)
        {
            var buffCooldownCheck = false;

            if (GroupCooldownBuff != null)
            {
                buffCooldownCheck = GroupCooldownBuff.IsAlreadyCooldown();
            }
            else
            {
                buffCooldownCheck = CurrentCooldownTime >= BuffData.Cooldown;
            }

            if (buffCooldownCheck)
                if (buffEventType == this.BuffData.TriggerType)
                    if (TriggerCondition.IsSatisfy())
                    {
                        IsActive = true;

                        for (int i = 0; i < BuffEffects.Count; i++)
                        {
                            BuffEffects[i].OnTrigger();
                        }

                        // Copies the keys first, so the loop does not enumerate the live
                        // dictionary across awaits; a change to StackSource during enumeration
                        // would throw InvalidOperationException.
                        var listKeys = StackSource.Keys.ToList();
                        foreach (var item in listKeys)
                        {
                            if (BuffData.VfxTriggered > 0)
                            {
                                var vfxHandler = await PlayVfx(BuffData.VfxTriggered, TargetUnit.Position, TargetUnit.Rotation, item, TargetUnit, BuffData.BuffTime > 0 ? -1 : null);
                                vfxHandlers.Add(vfxHandler);
                            }
                        }
                    }
        }

        /// <summary>
        /// Acts only on an active buff whose EndType matches the event and whose EndCondition
        /// holds. An added but never-triggered buff cannot be ended here.
        /// </summary>
        public void End(BuffEventType buffEventType)
        {
            if (IsActive)
                if (buffEventType == this.BuffData.EndType)
                    if (EndCondition.IsSatisfy())
                    {
                        ForceEnd();
                        return;
                    }
        }

        /// <summary>
        /// Once a group cooldown is set, the cooldown checks ask the group, and HandleCooldownTime
        /// stops advancing this buff's own timer.
        /// </summary>
        public void InitializeGroup(IGroupStackBuff groupStackBuff, IGroupCooldownBuff groupCooldownBuff)
        {
            GroupStackBuff = groupStackBuff;
            GroupCooldownBuff = groupCooldownBuff;
        }

        /// <summary>
        /// Trigger runs before End, so one event can both activate and end a buff whose trigger and
        /// end types match it. Trigger's synchronous part has already set IsActive when End checks
        /// it.
        /// </summary>
        public void ProcessEvent(BuffEventType buffEventType, IBuffEffectEventTriggerInfo triggerData)
        {
            Trigger(buffEventType, triggerData);
            End(buffEventType);
        }

        public void ProcessEvent(BuffEventType buffEventType)
        {
            Trigger(buffEventType);
            End(buffEventType);
        }

        /// <summary>
        /// Adds one to the current total. In the constructor, or after ResetData zeroed it, that
        /// gives 1. On a ReAdd while stacks remain, it raises the existing count.
        /// </summary>
        private void SettingFirstStack(IAttackableUnit fromUnit)
        {
            StackSource.Add(fromUnit, 1);
            SetEffectsStack(StackCount + 1);
            GroupStackBuff?.IncreaseGroupsStack();
            CheckExistBuffStackWhenAdded();
            CheckExistBuffsWhenAdded();
        }

        private void CreateCondition(IBuffData buffData, IAttackableUnit fromUnit, IAttackableUnit targetUnit)
        {
            // Each condition is built from the data entry ContentManager returns for the
            // corresponding ID in buffData.
            AddCondition = BuffConditionCreator.CreateBuffCondition(fromUnit, targetUnit, targetUnit, fromUnit, ContentManager.Instance.GetBuffConditionData(buffData.AddCondition));
            TriggerCondition = BuffConditionCreator.CreateBuffCondition(fromUnit, targetUnit, targetUnit, fromUnit, ContentManager.Instance.GetBuffConditionData(buffData.TriggerCondition));
            EndCondition = BuffConditionCreator.CreateBuffCondition(fromUnit, targetUnit, targetUnit, fromUnit, ContentManager.Instance.GetBuffConditionData(buffData.EndCondition));
        }

        /// <summary>
        /// An override wins even when it is zero or negative, which makes the buff infinite, since
        /// IsInfinitive tests Duration &lt;= 0. Otherwise the duration comes from BuffData adjusted
        /// by the target's decrease_debuff_time stat total.
        /// </summary>
        public void InitDuration(float? overrideDuration = null)
        {
            if (overrideDuration != null)
            {
                Duration = (float)overrideDuration;
                return;
            }

            float decreaseDebuffTime = TargetUnit.Stats.GetAdditionalStat(AdditionalStatDefinitions.decrease_debuff_time).Total;
            float buffTimeUnderDebuffTime = BuffData.GetBuffTimeUnderDebuffTime(decreaseDebuffTime);
            Duration = buffTimeUnderDebuffTime;
        }

        /// <summary>
        /// A negative timeAdd shortens the buff. If Duration drops to zero or below, the buff
        /// becomes infinite rather than ending.
        /// </summary>
        public void UpdateDuration(float timeAdd)
        {
            Duration += timeAdd;
        }

        /// <summary>
        /// Reuses this instance for a new application. Conditions and effects keep the units they
        /// were built with; only the target, the duration, a new stack and the Add attempt are
        /// renewed.
        /// </summary>
        public void ReAdd(IAttackableUnit fromUnit, IAttackableUnit targetUnit, float? overrideDuration = null)
        {
            TargetUnit = targetUnit;
            InitDuration(overrideDuration);
            SettingFirstStack(fromUnit);
            Add();
        }

        /// <summary>
        /// Builds one effect per ID in EffectsID, in array order, each given this buff as its
        /// owner.
        /// </summary>
        private void CreateBuffEffect(IAttackableUnit FromUnit)
        {
            BuffEffects = new List<IBuffEffect>();
            int[] EffectID = BuffData.EffectsID;
            for (int i = 0; i < EffectID.Length; i++)
            {
                IBuffEffectData buffEffectData = ContentManager.Instance.GetBuffEffectData(EffectID[i]);
                IBuffEffect buff = BuffEffectCreator.CreateBuffEffect(this, FromUnit, TargetUnit, buffEffectData);
                BuffEffects.Add(buff);
            }
        }

        /// <summary>
        /// The cooldown advances first. If HandleDuration ends the buff, HandleEffectsUpdate still
        /// runs this frame, because the active branch was already chosen.
        /// </summary>
        public void OnUpdate(float deltaTime)
        {
            HandleCooldownTime(deltaTime);

            if (IsActive)
            {
                HandleTick(deltaTime);
                HandleDuration(deltaTime);
                HandleEffectsUpdate(deltaTime);
            }
        }

        /// <summary>
        /// TimeElapsed is compared before it grows, so the buff ends on the update after it reaches
        /// Duration. With Duration 1 and deltaTime 0.5, the third update sees 1.0 and calls
        /// ForceEnd.
        /// </summary>
        private void HandleDuration(float deltaTime)
        {
            if (IsInfinitive()) return;

            OnBuffProgress?.Invoke(TimeElapsed, Duration);
            if (TimeElapsed >= Duration)
            {
                ForceEnd();
                return;
            }
            else
            {
                TimeElapsed += deltaTime;
            }
        }

        private void HandleEffectsUpdate(float deltaTime)
        {
            foreach (var effect in BuffEffects)
            {
                effect.OnUpdate(deltaTime);
            }
        }

        /// <summary>
        /// Accumulates deltaTime times 1000 and fires all effects at most once per update, carrying
        /// the remainder. With BuffTickTime 300 and deltaTime 0.25, the values run 250, 500 (fires,
        /// leaving 200), then 450 (fires, leaving 150).
        /// </summary>
        private void HandleTick(float deltaTime)
        {
            if (BuffData.BuffTickTime > 0)
            {
                CurrentTickTime += (deltaTime * 1000);
                if (CurrentTickTime >= BuffData.BuffTickTime)
                {
                    // Kích hoạt các hiệu ứng buff
                    for (int i = 0; i < BuffEffects.Count; i++)
                    {
                        BuffEffects[i].OnTrigger();
                    }
                    CurrentTickTime -= BuffData.BuffTickTime; // Giảm thời gian tick sau mỗi lần kích hoạt
                }
            }
        }

        /// <summary>
        /// Advances only while the buff is inactive, has no group cooldown and has a positive
        /// Cooldown. The units are deltaTime times 1000, matching the scale of BuffData.Cooldown;
        /// ForceEnd sets it back to 0.
        /// </summary>
        private void HandleCooldownTime(float deltaTime)
        {
            if (!IsActive && GroupCooldownBuff == null && BuffData.Cooldown > 0)
            {
                CurrentCooldownTime += (deltaTime * 1000);
            }
        }

        /// <summary>
        /// Effects end, and other buffs are told of the loss while this buff's data and stacks are
        /// still intact. Then cooldowns restart and ResetData clears the rest.
        /// </summary>
        public void ForceEnd()
        {
            // An added buff that never triggered returns here and stays added.
            if (!IsActive) return;

            for (int i = 0; i < BuffEffects.Count; i++)
            {
                BuffEffects[i].OnEnd();
            }
            CheckExistBuffWhenLostBuff();
            CheckExistBuffWhenLostBuffType();
            StopVfx();
            IsActive = false;
            GroupCooldownBuff?.Restart();
            CurrentCooldownTime = 0;

            ResetData();
        }

        private void ResetData()
        {
            IsActive = false;
            IsAdded = false;
            // Reads StackCount before SetEffectsStack zeroes it, so the group loses exactly this
            // buff's stacks.
            GroupStackBuff?.DecreaseGroupStack(StackCount);
            StackSource.Clear();
            SetEffectsStack(0);
            ResetTimeElapsed();
            StopVfx();
            OnBuffProgress.RemoveAllListeners();
        }

        private void StopVfx()
        {
            foreach (var handler in vfxHandlers)
            {
                GameSpawnManager.Instance.RemoveObject(handler, true);
            }
            vfxHandlers.Clear();
        }

        public int GetBuffID()
        {
            return BuffData.ID;
        }

        /// <summary>
        /// Any Duration of zero or below counts as having no time limit, so HandleDuration never
        /// ends the buff.
        /// </summary>
        public bool IsInfinitive()
        {
            return Duration <= 0f;
        }

        public void ResetTimeElapsed()
        {
            TimeElapsed = 0;
        }

        /// <summary>
        /// Discards the success flag from IncrementStackCount.
        /// </summary>
        public void TryAddStack(IAttackableUnit fromUnit)
        {
            IncrementStackCount(fromUnit);
        }

        /// <summary>
        /// Sets the total and pushes it to every effect. Unlike SetStacks, it does not
        /// bounds-check.
        /// </summary>
        public void SetEffectsStack(int stackCount)
        {
            StackCount = stackCount;
            SetEffectsStack();
        }

        private void SetEffectsStack()
        {
            foreach (var item in BuffEffects)
            {
                item.SetStackCount(StackCount);
            }

            Debug.Log($"Set Buff Effect Stack = {StackCount}");
        }

        /// <summary>
        /// Lowers only the total and the group by one. The per-source counts in StackSource are
        /// unchanged, and at 0 it returns false without any change.
        /// </summary>
        public bool DecrementStackCount()
        {
            if (StackCount < 1)
                return false;

            SetEffectsStack(StackCount - 1);
            GroupStackBuff?.DecreaseGroupStack(1);
            return true;
        }

        /// <summary>
        /// Checks in order: the group cap, then the total cap, then the new-source rule, then the
        /// same-source rule. When the total already equals StackLevelMaxDiffSource, it only
        /// refreshes TimeElapsed and reports failure, whatever the source.
        /// </summary>
        public bool IncrementStackCount(IAttackableUnit fromUnit)
        {
            if (GroupStackBuff != null && GroupStackBuff.IsMaxStack())
            {
                Debug.Log("Group buff is max stack");
                return false;
            }
            if (StackCount == BuffData.StackLevelMaxDiffSource)
            {
                ResetTimeElapsed();
                return false;
            };

            // TH stackable khác nguồn
            if (BuffData.StackTypeDiffSource == BuffStackType.Stackable && !StackSource.ContainsKey(fromUnit))
            {
                // Equality already returned above, so the else branch is reached only when
                // StackCount is above the max.
                if (StackCount < BuffData.StackLevelMaxDiffSource)
                {
                    ResetTimeElapsed();
                    StackSource.Add(fromUnit, 1);
                    SetEffectsStack(StackCount + 1);
                    GroupStackBuff?.IncreaseGroupsStack();
                    CheckExistBuffStackWhenAdded();
                    return true;
                }
                else
                {
                    Debug.LogWarning("Increase Stack Failed: max stack");
                    return false;
                }
            }

            // TH stackable cùng nguồn
            if (BuffData.StackTypeSameSource == BuffStackType.Stackable && StackSource.ContainsKey(fromUnit))
            {
                // Refreshes the timer even when this source is capped. With
                // StackLevelMaxSameSource 3 and the source already at 3, the timer resets and the
                // method returns false.
                ResetTimeElapsed();
                var levelStack = StackSource[fromUnit];

                if (levelStack < BuffData.StackLevelMaxSameSource)
                {
                    StackSource[fromUnit] = levelStack + 1;
                    SetEffectsStack(StackCount + 1);
                    GroupStackBuff?.IncreaseGroupsStack();
                    CheckExistBuffStackWhenAdded();
                    return true;
                }
            }

            // Reached when neither stacking rule applies to this source, for example a new source
            // when StackTypeDiffSource is not Stackable. No timer refresh happens.
            return false;
        }

        /// <summary>
        /// Matches on BuffType against only the first cookie, so each matching buff needs at least
        /// one cookie. This scan has no IsAdded or IsActive filter, though End still requires
        /// IsActive.
        /// </summary>
        private void CheckExistBuffTypeWhenAdded()
        {
            if (TargetUnit.CharacterBuff.Buffs.Count == 0) return;

            List<IBuff> buffs = TargetUnit.CharacterBuff.Buffs;

            for (int i = 0; i < buffs.Count; i++)
            {
                IBuff buff = buffs[i];
                if (buff.BuffData.TriggerType == BuffEventType.BuffTypeAdd)
                {
                    if (buff.BuffData.TriggerCookies[0] == this.BuffData.BuffType)
                    {
                        buff.Trigger(BuffEventType.BuffTypeAdd);
                    }
                }
            }

            for (int i = 0; i < buffs.Count; i++)
            {
                IBuff buff = buffs[i];
                if (buff.BuffData.EndType == BuffEventType.BuffTypeAdd)
                {
                    if (buff.BuffData.EndCookies[0] == this.BuffData.BuffType)
                    {
                        buff.End(BuffEventType.BuffTypeAdd);
                    }
                }
            }
        }

        /// <summary>
        /// Notifies added buffs waiting for this buff's ID among their trigger cookies, then ends
        /// active buffs listing it among their end cookies.
        /// </summary>
        private void CheckExistBuffsWhenAdded()
        {
            if (TargetUnit.CharacterBuff.Buffs.Count == 0) return;

            List<IBuff> buffs = TargetUnit.CharacterBuff.Buffs;

            for (int i = 0; i < buffs.Count; i++)
            {
                IBuff buff = buffs[i];
                if (buff.IsAdded)
                    if (buff.BuffData.TriggerType == BuffEventType.BuffAdded)
                    {
                        if (buff.BuffData.TriggerCookies.Contains(this.BuffData.ID))
                        {
                            buff.Trigger(BuffEventType.BuffAdded);
                        }
                    }
            }

            for (int i = 0; i < buffs.Count; i++)
            {
                IBuff buff = buffs[i];
                if (buff.IsActive)
                    if (buff.BuffData.EndType == BuffEventType.BuffAdded)
                    {
                        if (buff.BuffData.EndCookies.Contains(this.BuffData.ID))
                        {
                            buff.End(BuffEventType.BuffAdded);
                        }
                    }
            }
        }

        /// <summary>
        /// Cookie 0 is the buff ID and cookie 1 is the required stack count. The match is exact:
        /// cookies {ID, 3} fire on reaching the third stack, not the fourth.
        /// </summary>
        private void CheckExistBuffStackWhenAdded()
        {
            if (TargetUnit.CharacterBuff.Buffs.Count == 0) return;

            List<IBuff> buffs = TargetUnit.CharacterBuff.Buffs;

            for (int i = 0; i < buffs.Count; i++)
            {
                IBuff buff = buffs[i];
                if (buff.IsAdded && buff.BuffData.TriggerType == BuffEventType.BuffAddWithStack)
                    if (buff.BuffData.TriggerCookies[0] == this.BuffData.ID && this.StackCount == buff.BuffData.TriggerCookies[1])
                    {
                        buff.Trigger(BuffEventType.BuffAddWithStack);
                    }
            }

            for (int i = 0; i < buffs.Count; i++)
            {
                IBuff buff = buffs[i];
                if (buff.IsActive && buff.BuffData.EndType == BuffEventType.BuffAddWithStack)
                    if (buff.BuffData.EndCookies[0] == this.BuffData.ID && this.StackCount == buff.BuffData.EndCookies[1])
                    {
                        buff.End(BuffEventType.BuffAddWithStack);
                    }
            }
        }

        /// <summary>
        /// Same two-pass pattern as the add scans, keyed by BuffType for buffs that react to a type
        /// being lost.
        /// </summary>
        private void CheckExistBuffWhenLostBuffType()
        {
            if (TargetUnit.CharacterBuff.Buffs.Count == 0) return;

            List<IBuff> buffs = TargetUnit.CharacterBuff.Buffs;

            for (int i = 0; i < buffs.Count; i++)
            {
                IBuff buff = buffs[i];
                if (buff.IsAdded)
                    if (buff.BuffData.TriggerType == BuffEventType.BuffTypeLost)
                    {
                        if (buff.BuffData.TriggerCookies.Contains(this.BuffData.BuffType))
                        {
                            buff.Trigger(BuffEventType.BuffTypeLost);
                        }
                    }
            }

            for (int i = 0; i < buffs.Count; i++)
            {
                IBuff buff = buffs[i];
                if (buff.IsActive)
                    if (buff.BuffData.EndType == BuffEventType.BuffTypeLost)
                    {
                        if (buff.BuffData.EndCookies.Contains(this.BuffData.BuffType))
                        {
                            buff.End(BuffEventType.BuffTypeLost);
                        }
                    }
            }
        }

        /// <summary>
        /// Keyed by this buff's ID for buffs that react to losing it. It runs from ForceEnd before
        /// this buff's flags are cleared.
        /// </summary>
        private void CheckExistBuffWhenLostBuff()
        {
            if (TargetUnit.CharacterBuff.Buffs.Count == 0) return;

            List<IBuff> buffs = TargetUnit.CharacterBuff.Buffs;

            for (int i = 0; i < buffs.Count; i++)
            {
                IBuff buff = buffs[i];
                if (buff.IsAdded)
                    if (buff.BuffData.TriggerType == BuffEventType.BuffLost)
                    {
                        if (buff.BuffData.TriggerCookies.Contains(this.BuffData.ID))
                        {
                            buff.Trigger(BuffEventType.BuffLost);
                        }
                    }
            }

            for (int i = 0; i < buffs.Count; i++)
            {
                IBuff buff = buffs[i];
                if (buff.IsActive)
                    if (buff.BuffData.EndType == BuffEventType.BuffLost)
                    {
                        if (buff.BuffData.EndCookies.Contains(this.BuffData.ID))
                        {
                            buff.End(BuffEventType.BuffLost);
                        }
                    }
            }
        }

        /// <summary>
        /// Accepts 1 through StackLevelMaxDiffSource and throws System.Exception otherwise. It does
        /// not update effects, the group or StackSource.
        /// </summary>
        public void SetStacks(int newStacks)
        {
            if (newStacks < 1 || newStacks > BuffData.StackLevelMaxDiffSource)
                throw new System.Exception($"Cannot set stack size out of bounds (max is {BuffData.StackLevelMaxDiffSource})");
            StackCount = newStacks;
        }

        /// <summary>
        /// Delegates to VfxManager with null as the fifth argument and rethrows any exception.
        /// Raised inside the async void Trigger, such an exception cannot be caught by Trigger's
        /// caller.
        /// </summary>
        private async System.Threading.Tasks.Task<IVfxHandler> PlayVfx(int vfxID, Vector3 position, Quaternion rotation, IGraphicObject from, IGraphicObject target, float? overrideLifeTime = null)
        {
            try
            {
                return await VfxManager.Instance.VisualizeAVfx(vfxID, position, rotation, from, null, target, overrideLifeTime);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
    }
}
