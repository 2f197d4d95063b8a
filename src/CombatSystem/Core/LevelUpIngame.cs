/*
 * Turns an in-game level-up record into a character stat modifier. It pairs each stat ID with the
 * value at the same index and hands the pairs to CharacterDataHelper.
 */
using System.Collections.Generic;
using Helper;
using UnityEngine;

namespace CombatSystem.Core
{
    public class LeveUpIngame : ILevelUpIngame
    {
        public LeveUpIngame(ILevelUpIngameData data)
        {
            InitData(data);
        }

        public ILevelUpIngameData Data { get; private set; }

        public ICharacterStatModifier GetCharacterStatModifier()
        {
            // Without data there is no modifier, and callers receive null.
            if (Data == null) return null;
            List<UpStatFLoat> upgradeDatas=new List<UpStatFLoat>();
            var ids= Data.GainStatIds;
            var values= Data.GainStatValues;
            for (int i = 0; i < ids.Length; i++)
            {
                var id = ids[i];
                // IDs without a matching value are skipped, and extra values are ignored. Example:
                // IDs [1,2,3] with values [0.5,0.2] give only (1,0.5) and (2,0.2).
                if (i < values.Length)
                {
                    var value = values[i];
                    upgradeDatas.Add(new UpStatFLoat { Id = id, StatValue = value });
                }
            }
            return CharacterDataHelper.GetStatModifiers(upgradeDatas);
        }

        public void InitData(ILevelUpIngameData data)
        {
            Data = data;
        }
    }
}
