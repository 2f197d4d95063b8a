/*
 * Lets a tester choose the local character and weapon from toggle lists built from content
 * storage, and writes each choice into an IntVariable asset rather than into static cheat data.
 * There is one character toggle per character entry, and the one matching
 * currentCharacterIdVariable is switched on. The weapon list starts with a "Weapon: none" entry
 * mapped to -1, followed by one toggle per equipment entry. Awake builds both lists, and each
 * handler maps its group's active toggle back to an ID.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.UI;

public class HeroCheatPanel : MonoBehaviour
{
    [SerializeField] private Transform toggleHeroHolder = default;
    [SerializeField] private ToggleGroup toggleHeroGroup = default;
    [SerializeField] private Transform toggleWeaponHolder = default;
    [SerializeField] private ToggleGroup toggleWeaponGroup = default;
    /// <summary>
    /// These are shared ScriptableObject variables, so other objects reading them see the picked
    /// IDs; choosing the none weapon stores -1.
    /// </summary>
    [SerializeField] private IntVariable currentWeaponIdVariable = default;
    [SerializeField] private IntVariable currentCharacterIdVariable = default;
    [SerializeField] private CheatToggle togglePrefab = default;
    
    private Dictionary<CheatToggle, int> toggleHeroDictionary = new Dictionary<CheatToggle, int>();
    private Dictionary<CheatToggle, int> toggleWeaponDictionary = new Dictionary<CheatToggle, int>();
    
    private void Awake()
    {
        LoadHeroSettings();
        LoadWeaponSettings();
    }

    private void LoadHeroSettings()
    {
        var characterDatas = ContentManager.Instance.Storage.CharacterDatas;

        foreach (var characterData in characterDatas)
        {
            var toggle = Instantiate(togglePrefab, toggleHeroHolder);
            toggle.Group = toggleHeroGroup;
            // isOn is set before the listener is attached, so the preselected hero does not write
            // back to the variable during load.
            if (characterData.Key == currentCharacterIdVariable.Value)
            {
                toggle.Toggle.isOn = true;
            }
            toggle.Toggle.onValueChanged.AddListener(OnHeroSettingsChanged);
            toggle.Label = $"Character: {characterData.Value.CharacterName}";
            toggleHeroDictionary.TryAdd(toggle, characterData.Key);
        }
    }
    
    private void LoadWeaponSettings()
    {
        var equipmentDatas = ContentManager.Instance.Storage.EquipmentDataDatas;

        var defaultToggle = Instantiate(togglePrefab, toggleWeaponHolder);
        defaultToggle.Group = toggleWeaponGroup;
        defaultToggle.Label = "Weapon: none";
        toggleWeaponDictionary.TryAdd(defaultToggle, -1);
        defaultToggle.Toggle.onValueChanged.AddListener(OnWeaponSettingsChanged);
        
        foreach (var data in equipmentDatas)
        {
            var toggle = Instantiate(togglePrefab, toggleWeaponHolder);
            toggle.Group = toggleWeaponGroup;
            if (data.Key == currentWeaponIdVariable)
            {
                toggle.Toggle.isOn = true;
            }
            toggle.Toggle.onValueChanged.AddListener(OnWeaponSettingsChanged);
            toggle.Label = $"Weapon: {data.Value.Name}";
            toggleWeaponDictionary.TryAdd(toggle, data.Key);
        }
    }

    /// <summary>
    /// The callback carries only a bool and also fires for the toggle turning off. Only the on
    /// event is handled, and the ID is read from the group's active toggle because the sender is
    /// not passed.
    /// </summary>
    private void OnHeroSettingsChanged(bool isOn)
    {
        if (!isOn)
        {
            return;
        }

        var activeToggles = toggleHeroGroup.ActiveToggles().ToArray();
        if (activeToggles.Length == 0)
        {
            return;
        }

        foreach (var pair in toggleHeroDictionary)
        {
            if (pair.Key.Toggle == activeToggles[0])
            {
                currentCharacterIdVariable.Value = pair.Value;
                break;
            }
        }
    }
    
    private void OnWeaponSettingsChanged(bool isOn)
    {
        if (!isOn)
        {
            return;
        }

        var activeToggles = toggleWeaponGroup.ActiveToggles().ToArray();
        if (activeToggles.Length == 0)
        {
            return;
        }
        
        foreach (var pair in toggleWeaponDictionary)
        {
            if (pair.Key.Toggle == activeToggles[0])
            {
                currentWeaponIdVariable.Value = pair.Value;
                break;
            }
        }
    }
}
