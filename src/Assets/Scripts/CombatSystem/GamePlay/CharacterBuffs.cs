/*
 * Keeps one unit's buffs together with the stack groups and cooldown groups that those buffs
 * share. AddBuff fetches the buff data by id and creates any missing group for that data. It then
 * does one of four things: creates a new Buff through BuffCreator, rejects the add, re-adds an
 * ended instance, or stacks the existing one, depending on the same-source and different-source
 * stack types. Ticking is split in two: OnUpdate advances non-event buffs and cooldown groups, and
 * UpdateEventBuffs advances event buffs. Only ClearAllBuffs removes buffs, so ended ones stay
 * listed and can be revived.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.Scripts;

namespace CombatSystem.GamePlay
{
    // Danh sach buff cua doi tuong
    public class CharacterBuffs : ICharacterBuff, IUpdate
    {
        /// <summary>
        /// Can hold several instances with the same buff id when an Independent stack type applies,
        /// and lookups by id return the first of them.
        /// </summary>
        public List<IBuff> Buffs { get; }
        /// <summary>
        /// Holds at most one group per id, because AddBuff creates a group only when the lookup
        /// finds none.
        /// </summary>
        public List<IGroupStackBuff> GroupStackBuffs { get; }
        public List<IGroupCooldownBuff> GroupCooldownBuffs { get; }

        public CharacterBuffs()
        {
            Buffs = new List<IBuff>();
            GroupStackBuffs = new List<IGroupStackBuff>();
            GroupCooldownBuffs = new List<IGroupCooldownBuff>();
        }

        public void AddBuff(int buffID, IAttackableUnit fromUnit, IAttackableUnit targetUnit, ISpell spell = null, bool isEventbuff = false, float? overrideDuration = null)
        {
            IBuffData buffData = ContentManager.Instance.GetBuffData(buffID);

            //Check và tạo nhóm stack nếu có 
            IGroupStackBuff groupStackBuff = GetGroupWithGroupStackId(buffData.StackGroupId);
            // A negative StackGroupId means the buff has no stack group. An id of 0 or more gets a
            // group on first use, and later buffs with that id share it.
            if (groupStackBuff == null && buffData.StackGroupId >= 0)
            {
                groupStackBuff = new GroupStackBuff(buffData.StackGroupId, buffData.StackGroupLevelMax);
                GroupStackBuffs.Add(groupStackBuff);
            }

            // Kiểm tra xem nhóm stack có max max stack chưa
            if (groupStackBuff != null && groupStackBuff.IsMaxStack())
            {
                Debug.Log($"Group {groupStackBuff.GroupStackID} get max stack");
                return;
            }

            //Check và tạo nhóm cooldown nếu có 
            IGroupCooldownBuff groupCooldownBuff = GetGroupWithGroupCooldownId(buffData.GroupCooldownId);
            if (groupCooldownBuff == null && buffData.GroupCooldownId >= 0)
            {
                groupCooldownBuff = new GroupCooldownBuff(buffData.GroupCooldownId, buffData.GroupCooldownTime);
                GroupCooldownBuffs.Add(groupCooldownBuff);
            }

            // First buff with this id: it gets a fresh instance linked to both groups, and either
            // group may be null.
            if (!this.HasBuff(buffData.ID)) //Nếu không có buff 
            {
                IBuff buff = BuffCreator.CreateBuff(buffData, fromUnit, targetUnit, spell, isEventbuff, overrideDuration);
                buff.InitializeGroup(groupStackBuff, groupCooldownBuff);
                Buffs.Add(buff);
            }
            else // Nếu đã có buff
            {
                // Only the first instance with this id is consulted, even when Independent copies
                // exist.
                IBuff buffHave = GetBuffWithID(buffData.ID);

                //Lấy nguồn cha của buff có sẵn
                var fromUnitBuffs = buffHave.StackSource.Keys.ToArray();

                //Nếu loại buff cùng nguồn là unstackable và có nguồn từ unit khi thêm => do nothing
                if (buffData.StackTypeSameSource == BuffStackType.UnStackable && fromUnitBuffs.Contains(fromUnit))
                {
                    Debug.Log("Add buff fail Unstackable from same source");
                    return;
                }
                //Nếu loại buff cùng nguồn là indendent và có nguồn từ unit khi thêm => thêm mới buff
                else if (buffData.StackTypeSameSource == BuffStackType.Independent && fromUnitBuffs.Contains(fromUnit))
                {
                     IBuff buff = BuffCreator.CreateBuff(buffData, fromUnit, targetUnit, spell, isEventbuff, overrideDuration);
                     buff.InitializeGroup(groupStackBuff, groupCooldownBuff);
                     Buffs.Add(buff);
                     Debug.Log("Add independent buff from same source");
                     return;
                }
                //Nếu loại buff tác dụng khác nguồn là unstackable và không có nguồn từ unit khi thêm => do nothing
                if (buffData.StackTypeDiffSource == BuffStackType.UnStackable && !fromUnitBuffs.Contains(fromUnit))
                {
                    Debug.Log("Add buff fail Unstackable from dif source");
                    return;
                }
                //Nếu loại buff tác dụng khác nguồn là independent và không có nguồn từ unit khi thêm => thêm mới buff
                else if (buffData.StackTypeDiffSource == BuffStackType.Independent && !fromUnitBuffs.Contains(fromUnit))
                {
                    IBuff buff = BuffCreator.CreateBuff(buffData, fromUnit, targetUnit, spell, isEventbuff, overrideDuration);
                    buff.InitializeGroup(groupStackBuff, groupCooldownBuff);
                    Buffs.Add(buff);
                    Debug.Log("Add independent buff from dif source");
                    return;
                }

                // Nếu buff đang state => Buff lại
                if (buffHave.IsEnded)
                {
                    buffHave.ReAdd(fromUnit, targetUnit, overrideDuration);
                    return;
                }

                // Nếu buff ko state => Stack cho buff
                buffHave.TryAddStack(fromUnit);
            }
        }

        /// <summary>
        /// Linear search that returns null on no match. Negative ids always miss, because groups
        /// are only created for ids of 0 or more.
        /// </summary>
        private IGroupStackBuff GetGroupWithGroupStackId(int groupStackId)
        {
            for (int i = 0; i < GroupStackBuffs.Count; i++)
            {
                if (GroupStackBuffs[i].GroupStackID == groupStackId)
                {
                    return GroupStackBuffs[i];
                }
            }

            return null;
        }

        private IGroupCooldownBuff GetGroupWithGroupCooldownId(int groupCooldownId)
        {
            for (int i = 0; i < GroupCooldownBuffs.Count; i++)
            {
                if (GroupCooldownBuffs[i].GroupCooldownID == groupCooldownId)
                {
                    return GroupCooldownBuffs[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Matches on GetBuffID and returns the first instance found, or null when none exists.
        /// </summary>
        public IBuff GetBuffWithID(int buffID)
        {
            for (int i = 0; i < Buffs.Count; i++)
            {
                if (Buffs[i].GetBuffID() == buffID)
                {
                    return Buffs[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Forwards the event to each buff in list order, ended buffs included, since they are not
        /// removed.
        /// </summary>
        public void ProcessEvents(BuffEventType buffEventType, IBuffEffectEventTriggerInfo triggerData)
        {
            for (int i = 0; i < Buffs.Count; i++)
            {
                Buffs[i].ProcessEvent(buffEventType, triggerData);
            }
        }

        public void ProcessEvents(BuffEventType buffEventType)
        {
            for (int i = 0; i < Buffs.Count; i++)
            {
                Buffs[i].ProcessEvent(buffEventType);
            }
        }

        /// <summary>
        /// Matches the exact instance through Contains. An empty list skips the loop and returns
        /// false.
        /// </summary>
        public bool HasBuff(IBuff buff)
        {
            for (int i = 0; i < Buffs.Count; i++)
            {
                if (Buffs.Contains(buff))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches on BuffData.ID, so any instance counts, ended or not.
        /// </summary>
        public bool HasBuff(int ID)
        {
            for (int i = 0; i < Buffs.Count; i++)
            {
                if (Buffs[i].BuffData.ID == ID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Event buffs are skipped here and ticked by UpdateEventBuffs. Cooldown groups tick every
        /// call, even with no buffs.
        /// </summary>
        public void OnUpdate(float deltaTime)
        {
            foreach (IBuff buff in Buffs)
            {
                if (!buff.IsEventBuff)
                    buff.OnUpdate(deltaTime);
            }

            foreach (IGroupCooldownBuff groupCooldown in GroupCooldownBuffs)
            {
                groupCooldown.OnUpdate(deltaTime);
            }
        }

        public void UpdateEventBuffs(float deltaTime)
        {
            // The foreach casts each item to the concrete Buff, so the list must hold only Buff
            // instances, as BuffCreator produces.
            foreach (Buff buff in Buffs)
            {
                if (buff.IsEventBuff)
                    buff.OnUpdate(deltaTime);
            }
        }

        /// <summary>
        /// Each buff is force-ended before the lists are cleared. Clearing the groups also resets
        /// stack counts and cooldowns for later adds.
        /// </summary>
        public void ClearAllBuffs()
        {
            foreach (IBuff buff in Buffs)
            {
                buff.ForceEnd();
            }
            this.Buffs.Clear();
            this.GroupCooldownBuffs.Clear();
            this.GroupStackBuffs.Clear();
        }

        /// <summary>
        /// Ends every instance with this id, Independent copies included, and leaves them in Buffs.
        /// </summary>
        public void EndBuff(int buffID)
        {
            foreach (IBuff buff in Buffs)
            {
                if (buff.GetBuffID() == buffID)
                {
                    buff.ForceEnd();
                }
            }
        }
    }
}
