/*
 * Describes a challenge's handicaps: a locked hero skill, a debuff on the hero and a buff on the
 * monsters, each stored as text. GetBuffId and GetDebuffId turn the two buff fields into numeric
 * ids. GetBuffs builds the readable lines for all three, looking up buff names through the content
 * manager.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Core;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    [Serializable]
    public class ChallengeDebuff : IChallengeDebuff
    {
        [field: SerializeField] public string challenge_debuff_id { get; set; }
        [field: SerializeField] public string hero_skill { get; set; }
        [field: SerializeField] public string debuff_hero { get; set; }
        [field: SerializeField] public string buff_monster { get; set; }
        [field: SerializeField] public string description { get; set; }

        /// <summary>
        /// Returns the monster buff id, or -1 when buff_monster is empty or not an integer; for
        /// example, "12" gives 12 and "abc" gives -1.
        /// </summary>
        public int GetBuffId()
        {
            if (!string.IsNullOrEmpty(buff_monster) && int.TryParse(buff_monster, out var id))
            {
                return id;
            }

            return -1;
        }

        /// <summary>
        /// Parses debuff_hero the same way, so -1 again means no hero debuff.
        /// </summary>
        public int GetDebuffId()
        {
            if (!string.IsNullOrEmpty(debuff_hero) && int.TryParse(debuff_hero, out var id))
            {
                return id;
            }

            return -1;
        }

        public List<string> GetBuffs()
        {
            List<string> res = new List<string>();
            if (!String.IsNullOrEmpty(hero_skill))
            {
                // String.Compare is case-sensitive by default, so only the exact text "All"
                // produces the lock-all line; any other value is shown as one locked skill.
                if (String.Compare(hero_skill, "All") == 0)
                {
                    res.Add("Lock All Skill");
                }
                else
                {
                    res.Add("Lock skill " + hero_skill);
                }
            }

            // An id that does not parse, or that has no buff data, produces no line, so the list
            // can be shorter than the number of fields set.
            if (!String.IsNullOrEmpty(debuff_hero))
            {
                if (int.TryParse(debuff_hero, out int id)) 
                {
                    var buffData = CombatSystem.Content.ContentManager.Instance.GetBuffData(id);
                    if(buffData != null)
                    {
                        res.Add("Hero debuff " + buffData.Name);
                    }
                }
            }

            if (!String.IsNullOrEmpty(buff_monster))
            {

                if (int.TryParse(buff_monster, out int id))
                {
                    var buffData = CombatSystem.Content.ContentManager.Instance.GetBuffData(id);
                    if (buffData != null)
                    {
                        res.Add("Monster buff " + buffData.Name);
                    }
                }
            }
            return res;
        }


    }
}
