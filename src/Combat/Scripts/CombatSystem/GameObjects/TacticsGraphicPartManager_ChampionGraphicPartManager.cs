/*
 * Rebuilds the part dictionary from the serialized external part array, clearing it first so
 * repeated InitParts calls do not add entries twice.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using TMPro;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class ChampionGraphicPartManager : BaseGraphicPartManager
    {
        [SerializeField] protected ExternalGraphicPartData[] externalParts;

        public override void InitParts()
        {
            Parts?.Clear();
            foreach (var part in externalParts)
            {
                // Dictionary.Add throws on a repeated part name, so names in the array must be
                // unique.
                Parts.Add(part.Name, part);
            }
        }
    }
}
