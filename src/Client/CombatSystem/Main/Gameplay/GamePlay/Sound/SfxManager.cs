/*
 * Plays sound effects by ID. It looks up sfx data in ContentManager, scales volume by the
 * SfxVolume in ScriptableGameSettings, takes a pooled SfxHandler, places it and starts its
 * asynchronous playback. World sounds play at the caller's position, while UI sounds load the clip
 * synchronously through the helper and play at this object's position. The handler pool is built
 * in Start, so creating handlers needs Start to have run first. The serialized ASfxManagerHelper
 * does the clip loading, and the first instance to wake becomes the static Instance.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using CombatSystem.Content;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;

namespace CombatSystem.GamePlay
{
    public class SfxManager : MonoBehaviour, ISfxManager
    {
        [SerializeField] private ASfxManagerHelper sfxManagerHelper;
        public ISfxManagerHelper SfxManagerHelper => this.sfxManagerHelper;

        [SerializeField] private SfxHandler sfxHandlerPrefab;

        [SerializeField] private ScriptableGameSettings gameSettings;

        private ObjectPooler sfxHandlerObjectPool;

        public static SfxManager Instance { get; private set; }
        Dictionary<int, AudioClip> cachedClips = new Dictionary<int, AudioClip>();

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        private void OnDestroy()
        {
            Instance = null;
            cachedClips.Clear();
        }

        // Start is called before the first frame update
        void Start()
        {
            sfxHandlerObjectPool = new ObjectPooler(sfxHandlerPrefab, CreateSfxHandler);
        }

        /// <summary>
        /// Pool factory that creates each new handler as a child of this manager's transform.
        /// </summary>
        IPoolableObject CreateSfxHandler()
        {
            var sfxHandler = Instantiate<SfxHandler>(sfxHandlerPrefab, transform);
            sfxHandler.transform.SetParent(transform);
            return sfxHandler;
        }
        public AudioClip LoadAudioClip(ISfxData data)
        {
            return this.SfxManagerHelper.LoadAudioClip(data);
        }
        public async Task<AudioClip> LoadAudioClipAsync(ISfxData data)
        {
            return await this.SfxManagerHelper.LoadAudioClipAsync(data);
        }
        public void RemoveHandler(ISfxHandler sfxHandler)
        {
            sfxHandler.Remove();
        }

        public void PlaySfx(int sfxID, ISfxPlayParameters parameters)
        {
            // With sfx disabled in settings, the call returns before any lookup or volume change.
            if (!gameSettings.UseSfx)
            {
                return;
            }

            var data = ContentManager.Instance.GetSfxData(sfxID);

            if (data == null)
            {
                Debug.Log($"No sfx data for {sfxID}");
                return;
            }
            // Scales the caller's parameters in place: a volume of 0.5 with SfxVolume 0.8 becomes
            // 0.4 before the handler sees it.
            parameters.Volume *= gameSettings.SfxVolume;
            var sfxHandler = CreateSfxHandler(data.Name, parameters.Position.x, parameters.Position.y, parameters.Position.z);
            // The returned task is not awaited, so PlaySfx returns while the handler plays.
            sfxHandler.PlaySfxAsync(data, parameters);

        }

        public void PlayUISfx(int sfxID, float pitch, float volume, float duration, float delay)
        {
            if (!gameSettings.UseSfx)
            {
                return;
            }

            var data = ContentManager.Instance.GetSfxData(sfxID);

            if (data == null)
            {
                Debug.LogWarning($"No sfx data for {sfxID}");
                return;
            }

            var clip = LoadAudioClip(data);
            // Volume is scaled once here: 1.0 at SfxVolume 0.8 plays at 0.8.
            PlaySfx(data, clip, pitch, volume * gameSettings.SfxVolume, duration, delay);
        }

        void PlaySfx(ISfxData data, AudioClip clip, float pitch, float volume, float duration, float delay)
        {
            if (!gameSettings.UseSfx)
            {
                return;
            }

            Debug.Log($"play sfx: {data.SfxID}");
            // UI sounds play at this manager's own position with no attached object.
            var pos = transform.position;

            var sfxHandler = CreateSfxHandler(data.Name, pos.x, pos.y, pos.z);
            sfxHandler.PlaySfxAsync(data, new SfxPlayParameters
            {
                AttachGameObject = null,
                Delay = delay,
                Pitch = pitch,
                Volume = volume,
                Duration = duration,
                Position = pos
            });
        }

        public ISfxHandler CreateSfxHandler(string sfxName, float positionX = 0, float positionY = 0, float positionZ = 0)
        {
            // Takes a handler from the pool and places it at the given position with identity
            // rotation before returning it as ISfxHandler.
            var instance = this.sfxHandlerObjectPool.GetObject();
            instance.Init(new Vector3(positionX, positionY, positionZ), Quaternion.identity);
            return instance as ISfxHandler;
        }
    }
}
