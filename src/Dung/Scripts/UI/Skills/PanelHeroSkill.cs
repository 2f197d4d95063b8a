/*
 * A panel for a character's skills. OpenWithParam takes the character from the first parameter,
 * opens the panel and hands the character to SetSkills. SetName writes one spell's name and
 * description into the two text fields.
 */
using CombatSystem.Content;
using CombatSystem.GamePlay;
using DBM;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using ICharacterData = CombatSystem.Core.ICharacterData;
using ICharacterSpellData = CombatSystem.Core.ISpellData;

public class PanelHeroSkill : APanel
{
    [Header("Skill info")]
    [SerializeField]
    private ItemUISlotHeroSkill itemUISlotHeroSkillPrefab;

    [SerializeField]
    private Transform skillParent;

    [SerializeField]
    private TMP_Text txtNameSkill;

    [SerializeField]
    private TMP_Text txtDescSkill;

    #region Core Access Code

    ContentManager content => ContentManager.Instance;

    #endregion Core Access Code

    public override void OpenWithParam(params object[] instantiateData)
    {
        // An empty parameter array logs an error, and the panel stays closed because
        // base.OpenWithParam is never reached.
        if (instantiateData.Length <= 0)
        {
            Debug.LogError("Missing parse param when open panel skill");
            return;
        }
        // The cast throws if the first parameter is not a character; a null character returns
        // before the panel opens.
        ICharacterData characterData = (ICharacterData)instantiateData[0];
        if (characterData == null) return;
        base.OpenWithParam(instantiateData);
        SetSkills(characterData);
    }

    void SetSkills(ICharacterData data)
    {
		
    }

    private void OnSelectedHeroSkill(ItemUISlotHeroSkill itemUISlotHeroSkill)
    {
    }

    void SetName(ICharacterSpellData spellData)
    {
        // A null spell leaves both texts unchanged.
        if (spellData == null) return;
        txtNameSkill.text = spellData.Name;
        txtDescSkill.text = spellData.Description;
    }
}
