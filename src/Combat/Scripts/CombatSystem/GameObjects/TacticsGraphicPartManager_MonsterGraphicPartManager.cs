/*
 * Rebuilds the part dictionary from the serialized monster part array, clearing it first so
 * repeated InitParts calls do not add entries twice.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using TMPro;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class MonsterGraphicPartManager : BaseGraphicPartManager
    {
        [SerializeField] private ExternalMonsterGraphicPart[] graphicParts;

        public override void InitParts()
        {
            Parts?.Clear();
            foreach (var part in graphicParts)
            {
                // Dictionary.Add throws on a repeated part name, so names in the array must be
                // unique.
                Parts.Add(part.Name, part);
            }
        }
    }
}
