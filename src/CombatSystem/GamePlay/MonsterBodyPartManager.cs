/*
 * Fills the base Parts dictionary from monster body parts set in the Inspector, keyed by each
 * part's name.
 */
using CombatSystem.Content;
using UnityEngine;


namespace CombatSystem.GamePlay
{
    public class MonsterBodyPartManager : BaseBodyPartManager
    { 
        [SerializeField] ExternalMonsterBodyPart[] externalParts;
        public override void InitParts()
        {
            if (Parts != null)
                Parts.Clear();

            // Dictionary.Add throws when two parts share a name.
            foreach (ExternalMonsterBodyPart part in externalParts)
                Parts.Add(part.Name, part);
        }
    }
}
