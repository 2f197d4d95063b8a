/*
 * Abstract MonoBehaviour base that fulfils ISpellIndicatorLoaderHelper; concrete subclasses
 * implement loading a BaseSpellIndicator from a path, either blocking or as a Task, plus
 * unloading.
 */
using System.Threading.Tasks;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class ASpellIndicatorLoaderHelper : MonoBehaviour, ISpellIndicatorLoaderHelper
    {
        public abstract BaseSpellIndicator LoadSpellControlledIndicator(string path);
        public abstract Task<BaseSpellIndicator> LoadSpellControlledIndicatorAsync(string path);
        public abstract void UnloadObject();
    }
}
