/*
 * A single persistent BGMManager plays background music through one AudioSource. PlayBGMusic looks
 * up a music config by id, loads its clip through the helper, and sets the volume to the config's
 * volume times the settings' music volume. It then loops the clip or plays it once. Settings
 * events rescale the volume or start and stop playback, and ad events pause and resume it. Start
 * adds these listeners and OnDestroy removes them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

namespace CombatSystem.GamePlay
{
    using CombatSystem.Content;
    using CombatSystem.Core;

    /// <summary>
    /// Manage the background sound
    /// </summary>
    public class BGMManager : MonoBehaviour, IBMManager
    {
        public static BGMManager Instance { get; private set; }

        [SerializeField]
        private ABgmManagerHelper bgmManagerHelper;

        [SerializeField]
        private ScriptableGameSettings gameSettings;

        [SerializeField]
        private AudioSource audioSource;

        private Dictionary<int, AudioClip> cachedMusic = new Dictionary<int, AudioClip>();

        /// <summary>
        /// The chosen config's own volume, kept so a later settings change can rescale it without
        /// reloading the config.
        /// </summary>
        private float currentMusicVolume;

        public IBGMManagerHelper BgmManagerHelper => this.bgmManagerHelper;

        private void Awake()
        {
            // The first instance survives scene loads, and any later copy destroys its whole
            // GameObject.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        private void Start()
        {
            this.gameSettings?.onMusicVolumeChanged.AddListener(this.OnMusicChanged);
            this.gameSettings?.onUseMusicChanged.AddListener(this.OnUseMusicChanged);
            
            APIEventManager.Dispatcher.RegisterListener(EventID.BeginWatchingAds, this.OnBeginWatchAd);
            APIEventManager.Dispatcher.RegisterListener(EventID.EndWatchingAds, this.OnEndWatchAd);
        }

        private void OnDestroy()
        {
            this.cachedMusic.Clear();
            this.gameSettings?.onMusicVolumeChanged.RemoveListener(this.OnMusicChanged);
            this.gameSettings?.onUseMusicChanged.RemoveListener(this.OnUseMusicChanged);
            
            APIEventManager.Dispatcher.RemoveListener(EventID.BeginWatchingAds, this.OnBeginWatchAd);
            APIEventManager.Dispatcher.RemoveListener(EventID.EndWatchingAds, this.OnEndWatchAd);
        }

        /// <summary>
        /// Preload for cache the audio can cause a lag.
        /// Only use for audio that frequently appear
        /// /// </summary>
        public async Task PreloadAudio(IEnumerable<IBackgroundMusicConfig> configs)
        {
            // Only configs flagged UsePreLoad are loaded, one at a time, and each load is awaited
            // before the next starts.
            var preLoaded = configs.Where(config => config.UsePreLoad);
            foreach (var item in preLoaded)
            {
                await this.BgmManagerHelper.LoadAudioClipAsync(item);
            }
        }

        private void OnMusicChanged(float value)
        {
            // For example, a track volume of 0.5 and a setting of 0.8 give an output of 0.4.
            audioSource.volume = currentMusicVolume * value;
        }

        private void OnEndWatchAd(object obj)
        {
            this.audioSource.Play();
        }

        private void OnBeginWatchAd(object obj)
        {
            // Pause rather than Stop, so the Play call in OnEndWatchAd resumes from the same
            // position.
            this.audioSource.Pause();
        }
        
        private void OnUseMusicChanged(bool value)
        {
            // Play restarts whatever clip is assigned to audioSource.clip, which is the last
            // looped track, because one-shot clips are never assigned there.
            if (value)
            {
                audioSource.Play();
            }
            else
            {
                audioSource.Stop();
            }
        }

        private void OnPlayMusic(int id)
        {
            this.PlayBGMusic(id);
        }

        private void OnStopPlayingMusic()
        {
            this.StopPlayingBGMusic();
        }

        public async void PlayBGMusic(int configID)
        {
            // With music disabled, nothing is loaded and the assigned clip is left unchanged.
            if (!this.gameSettings.UseMusic)
                return;

            var musicData = ContentManager.Instance.GetBackgroundMusicConfig(configID);
            if (musicData == null)
            {
                Debug.Log($"No BG Music config for {configID}");
                return;
            }

            // PlayBGMusic is async void, so a failure here cannot reach a caller and is only
            // logged.
            try
            {
                var clip = await this.BgmManagerHelper.LoadAudioClipAsync(musicData);
                this.currentMusicVolume = musicData.Volume;
                audioSource.volume = this.currentMusicVolume * gameSettings.MusicVolume;
                
                // The volume is refreshed before this check, so requesting the track that is
                // already playing updates its volume without restarting it.
                if (audioSource.isPlaying && audioSource.clip == clip)
                    return;

                if (musicData.UseLoop)
                {
                    audioSource.clip = clip;
                    audioSource.loop = true;
                    audioSource.Play();
                }
                else
                {
                    // PlayOneShot leaves audioSource.clip unchanged, so a previously looped clip
                    // stops looping but sounds until it ends.
                    audioSource.loop = false;
                    audioSource.PlayOneShot(clip);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex);
            }
        }

        public void StopPlayingBGMusic()
        {
            audioSource.Stop();
        }
    }
}
