/*
 * Helpers that turn character and stat configuration into runtime values: resource names, spell id
 * lists, `Stat` arrays, stat modifiers and display strings. Raw stat values pass through
 * `FormatValue` before they are placed into a `StatModifier`, and the field that receives them
 * depends on the config's `AddMethod`. The `IStat` arrays built by `GetCharacterBaseStat` and
 * `GetAdditionalStats` are later changed in place by `ApplyStatModifiers`, which matches modifiers
 * to stats by stat ID. Hero choice and equipment are read from the selected hero in `APIManager`
 * data, and definitions come from `ContentManager.Instance`.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

namespace Helper
{
    public static class CharacterDataHelper
    {
        public static List<ICharacterData> ChampionData;
        public static int GetCharacterSkinID(ICharacterData characterData)
        {
            // A `SkinID` of -1 means no skin has been chosen, so the character's `DefaultSkin` is
            // used instead.
            if (characterData.SkinID == -1)
            {
                return characterData.DefaultSkin;
            }
            else
            {
                return characterData.SkinID;
            }
        }

        /// <summary>
        /// This is an extension method. The skin number is padded to two digits: `ModelCode` "Hero"
        /// with skin 3 gives "Hero_03", and skin 12 gives "Hero_12".
        /// </summary>
        public static string GetCharacterDataModelName(this ICharacterData characterData)
        {
            return $"{characterData.ModelCode}_{GetCharacterSkinID(characterData):00}";
        }

        public static string GetCharacterAvatarName(ICharacterData characterData)
        {
            // Unlike the model name, the skin number here is not zero-padded, so skin 3 gives
            // "Graphics/Avatar/<CharID>/3".
            return $"Graphics/Avatar/{characterData.CharID}/{GetCharacterSkinID(characterData)}";
        }

        public static bool HasDieSfx(ICharacterData characterData)
        {
            // -1 is the sentinel for "no die sound"; `HasDieVfx` below uses the same convention.
            return characterData.DieSfxID != -1;
        }

        public static bool HasDieVfx(ICharacterData characterData)
        {
            return characterData.DieVfxID != -1;
        }

        public static int[] GetAllSpells(ICharacterData characterData)
        {
            // A null spell array counts as zero spells, so a character with no spell arrays still
            // gets a one-element result holding only the normal attack.
            var activeSpellsCount = characterData.ActiveSpellsID == null ? 0 : characterData.ActiveSpellsID.Length;
            var passiveSpellsCount = characterData.PassiveSpellsID == null ? 0 : characterData.PassiveSpellsID.Length;
            var result = new int[activeSpellsCount + passiveSpellsCount + 1];
            characterData.PassiveSpellsID?.CopyTo(result, 0);
            // The layout is passives first, then actives, then the normal attack in the last slot.
            // With 2 passives and 3 actives the length is 6: indices 0–1 are passives, 2–4 are
            // actives, and 5 is the normal attack.
            characterData.ActiveSpellsID?.CopyTo(result, passiveSpellsCount);
            result[^1] = characterData.NormalAttackSpellID;
            return result;
        }

        public static IEnumerable<string> GetChampionEquipments(IChampionData championData)
        {
            // Equipment normally comes from the selected hero. Until `Tutorial2` is complete, the
            // fixed hero 101001 is used instead if it exists.
            var equipedsModel = APIManager.Data.VmListHero.SelectedHero.HeroData.equipped;
            if (!TutorialSystem.Instance.IsCompleteTut(E_Tutorial.Tutorial2))
            {
                var heroModel = APIManager.Data.VmListHero.GetHero(101001);
                if (heroModel != null)
                {
                    equipedsModel = heroModel.equipped;
                }
            }
            // `Select` is deferred, so the ids are read from the equipped list each time the
            // caller enumerates the result.
            var equipItemID = equipedsModel.Select(x => x.equipment.id.ToString());
            return equipItemID;
        }

        /// <summary>
        /// These calculator instances are shared by every `Stat` built in this class rather than
        /// created per stat.
        /// </summary>
        static IStatTotalCalculator baseTotalCalculator = new BaseTotalCalculator();
        static IStatTotalCalculator timeReductionTotalCalculator = new TimeReductionCalculator();
        static IStatTotalCalculator totalRateCalculator = new TotalRateCalculator();
        /// <summary>
        /// Builds 13 stats from the character's stats data. Each stat pairs its definition with a
        /// calculator: rates use the rate calculator, reload speed and the two cooldown reductions
        /// use the time-reduction calculator, and the rest use the base calculator.
        /// </summary>
        public static IStat[] GetCharacterBaseStat(ICharacterStatsData statsData)
        {
            return new IStat[]
            {
                //Base stats
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.MaxHP), baseTotalCalculator, statsData.MaxHP),
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.Attack), baseTotalCalculator, statsData.Attack),
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.Defend), baseTotalCalculator, statsData.Defend),
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.EvadeRate), totalRateCalculator, statsData.EvadeRate),
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.CritRate), totalRateCalculator, statsData.CritRate),
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.CritDamageRate), totalRateCalculator, statsData.CritDamageRate),
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.MoveSpeed), baseTotalCalculator, statsData.MoveSpeed),
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.AttackSpeed), totalRateCalculator, statsData.AttackSpeed),
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.HpRegen), baseTotalCalculator, statsData.HpRegen),
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.ReloadSpeed), timeReductionTotalCalculator, statsData.ReloadSpeed), 
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.MaxBullet), baseTotalCalculator, statsData.MaxBullet),
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.HeroSkillCooldownReduction), timeReductionTotalCalculator, statsData.HeroSkillCooldownReduction), 
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.WeaponSkillCooldownReduction), timeReductionTotalCalculator, statsData.WeaponSkillCooldownReduction),
            };
        }
        
        /// <summary>
        /// These stats take no value from character data and start at their calculator's default.
        /// `SkillDamageIncrease` is the one exception, seeded with 1.
        /// </summary>
        public static IStat[] GetAdditionalStats()
        {
            return new IStat[]
            {
                //Additional stats
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.AdditionalCritRate), totalRateCalculator), //1001
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.AdditionalMaxHPBonus), baseTotalCalculator), //1002
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.AdditionalMaxHPRate), totalRateCalculator),//1003
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.SkillDamageIncrease), baseTotalCalculator, 1),//1004 - Default Skill Damage Increase = 1
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.AdditionalExpPercent), baseTotalCalculator),//1005
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.AdditionalMaxMana), baseTotalCalculator),//1006
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.AdditionalRewardBonus), baseTotalCalculator),//1007
                new Stat(ContentManager.Instance.GetStatDefinition((int)StatType.AdditionalReload), baseTotalCalculator),//1008
            };
        }


        public static IStatModifier CreateStatModifier(IStatAddedConfig config, float value)
        {
            // The modifier starts with every field at 0, and exactly one field is then set. An
            // `AddMethod` not listed in the switch leaves the modifier all zeros, so it has no
            // effect.
            var modifier = new StatModifier(config.BaseStatID, baseBonus: 0, percentBaseBonus: 0, flatBonus: 0, percentBonus: 0, baseValue: 0);
            var value2 = FormatValue(value, config.ValueFormat);
            switch (config.AddMethod)
            {
                case StatAddedMethod.PercentBaseBonus:
                    modifier.PercentBaseBonus = value2;
                    break;
                case StatAddedMethod.BaseBonus:
                    modifier.BaseBonus = value2;
                    break;
                case StatAddedMethod.BaseValue:
                    modifier.BaseValue = value2;
                    break;
                case StatAddedMethod.FlatBonus:
                    modifier.FlatBonus = value2;
                    break;
                case StatAddedMethod.PercentBonus:
                    modifier.PercentBonus = value2;
                    break;
            }

            return modifier;
        }

        public static IStatModifier CreateStatModifierLevelUp(IStatAddedConfig config, float value)
        {
            // Only two add methods are handled here. `BaseBonus` is written into `BaseValue`, not
            // `BaseBonus`; any other method returns an all-zero modifier.
            var modifier = new StatModifier(config.BaseStatID, baseBonus: 0, percentBaseBonus: 0, flatBonus: 0, percentBonus: 0, baseValue: 0);
            var value2 = FormatValue(value, config.ValueFormat);
            switch (config.AddMethod)
            {
                case StatAddedMethod.PercentBaseBonus:
                    modifier.PercentBaseBonus = value2;
                    break;
                case StatAddedMethod.BaseBonus:
                    modifier.BaseValue = value2;
                    break;
            }
            return modifier;
        }
        public static float FormatValue(float value, StatValueFormat format)
        {
            // Float values are stored as thousandths, so 1500 becomes 1.5. Int values are rounded
            // with `Mathf.RoundToInt`, which sends 2.5 to 2 (round half to even). `Float_Flat`
            // passes through unchanged.
            switch (format)
            {
                case StatValueFormat.Float_Flat:
                    return value;
                case StatValueFormat.Int:
                    return Mathf.RoundToInt(value);
                case StatValueFormat.Float:
                    return value / 1000;
            }
            // An unhandled format is logged, and the raw value is returned unchanged.
            Debug.Log($"No handle for value ${value} with format: ${format}");
            return value;
        }

        public static ICharacterStatModifier GetStatModifiers(List<UpStatFLoat> stats)
        {
            var contentmanager = ContentManager.Instance;
            var statModifier = new CharacterStatsModifier();
            foreach (var item in stats)
            {
                // Ids without a config are skipped silently, so the result can hold fewer
                // modifiers than the input list. This matters to the index pairing in
                // `AddRarityStat`.
                var stat = contentmanager.GetStatAddedConfig(item.Id);
                if(stat != null)
                {
                    var statMod = CreateStatModifier(stat, item.StatValue);
                    statModifier.Modifiers.Add(statMod);
                }
            }
            return statModifier;
        }

        public static ICharacterStatModifier GetStatModifiersLevelUp(List<UpStatFLoat> stats)
        {
            var contentmanager = ContentManager.Instance;
            var statModifier = new CharacterStatsModifier();
            foreach (var item in stats)
            {
                var stat = contentmanager.GetStatAddedConfig(item.Id);
                if (stat != null)
                {
                    // This is the same loop as `GetStatModifiers`, but it uses the level-up
                    // mapping, where a `BaseBonus` entry lands in `BaseValue`.
                    var statMod = CreateStatModifierLevelUp(stat, item.StatValue);
                    statModifier.Modifiers.Add(statMod);
                }
                
            }
            return statModifier;
        }

        public static string GetStatStr(IStatAddedConfig statAdded, float value)
        {
            var isInt = statAdded.ValueFormat == StatValueFormat.Int;
            var value2 = FormatValue(value, statAdded.ValueFormat);
            // The value is printed after `FormatValue` with no scaling: a Float stat stored as
            // 1500 shows "1.50%", while an Int stat prints as a plain number.
            var valueStr = isInt ? value2.ToString() : $"{value2:0.00}%";
            return $"{statAdded.DisplayName} +" + valueStr;
        }

        public static string GetStatStr(IStatModifier stat, IStatDefinition statDef)
        {
            // The branch is chosen by `BaseBonus`. When it is zero or negative, `PercentBaseBonus`
            // is shown instead, scaled by 100: 0.15 shows "15.00%".
            var isBonus = stat.BaseBonus <= 0;
            var valueIsFloat = statDef.ValueFormat == StatValueFormat.Float;
            string valueStr;
            if (isBonus)
            {
                valueStr = $"{stat.PercentBaseBonus * 100:0.00}%";
            }
            else if (valueIsFloat)
            {
                // A positive `BaseBonus` on a Float-format stat is shown as a percentage, so 0.2
                // shows "20.00%". Other formats print the number with two decimals.
                valueStr = $"{stat.BaseBonus * 100:0.00}%";
            }
            else
            {
                valueStr = $"{stat.BaseBonus: 0.00}";
            }
            var statAddStr = $"{statDef.CodeName} +" + valueStr;
            return statAddStr;
        }
        public static string GetStatStrByBaseValue(IStatModifier stat, IStatDefinition statDef)
        {
            string valueStr;
            // `BaseValue` is always shown as a percentage scaled by 100, whatever the stat's value
            // format.
            valueStr = $"{stat.BaseValue * 100:0.00}%";
            var statAddStr = $"{statDef.CodeName} +" + valueStr;
            return statAddStr;
        }
        public static string GetExceedStatStr(IStatModifier stat1, IStatModifier stat2, IStatDefinition statDef)
        {
            // Shows the absolute gap between two modifiers. Which field is compared depends only
            // on `stat1`. For example, `PercentBaseBonus` 0.20 against 0.15 gives "(+5.00%)".
            var isBonus = stat1.BaseBonus <= 0;
            var valueIsFloat = statDef.ValueFormat == StatValueFormat.Float;
            string valueStr;
            float value;
            if (isBonus)
            {
                value = Mathf.Abs(stat1.PercentBaseBonus - stat2.PercentBaseBonus);
                valueStr = $"{value * 100:0.00}%";
            } else if (valueIsFloat)
            {
                value = Mathf.Abs(stat1.BaseBonus - stat2.BaseBonus);
                valueStr = $"{value * 100:0.00}%";
            }
            else
            {
                value = Mathf.Abs(stat1.BaseBonus - stat2.BaseBonus);
                valueStr = $"{value:0.00}";
            }
            var statAddStr = $"(+" + valueStr + ")";
            return statAddStr;
        }

        public static ICharacterData GetChooseCharacterData()
        {
            var contentmanager = ContentManager.Instance;
            // The character config is looked up by the selected hero's `ingame_id`.
            var charData = contentmanager.GetCharacterData(APIManager.Data.VmListHero.SelectedHero.HeroData.ingame_id);
            return charData;
        }
        
        public static void InitDefaultData()
        {
            // Calls `SaveData` on every champion-type character in content storage. Other
            // character types are left untouched.
            foreach (var item in ContentManager.Instance.Storage.CharacterDatas)
            {
                if (item.Value.CharacterType == CharacterType.Champion)
                {
                    item.Value.SaveData();
                }
            }
        }
        public static void ApplyStatModifiers(IStat[] stats, List<IStatModifier> statModifiers)
        {
            // First narrows the stats to those that have at least one matching modifier. Every
            // modifier is then applied, in list order, to each stat with the same ID. Modifiers
            // with no matching stat are ignored, and duplicate modifiers are each applied.
            var statsCanModify = stats.Where(x => statModifiers.Any(m => m.StatID == x.StatData.ID) == true).ToArray();
            foreach (var statModifier in statModifiers)
            {
                foreach (var stat in statsCanModify)
                {
                    if (stat.StatData.ID == statModifier.StatID)
                    {
                        stat.ApplyStatModifier(statModifier);
                    }
                }
            }
        }
        /// <summary>
        /// Adds each field of `rarityStat`'s modifier at index i onto `stat`'s modifier at index i,
        /// in place. `rarityStat` must have at least as many modifiers as `stat`, in the same
        /// order; any extra modifiers are ignored.
        /// </summary>
        public static void AddRarityStat(ICharacterStatModifier stat, ICharacterStatModifier rarityStat)
        {
            for (var i = 0; i < stat.Modifiers.Count; i++)
            {
                stat.Modifiers[i].BaseValue += rarityStat.Modifiers[i].BaseValue;
                stat.Modifiers[i].BaseBonus += rarityStat.Modifiers[i].BaseBonus;
                stat.Modifiers[i].PercentBaseBonus += rarityStat.Modifiers[i].PercentBaseBonus;
                stat.Modifiers[i].FlatBonus += rarityStat.Modifiers[i].FlatBonus;
                stat.Modifiers[i].PercentBonus += rarityStat.Modifiers[i].PercentBonus;
            }
        }
    }
}
