/*
 * An asset holding the limit and prices for rerolling buffs with ads and with gems, identified by
 * ID.
 */
using LevelEditor.Core;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [CreateAssetMenu(fileName = "RerollPaymentConfig", menuName = "ScriptableContent/LevelEditor/RerollPaymentConfig", order = 0)]
    internal class ScriptableBuffRerollPaymentConfig : ScriptableObject, IBuffRerollPaymentConfig
    {
        /// <summary>
        /// The setters are private, so outside code can only read these values; Unity fills them
        /// when it deserializes the asset.
        /// </summary>
        [field: SerializeField]
        public int ID { get; private set; }
        
        [field: SerializeField]
        public int Limit { get; private set; }
        
        [field: SerializeField]
        public bool AllowAdsReroll { get; private set; }
        
        [field: SerializeField]
        public bool AllowGemReroll { get; private set; }
        
        [field: SerializeField]
        public string AdsItemName { get; private set; }
        
        [field: SerializeField]
        public int RerollAdPrice { get; private set; }
        [field: SerializeField]
        public int RerolGemPrice { get; private set; }
    }
}
