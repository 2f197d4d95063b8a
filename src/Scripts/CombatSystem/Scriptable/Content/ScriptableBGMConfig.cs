/*
 * Editor-made asset describing one background music track by ID and name: an audio path, a volume,
 * and flags for looping and preloading, exposed through IBackgroundMusicConfig with no logic of
 * its own.
 */
using System;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Content.Scriptable
{
    [CreateAssetMenu(fileName = "NewBGMConfig", menuName = "ScriptableContent/BGM/BGMData", order = 0)]
    public class ScriptableBGMConfig : ScriptableObject, IBackgroundMusicConfig
    {
        [field: SerializeField] public int ID { get; set; }
        [field: SerializeField] public string Name { get; set; }
        [field: SerializeField] public String AudioPath { get; set; }
        [field: SerializeField] public float Volume { get; set; }
        [field: SerializeField] public bool UseLoop { get; set; }
        [field: SerializeField] public bool UsePreLoad { get; set; }
    }
}
