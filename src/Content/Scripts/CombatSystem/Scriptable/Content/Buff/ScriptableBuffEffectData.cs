/*
 * Editor-made asset describing a single buff effect: its effect and time types, a name, six float
 * parameters, a script name and extra key-value entries. ToString builds a semicolon-joined text
 * of these, passing each float through MathHelper.ConvertFloat. GetHash takes SHA-256 of that
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Core;
using UnityEngine;
using Helper.Math;

namespace CombatSystem.Content.Scriptable
{
    [CreateAssetMenu(fileName = "BuffEffectData", menuName = "ScriptableContent/Buff/BuffEffectData", order = 0)]
    public class ScriptableBuffEffectData : ScriptableObject, IBuffEffectData, IHashable
    {
        /// <summary>
        /// Editor-only note. It is not part of ToString, so editing it leaves the hash unchanged.
        /// </summary>
        [SerializeField,TextArea(3,5)] private string note;
        [SerializeField] private AdditionalKeyValue[] additionalData;

        [field: SerializeField] public int ID { get; set; }
        [field: SerializeField] public BuffEffectType EffectType { get; set; }
        [field: SerializeField] public BuffEffectTimeType TimeType { get; set; }
        [field: SerializeField] public string EffectName { get; set; }
        [field: SerializeField] public float Cookie1 { get; set; }
        [field: SerializeField] public float Cookie2 { get; set; }
        [field: SerializeField] public float Cookie3 { get; set; }
        [field: SerializeField] public float Cookie4 { get; set; }
        [field: SerializeField] public float Cookie5 { get; set; }
        [field: SerializeField] public float Cookie6 { get; set; }
        [field: SerializeField] public string ScriptName { get; set; }
        /// <summary>
        /// Exposes the serialized array as a read-only sequence; callers cannot replace the array
        /// through this property.
        /// </summary>
        public IEnumerable<AdditionalKeyValue> AdditionalData => additionalData;

        public override string ToString()
        {
            // Every chunk but the last ends with ';', so joining them with an empty separator
            // yields one semicolon-separated string. Additional entries are joined by ';' using
            // each entry's own ToString.
            var property = new string[]{
                $"{this.ID};{this.EffectType};{this.TimeType};{this.EffectName};",
                $"{MathHelper.ConvertFloat(this.Cookie1)};{MathHelper.ConvertFloat(this.Cookie2)};",
                $"{MathHelper.ConvertFloat(this.Cookie3)};{MathHelper.ConvertFloat(this.Cookie4)};",
                $"{MathHelper.ConvertFloat(this.Cookie5)};{MathHelper.ConvertFloat(this.Cookie6)};",
                $"{this.ScriptName};{((this.AdditionalData == null ? "" : String.Join(";", this.AdditionalData.Select(data=>data.ToString()))))}"
            };

           return String.Join("", property);
        }
        
        public string GetHash()
        {
            return global::API.Sha256Hash(ToString());
        }
    }
}
