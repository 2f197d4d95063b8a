/*
 * Abstract MonoBehaviour base for ITextureLoaderHelper; subclasses implement an awaitable texture
 * load by path and an unload step.
 */
using System.Threading.Tasks;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class ATextureLoaderHelper : MonoBehaviour, ITextureLoaderHelper
    {
        public abstract Task<Texture> LoadTextureAsync(string path);
        public abstract void UnloadObject();
    }
}
