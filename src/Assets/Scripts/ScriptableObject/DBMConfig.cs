using System;
using System.Collections.Generic;
using CombatSystem.Core;
using UnityEngine;

namespace DBM
{
    /// The game's data-base of configs, each loaded once from Resources by its type name (a blank one when absent).
    public static class Config
    {
        private static VisualConfigSOData _visualConfig;
        private static NftHeroSOData _nftHeroSOData;
        private static HeroCollectionConfig _heroCollectionConfig;

        public static VisualConfigSOData visualConfig => _visualConfig ??= LoadVisualConfig();
        public static NftHeroSOData nftHeroSOData => _nftHeroSOData ??= Load<NftHeroSOData>();
        public static HeroCollectionConfig HeroCollectionConfig => _heroCollectionConfig ??= Load<HeroCollectionConfig>();

        private static T Load<T>() where T : ScriptableObject
        {
            var asset = Resources.Load<T>(typeof(T).Name);
            return asset != null ? asset : ScriptableObject.CreateInstance<T>();
        }

        private static VisualConfigSOData LoadVisualConfig()
        {
            var json = Resources.Load<TextAsset>(nameof(VisualConfigSOData));
            var config = json != null ? JsonUtility.FromJson<VisualConfigSOData>(json.text) : null;
            config ??= new VisualConfigSOData();
            config.materialConfig ??= new GameMaterialConfig();
            return config;
        }
    }

    /// The heroes handed out as test NFT heroes by the cheat panel and the hero list's mock-up.
    public class HeroCollectionConfig : ScriptableObject
    {
        public List<HeroSOData> TestListHeroNft = new List<HeroSOData>();
    }
}

/// One hero as an asset: the character it is.
[CreateAssetMenu(fileName = "HeroSOData", menuName = "SO/HeroSOData")]
public class HeroSOData : ScriptableObject
{
    public HeroData heroData = new HeroData();

    [Serializable]
    public class HeroData
    {
        public int CharID;
        public CharacterClass CharacterClass;
        public CharacterType CharacterType;
    }
}
