/*
 * Builds a debug panel whose dropdowns list item, equipment, champion and rarity IDs from content
 * storage, and posts the chosen combination to the game API as one cheat request. Awake wires the
 * four buttons and deactivates the object. Once the object is active and Start runs, the inner
 * content is hidden and the dropdowns are filled, so the panel stays collapsed until the open
 * button shows it. A separate button builds test NFT heroes from a config list and shows them in a
 * reward panel locally, without an API call.
 */
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class APICheatUI : MonoBehaviour
{
    /// <summary>
    /// Each option's text is the raw ID string, and CheatListener sends the selected option's text
    /// back as the ID, so these dropdowns must hold only IDs.
    /// </summary>
    public TMP_Dropdown dropdownItem;
    public TMP_Dropdown dropdownEquip;
    public TMP_Dropdown dropdownHero;
    /// <summary>
    /// CheatListener reads this with int.Parse, which throws on empty or non-numeric text; that
    /// happens while the request is built, before the try block is reached.
    /// </summary>
    public TMP_InputField inputFieldItemAmount;
    public TMP_Dropdown dropdownEquipRarity;

    /// <summary>
    /// The open and close buttons only toggle this object; the component's own GameObject stays as
    /// it is.
    /// </summary>
    public GameObject content;

    public Button btnCheatOpen;
    public Button btnCheatClose;
    public Button btnCheat;
    public Button btnCheatNftHero;


    private void Awake()
    {
        btnCheatOpen.onClick.AddListener(CheatOpenListener);
        btnCheatClose.onClick.AddListener(CheatCloseListener);
        btnCheat.onClick.AddListener(CheatListener);
        // RemoveAllListeners only drops listeners added from script; listeners set in the
        // Inspector are persistent and still fire.
        btnCheatNftHero.onClick.RemoveAllListeners();
        btnCheatNftHero.onClick.AddListener(CheatNftHero);
        // Unity defers Start on an object made inactive in Awake until something activates it
        // again.
        this.gameObject.SetActive(false);
    }

    private void Start()
    {
        content.SetActive(false);
        this.gameObject.SetActive(true);
        Init();
    }

    /// <summary>
    /// Fills each dropdown from ContentManager storage. AddOptions appends, so running Init a
    /// second time would duplicate every entry.
    /// </summary>
    void Init()
    {
        //item
        Dictionary<int, IGameItem> itemTemp = ContentManager.Instance.Storage.GameItemConfig;

        List<string> itemDataTemp = new List<string>();

        foreach (var item in itemTemp)
        {
            itemDataTemp.Add(item.Value.ID.ToString());
        }
        dropdownItem.AddOptions(itemDataTemp);

        //Equip
        Dictionary<int, IEquipmentData> equipTemp = ContentManager.Instance.Storage.EquipmentDataDatas;

        itemDataTemp = new List<string>();

        foreach (var item in equipTemp)
        {
            itemDataTemp.Add(item.Value.ID.ToString());
        }
        dropdownEquip.AddOptions(itemDataTemp);

        //Hero
        Dictionary<int, ICharacterData> heroTemp = ContentManager.Instance.Storage.CharacterDatas;

        itemDataTemp = new List<string>();

        foreach (var item in heroTemp)
        {
            // Only characters of type Champion are listed, labelled by CharID rather than by the
            // dictionary key.
            if (item.Value.CharacterType == CombatSystem.Core.CharacterType.Champion)
            {
                itemDataTemp.Add(item.Value.CharID.ToString());
            }
        }
        dropdownHero.AddOptions(itemDataTemp);

        //equip rarity
        Dictionary<int, IRarityData> rarityTemp = ContentManager.Instance.Storage.RarityData;

        itemDataTemp = new List<string>();

        foreach (var item in rarityTemp)
        {
            itemDataTemp.Add(item.Value.ID.ToString());
        }
        dropdownEquipRarity.AddOptions(itemDataTemp);

        inputFieldItemAmount.text = 1.ToString();
    }

    /// <summary>
    /// This is async void, so exceptions after the await cannot reach a caller; the catch handles
    /// them, and the loading screen is hidden on both success and failure.
    /// </summary>
    async void CheatListener()
    {
        // Every field comes from the current selections, whichever one the tester changed. Item
        // rarity and equipment count are fixed at 1, and equipment rarity is parsed from the
        // rarity dropdown text.
        CheaterData cheater = new CheaterData()
        {
            user_id = APIManager.Data.VmMyInfo.MyInfo.id,
            key = "<CHEAT_KEY>",

            item_id = dropdownItem.options[dropdownItem.value].text,
            item_value = int.Parse(inputFieldItemAmount.text),
            item_rarity = 1,

            equipment_id = dropdownEquip.options[dropdownEquip.value].text,
            equipment_value = 1,
            equipment_rarity = int.Parse(dropdownEquipRarity.options[dropdownEquipRarity.value].text),

            hero_id = dropdownHero.options[dropdownHero.value].text,
        };

        try
        {
            this.ShowApiLoadingScreen(true);
            await APIGame.PostCheat(cheater);
            this.HideApiLoadingScreen();

            ToastNew.Show("Cheat success", 1.5f);

        }
        catch (System.Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    /// <summary>
    /// Builds one test hero per entry in TestListHeroNft. All of them share three bonus stat
    /// entries with ids 1, 2 and 3, and the result is shown in RewardHeroPanel.
    /// </summary>
    void CheatNftHero()
    {
        List<HeroSOData> TestListHeroNft = DBM.Config.HeroCollectionConfig.TestListHeroNft;
        List<NftBonusStatDataModel> bonusStatDataModels = new List<NftBonusStatDataModel>();
        for (int i = 0; i < 3; i++)
        {
            bonusStatDataModels.Add(new NftBonusStatDataModel() { id = i + 1, value = UnityEngine.Random.Range(0, 1) });
        }
        List<HeroDataModel> listHeroDataModel = new List<HeroDataModel>();

        for (int i = 0; i < TestListHeroNft.Count; i++)
        {
            HeroSOData heroFromList = TestListHeroNft[i];
            // The id is a random int in 0..999 (Random.Range excludes its int maximum), so two
            // test heroes can share an id. test_nft_rarity falls in 0..3. statsTemp is the same
            // list instance for every hero, so changing one hero's stats changes them all.
            HeroDataModel hero = new HeroDataModel()
            {
                id = UnityEngine.Random.Range(0, 1000),
                ingame_id = heroFromList.heroData.CharID,
                hero_class = heroFromList.heroData.CharacterClass.ToString(),
                hero_type = heroFromList.heroData.CharacterType.ToString(),
                level = 1,
                rarity = 1,
                equipped = new List<HeroEquipmentDataModel>(),
                nft_data = new NftDataModel()
                {
                    test_nft_rarity = UnityEngine.Random.Range(0, 4),
                    statsTemp = bonusStatDataModels,
                    passive_skill_ids = new List<int>() { 12 }
                },
                isTestHero = true,
            };
            listHeroDataModel.Add(hero);
        }

        PanelM.Open<RewardHeroPanel>().Setup(listHeroDataModel);

    }

    void CheatCloseListener()
    {
        content.SetActive(false);
    }

    void CheatOpenListener()
    {
        content.SetActive(true);
    }

}
