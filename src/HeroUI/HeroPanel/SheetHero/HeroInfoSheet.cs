/*
 * Fills a hero info sheet with a hero's name, description, level, stars, class, attack type, title
 * bar, set rows and stat rows. It can be filled in two ways. Setup binds a view model, redraws on
 * each PropertyChanged, and unhooks in TurnOff. SetupShowGallery takes bare character data and
 * derives stats from base stats plus rarity-up modifiers. Both ways run InitSetHandle before the
 * shared UpdateUI(rarityId, level), because Clear walks _setHandles. The small handle classes wrap
 * child objects found by the names "icn", "txt_title" and "txt_value".
 */
using System.Collections.Generic;
using TMPro;
using System;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using UnityEngine;
using UnityEngine.UI;
using TextAsset = UnityEngine.TextAsset;
using ContentManager = CombatSystem.Content.ContentManager;
using Image = UnityEngine.UI.Image;

public class HeroInfoSheet : BasePanel
{
    [SerializeField] TMP_Text txtName, txtLevel, txtHeroDescription;
    [SerializeField] Image iconTitle,imgHolderTitle, imgHolderCornerTitle,imgIconNftRarity;
    [SerializeField] GameObject starContainer, classContainer, attackTypeContainer;
    [SerializeField] GameObject[] setContainers;
    [SerializeField] Color[] arrColorNftTitleBar;
    [SerializeField] Color[] arrColorTitleBar;
    [SerializeField] List<ItemUIStatRow> heroStatItems;
    private CombatSystem.Core.ICharacterData _charData;
    private CombatSystem.Core.IStat[] _heroStats;

    private StarsHandle StarsHandle =>  _starHandle ?? new StarsHandle(starContainer);
    private StarsHandle _starHandle;
    
    private CharacterClassHandle ClassHandle => _classHandle ?? new CharacterClassHandle(classContainer);
    private CharacterClassHandle _classHandle;
    
    private AttackTypeHandle AttackTypeHandle => _attackTypeHandle ?? new AttackTypeHandle(attackTypeContainer);
    private AttackTypeHandle _attackTypeHandle;
    
    private SetHandle[] _setHandles;

    /// <summary>
    /// The RectTransform is fetched on first use and stored in _rectTransform.
    /// </summary>
    private RectTransform RectTransform => _rectTransform ?? (_rectTransform = GetComponent<RectTransform>());
    private RectTransform  _rectTransform;
    
    private const string MAX_LEVEL_COLOR = "#B5ACA1";

    private TutorialSystem tutSystem => TutorialSystem.Instance;

    private HeroDataModel _heroData;
    private HeroInfoViewModel _vmHeroInfo;

    /// <summary>
    /// Stores the view model and redraws at once. When the view model is not null, the sheet also
    /// redraws on each of its later property changes. It then starts step 2 of Tutorial4 unless
    /// that tutorial is complete.
    /// </summary>
    public void Setup(HeroInfoViewModel vmHeroInfo)
    {
        _vmHeroInfo = vmHeroInfo;
        if (_vmHeroInfo != null)
        {
            this._vmHeroInfo.PropertyChanged += this.OnHeroInfoPropertyChanged;
        }        
        UpdateUI();
       
        if (!tutSystem.IsCompleteTut(E_Tutorial.Tutorial4))
            tutSystem.ActiveTut(E_Tutorial.Tutorial4, 2);
    }

    /// <summary>
    /// Removes the handler added in Setup, so that view model changes after close no longer redraw
    /// this sheet.
    /// </summary>
    public override void TurnOff()
    {
        if (_vmHeroInfo != null)
        {
            this._vmHeroInfo.PropertyChanged -= this.OnHeroInfoPropertyChanged;
        }
        base.TurnOff();
    }

    /// <summary>
    /// _heroData is cleared so that SetUIStat and UpdateColorTitleBar skip their NFT branches for
    /// gallery heroes.
    /// </summary>
    public void SetupShowGallery(CombatSystem.Core.ICharacterData charData)
    {
        _charData = charData;
        _heroData = null;
        InitSetHandle();        
        UpdateUI(charData.SavedData.RarityID,  charData.SavedData.Level);
        LoadGalleryStat(charData.SavedData.RarityID);

    }

    #region PRIVATE METHODS


    

    private void UpdateUI()
    {
        // Both data fields are refreshed from the view model on each call, because PropertyChanged
        // does not say which values changed.
        _heroData = this._vmHeroInfo.HeroData;
        _charData = this._vmHeroInfo.CharacterData;
        InitSetHandle();
        UpdateUI(this._vmHeroInfo.HeroData.rarity, this._vmHeroInfo.HeroData.level);
        LoadStatInfo(this._vmHeroInfo);

    }

    private void OnHeroInfoPropertyChanged(object sender ,System.ComponentModel.PropertyChangedEventArgs  e)
    {
        UpdateUI();
    }

    /// <summary>
    /// Set handles are built only once, one for each entry in setContainers and in the same order.
    /// Later calls reuse them.
    /// </summary>
    private void InitSetHandle()
    {
        if (_setHandles == null)
        {
            _setHandles = new SetHandle[setContainers.Length];
            int i = 0;
            foreach (var set in setContainers)
            {
                _setHandles[i] = new SetHandle(set);
                i++;
            }
        }
    }


  

    /// <summary>
    /// Shared drawing for both entry paths. Clear must run first and needs _setHandles built.
    /// </summary>
    private void UpdateUI(int rarityId, int level)
    {
        Clear();
        txtName.text = _charData.CharacterName;
        txtHeroDescription.text = _charData.CharacterDescription;

        var rarityData = ServiceManager.Instance
            .GetService<IRarityService>().GetRarity(rarityId);
        // For example, level 12 with a MaxLevelUnlock of 40 gives "Level 12/<color=#B5ACA1>40".
        txtLevel.text = string.Format("Level {0}/<color={1}>{2}", level, MAX_LEVEL_COLOR, rarityData.Data.MaxLevelUnlock);

        // The star count shown is the rarity ID itself.
        StarsHandle.Active(rarityData.Data.ID);
        ClassHandle.Set(_charData.CharacterClass);
        AttackTypeHandle.Set(_charData.AttackType);
        UpdateColorTitleBar(rarityData,_charData.IsNft);
    }

    /// <summary>
    /// Zeroed offsets make the sheet fill its anchors. Each set row is reset to the empty look, so
    /// rows that no set fills later keep "Empty slot".
    /// </summary>
    private void Clear()
    {
        RectTransform.offsetMax = Vector2.zero;
        RectTransform.offsetMin = Vector2.zero;
        foreach (var setHandle in _setHandles)
        {
            setHandle.SetValue("");
            setHandle.SetTitle(true,"Empty slot");
        }
    }


    private void LoadGalleryStat(int rarityId)
    {
        var rarityService = ServiceManager.Instance.GetService<IRarityService>();
        // Gallery stats are the character's base stats with the rarity-up modifiers for the given
        // rarity applied.
        var rarityUps = rarityService.GetRarityUp(_charData.CharID, rarityId);
        var rarityUpStat = rarityService.GetRarityUpStat(rarityUps) as ICharacterStatModifier;
        _heroStats = ContentManager.Instance.GetCharacterStatData(_charData.CharID).GetBaseStats();
        Helper.CharacterDataHelper.ApplyStatModifiers(_heroStats, rarityUpStat.Modifiers);
        SetUIStat();

    }
 
    /// <summary>
    /// Stats come ready-made from the view model. Verified sets fill the set rows in dictionary
    /// enumeration order, starting from the first container.
    /// </summary>
    private void LoadStatInfo(HeroInfoViewModel vmHeroInfo)
    {
        _heroStats = vmHeroInfo.GetFinalStatListCalculated();
        var dictSetDataVerified = vmHeroInfo.GetDictSetEquipVerified();

        int i = 0;
        foreach (var setDataPair in dictSetDataVerified)
        {
            _setHandles[i].SetTitle(false,setDataPair.Value.setTitle);
            _setHandles[i].SetValue(setDataPair.Value.setValueStr);
            i++;
        }
        
        
        SetUIStat();
    }

    /// <summary>
    /// Each stat row gets its list index and the stat whose StatData.ID matches the row's IdStat.
    /// </summary>
    private void SetUIStat()
    {
        for (int i = 0; i < heroStatItems.Count; i++)
        {
            var ele = heroStatItems[i];
            var stat = _heroStats.First(x => x.StatData.ID == ele.IdStat);
            if (stat != null)
            {
                ele.SetData(i,_charData, stat);
            }
        }
        

        // After the normal data is set, any row whose IdStat matches an NFT stat id is switched to
        // its NFT bonus look.
        if (_heroData?.nft_data != null)
        {
            for (var index = 0; index < _heroData.nft_data.statsTemp.Count; index++)
            {
                var nftStatEle = _heroData.nft_data.statsTemp[index];
                var statNftRow = heroStatItems.ToList().Find(x => x.IdStat == nftStatEle.id);
                if (statNftRow != null)
                {
                    statNftRow.UpdateNftBonusStatRow(true);
                }
            }
        }
    }

    /// <summary>
    /// The sprite is loaded asynchronously. If the load returns null, the current sprite stays.
    /// </summary>
    private async void SetIconTitle(string path)
    {
        var icon = await CombatSystem.GamePlay.GraphicLoader.Instance.LoadSpriteAsync(path);
        if(icon != null)
        {
            iconTitle.sprite = icon;
        }
    }
    /// <summary>
    /// The NFT look needs both the isNft flag and nft_data on _heroData. In both looks, color index
    /// 0 goes to the title holder and index 1 to its corner.
    /// </summary>
    private void UpdateColorTitleBar(CombatSystem.Core.IRarity rarityData,bool isNftBar)
    {
        if (isNftBar && _heroData?.nft_data != null)
        {
            imgIconNftRarity.transform.parent.gameObject.SetActive(true);
            var data = DBM.Config.nftHeroSOData.GetRarityNft(_heroData.nft_data.test_nft_rarity);
            imgIconNftRarity.sprite = data.iconMedal;
            imgHolderTitle.color = arrColorNftTitleBar[0];
            imgHolderCornerTitle.color = arrColorNftTitleBar[1];
            // In the NFT look the title icon comes from the NFT rarity config rather than the
            // rarity's icon path.
            iconTitle.sprite = data.holderBigInfo;
        }
        else
        { 
            imgIconNftRarity.transform.parent.gameObject.SetActive(false);
            SetIconTitle(rarityData.Data.HeroInfoIconPath);
            imgHolderTitle.color = arrColorTitleBar[0];
            imgHolderCornerTitle.color = arrColorTitleBar[1];
        }
    }

    #endregion

    #region Buttonclick

    public void OnClickSeeHeroName()
    {
        PanelM.Open<HeroStatDetailPanel>().SetupHeroInfo(_charData);
    }

    public void OnClickSeeHeroStat()
    {
        PanelM.Open<HeroStatOverviewPanel>().Setup(_charData,_heroStats.ToList(),_heroData);
    }
    #endregion
  
}

public class HeroInfoUIExtension
{
}

/// <summary>
/// Shows a rating as a row of child objects under a container, turning on the first N of them.
/// </summary>
public class StarsHandle
{
    public List<Transform> stars;
        
    /// <summary>
    /// GetComponentsInChildren includes the container's own Transform first, and RemoveAt(0) drops
    /// it, so only the children remain as stars.
    /// </summary>
    public StarsHandle(GameObject container)
    {
        stars = container.GetComponentsInChildren<Transform>(true).ToList();
        stars.RemoveAt(0);
    }

    /// <summary>
    /// Star i (1-based) is active when starNumber &gt;= i. With 5 stars and starNumber 3, stars 1
    /// to 3 are shown and stars 4 and 5 are hidden.
    /// </summary>
    public void Active(int starNumber)
    {
        if (stars == null) return;
        for (int i = 1; i <= stars.Count; i++)
        {
            stars[i-1].gameObject.SetActive(starNumber >= i);
        }
    }
}

public class CharacterClassHandle
{
    public Image icon;
    public TextMeshProUGUI txtTitle;

    public CharacterClassHandle(GameObject container)
    {
        icon = container.transform.Find("icn").GetComponent<Image>();
        txtTitle = container.transform.Find("txt_title").GetComponent<TextMeshProUGUI>();
    }
    
    /// <summary>
    /// A class with no entry in CharacterClassDatas leaves the current title and icon unchanged.
    /// The icon is assigned only when the async load returns a sprite.
    /// </summary>
    public async void Set(CombatSystem.Core.CharacterClass chaClass)
    {
        var storage = ContentManager.Instance.Storage;
        if (storage.CharacterClassDatas.ContainsKey(chaClass))
        {
            var cla = storage.CharacterClassDatas[chaClass];
            txtTitle.text = cla.Name;
            var icon = await CombatSystem.GamePlay.GraphicLoader.Instance.LoadSpriteAsync(cla.IconPath);
            if(icon != null)
            {
                this.icon.sprite = icon;
            }
        }
    }
}

public class AttackTypeHandle
{
    public Image icon;
    public TextMeshProUGUI txtTitle;
    public GameObject container;

    public AttackTypeHandle(GameObject container)
    {
        this.container = container;
        icon = container.transform.Find("icn").GetComponent<Image>();
        txtTitle = container.transform.Find("txt_title").GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// The container is hidden for AttackType.None, but the lookup and the text and icon updates
    /// still run for every value.
    /// </summary>
    public async void Set(CombatSystem.Core.AttackType attackType)
    {
        container.SetActive(attackType != CombatSystem.Core.AttackType.None);
        var attackTypeData = ContentManager.Instance.Storage.AttackTypeDatas[attackType];
        txtTitle.text = attackTypeData.Name;
        var icon = await CombatSystem.GamePlay.GraphicLoader.Instance.LoadSpriteAsync(attackTypeData.IconPath);
        if(icon != null)
        {
            this.icon.sprite = icon;
        }
    }

}

public class SetHandle
{
    public TMP_Text txtTitle;
    public TMP_Text txtValue;
    public GameObject container;

    public SetHandle(GameObject container)
    {
        this.container = container;
        txtTitle = container.transform.Find("txt_title").GetComponent<TMP_Text>();
        txtValue = container.transform.Find("txt_value").GetComponent<TMP_Text>();
    }

    /// <summary>
    /// isEmpty selects the grey or brown color, which is applied to both the inline sprite at index
    /// 7 and the title text.
    /// </summary>
    public void SetTitle(bool isEmpty,string title)
    {
        var color = isEmpty? emptyColor: defaultColor;
        txtTitle.text = $"<sprite=7 color={color}> <color={color}> {title}";
    }
    
    public void SetValue(string value)
    {
        txtValue.text = value;
    }
    
    private static string emptyColor= "#C3BDB6";    
    private static string defaultColor= "#B89E7F";

}  
