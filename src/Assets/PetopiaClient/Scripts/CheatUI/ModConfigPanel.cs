/*
 * Binds debug controls to the local character held in a shared AttackableUnitVariable. Three
 * toggles set god mode, one-shot kill and unlimited spell bullets; one button adds a buff by ID,
 * and another posts a go-to-level event with the typed level number. The toggle handlers do
 * nothing while no character is assigned, so a toggle flipped at that time is not applied when a
 * character appears later.
 */
using CombatSystem.GamePlay;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.UI;

public class ModConfigPanel : MonoBehaviour
{
    [SerializeField] private CheatToggle toggleGodMode = default;
    [SerializeField] private CheatToggle toggleOneShot = default;
    [SerializeField] private CheatToggle toggleUnlimitedBullet = default;
    [SerializeField] private AttackableUnitVariable localCharacterVariable = default;
    [SerializeField] private InputField inputBuffId = default;
    [SerializeField] private Button buttonAddBuff = default;
    [SerializeField] private InputField inputLevel = default;
    [SerializeField] private Button buttonGoToLevel = default;
    
    private void Awake()
    {
        toggleGodMode.Toggle.onValueChanged.AddListener(OnGodModeChanged);
        toggleOneShot.Toggle.onValueChanged.AddListener(OnOneShotChanged);
        toggleUnlimitedBullet.Toggle.onValueChanged.AddListener(OneUnlimitedBulletChanged);
        buttonAddBuff.onClick.AddListener(OnAddBuffClicked);
        buttonGoToLevel.onClick.AddListener(OnGoToLevelClicked);
    }

    private void OnGodModeChanged(bool isOn)
    {
        if (localCharacterVariable.Value == null)
        {
            return;
        }

        localCharacterVariable.Value.GodMode = isOn;
    }
    
    private void OnOneShotChanged(bool isOn)
    {
        if (localCharacterVariable.Value == null)
        {
            return;
        }

        localCharacterVariable.Value.OneShotKill = isOn;
    }

    private void OneUnlimitedBulletChanged(bool isOn)
    {
        if (localCharacterVariable.Value == null)
        {
            return;
        }

        localCharacterVariable.Value.UnlimitedSpellBullet = isOn;
    }

    /// <summary>
    /// Convert.ToInt32 throws on empty or non-numeric text. The parse runs even when no character
    /// is set; only the AddBuff call is skipped by the null-conditional. The character is passed as
    /// both of the last two arguments.
    /// </summary>
    private void OnAddBuffClicked()
    {
        int buffID = System.Convert.ToInt32(inputBuffId.text);
        localCharacterVariable.Value?.CharacterBuff.AddBuff(buffID, localCharacterVariable.Value, localCharacterVariable.Value);
    }

    private void OnGoToLevelClicked()
    {
        // Parsing follows the same rules as in OnAddBuffClicked. No local character is needed
        // here; the event carries only the parsed int.
        APIEventManager.Dispatcher.PostEvent(EventID.CheatGoToLevel, System.Convert.ToInt32(inputLevel.text));
    }
}
