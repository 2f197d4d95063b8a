/*
 * Monster spawning for a built map: Init, plus asynchronous generation for the first time and per
 * level.
 */
using LevelEditor.Core;
using System.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public interface ISpawnSystem
    {
        public void Init();
        public Task GenerateLevelMonster(IMapBuiltData mapBuiltData);
        public Task GenerateFirstTime(IMapBuiltData mapBuiltData);
    }
}
