// Stand-in for Unity's audio, particle, video, timeline, tilemap and pool types; nothing is heard or drawn,
// they keep state, advance with EngineLoop frames and raise their callbacks.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class ModuleTicks
    {
        // Runs tick once a frame while the component lives and tick returns true.
        public static void Run(Component owner, Func<bool> tick) => EngineLoop.Register(() => owner != null && tick());
    }

    public class AudioClip : Object
    {
        [SerializeField] float m_Length;
        public float length => m_Length;
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        bool ticking, paused;
        float delay;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        public AudioClip lastOneShot { get; private set; }

        public void Play() { Stop(); if (clip == null) return; isPlaying = true; StartTicking(); }
        public void PlayDelayed(float seconds) { Play(); delay = Mathf.Max(0f, seconds); }
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) => lastOneShot = oneShot;
        public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
        public void UnPause() { if (paused) { paused = false; isPlaying = true; StartTicking(); } }
        public void Stop() { isPlaying = false; paused = false; time = 0f; delay = 0f; }

        void StartTicking()
        {
            if (ticking) return;
            ticking = true;
            ModuleTicks.Run(this, () =>
            {
                if (!isPlaying) return ticking = false;
                if (!isActiveAndEnabled) return true;
                if (delay > 0f) { delay -= Time.deltaTime; return true; }
                // AudioListener.pause is not checked, so time keeps advancing while Unity would
                // hold paused audio.
                time += Time.deltaTime * Mathf.Abs(pitch);
                float len = clip != null ? clip.length : 0f;
                if (len > 0f && time >= len)
                {
                    if (loop) time %= len;
                    else { Stop(); return ticking = false; }
                }
                return true;
            });
        }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool isStopped => !isPlaying && !isPaused;
        public bool isEmitting => isPlaying;
        /// <summary>
        /// particleCount never rises because nothing is emitted here, unlike Unity, and a playing
        /// system never ends by reaching its duration.
        /// </summary>
        public int particleCount { get; private set; }

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play(bool withChildren = true) { foreach (var p in Systems(withChildren)) { p.isPlaying = true; p.isPaused = false; } }
        public void Pause(bool withChildren = true) { foreach (var p in Systems(withChildren)) if (p.isPlaying) { p.isPlaying = false; p.isPaused = true; } }
        public void Clear(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.particleCount = 0; }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var p in Systems(withChildren))
            {
                // isPlaying drops at once even with StopEmitting; in Unity it stays true until the
                // particles still alive have died.
                p.isPlaying = false; p.isPaused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.particleCount = 0;
            }
        }
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public class VideoClip : Object
    {
        [SerializeField] double m_Length;
        public double length => m_Length;
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        public event EventHandler prepareCompleted;
        bool ticking;

        // The scene assigns a clip in Unity; here a missing one is a blank clip of unknown (zero) length.
        public VideoClip clip { get; set; } = new VideoClip { name = "clip" };
        public string url { get; set; } = "";
        public VideoSource source { get; set; }
        public double time { get; set; }
        /// <summary>
        /// A Url source has zero length here, so a playing URL video reaches its end on the first
        /// frame it advances; Unity reads the real length.
        /// </summary>
        public double length => source == VideoSource.VideoClip && clip != null ? clip.length : 0d;
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool isPrepared { get; private set; }
        public bool isLooping { get; set; }
        public float playbackSpeed { get; set; } = 1f;

        public void Prepare()
        {
            if (isPrepared) return;
            EngineLoop.Post(() => { if (this == null || isPrepared) return; isPrepared = true; prepareCompleted?.Invoke(this); });
        }

        public void Play()
        {
            if (isPlaying) return;
            // Preparing on Play happens at once and prepareCompleted fires inside Play, where
            // Unity prepares in the background and starts playing later.
            if (!isPrepared) { isPrepared = true; prepareCompleted?.Invoke(this); }
            isPlaying = true; isPaused = false;
            if (ticking) return;
            ticking = true;
            ModuleTicks.Run(this, () =>
            {
                if (!isPlaying) return ticking = false;
                if (!isActiveAndEnabled) return true;
                time += Time.deltaTime * playbackSpeed;
                if (time < length) return true;
                if (isLooping) { time = 0d; loopPointReached?.Invoke(this); return true; }
                isPlaying = false;
                loopPointReached?.Invoke(this);
                return ticking = false;
            });
        }

        public void Pause() { if (isPlaying) { isPlaying = false; isPaused = true; } }
        public void Stop() { isPlaying = false; isPaused = false; isPrepared = false; time = 0d; }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1 }
    public enum DirectorWrapMode { Hold = 0, Loop = 1, None = 2 }

    public class PlayableDirector : Behaviour
    {
        public event Action<PlayableDirector> stopped;
        bool ticking;

        public PlayState state { get; private set; }
        public double time { get; set; }
        /// <summary>
        /// duration is settable here; Unity's is read-only and comes from the assigned asset.
        /// </summary>
        public double duration { get; set; }
        public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.None;

        public void Play()
        {
            if (state == PlayState.Playing) return;
            state = PlayState.Playing;
            if (ticking) return;
            ticking = true;
            ModuleTicks.Run(this, () =>
            {
                if (state != PlayState.Playing) return ticking = false;
                if (!isActiveAndEnabled) return true;
                time += Time.deltaTime;
                if (time < duration) return true;
                if (extrapolationMode == DirectorWrapMode.Loop && duration > 0d) { time %= duration; return true; }
                if (extrapolationMode == DirectorWrapMode.Hold) { time = duration; return true; }
                Stop();
                return ticking = false;
            });
        }

        public void Pause() { if (state != PlayState.Playing) return; state = PlayState.Paused; }
        public void Stop() { bool was = state == PlayState.Playing || time > 0d; state = PlayState.Paused; time = 0d; if (was) stopped?.Invoke(this); }
    }
}

namespace UnityEngine.Tilemaps
{
    /// <summary>
    /// An empty class: Unity's tile members are absent.
    /// </summary>
    public class Tilemap : Behaviour { }
}

namespace UnityEngine.Pool
{
    public interface IObjectPool<T> where T : class
    {
        int CountInactive { get; }
        T Get();
        void Release(T element);
        void Clear();
    }

    public class ObjectPool<T> : IObjectPool<T>, IDisposable where T : class
    {
        readonly Stack<T> inactive;
        readonly Func<T> createFunc;
        readonly Action<T> actionOnGet, actionOnRelease, actionOnDestroy;
        readonly bool collectionCheck;
        readonly int maxSize;

        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null,
            bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            if (createFunc == null) throw new ArgumentNullException(nameof(createFunc));
            if (maxSize <= 0) throw new ArgumentException("Max Size must be greater than 0", nameof(maxSize));
            inactive = new Stack<T>(defaultCapacity);
            this.createFunc = createFunc; this.actionOnGet = actionOnGet; this.actionOnRelease = actionOnRelease;
            this.actionOnDestroy = actionOnDestroy; this.collectionCheck = collectionCheck; this.maxSize = maxSize;
        }

        public int CountAll { get; private set; }
        public int CountActive => CountAll - CountInactive;
        public int CountInactive => inactive.Count;

        public T Get()
        {
            T element;
            if (inactive.Count == 0) { element = createFunc(); CountAll++; }
            else element = inactive.Pop();
            actionOnGet?.Invoke(element);
            return element;
        }

        public void Release(T element)
        {
            if (collectionCheck && inactive.Count > 0 && inactive.Contains(element))
                throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            actionOnRelease?.Invoke(element);
            if (inactive.Count < maxSize) inactive.Push(element);
            else { CountAll--; actionOnDestroy?.Invoke(element); }
        }

        public void Clear()
        {
            if (actionOnDestroy != null) foreach (var e in inactive) actionOnDestroy(e);
            inactive.Clear();
            CountAll = 0;
        }

        public void Dispose() => Clear();
    }
}
