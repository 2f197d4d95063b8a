/*
 * Loads textures by path asynchronously and releases loaded objects through UnloadObject.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface ITextureLoaderHelper
    {
        Task<Texture> LoadTextureAsync(string path);
        void UnloadObject();
    }
}
