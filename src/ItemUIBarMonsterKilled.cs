/*
 * Shows a monster's icon and kill count from a defeat record, then adds one to the count on each
 * kill of the matching monster and writes the new total back into the shared defeat dictionary.
 */
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class ItemUIBarMonsterKilled : MonoBehaviour
{
    [SerializeField] private Image iconMonster;
    [SerializeField] private TMP_Text txtKilled;

    int _currentKilled;
    int _characterID;

    public async void LoadData(MonsterDefeatSendServer data)
    {
        var characterData = CombatSystem.Content.ContentManager.Instance.GetCharacterData(data.dataOrigin.MonsterID);
        iconMonster.sprite = await CombatSystem.GamePlay.GraphicLoader.Instance.LoadSpriteAsync(characterData.IconPath);

        // The icon is looked up from dataOrigin, but the ID and starting count come from
        // dataDisplay; UpdateKilledValue compares against this ID and ignores other monsters.
        _characterID = data.dataDisplay.monster_id;
        _currentKilled = data.dataDisplay.killed;
        txtKilled.text = _currentKilled.FormatTokenSemicolon();
    }

    public void UpdateKilledValue(int characterID)
    {
        if (_characterID != characterID)
        {
            return;
        }
        _currentKilled++;
        txtKilled.text = _currentKilled.FormatTokenSemicolon();
        // Both the stored display count and the accumulated total advance only when the dictionary
        // holds this monster; otherwise only the label changes.
        if (MonsterDefeatViewModel.DictMonsterDefeated.ContainsKey(_characterID))
        {
            MonsterDefeatViewModel.DictMonsterDefeated[_characterID].dataDisplay.killed = _currentKilled;
            MonsterDefeatViewModel.DictMonsterDefeated[_characterID].accumulateKilled++;
        }
    }
}
