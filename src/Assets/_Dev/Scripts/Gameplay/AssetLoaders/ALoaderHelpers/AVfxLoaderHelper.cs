/*
 * Abstract MonoBehaviour base for IVfxLoaderHelper; concrete subclasses implement both awaitable
 * and blocking VFX GameObject loads by path, plus unloading.
 */
using System.Threading.Tasks;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class AVfxLoaderHelper : MonoBehaviour, IVfxLoaderHelper
    {
        public abstract Task<GameObject> LoadVfxAsync(string path);
        public abstract GameObject LoadVfx(string path);
        public abstract void UnloadObject();
    }
}
