/*
 * Wraps the JSON challenges array and exposes the concrete ChallengeAdventureConfig list only as
 * an enumerable of IChallengeAdventureConfig.
 */
using System.Collections.Generic;
using LevelEditor.Content.Scriptable;
using LevelEditor.Core;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class AdventureV2Model
{
    [JsonProperty("challenges")] private List<ChallengeAdventureConfig> challenges;
    public IEnumerable<IChallengeAdventureConfig> Challenges => challenges;
}
