/*
 * Adds a cup icon to the basic guild detail view. After the base class fills the shared fields,
 * the guild's rank picks the cup sprite, and the icon shows only for ranks 1 to 3.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExtendedGuildDetailBasicInfo : GuildDetailBasicInfo
{
    [SerializeField]
    private Image imageCup;

    [SerializeField]
    private Sprite[] imageCups;

    public override void SetData(GuildDetailBasicInfoData data, GuildFounderSocialViewData socialData)
    {
        base.SetData(data, socialData);
        SetImageCup(data.guildRank);
    }

    private void SetImageCup(int guildRank)
    {
        if(guildRank == 1 || guildRank == 2 || guildRank == 3)
        {
            imageCup.gameObject.SetActive(true);
            // The rank becomes a zero-based index, so rank 3 reads imageCups[2]. The array
            // therefore needs at least three sprites.
            imageCup.sprite = imageCups[guildRank - 1];
        } else
        {
            imageCup.gameObject.SetActive(false);
        }
    }
}
