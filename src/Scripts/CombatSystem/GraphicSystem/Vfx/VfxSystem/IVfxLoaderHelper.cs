/*
 * Loads VFX prefabs by path, either asynchronously or synchronously, and releases them through
 * UnloadObject.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IVfxLoaderHelper
    {
        Task<GameObject> LoadVfxAsync(string path);
        GameObject LoadVfx(string path);
        void UnloadObject();
    }
}
