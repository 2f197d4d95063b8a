/*
 * Runs world boss fights on top of the guild boss controller and overrides how boss health is set
 * and how the result is submitted. InitHPBoss copies the selected boss's maximum and current HP
 * from the world boss view model onto each monster-team unit that has an HpMax stat, and posts a
 * boss registration event for each such unit. SubmitGameResultAsync reports the damage dealt
 * together with the play's game id and hero id, then calls the success callback. On failure it
 * shows the error with a retry.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using CombatSystem.Core;
using System.Threading.Tasks;
using System;

namespace CombatSystem.GamePlay
{
    public class WorldBossGameController : GuildBossGameController
    {
        protected override void InitHPBoss()
        {
            var worldBossViewModel = APIManager.Data.WorldBossViewModel;
            IEnumerable<IGameObject> monsters = GameSpawnManager.Instance.FindAllGameObjects(TeamId.TeamMonster);
            foreach (var monster in monsters)
            {
                if (monster != null)
                {
                    var attackUnit = monster as IAttackableUnit;
                    if (attackUnit != null)
                    {
                        Dictionary<int, IStat> stats = attackUnit.Stats.Stats;
                        int statID = (int)CharacterStatType.HpMax;

                        // Monsters without an HpMax stat keep their stats and are not registered
                        // as a boss.
                        if (stats.ContainsKey(statID))
                        {
                            // Base max HP is set before current HP.
                            stats[statID].BaseValue = worldBossViewModel.SelectedBossMaxHp;
                            attackUnit.Stats.CurrentHealthPoint = worldBossViewModel.SelectedBossCurrentHP;
                            APIEventManager.Dispatcher.PostEvent(EventID.RegisterBossCharacter, attackUnit);
                        }
                    }
                }
            }
        }

        public override async void ForceExit()
        {
            // Recorded damage is cast to int, which drops any fraction, and Exit runs only after a
            // successful submit.
            await SubmitGameResultAsync((int)GameRecordController.CharacterDamageDeal, () => Exit());
        }

        async protected override Task SubmitGameResultAsync(int damage, System.Action success = null)
        {
            try
            {
                var viewModel = APIManager.Data.WorldBossViewModel;

                this.ShowApiLoadingScreen();

                var gameId = viewModel.PlayGameId;
                var heroId = viewModel.PlayHeroId;
                // The loading screen stays up for the whole request and is hidden on both the
                // success path and the failure path.
                await APIManager.Data.WorldBossViewModel.EndWorldBossGame(gameId, damage, heroId);

                this.HideApiLoadingScreen();
                success?.Invoke();
            }
            catch (Exception ex)
            {
                this.HideApiLoadingScreen();
                // The retry callback waits 1000 ms and then starts a new submit with the same
                // damage and callback without awaiting it. If that submit fails, it comes back to
                // this handler.
                this.ShowException(ex, async () =>
                {
                    await UniTask.Delay(1000);
                    _ = SubmitGameResultAsync(damage, success);
                }, false);
            }
        }
    }
}
