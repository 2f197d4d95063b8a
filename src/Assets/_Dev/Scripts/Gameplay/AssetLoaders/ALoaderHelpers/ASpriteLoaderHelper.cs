/*
 * Abstract MonoBehaviour base for sprite loading; unlike the model loader, it declares only an
 * awaitable load by path and unloading.
 */
using System.Threading.Tasks;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class ASpriteLoaderHelper : MonoBehaviour, ISpriteLoaderHelper
    {
        public abstract Task<Sprite> LoadSpriteAsync(string path);
        public abstract void UnloadObject();
    }
}
