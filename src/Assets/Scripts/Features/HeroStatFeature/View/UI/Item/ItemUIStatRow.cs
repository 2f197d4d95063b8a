/*
 * Displays one stat row: the base value, the difference value, an alternating background color,
 * and a description button when the stat has a description. SetData always resets the styling to
 * default, and UpdateNftBonusStatRow applies the alternate styling on top of that, so it has to be
 * called afterwards.
 */
using UnityEngine;
using TMPro;
using CombatSystem.Core;
using UnityEngine.UI;

public class ItemUIStatRow : MonoBehaviour
{
    [SerializeField] private Image icn;
    [SerializeField] private Image imgHolder;
    [SerializeField] private TMP_Text txtTitle;
    [SerializeField] private int idStat;
    [SerializeField] private TMP_Text textStatValue;
    [SerializeField] private TMP_Text txtBonusStatValue;
    [SerializeField] private GameObject btnStatDesc;
    [SerializeField] private Color colorTitleDefault;

    private ICharacterData _charData;
    private IStat _stat;

    private VisualConfigSOData VisualConfig => DBM.Config.visualConfig;
    public int IdStat => idStat;

    /// <summary>
    /// Stores the character and stat that OnClickSeeDetail uses, so SetData must run before that
    /// click.
    /// </summary>
    public void SetData(int index, ICharacterData charData, IStat stat)
    {
        _stat = stat;
        _charData = charData;

        txtBonusStatValue.text = string.Empty;

        textStatValue.text = stat.GetBaseValueStringFormat();
        txtBonusStatValue.text = stat.GetDiffValueStringFormat();

        if (btnStatDesc != null)
        {
            btnStatDesc.SetActive(!string.IsNullOrEmpty(_stat.StatData.Description));
        }


        Color colorBrown = VisualConfig.GetColorRow(TypeColorRow.BROWN_CA9B63_OPACITY);
        // Even indexes use the stronger brown and odd indexes use the lower-opacity variant.
        imgHolder.color = (index % 2 == 0) ? colorBrown : VisualConfig.GetColorRow(TypeColorRow.BROWN_CA9B63_OPACITY_LOW);

        // Resets the sprite, fonts and colors that UpdateNftBonusStatRow may have changed on this
        // row earlier.
        ClearRow();
    }

    /// <summary>
    /// Switches the fonts, colors and holder sprite to the alternate configuration. isSmallRow
    /// picks the small holder sprite instead of the long one.
    /// </summary>
    public void UpdateNftBonusStatRow(bool isSmallRow)
    {
        var nftStatVisualConfig = DBM.Config.nftHeroSOData.statVisualConfig;
        txtTitle.color = nftStatVisualConfig.fontTitleColor;
        txtTitle.fontMaterial = nftStatVisualConfig.fontMaterial;
        txtBonusStatValue.fontMaterial = nftStatVisualConfig.fontMaterial;
        textStatValue.fontMaterial = nftStatVisualConfig.fontMaterial;

        textStatValue.color = nftStatVisualConfig.fontContentColor;
        // A white tint replaces the alternating row color so that the holder sprite shows as it
        // is.
        imgHolder.color = Color.white;

        if (isSmallRow)
        {
            imgHolder.sprite = DBM.Config.nftHeroSOData.statVisualConfig.holderSmallStatRow;
        }
        else
        {
            imgHolder.sprite = DBM.Config.nftHeroSOData.statVisualConfig.holderLongStatRow;
        }
    }

    /// <summary>
    /// Clears the holder sprite and restores the default title color, fonts and value color.
    /// </summary>
    private void ClearRow()
    {
        imgHolder.sprite = null;
        txtTitle.color = colorTitleDefault;

        txtTitle.fontMaterial = DBM.Config.visualConfig.materialConfig.matMainFontDefault;
        txtBonusStatValue.fontMaterial = VisualConfig.materialConfig.matMainFontDefault;
        textStatValue.fontMaterial = VisualConfig.materialConfig.matMainFontDefault;

        textStatValue.color = VisualConfig.GetColorRow(TypeColorRow.BROWN_CA9B63);
    }

    public void OnClickSeeDetail()
    {
        PanelM.Open<HeroStatDetailPanel>().SetupStat(_charData, _stat.StatData);
    }
}
