/*
 * Builds two parallel toggle lists, melee and ranged, with one entry per character in content
 * storage, so a tester can choose which character spawns as each creep type. Each list has its own
 * ToggleGroup and ID dictionary. When a toggle turns on, the matching handler finds the group's
 * active toggle and stores its character ID in CheatData. There is no None entry and nothing is
 * preselected, so CheatData keeps its earlier value until a toggle is picked.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using UnityEngine;
using UnityEngine.UI;

public class CreepCheatPanel : MonoBehaviour
{
    [SerializeField] private Transform toggleMeleeHolder = default;
    [SerializeField] private ToggleGroup toggleMeleeGroup = default;
    [SerializeField] private Transform toggleRangedHolder = default;
    [SerializeField] private ToggleGroup toggleRangedGroup = default;
    [SerializeField] private CheatToggle togglePrefab = default;

    /// <summary>
    /// Both dictionaries map the toggle instance to the character dictionary key, not to any field
    /// of the character data.
    /// </summary>
    private Dictionary<CheatToggle, int> toggleMeleeDictionary = new Dictionary<CheatToggle, int>();
    private Dictionary<CheatToggle, int> toggleRangedDictionary = new Dictionary<CheatToggle, int>();
    
    private void Awake()
    {
        LoadCreepSettings();
    }

    private void LoadCreepSettings()
    {
        var characterDatas = ContentManager.Instance.Storage.CharacterDatas;

        foreach (var characterData in characterDatas)
        {
            var meleeToggle = Instantiate(togglePrefab, toggleMeleeHolder);
            var rangedToggle = Instantiate(togglePrefab, toggleRangedHolder);
            meleeToggle.Group = toggleMeleeGroup;
            rangedToggle.Group = toggleRangedGroup;
            meleeToggle.Label = characterData.Value.CharacterName;
            rangedToggle.Label = characterData.Value.CharacterName;
            toggleMeleeDictionary.TryAdd(meleeToggle, characterData.Key);
            toggleRangedDictionary.TryAdd(rangedToggle, characterData.Key);
            meleeToggle.Toggle.onValueChanged.AddListener(OnMeleeCreepChange);
            rangedToggle.Toggle.onValueChanged.AddListener(OnRangedCreepChange);
        }
    }
    
    /// <summary>
    /// A pick in the melee list sets only MeleeCreepIDShouldSpawn. The ranged handler below does
    /// the same for RangedCreepIDShouldSpawn, so the two choices stay independent.
    /// </summary>
    private void OnMeleeCreepChange(bool isOn)
    {
        if (!isOn)
        {
            return;
        }

        var activeToggles = toggleMeleeGroup.ActiveToggles().ToArray();
        if (activeToggles.Length == 0)
        {
            return;
        }

        foreach (var pair in toggleMeleeDictionary)
        {
            if (pair.Key.Toggle == activeToggles[0])
            {
                CheatData.MeleeCreepIDShouldSpawn = pair.Value;
                break;
            }
        }
    }

    private void OnRangedCreepChange(bool isOn)
    {
        if (!isOn)
        {
            return;
        }

        var activeToggles = toggleRangedGroup.ActiveToggles().ToArray();
        if (activeToggles.Length == 0)
        {
            return;
        }

        foreach (var pair in toggleRangedDictionary)
        {
            if (pair.Key.Toggle == activeToggles[0])
            {
                CheatData.RangedCreepIDShouldSpawn = pair.Value;
                break;
            }
        }
    }
}
