/*
 * Declares an asynchronous loader for graphic assets addressed by string paths. It exposes a
 * helper for each asset category and awaitable load methods for models, animations, textures,
 * sprites, animators, effects and spell indicators. It also offers batch texture preloading and
 * one call that releases every loaded asset.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CombatSystem.GamePlay;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IGraphicLoader 
    {
        IVfxLoaderHelper VfxLoaderHelper { get; }
        IModelLoaderHelper CharacterModelLoaderHelper { get; }
        IModelLoaderHelper MapPropModelLoaderHelper { get; }
        IModelLoaderHelper ProjectileModelLoaderHelper { get; }
        IModelLoaderHelper EquipmentModelLoaderHelper { get; }
        ISpellIndicatorLoaderHelper SpellIndicatorLoaderHelper { get; }
        ITextureLoaderHelper TextureLoaderHelper { get; }
        ISpriteLoaderHelper SpriteLoaderHelper { get; }
        
        
        /// <summary>
        /// Model loading is split into character, equipment, projectile and map prop categories,
        /// matching the separate model helpers above.
        /// </summary>
        Task<GameObject> LoadCharacterModelAsync(string path);
        Task<GameObject> LoadEquipmentModelAsync(string path);
        Task<GameObject> LoadProjectileModelAsync(string path);
        Task<GameObject> LoadMapPropModelAsync(string path);
        Task<AnimationClip> LoadAnimationAsync(string path);
        Task<Texture> LoadTextureAsync(string path);
        Task<Sprite> LoadSpriteAsync(string path);
        Task<RuntimeAnimatorController> LoadAnimatorAsync(string path);
        Task<GameObject> LoadVfxAsync(string path);
        Task<BaseSpellIndicator> LoadSpellControlledIndicator(string path);
        /// <summary>
        /// Returns a bare Task, so callers can await completion but receive no textures.
        /// </summary>
        Task PreloadTextures(IEnumerable<string> paths);
        
        void UnloadAllAssets();
    }
}
