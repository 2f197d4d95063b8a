/*
 * Abstract MonoBehaviour base exposing the chosen adventure, start floor and play-again flag, with
 * setters only for floor and flag.
 */
using UnityEngine;
using CombatSystem.Core;

namespace CombatSystem.GamePlay
{
    public abstract class AAdventureSessionState : MonoBehaviour, IAdventureSessionState
    {
        /// <summary>
        /// Read-only through this type, since no setter for the adventure ID is declared.
        /// </summary>
        public abstract int AdventureID {get;}
        public abstract int SelectedFloor {get;}
        public abstract bool IsPlayAgain {get;}
        public abstract void SetIsPlayAgain(bool value);

        public abstract void SetSelectedFloor(int floor);
    }
}
