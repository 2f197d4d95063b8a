/*
 * Counts stacks shared by buffs with the same stack group id against a maximum, which
 * CharacterBuffs checks before adding a buff.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class GroupStackBuff : IGroupStackBuff
    {
        public GroupStackBuff(int groupStackID, int maxGroupStack) {
            GroupStackID = groupStackID;
            MaxGroupStack = maxGroupStack;
        }

        public void IncreaseGroupsStack()
        {
            GroupStackCount += 1;
        }

        public void DecreaseGroupStack(int amount)
        {
            GroupStackCount -= amount;
            // Clamps the count at zero, and the message is logged on exactly zero too.
            if (GroupStackCount <= 0)
            {
                Debug.Log("Something wrong ... group stack is less than 0");
                GroupStackCount = 0;
            }
        }

        public int GroupStackID { get; protected set; }
        public int GroupStackCount { get; protected set; }
        public int MaxGroupStack { get; protected set; }

        /// <summary>
        /// For example, with MaxGroupStack 3, this is true from a count of 3 upward, and a max of 0
        /// is full from the start.
        /// </summary>
        public bool IsMaxStack() {
            return GroupStackCount >= MaxGroupStack;
        }
    }
}
