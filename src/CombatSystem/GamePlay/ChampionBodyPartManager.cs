/*
 * Fills the base Parts dictionary from body parts set in the Inspector, keyed by each part's name.
 */
using CombatSystem.Content;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class ChampionBodyPartManager : BaseBodyPartManager
    {
        [SerializeField] protected ExternalBodyPartData[] externalParts;
        public override void InitParts()
        {
            if (Parts != null)
                Parts.Clear();

            // Dictionary.Add throws when two parts share a name.
            foreach (ExternalBodyPartData part in externalParts)
                Parts.Add(part.Name, part);
        }
    }
}
