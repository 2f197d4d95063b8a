/*
 * Serializable config shapes for item packs, weighted dealer entries, level-up item costs, and
 * per-stat upgrade values with an int or a float payload.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    [System.Serializable]
    public class ItemPackDetail
    {
        public string ItemIDs;

        public string ItemAmounts;
        public string ItemRarities;
        public string ItemRandoms;

    }

    [System.Serializable]
    public class DealerItem
    {
        public int ItemId;
        public int Weight;
        public int Amount;
        /// <summary>
        /// Returns this entry's share of the total weight as a fraction; Weight 25 with total 200
        /// gives 0.125. Because the division is done in float, a total of 0 gives infinity, or NaN
        /// when Weight is also 0, instead of throwing.
        /// </summary>
        public float DropPercent(int total)
        {
            return ((float)Weight / total);
        }
        public void Claim()
        {

        }
    }
    [System.Serializable]
    public class LevelUpItem
    {
        public int Id;
        public int Count;
    }


    [System.Serializable]
    public class UpStatBase<T>
    {
        public int Id;
        public T StatValue;

    }

    [System.Serializable]
    public class UpStat: UpStatBase<int>
    {
       
    }
    [System.Serializable]
    public class UpStatFLoat : UpStatBase<float>
    {

    }
}
