/*
 * Keeps one loader for graphic assets that lasts across scenes. It passes model, VFX, texture,
 * sprite and spell-indicator requests to helper objects assigned in the Inspector. It loads
 * animator controllers and animation clips itself and keeps each in a cache keyed by path. Awake
 * claims the static Instance and subscribes to the scene-loading event, so each scene change asks
 * all eight helpers to unload. The two animation caches are not part of that unload, so their
 * entries stay across scenes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

namespace CombatSystem.GamePlay
{
    public class GraphicLoader : MonoBehaviour, IGraphicLoader
    {
        /// <summary>
        /// Set by the first instance to run Awake; until then it is null.
        /// </summary>
        public static GraphicLoader Instance { get; protected set; }

        [SerializeField] AVfxLoaderHelper vfxLoaderHelper;
        [SerializeField] AModelLoaderHelper characterModelLoaderHelper;
        [SerializeField] AModelLoaderHelper projectileModelLoaderHelper;
        [SerializeField] AModelLoaderHelper equipmentModelLoaderHelper;
        [SerializeField] AModelLoaderHelper mapPropModelLoaderHelper;
        [SerializeField] ATextureLoaderHelper textureLoaderHelper;
        [SerializeField] ASpriteLoaderHelper spriteLoaderHelper;
        [SerializeField] ASpellIndicatorLoaderHelper spellIndicatorLoaderHelper;
        [SerializeField] RenderTexture[] arrRenderTexture;

        public IVfxLoaderHelper VfxLoaderHelper => vfxLoaderHelper;

        public IModelLoaderHelper CharacterModelLoaderHelper => characterModelLoaderHelper;

        public IModelLoaderHelper MapPropModelLoaderHelper => mapPropModelLoaderHelper;

        public IModelLoaderHelper ProjectileModelLoaderHelper => projectileModelLoaderHelper;

        public IModelLoaderHelper EquipmentModelLoaderHelper => equipmentModelLoaderHelper;

        public ITextureLoaderHelper TextureLoaderHelper => textureLoaderHelper;

        public ISpriteLoaderHelper SpriteLoaderHelper => spriteLoaderHelper;

        public ISpellIndicatorLoaderHelper SpellIndicatorLoaderHelper => spellIndicatorLoaderHelper;

        protected virtual void Awake()
        {
            // A copy that wakes later, for example from a scene reloaded with this object in it,
            // destroys itself so Instance keeps pointing at the surviving original.
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            // Keeping the object alive across scene loads is what lets the static Instance and
            // both caches outlive a scene.
            DontDestroyOnLoad(gameObject);
            // The event triggers UnloadAllAssets on every scene start, so helpers drop their
            // objects before the new scene requests its own.
            APIEventManager.Dispatcher.RegisterListener(EventID.SceneStartLoading,
                OnSceneStartLoading);
        }

        private void OnDestroy()
        {
        }

        private void OnSceneStartLoading(object e)
        {
            UnloadAllAssets();
        }

        public RenderTexture GetRenderTexture(int index)
        {
            // Out-of-range indices snap to the ends instead of throwing: with four textures, index
            // -2 returns element 0 and index 9 returns element 3.
            return arrRenderTexture[Mathf.Clamp(index, 0, arrRenderTexture.Length - 1)];
        }


        //---Load Prefab---
        public async Task<GameObject> LoadCharacterModelAsync(string path)
        {
            return await CharacterModelLoaderHelper.LoadModelAsync(path);
        }

        public async Task<GameObject> LoadVfxAsync(string path)
        {
            return await VfxLoaderHelper.LoadVfxAsync(path);
        }

        /// <summary>
        /// Path-keyed caches for the two asset kinds this class loads directly; a repeat request
        /// for a cached path returns the stored object without loading again.
        /// </summary>
        private Dictionary<string, AnimationClip> animationDictionary = new Dictionary<string, AnimationClip>();
        private Dictionary<string, RuntimeAnimatorController> animatorDictionary = new Dictionary<string, RuntimeAnimatorController>();

        public async Task<RuntimeAnimatorController> LoadAnimatorAsync(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new InvalidOperationException("Input path is null");

            if (animatorDictionary.ContainsKey(path))
                return animatorDictionary[path];

            // The cache check happens before this await, so two overlapping calls for the same
            // path can both reach this load.
            var animator = await Addressables.LoadAssetAsync<RuntimeAnimatorController>(path);
            if (animator == null)
                throw new FileNotFoundException("Asset not found, path: " + path);

            // TryAdd keeps whichever result was stored first and does not throw when an
            // overlapping call already added the same path.
            animatorDictionary.TryAdd(path, animator);
            return animator;
        }

        public async Task<AnimationClip> LoadAnimationAsync(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new InvalidOperationException("Input path is null");

            if (animationDictionary.ContainsKey(path))
                return animationDictionary[path];
            
            // Clips come from Resources rather than Addressables, so the path is relative to a
            // Resources folder; a missing clip produces null, which the next check turns into an
            // exception.
            var clip = await Resources.LoadAsync<AnimationClip>(path) as AnimationClip;
            if (clip == null)
                throw new FileNotFoundException("Asset not found, path: " + path);

            animationDictionary.TryAdd(path, clip);
            return clip;
        }

        public async Task<Texture> LoadTextureAsync(string path)
        {
            return await TextureLoaderHelper.LoadTextureAsync(path);
        }

        public async Task<Sprite> LoadSpriteAsync(string path)
        {
            return await SpriteLoaderHelper.LoadSpriteAsync(path);
        }

        public async Task<GameObject> LoadEquipmentModelAsync(string path)
        {
            return await EquipmentModelLoaderHelper.LoadModelAsync(path);
        }

        public async Task<GameObject> LoadProjectileModelAsync(string path)
        {
            return await ProjectileModelLoaderHelper.LoadModelAsync(path);
        }

        //---Load Asset---
        public async Task<GameObject> LoadMapPropModelAsync(string path)
        {
            return await MapPropModelLoaderHelper.LoadModelAsync(path);
        }

        public GameObject LoadMapPropModel(string path)
        {
            return MapPropModelLoaderHelper.LoadModel(path);
        }

        public async Task<BaseSpellIndicator> LoadSpellControlledIndicator(string path)
        {
            return await SpellIndicatorLoaderHelper.LoadSpellControlledIndicatorAsync(path);
        }

        public async Task PreloadTextures(IEnumerable<string> paths)
        {
            // Textures load one after another, and if one load throws, the textures after it are
            // not loaded.
            foreach (var path in paths) await LoadTextureAsync(path);
        }

        public void UnloadAllAssets()
        {
            // Calls UnloadObject on all eight helpers in turn.
            vfxLoaderHelper.UnloadObject();
            characterModelLoaderHelper.UnloadObject();
            projectileModelLoaderHelper.UnloadObject();
            equipmentModelLoaderHelper.UnloadObject();
            mapPropModelLoaderHelper.UnloadObject();
            textureLoaderHelper.UnloadObject();
            spriteLoaderHelper.UnloadObject();
            spellIndicatorLoaderHelper.UnloadObject();
        }
    }
}
