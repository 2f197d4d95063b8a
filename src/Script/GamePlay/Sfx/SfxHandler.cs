/*
 * Plays one pooled sound effect and asks the manager to remove it once its playing time has
 * passed. PlaySfx or PlaySfxAsync loads the clip through SfxManager, can attach the object to a
 * target, and sets up the AudioSource. The per-frame countdown starts only after any delay has
 * passed. Release stops and clears the source and moves the object back under the pool holder,
 * while Remove stops playback and returns the handler to its pool.
 */
using CombatSystem.Core;
using DG.Tweening;
using System;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class SfxHandler : MonoBehaviour, ISfxHandler
    {
        #region METHODS

        private void Update()
        {
            OnUpdate(Time.deltaTime);
        }

        public void OnUpdate(float deltaTime)
        {
            if (startedPlay)
            {
                // The countdown runs only while startedPlay is set, so a start delay does not
                // count against the duration. Because startedPlay is cleared before the manager
                // call, removal is requested once.
                CurrentTime -= deltaTime;

                if (CurrentTime <= 0)
                {
                    startedPlay = false;
                    SfxManager.Instance.RemoveHandler(this);
                }
            }
        }


        public void PlaySfx(ISfxData sfxData, ISfxPlayParameters parameters)
        {
            Data = sfxData;

            if (parameters.AttachGameObject != null)
                transform.SetParent(parameters.AttachGameObject.GameObject.transform);


            var clip = SfxManager.Instance.LoadAudioClip(sfxData);
            
            PlayAudio(clip, parameters.Pitch, parameters.Volume, parameters.Delay,
                parameters.Duration, parameters.Loop);
        }

        /// <summary>
        /// async void means callers cannot await this method or catch its errors. Load errors are
        /// therefore caught and logged here.
        /// </summary>
        public async void PlaySfxAsync(ISfxData sfxData, ISfxPlayParameters parameters)
        {
            Data = sfxData;

            if (parameters.AttachGameObject != null)
                transform.SetParent(parameters.AttachGameObject.GameObject.transform);

            try
            {
                var clip = await SfxManager.Instance.LoadAudioClipAsync(sfxData);
                PlayAudio(clip, parameters.Pitch, parameters.Volume, parameters.Delay,
                    parameters.Duration, parameters.Loop);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        private void PlayAudio(AudioClip clip,
            float pitch, float volume, float delay, float duration, bool loop)
        {
            // Checked again because an async load can finish after the object, source or clip is
            // gone.
            if (gameObject == null || audioSource == null || clip == null) return;

            // A duration of -1 means the clip length is used. Dividing by pitch turns clip time
            // into real time: a 2 s clip at pitch 2 counts down from 1 s.
            CurrentTime = (duration != -1 ? duration : clip.length) / pitch;

            audioSource.pitch = pitch;
            audioSource.volume = volume;
            audioSource.clip = clip;
            audioSource.loop = loop;

            if (delay > 0)
            {
                audioSource.PlayDelayed(delay);

                // The tween sets startedPlay when the delayed sound begins, so the countdown
                // starts together with the sound.
                DOVirtual.DelayedCall(delay, () =>
                {
                    startedPlay = true;
                });

                return;
            }

            audioSource.Play();

            startedPlay = true;
        }

        public void StopSfx()
        {
            audioSource.Stop();
        }

        public void Remove()
        {
            StopSfx();
            Pool.ReleasePoolObject(this);
        }

        public void Init(Vector3 position, Quaternion rotation, object additionalData)
        {
            transform.position = position;
            transform.rotation = rotation;
            gameObject.SetActive(true);
            Released = false;
        }

        public void Release(bool shouldDestroy)
        {
            if (shouldDestroy)
            {
                Destroy(gameObject);
                return;
            }

            if (gameObject != null)
            {
                gameObject.SetActive(false);
                // Moving the object back under the pool holder undoes any attachment from PlaySfx.
                // Otherwise the pooled object would follow that target and be destroyed along with
                // it.
                transform.SetParent(GameSpawnManager.ObjectPoolHolder);
            }

            startedPlay = false;
            CurrentTime = 0;
            Data = null;
            audioSource.Stop();
            audioSource.clip = null;

            Released = true;
            Allocated = false;
        }

        public void RemoveFromPool()
        {
            Destroy(gameObject);
        }

        #endregion

        #region FIELDS

        [SerializeField] private AudioSource audioSource;

        private bool startedPlay;

        #endregion

        #region PROPERTIES

        public IObjectPooler Pool { get; set; }
        public float CurrentTime { get; private set; }
        public ISfxData Data { get; private set; }
        public bool Released { get; private set; }
        public bool Allocated { get; set; }

        #endregion
    }
}
