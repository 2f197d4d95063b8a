/*
 * Loads sprites by path asynchronously and releases loaded objects through UnloadObject.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface ISpriteLoaderHelper
    {
        Task<Sprite> LoadSpriteAsync(string path);
        void UnloadObject();
    }
}
