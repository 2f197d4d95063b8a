/*
 * Service that picks a monster id from a spawn area config and a theme id.
 */
using LevelEditor.Core;

namespace CombatSystem.Core
{
    public interface IMonsterService : IService
    {
        int GetMonsterIdByNpcTypes(ILevelSpawningAreaConfig spawnConfig, int themeId);
    }
}
