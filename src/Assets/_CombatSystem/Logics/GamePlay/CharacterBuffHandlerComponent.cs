/*
 * Holds one character's buffs and decides, for each incoming buff, whether to reject it, add a new
 * instance, stack onto an existing one or revive an ended one. AddBuff loads the buff's data,
 * finds or creates its shared stack group and cooldown group, then applies the same-source and
 * different-source stacking rules against the first held buff with that ID. OnUpdate ticks
 * ordinary buffs and cooldown groups, and UpdateEventBuffs ticks event buffs; both do nothing
 * until InitializeCharacterBuffs sets Active. Clear and ClearAllBuffs force-end each buff before
 * emptying all three lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class CharacterBuffHandlerComponent : ACharacterBuffHandler, ICharacterBuff, IUpdate
    {
        [field: SerializeField]
        public override bool Active { get; protected set; }

        public override ICharacterBuff CharacterBuff => this;
        /// <summary>
        /// Builds a new list on each read, so adding to the result leaves the held buffs unchanged;
        /// the two group properties below return the live lists instead.
        /// </summary>
        public List<IBuff> Buffs => buffs.Select((buff) => (IBuff)buff).ToList();
        public List<IGroupStackBuff> GroupStackBuffs => groupStackBuffs;
        public List<IGroupCooldownBuff> GroupCooldownBuffs => groupCooldownBuffs;

        [SerializeField]
        private List<Buff> buffs;
        /// <summary>
        /// These are not serialized, so they stay null until InitializeCharacterBuffs runs; AddBuff
        /// and OnUpdate read them through the properties and need that call first.
        /// </summary>
        private List<IGroupStackBuff> groupStackBuffs;
        private List<IGroupCooldownBuff> groupCooldownBuffs;

        /// <summary>
        /// Existing lists are emptied rather than replaced, and Active is set last, which enables
        /// the update methods.
        /// </summary>
        public override void InitializeCharacterBuffs()
        {
            if (buffs != null)
                buffs.Clear();
            else
                buffs = new List<Buff>();

            if (groupStackBuffs != null)
                groupStackBuffs.Clear();
            else
                groupStackBuffs = new List<IGroupStackBuff>();

            if (groupCooldownBuffs != null)
                groupCooldownBuffs.Clear();
            else
                groupCooldownBuffs = new List<IGroupCooldownBuff>();

            Active = true;
        }

        public void AddBuff(int buffID, IAttackableUnit fromUnit, IAttackableUnit targetUnit, ISpell spell = null,
            bool isEventBuff = false, float? overrideDuration = null)
        {
            // check group
            IBuffData data = ContentManager.Instance.GetBuffData(buffID);
            IGroupStackBuff groupStackBuffCheck = GetGroupWithGroupStackId(data.StackGroupId);
            // A negative StackGroupId means no stack group: the lookup finds none and none is
            // created, so the max-stack check below is skipped.
            if (groupStackBuffCheck == null && data.StackGroupId >= 0)
            {
                // create group
                groupStackBuffCheck = new GroupStackBuff(data.StackGroupId, data.StackGroupLevelMax);
                GroupStackBuffs.Add(groupStackBuffCheck);
            }

            // check max stack group
            if (groupStackBuffCheck != null && groupStackBuffCheck.IsMaxStack())
            {
                Debug.Log($"Group {groupStackBuffCheck.GroupStackID} get max stack");
                return;
            }

            IGroupCooldownBuff groupCooldownBuffCheck = GetGroupWithGroupCooldownId(data.GroupCooldownId);
            // The cooldown group is created even if the stacking rules below reject the buff, so
            // it stays in the list and OnUpdate keeps ticking it.
            if (groupCooldownBuffCheck == null && data.GroupCooldownId >= 0)
            {
                // create group
                groupCooldownBuffCheck = new GroupCooldownBuff(data.GroupCooldownId, data.GroupCooldownTime);
                GroupCooldownBuffs.Add(groupCooldownBuffCheck);
            }

            if (!HasBuff(data.ID))
            {
                IBuff buff = BuffCreator.CreateBuff(data, fromUnit, targetUnit, spell, isEventBuff, overrideDuration);
                buff.InitializeGroup(groupStackBuffCheck, groupCooldownBuffCheck);
                // BuffCreator must return a Buff, because the list holds that concrete type; any
                // other IBuff would fail this cast.
                this.buffs.Add((Buff)buff);
            }
            else
            {
                // Only the first held instance with this ID is checked, so its StackSource keys
                // decide same versus different source. Example: with Independent same-source
                // stacking, three adds from unit A give three instances, and each later add still
                // compares against the first instance's sources.
                IBuff buffCheck = GetBuffWithID(data.ID);
                IAttackableUnit[] keys = buffCheck.StackSource.Keys.ToArray();
                if (data.StackTypeSameSource == BuffStackType.UnStackable && keys.Contains(fromUnit))
                {
                    Debug.Log("Add buff fail Unstackable from same source");
                    return;
                }

                if (data.StackTypeSameSource == BuffStackType.Independent && keys.Contains(fromUnit))
                {
                    IBuff newBuff = BuffCreator.CreateBuff(data, fromUnit, targetUnit, spell, isEventBuff, overrideDuration);
                    newBuff.InitializeGroup(groupStackBuffCheck, groupCooldownBuffCheck);
                    this.buffs.Add((Buff)newBuff);
                    Debug.Log("Add independent buff from same source");
                    return;
                }

                if (data.StackTypeDiffSource == BuffStackType.UnStackable && !keys.Contains(fromUnit))
                {
                    Debug.Log("Add buff fail Unstackable from dif source");
                    return;
                }

                if (data.StackTypeDiffSource == BuffStackType.Independent && !keys.Contains(fromUnit))
                {
                    IBuff newBuff = BuffCreator.CreateBuff(data, fromUnit, targetUnit, spell, isEventBuff, overrideDuration);
                    newBuff.InitializeGroup(groupStackBuffCheck, groupCooldownBuffCheck);
                    this.buffs.Add((Buff)newBuff);
                    Debug.Log("Add independent buff from dif source");
                    return;
                }

                // Reached only when no rule for this source rejected the buff or split it into a
                // new instance. An instance ended by EndBuff stays in the list, so adding its ID
                // again revives it through ReAdd.
                if (buffCheck.IsEnded)
                    buffCheck.ReAdd(fromUnit, targetUnit);
                else
                    buffCheck.TryAddStack(fromUnit);
            }
        }

        private IGroupCooldownBuff GetGroupWithGroupCooldownId(int groupCooldownId)
        {
            for (int i = 0; i < GroupCooldownBuffs.Count; i++)
            {
                if (GroupCooldownBuffs[i].GroupCooldownID == groupCooldownId)
                    return GroupCooldownBuffs[i];
            }

            return null;
        }

        private IGroupStackBuff GetGroupWithGroupStackId(int groupStackId)
        {
            for (int i = 0; i < GroupStackBuffs.Count; i++)
            {
                if (GroupStackBuffs[i].GroupStackID == groupStackId)
                    return GroupStackBuffs[i];
            }

            return null;
        }

        public IBuff GetBuffWithID(int buffID)
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                if (buffs[i].GetBuffID() == buffID)
                    return buffs[i];
            }

            return null;
        }

        /// <summary>
        /// With an empty list the loop never runs and the result is false.
        /// </summary>
        public bool HasBuff(IBuff buff)
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                if (buffs.Contains((Buff)buff))
                    return true;
            }

            return false;
        }

        public bool HasBuff(int ID)
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                if (buffs[i].BuffData.ID == ID)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Event buffs are ticked only here and never by OnUpdate, so the caller decides when they
        /// advance.
        /// </summary>
        public void UpdateEventBuffs(float deltaTime)
        {
            if (!Active)
                return;

            foreach (Buff buff in buffs)
            {
                if (buff.IsEventBuff)
                    buff.OnUpdate(deltaTime);
            }
        }

        public void OnUpdate(float deltaTime)
        {
            if (!Active)
                return;

            foreach (Buff buff in buffs)
            {
                if (!buff.IsEventBuff)
                    buff.OnUpdate(deltaTime);
            }

            foreach (IGroupCooldownBuff groupCooldownBuff in GroupCooldownBuffs)
            {
                groupCooldownBuff.OnUpdate(deltaTime);
            }
        }

        /// <summary>
        /// Unlike the update methods, event processing does not check Active.
        /// </summary>
        public void ProcessEvents(BuffEventType buffEventType)
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                buffs[i].ProcessEvent(buffEventType);
            }
        }

        public void ProcessEvents(BuffEventType buffEventType, IBuffEffectEventTriggerInfo triggerData)
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                buffs[i].ProcessEvent(buffEventType, triggerData);
            }
        }

        public override void Clear()
        {
            ClearAllBuffs();
            Active = false;
        }

        public void ClearAllBuffs()
        {
            // Each buff is force-ended while still listed, then all three lists are emptied, so
            // the next AddBuff recreates its groups with fresh state.
            foreach (Buff buff in buffs)
            {
                buff.ForceEnd();
            }

            buffs?.Clear();
            groupCooldownBuffs?.Clear();
            groupStackBuffs?.Clear();
        }

        /// <summary>
        /// Ends every instance with this ID, including independent copies, but leaves them in the
        /// list.
        /// </summary>
        public void EndBuff(int buffID)
        {
            foreach (Buff buff in buffs)
            {
                if (buff.GetBuffID() == buffID)
                {
                    buff.ForceEnd();
                }
            }
        }
    }
}
