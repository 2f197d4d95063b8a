/*
 * Turns a challenge's hero requirements into checks against the hero currently selected in the
 * player's hero list. Each requirement that is set and parses adds one (met, description) pair. A
 * requirement left empty, set to zero or that fails to parse adds nothing, so a condition with
 * nothing configured yields an empty list.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [Serializable]
    public class ChallengeCondition : IChallengeCondition
    {
        [field: SerializeField] public string challenge_condition_id { get; set; }
        [field: SerializeField] public string hero_id { get; set; }
        [field: SerializeField] public string hero_class { get; set; }
        [field: SerializeField] public string hero_attack_type { get; set; }
        [field: SerializeField] public int hero_level { get; set; }
        [field: SerializeField] public string description { get; set; }

        public List<(bool, string)> GetConditions()
        {
            var res = new List<(bool, string)>();
            // The selected hero's data supplies both the id used to fetch its character data and
            // the level compared at the end.
            var heroData = APIManager.Data.VmListHero.SelectedHero.HeroData;
            var iCharacterData = CombatSystem.Content.ContentManager.Instance.GetCharacterData(heroData.ingame_id);
            if (!String.IsNullOrEmpty(hero_id))
            {
                // The id is stored as text; a non-numeric value, or one with no character data, is
                // skipped silently rather than reported as unmet.
                if (int.TryParse(hero_id, out int ihero_id))
                {
                    var heroCharacterData = CombatSystem.Content.ContentManager.Instance.GetCharacterData(ihero_id);
                    if(heroCharacterData != null)
                    {
                        var description = $"Using hero {heroCharacterData.CharacterName}";
                        res.Add((heroData.ingame_id == ihero_id, description));
                    }
                }
            }

            if (!String.IsNullOrEmpty(hero_class))
            {
                // Enum.TryParse is case-sensitive in this overload, so the text must match the
                // enum member's casing exactly or the requirement is dropped.
                if (Enum.TryParse(hero_class, out CharacterClass heroclass))
                {
                    var description = $"Using heroes with the {heroclass} class";
                    res.Add((heroclass == iCharacterData.CharacterClass, description));
                }
            }

            if (!String.IsNullOrEmpty(hero_attack_type))
            {
                if (Enum.TryParse(hero_attack_type, out AttackType attactType))
                {
                    var description = $"Using heroes with the {attactType} attack";
                    res.Add((attactType == iCharacterData.AttackType, description));
                }
            }

            // Zero or a negative level means no level requirement; for example, hero_level 10
            // against a level 12 hero adds (true, ...), and against a level 8 hero adds (false,
            // ...).
            if(hero_level > 0)
            {
                var description = $"Using heroes of level {hero_level} or higher";
                res.Add((heroData.level >= hero_level, description));
            }

            return res;
        }
    }
}
