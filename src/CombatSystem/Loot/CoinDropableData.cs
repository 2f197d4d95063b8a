/*
 * Serializable coin-drop record stored inside CoinDropableCollectionData. CoinDropable reads its
 * coin fields to roll the drop count and the coin total.
 */
using UnityEngine;
namespace CombatSystem.Core
{
    [System.Serializable]
    public class CoinDropableData : ICoinDropableData
    {
        [field: SerializeField]
        public int ID { get; set; }

        [field: SerializeField]
        public int DungeonId { get; set; }

        [field: SerializeField]
        public int DungeoFloor { get; set; }

        [field: SerializeField]
        public int CoinDropNumber { get; set; }

        /// <summary>
        /// Spread around CoinDropNumber, rolled with Unity's integer Random.Range from minus to
        /// plus this value, maximum excluded.
        /// </summary>
        [field: SerializeField]
        public int CoinDropOffset { get; set; }

        [field: SerializeField]
        public int CoinAmount { get; set; }

        /// <summary>
        /// Percentage bonus: a random 0 to this percent of CoinAmount is added.
        /// </summary>
        [field: SerializeField]
        public float CoinAmountOffset { get; set; }

        /// <summary>
        /// CoinAmountMin and CoinAmountMax clamp the rolled total.
        /// </summary>
        [field: SerializeField]
        public int CoinAmountMin { get; set; }

        [field: SerializeField]
        public int CoinAmountMax { get; set; }

    }
}
