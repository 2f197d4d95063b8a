// Stand-in for spine-unity (Spine, Spine.Unity): skeleton data, animation state and SkeletonGraphic as plain state keepers.
// Nothing is drawn; a track's time advances with the engine loop while its SkeletonGraphic is active, and Complete fires
// when an animation reaches its end (every cycle when looping).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; }
        public float Duration { get; }
    }

    public class SkeletonData
    {
        public List<Animation> Animations { get; } = new List<Animation>();

        public Animation FindAnimation(string animationName) => Animations.Find(a => a.Name == animationName);
    }

    public class TrackEntry
    {
        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            TrackIndex = trackIndex;
            Animation = animation;
            Loop = loop;
        }

        public int TrackIndex { get; }
        public Animation Animation { get; }
        public bool Loop { get; set; }
        public float TimeScale { get; set; } = 1f;
        public float TrackTime { get; set; }
        public bool IsComplete { get; private set; }

        public event AnimationState.TrackEntryDelegate Complete;

        internal void Advance(float delta)
        {
            // A finished non-looping entry stops advancing here, so its TrackTime stays near the
            // end, whereas spine-unity keeps adding to trackTime after the animation ends.
            if (IsComplete && !Loop) return;
            var before = TrackTime;
            TrackTime += delta * TimeScale;
            var duration = Animation.Duration;
            bool reachedEnd = duration <= 0f
                ? true
                : Loop ? Mathf.Floor(TrackTime / duration) > Mathf.Floor(before / duration) : TrackTime >= duration;
            if (!reachedEnd) return;
            IsComplete = true;
            Complete?.Invoke(this);
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        private readonly SkeletonData data;
        private readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data) => this.data = data;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var animation = data.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            while (tracks.Count <= trackIndex) tracks.Add(null);
            return tracks[trackIndex] = new TrackEntry(trackIndex, animation, loop);
        }

        /// <summary>
        /// Clearing only drops the entry here and raises no End or Interrupt event, which
        /// spine-unity's AnimationState raises; this stub has no such events at all.
        /// </summary>
        public void ClearTrack(int trackIndex)
        {
            if (trackIndex < tracks.Count) tracks[trackIndex] = null;
        }

        public void ClearTracks() => tracks.Clear();

        public void Update(float delta)
        {
            foreach (var entry in tracks.ToArray())
                if (entry != null && tracks.Contains(entry)) entry.Advance(delta);
        }
    }
}

namespace Spine.Unity
{
    // The exported skeleton reduced to what the stand-in needs: its animations and their lengths
    // (a blank asset holds Spine's default "animation" of one second).
    public class SkeletonDataAsset : ScriptableObject
    {
        [Serializable]
        public class AnimationInfo
        {
            public string name;
            public float duration;
        }

        public List<AnimationInfo> animations = new List<AnimationInfo> { new AnimationInfo { name = "animation", duration = 1f } };

        /// <summary>
        /// A new SkeletonData is built from the serialized list on every call, whereas spine-unity
        /// loads the exported skeleton file once and returns the cached instance.
        /// </summary>
        public SkeletonData GetSkeletonData(bool quiet)
        {
            var data = new SkeletonData();
            if (animations != null)
                foreach (var a in animations)
                    if (a != null && !string.IsNullOrEmpty(a.name)) data.Animations.Add(new Spine.Animation(a.name, a.duration));
            return data;
        }
    }

    public class SkeletonGraphic : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;

        private SkeletonData skeletonData;
        private Spine.AnimationState state;

        public SkeletonData SkeletonData
        {
            get
            {
                if (skeletonData == null) Initialize(false);
                return skeletonData;
            }
        }

        public Spine.AnimationState AnimationState
        {
            get
            {
                if (state == null) Initialize(false);
                return state;
            }
        }

        public void Initialize(bool overwrite)
        {
            if (!overwrite && state != null) return;
            skeletonData = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData();
            state = new Spine.AnimationState(skeletonData);
        }

        private void Update() => state?.Update(Time.deltaTime);
    }
}
