/*
 * Lets an override be read or replaced by the original clip's name, over the list of (original,
 * override) clip pairs that an AnimatorOverrideController fills.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    /// The (original, override) clip pairs of an AnimatorOverrideController, reached by the original clip's name.
    public class AnimationClipOverrides : List<KeyValuePair<AnimationClip, AnimationClip>>
    {
        public AnimationClipOverrides(int capacity) : base(capacity)
        {
        }

        public AnimationClip this[string name]
        {
            get
            {
                // The first pair whose original clip has this name wins. Pairs with a null
                // original are skipped, and a name with no match gives null.
                var index = FindIndex(pair => pair.Key != null && pair.Key.name == name);
                return index >= 0 ? this[index].Value : null;
            }
            set
            {
                var index = FindIndex(pair => pair.Key != null && pair.Key.name == name);
                // An unknown name is ignored rather than added. The original clip is kept and only
                // its override is swapped.
                if (index >= 0) this[index] = new KeyValuePair<AnimationClip, AnimationClip>(this[index].Key, value);
            }
        }
    }
}
