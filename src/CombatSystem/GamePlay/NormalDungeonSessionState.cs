using System;
using System.Threading.Tasks;
using UnityEngine;
using CombatSystem.Core;
using ScriptableObjectArchitecture;
namespace CombatSystem.GamePlay
{
    /// <summary>
    /// This class store all important data that should keep when player play Dungeon
    /// The data stored in this class : player current hero data and current dungeon data
    /// </summary>
    public class NormalDungeonSessionState : ADungeonSessionState
    {
        /// <summary>
        /// Read on each access, so it follows whichever dungeon is currently selected.
        /// </summary>
        public override int DungeonID => APIManager.Data.GameViewModel.SelectedDungeon.ID;

        /// <summary>
        /// The equipment list is refreshed only after the end-game post succeeds; an exception from
        /// either call reaches the caller.
        /// </summary>
        public override async Task<DungeonGameModel> SubmitGameResult(int gameId, int highestFloor, TypeModeGame modeGame)
        {
            try
            {
                DungeonGameModel rs = await APIManager.Data.GameViewModel.PostEndGame(gameId, highestFloor, modeGame);
                await APIManager.Data.EquipmentViewModel.GetListEquipmentDataModelAsync(0, 50);
                return rs;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
