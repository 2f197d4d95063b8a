// Stand-in for Unity's animation types (Animator, controllers, clips); no pose is computed, parameters and states are kept.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        [SerializeField] float m_Length;
        public float length => m_Length;
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] AnimationClip[] m_AnimationClips = new AnimationClip[0];
        public virtual AnimationClip[] animationClips => (AnimationClip[])m_AnimationClips.Clone();
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();
        RuntimeAnimatorController controller;

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set { controller = value; overrides.Clear(); }
        }

        AnimationClip[] Originals => controller != null ? controller.animationClips : new AnimationClip[0];
        public int overridesCount => Originals.Length;

        public override AnimationClip[] animationClips
        {
            get
            {
                var o = Originals;
                for (int i = 0; i < o.Length; i++) if (o[i] != null && overrides.TryGetValue(o[i], out var c) && c != null) o[i] = c;
                return o;
            }
        }

        public AnimationClip this[AnimationClip original]
        {
            get => original != null && overrides.TryGetValue(original, out var c) ? c : null;
            set { if (original != null) overrides[original] = value; }
        }

        public AnimationClip this[string name]
        {
            get { foreach (var o in Originals) if (o != null && o.name == name) return this[o]; return null; }
            set { foreach (var o in Originals) if (o != null && o.name == name) this[o] = value; }
        }

        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> list)
        {
            list.Clear();
            foreach (var o in Originals) list.Add(new KeyValuePair<AnimationClip, AnimationClip>(o, this[o]));
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> list)
        {
            foreach (var kv in list) if (kv.Key != null) overrides[kv.Key] = kv.Value;
        }
    }

    public struct AnimatorStateInfo
    {
        internal int nameHash;
        /// <summary>
        /// Both hashes are the one given to Play, so they are equal here; in Unity the full path
        /// hash also covers the layer name and differs from the short name hash.
        /// </summary>
        public int fullPathHash => nameHash;
        public int shortNameHash => nameHash;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public bool IsName(string name) => Animator.StringToHash(name) == nameHash;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        int stateHash;
        float stateTime;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        static readonly uint[] crcTable = BuildCrc();
        static uint[] BuildCrc()
        {
            var t = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[i] = c;
            }
            return t;
        }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (var b in Encoding.UTF8.GetBytes(name ?? "")) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        public void SetFloat(string name, float value) => floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetInteger(string name, int value) => ints[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => ints.TryGetValue(id, out var v) ? v : 0;
        public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out var v) && v;
        /// <summary>
        /// Triggers share the bool table and stay set until ResetTrigger, since no transition here
        /// consumes them as Unity's transitions do.
        /// </summary>
        public void SetTrigger(string name) => bools[StringToHash(name)] = true;
        public void SetTrigger(int id) => bools[id] = true;
        public void ResetTrigger(string name) => bools[StringToHash(name)] = false;
        public void ResetTrigger(int id) => bools[id] = false;

        public void SetLayerWeight(int layer, float weight) => layerWeights[layer] = weight;
        public float GetLayerWeight(int layer) => layerWeights.TryGetValue(layer, out var w) ? w : layer == 0 ? 1f : 0f;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
        {
            stateHash = stateNameHash;
            // The default time and any infinite or NaN time start the state at 0; Unity's default
            // of negative infinity leaves an already playing state where it is.
            stateTime = float.IsInfinity(normalizedTime) || float.IsNaN(normalizedTime) ? 0f : normalizedTime;
        }
        /// <summary>
        /// The transition duration is ignored and the state is entered at once, where Unity blends
        /// over that time.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f)
            => Play(stateName, layer, normalizedTimeOffset);

        public void Update(float deltaTime) => stateTime += deltaTime * speed;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
            => new AnimatorStateInfo { nameHash = stateHash, normalizedTime = stateTime, length = 1f, speed = speed };
    }
}
