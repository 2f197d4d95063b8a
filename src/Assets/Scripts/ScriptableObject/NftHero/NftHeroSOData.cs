/*
 * An editor-created asset that maps hero ids and rarity levels to visual settings. GetHeroVisual
 * looks a hero up by its id turned into a string key. GetRarityNft adds one to the number it is
 * given before casting it to TypeRarityNFT. Both return null when the dictionary has no entry. The
 * serializable classes below hold the sprites, colors and material that these lookups return, and
 * statVisualConfig is read directly.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NftHeroSOData", menuName = "SO/NftHeroSOData")]
public class NftHeroSOData : ScriptableObject
{
    [SerializeField] private GenericDictionary<TypeRarityNFT, NftRarityConfig> dictRarityNft;
    [SerializeField] private GenericDictionary<string, NftHeroVisualConfig> dictHeroVisual;
    public NftStatVisualConfig statVisualConfig;

    public NftHeroVisualConfig GetHeroVisual(int nftHeroId)
    {
        // Keys are strings, so hero id 12 is looked up as "12".
        if (dictHeroVisual.TryGetValue(nftHeroId.ToString(), out var visualConfig))
        {
            return visualConfig;
        }

        return null;
    }

    public NftRarityConfig GetRarityNft(int typeRarityNft)
    {
        // The incoming number is one below the enum value, so 0 looks up (TypeRarityNFT)1.
        if (dictRarityNft.TryGetValue((TypeRarityNFT)(typeRarityNft + 1), out var config))
        {
            return config;
        }

        return null;
    }
}

[System.Serializable]
public class NftHeroVisualConfig
{
    public TypeCharName typeHeroName;
}

[System.Serializable]
public class NftRarityConfig
{
    public Sprite bgReward;
    public Sprite holderRewardTop;
    public Sprite holderRewardBottom;
    public Sprite holderPedal;
    public Sprite holderBigInfo;
    public Sprite holderSlotAva;
    public Sprite holderSlotRarityAva;
    public Sprite iconMedal;
    public Color rarityColor;
}

[System.Serializable]
public class NftStatVisualConfig
{
    public Sprite holderLongStatRow;
    public Sprite holderSmallStatRow;
    public Color fontTitleColor;
    public Color fontContentColor;
    public Material fontMaterial;
}
