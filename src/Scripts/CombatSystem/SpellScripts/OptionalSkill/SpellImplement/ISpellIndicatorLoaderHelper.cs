/*
 * Loads a BaseSpellIndicator by path, asynchronously or synchronously, and releases loaded objects
 * through UnloadObject; it returns the GamePlay type, hence that import.
 */
using CombatSystem.GamePlay;
using System.Threading.Tasks;

namespace CombatSystem.Core
{
    public interface ISpellIndicatorLoaderHelper
    {
        Task<BaseSpellIndicator> LoadSpellControlledIndicatorAsync(string path);

        BaseSpellIndicator LoadSpellControlledIndicator(string path);

        void UnloadObject();
    }
}
