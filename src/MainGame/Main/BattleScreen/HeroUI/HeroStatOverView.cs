/*
 * Fills the fixed stat rows for a character: each row takes the stat whose ID equals its IdStat,
 * along with the row index, and rows without a match are left unchanged. For heroes with NFT data,
 * every row matching an entry in statsTemp then gets UpdateNftBonusStatRow(false).
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Core;
using UnityEngine;

public class HeroStatOverviewPanel : BasePanel
{
    [SerializeField] ItemUIStatRow[] heroStatItems;

    public void Setup(ICharacterData characterData, List<IStat> statList, HeroDataModel heroData = null)
    {
        for (var i = 0; i < heroStatItems.Length; i++)
        {
            var itemView = heroStatItems[i];
            IStat stat = statList.Find(x => x.StatData.ID == itemView.IdStat);
            if (stat != null)
            {
                itemView.SetData(i, characterData, stat);
            }
        }

        if (heroData?.nft_data != null)
        {
            for (var i = 0; i < heroData.nft_data.statsTemp.Count; i++)
            {
                NftBonusStatDataModel data = heroData.nft_data.statsTemp[i];

                var nftItemView = heroStatItems.ToList().Find(x => x.IdStat == data.id);
                if (nftItemView != null)
                {
                    nftItemView.UpdateNftBonusStatRow(false);
                }
            }
        }
    }
}
