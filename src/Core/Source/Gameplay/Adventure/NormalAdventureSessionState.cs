/*
 * Session state that reads and writes every value straight through to a serialized
 * adventureGameData object instead of holding fields of its own.
 */
using UnityEngine;
using CombatSystem.Core;
using CombatSystem.Content;

namespace CombatSystem.GamePlay
{
    public class NormalAdventureSessionState : AAdventureSessionState
    {
        /// <summary>
        /// Must be assigned in the Inspector, because every property and setter dereferences it.
        /// </summary>
        [SerializeField] private ScriptableAdventureGameData adventureGameData;

        /// <summary>
        /// Only read here, since this class never writes SelectedAdventureID.
        /// </summary>
        public override int AdventureID => adventureGameData.SelectedAdventureID;
        public override int SelectedFloor => adventureGameData.SelectedStartLevel;
        public override bool IsPlayAgain => adventureGameData.IsPlayAgain;

        public override void SetSelectedFloor(int floor)
        {
            // Writes into the shared data object, so any other holder of that object sees the new
            // floor.
            adventureGameData.SelectedStartLevel = floor;
        }

        public override void SetIsPlayAgain(bool value)
        {
            adventureGameData.IsPlayAgain = value;
        }
    }
}
