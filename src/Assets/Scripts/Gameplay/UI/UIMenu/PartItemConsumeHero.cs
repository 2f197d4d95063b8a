/*
 * Sets up the material cost display for a hero's next upgrade step. Below the current rarity's
 * level cap it shows the level-up entry for the next level. At the cap it shows the rarity-up
 * entry for the next rarity. Once both are maxed it hides the materials and buttons and shows the
 * highest-level label.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using Helper;
using TorvaRia;
using UnityEngine;

public class PartItemConsumeHero : BasePartItemConsume
{
    private ICharacterData characterData;
    private ICharacterSaveData saveData => characterData.SavedData;
    public override void Init(HeroInfoViewModel heroViewModel)
    {
        characterData = heroViewModel.CharacterData;
        // Hidden first so that only the fully maxed branch shows it; a missing character also
        // leaves it hidden.
        txtHighestLevel.gameObject.SetActive(false);
        if (characterData == null)
        {
            return;
        }
        var isMaxLevel = rarityService.GetRarity(saveData.RarityID).IsMaxlevel(saveData.Level);
        var isMaxRarity = rarityService.IsMaxRarity(saveData.RarityID);
        if (!isMaxLevel)
        {
            SetLevelUpItem();
        }
        else if (!isMaxRarity)
        {
            SetRarityUpItem();
        }
        else
        {
            itemMaterailContain.gameObject.SetActive(false);
            btnCoin.gameObject.SetActive(false);
            btnDiamond.gameObject.SetActive(false);
            txtHighestLevel.gameObject.SetActive(true);
        }
    }
    private void SetLevelUpItem()
    {
        var data = levelUpService.GetLevelUp(saveData.Level + 1, characterData.CharID);
        SetUpgradebleItem(data);
    }
    private void SetRarityUpItem()
    {
        var data = rarityService.GetRarityUp(characterData.CharID, saveData.RarityID + 1);
        SetUpgradebleItem(data);
    }
    public override void LevelUpSuccess()
    {
        base.LevelUpSuccess();
        // Looks up the entry for the saved level, while SetLevelUpItem used Level + 1. The two
        // match only after the completed level-up has raised the saved level.
        GameDataHelper.UpgradebleSuccess(levelUpService.GetLevelUp(saveData.Level, characterData.CharID));
    }
    public override void RarityUpSuccess()
    {
        base.RarityUpSuccess();
        // Same pairing as LevelUpSuccess: the saved rarity must already be the raised one for this
        // to match SetRarityUpItem's entry.
        GameDataHelper.UpgradebleSuccess(rarityService.GetRarityUp(characterData.CharID, saveData.RarityID));
    }
}
