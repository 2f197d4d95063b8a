/*
 * Offers testers two override choices, a level map and a dungeon theme. Each is a toggle list
 * built from content storage with a leading None entry mapped to -1. When a toggle in either group
 * turns on, its handler finds that toggle's ID and writes it to CheatData.OverrideLevelID or
 * OverrideThemeID, storing null for None. Nothing is preselected, so existing CheatData values
 * stay until a toggle is chosen.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using UnityEngine;
using UnityEngine.UI;

public class LevelCheatPanel : MonoBehaviour
{
    [SerializeField] private CheatToggle togglePrefab = default;
    [SerializeField] private Transform toggleHolder = default;
    [SerializeField] private ToggleGroup toggleGroup = default;
    [SerializeField] private Transform toggleThemeHolder = default;
    [SerializeField] private ToggleGroup toggleThemeGroup = default;
    
    /// <summary>
    /// These map each toggle to its ID. -1 is reserved for the None entry and is turned into null
    /// rather than stored.
    /// </summary>
    private Dictionary<CheatToggle, int> toggleMapDictionary = new Dictionary<CheatToggle, int>();
    private Dictionary<CheatToggle, int> toggleThemeDictionary = new Dictionary<CheatToggle, int>();

    private void Awake()
    {
        LoadLevelSettings();
        LoadThemeSettings();
    }

    private void LoadThemeSettings()
    {
        var dungeonThemeConfigs = ContentManager.Instance.Storage.DungeonThemeConfigs;

        var defaultToggle = Instantiate(togglePrefab, toggleThemeHolder);
        defaultToggle.Group = toggleThemeGroup;
        defaultToggle.Label = "None";
        toggleThemeDictionary.TryAdd(defaultToggle, -1);
        defaultToggle.Toggle.onValueChanged.AddListener(OnThemeValueChanged);
        
        foreach (var (themeID, themeConfig) in dungeonThemeConfigs)
        {
            var toggle = Instantiate(togglePrefab, toggleThemeHolder);
            toggle.Group = toggleThemeGroup;
            toggle.Label = $"Theme: {themeConfig.ID} {themeConfig.Name}";
            toggleThemeDictionary.TryAdd(toggle, themeID);
            toggle.Toggle.onValueChanged.AddListener(OnThemeValueChanged);
        }
    }

    private void LoadLevelSettings()
    {
        var levelMapConfigs = ContentManager.Instance.Storage.LevelMapConfigs;
        
        var defaultToggle = Instantiate(togglePrefab, toggleHolder);
        defaultToggle.Group = toggleGroup;
        defaultToggle.Label = "None";
        toggleMapDictionary.TryAdd(defaultToggle, -1);
        defaultToggle.Toggle.onValueChanged.AddListener(OnValueChanged);
        
        // Map labels show only the level ID; levelConfig is not used here.
        foreach (var (levelId, levelConfig) in levelMapConfigs)
        {
            var toggle = Instantiate(togglePrefab, toggleHolder);
            toggle.Group = toggleGroup;
            toggle.Label = $"Map: {levelId}";
            toggleMapDictionary.TryAdd(toggle, levelId);
            toggle.Toggle.onValueChanged.AddListener(OnValueChanged);
        }
    }

    /// <summary>
    /// Example: picking "Map: 5" sets OverrideLevelID to 5, and picking None afterwards sets it
    /// back to null. The loop has no break and scans every entry, but each key is a distinct
    /// toggle, so at most one matches.
    /// </summary>
    private void OnValueChanged(bool isOn)
    {
        if (!isOn)
        {
            return;
        }

        var activeToggles = toggleGroup.ActiveToggles().ToArray();
        if (activeToggles.Length == 0)
        {
            return;
        }

        foreach (KeyValuePair<CheatToggle,int> pair in toggleMapDictionary)
        {
            if (pair.Key.Toggle == activeToggles[0])
            {
                if (pair.Value == -1)
                {
                    CheatData.OverrideLevelID = null;
                }
                else
                {
                    CheatData.OverrideLevelID = pair.Value;
                }
            }
        }
    }

    /// <summary>
    /// Follows the same pattern as OnValueChanged for the theme group. Because the bool says
    /// nothing about which toggle fired, the active toggle is read from the group to find the
    /// chosen theme.
    /// </summary>
    private void OnThemeValueChanged(bool isOne)
    {
        if (!isOne)
        {
            return;
        }

        var activeToggles = toggleThemeGroup.ActiveToggles().ToArray();
        if (activeToggles.Length == 0)
        {
            return;
        }

        foreach (KeyValuePair<CheatToggle,int> pair in toggleThemeDictionary)
        {
            if (pair.Key.Toggle == activeToggles[0])
            {
                if (pair.Value == -1)
                {
                    CheatData.OverrideThemeID = null;
                }
                else
                {
                    CheatData.OverrideThemeID = pair.Value;
                }
            }
        }
    }
}
