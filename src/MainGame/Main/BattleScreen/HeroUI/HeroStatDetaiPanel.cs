/*
 * Detail popup for either a hero, showing its name and description without an icon, or a single
 * stat, showing the stat's name, description and an icon loaded asynchronously. Both paths first
 * call LoadData, which styles the header and title from the NFT visual config for NFT characters
 * and from defaults otherwise.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeroStatDetailPanel : BasePanel
{
    [SerializeField] TMP_Text txtTitle;
    [SerializeField] TMP_Text txtDes;
    [SerializeField] Image holderHeader;
    [SerializeField] Image imgIconStat;

    [SerializeField] Color colorTitleDefault;

    public void SetupHeroInfo(ICharacterData data)
    {
        imgIconStat.gameObject.SetActive(false);

        LoadData(data);

        txtTitle.text = data.CharacterName;
        txtDes.text = data.CharacterDescription;
    }

    public void SetupStat(ICharacterData data, IStatDefinition statDefinition)
    {
        imgIconStat.gameObject.SetActive(true);

        LoadData(data);
        txtDes.text = statDefinition.Description;
        txtTitle.text = statDefinition.Name;

        LoadIcon(statDefinition.IconPath);
    }

    /// <summary>
    /// This is async void: the sprite is assigned when loading finishes, so with overlapping calls
    /// the last load to complete wins.
    /// </summary>
    private async void LoadIcon(string iconPath)
    {
        imgIconStat.sprite = await GraphicLoader.Instance.LoadSpriteAsync(iconPath);
    }

    void LoadData(ICharacterData data)
    {
        // Non-NFT characters get no header sprite and the default title color and font material.
        if (!data.IsNft)
        {
            holderHeader.sprite = null;
            txtTitle.color = colorTitleDefault;
            txtTitle.fontMaterial = DBM.Config.visualConfig.materialConfig.matMainFontDefault;
            return;
        }

        NftStatVisualConfig stat = DBM.Config.nftHeroSOData.statVisualConfig;

        holderHeader.sprite = stat.holderLongStatRow;
        txtTitle.color = stat.fontTitleColor;
        txtTitle.fontMaterial = stat.fontMaterial;
    }
}
