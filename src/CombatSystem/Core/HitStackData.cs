/*
 * Defines editor assets for hit-stack settings and the extra effect on the last hit. HitStackData
 * exposes its serialized BuffIds list as IBuffAddData entries, built lazily on first access and
 * then cached.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content.Scriptable;
using CombatSystem.Core;
using UnityEngine;
namespace CombatSystem.Core
{ 
    [CreateAssetMenu(fileName = "HitStack", menuName = "ScriptableContent/HitStack", order = 0)]
    public class HitStackData : ScriptableObject, IHitStackData
    {
        /// <summary>
        /// Cache filled on the first read of BuffAddDatas. Later changes to BuffIds at run time are
        /// not reflected.
        /// </summary>
        private List<IBuffAddData> buffAddDatas;
        [field: SerializeField] public int Id { get; set; }
        /// <summary>
        /// When true, HitStack only counts Hit calls reporting a real hit; when false, every armed
        /// Hit counts.
        /// </summary>
        [field: SerializeField] public bool NeedHit { get; set; }
        /// <summary>
        /// HitStack treats the stack as full once its count is greater than or equal to this value.
        /// </summary>
        [field: SerializeField] public int MaxStack { get; set; }

        [field: SerializeField] public List<ScriptableBuffAddData> BuffIds { get; set; }
        
        [field: SerializeField] public LastHitData LastHitData {  get; set; }
        public List<IBuffAddData> BuffAddDatas => GetBuffAddDatas();
        private List<IBuffAddData> GetBuffAddDatas()
        {
            if(buffAddDatas!=null)
            {
                return buffAddDatas;
            }
            buffAddDatas = new List<IBuffAddData>();
            // Casts each ScriptableBuffAddData entry to IBuffAddData without copying the assets.
            buffAddDatas = BuffIds.Cast<IBuffAddData>().ToList(); 
            return buffAddDatas;
        }
    }

    [CreateAssetMenu(fileName = "LastHit", menuName = "ScriptableContent/LastHit", order = 0)]
    public class LastHitData : ScriptableObject
    {
        public float percentLastHit;
        public float damageIncrease;
    }
}
