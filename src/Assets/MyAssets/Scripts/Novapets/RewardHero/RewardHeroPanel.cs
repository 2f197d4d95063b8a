/*
 * Steps through rewarded heroes one at a time, showing each in an info sheet with rarity-specific
 * background and holder sprites, its character model and its passive. Next advances the index. On
 * the last hero it reads "Done" and Skip All is hidden. Either way of finishing closes this panel
 * and passes the whole list to RewardHeroCollectionPanel.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Lean.Gui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardHeroPanel : BasePanel
{ 
    [SerializeField] private Image imgBg;
    [SerializeField] private Image imgPedal;
    [SerializeField] private Image imgHolderTop;
    [SerializeField] private Image imgHolderBottom;
    [SerializeField] private TMP_Text txtBtnNext;
    [SerializeField] private LeanButton btnNext;
    [SerializeField] private LeanButton btnSkipAll;
    [SerializeField] private CharVisualComponent charVisual;
    [SerializeField] private ComponentPassiveBonus passiveBonusComponent;

    [SerializeField] private SheetUIContainer sheetContainer;

    private HeroInfoSheet _currentInfoSheet;
    private List<HeroInfoViewModel> _listHeroInfoModel = new List<HeroInfoViewModel>();
    private int _currIndex = 0;

    protected override void AddListener()
    {
        base.AddListener();
        btnNext.OnClick.RemoveAllListeners();
        btnSkipAll.OnClick.RemoveAllListeners();
        btnNext.OnClick.AddListener(OnClickNext);
        btnSkipAll.OnClick.AddListener(OnClickSkipAll);
    }

    public void Setup(List<HeroDataModel> heroRewardList)
    {
        _listHeroInfoModel = heroRewardList.Select(x=>new HeroInfoViewModel(){HeroData = x}).ToList();
        Clear();
        LoadData();
    }
    private void Clear()
    {
        _currIndex = 0;
        // Dropping the sheet reference makes LoadData open a fresh HeroInfoSheet for the first
        // hero of each Setup.
        _currentInfoSheet = null;
        txtBtnNext.text = "Next";
        btnNext.gameObject.SetActive(true);
        btnSkipAll.gameObject.SetActive(true);
    }

    private void LoadData()
    {
        Debug.Log("List: "+ _listHeroInfoModel.Count +", curIndex: "+_currIndex);
        // Index Count-1 is the last hero, for example index 2 of 3, where Next becomes Done.
        if (_currIndex == _listHeroInfoModel.Count-1)
        {
            txtBtnNext.text = "Done";
            btnSkipAll.gameObject.SetActive(false);
        }
            
        var item = _listHeroInfoModel[_currIndex];
        if (_currentInfoSheet == null)
        {
            _currentInfoSheet = sheetContainer.Open<HeroInfoSheet>();
        }

        _currentInfoSheet.Setup(item);
        // All four sprites come from the rarity config of the hero's nft data, so they can change
        // from one hero to the next.
        var nftLevelConfig = DBM.Config.nftHeroSOData.GetRarityNft(item.HeroData.nft_data.test_nft_rarity);
        imgPedal.sprite = nftLevelConfig.holderPedal;
        imgHolderBottom.sprite = nftLevelConfig.holderRewardBottom;
        imgHolderTop.sprite = nftLevelConfig.holderRewardTop;
        imgBg.sprite = nftLevelConfig.bgReward;
        
        charVisual.ShowCharacter(item.HeroData.ingame_id).Forget();
        passiveBonusComponent.LoadData(item);
    }

    private void OnClickNext()
    {
        // On the last hero Next acts as Skip All rather than moving past the end of the list.
        if (_currIndex >= _listHeroInfoModel.Count-1)
        {
            OnClickSkipAll();
            return;
        }
        _currIndex++;
        LoadData();
    }

    private void OnClickSkipAll()
    {
        TurnOff();
        // Setup uses its default forceShowAll here, so the collection panel lays out every hero at
        // once.
        var panel = PanelM.Open<RewardHeroCollectionPanel>();
        panel.Setup(_listHeroInfoModel);
    }
}
