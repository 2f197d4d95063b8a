/*
 * Shows the hero roster in three groups: owned heroes without IsNft, owned IsNft heroes, and
 * heroes not yet owned. OnPropertiesSet rebuilds all three lists from content storage and the
 * cached heroes in VmListHero. It hides the IsNft and locked sections when their lists are empty,
 * fills the locked slots, then calls UpdateUI. UpdateUI refills the two owned sections and the
 * count title. SortClicked reorders those two lists by the dropdown choice and then calls UpdateUI
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

[Serializable]
public class ListHeroWindowProperties : BaseMenuWindowProperties
{
    /// <summary>
    /// Every header bar element and the back button are hidden, and the back action is bound to
    /// this class's own OnClickBack, not to the window's.
    /// </summary>
    public ListHeroWindowProperties()
    {
        HeaderBarWindowName = "Hero Selection";
        ShouldHeaderBarShowCurrencyButtons = false;
        ShouldHeaderBarShowOptionButtons = false;
        ShouldHeaderBarShowWindowName = false;
        ShouldHeaderBarShowButtonBack = false;
        HideBackButton = true;
        OnBackAction = OnClickBack;
    }

    private void OnClickBack()
    {
    }
}

public class ListHeroWindow : BaseMainMenuWindow<ListHeroWindowProperties>
{
    [SerializeField] private TMP_Text txtTitle;
    
    [SerializeField] private Transform posContainHeroUnlock;
    [SerializeField] private Transform posContainHeroLock;
    [SerializeField] private Transform posContainNftHero;

    [SerializeField] private GameObject objPartNft;
    [SerializeField] private GameObject objPartLockedHero;

    [SerializeField] private PartHeroUnlock partHeroUnlock;
    [SerializeField] private PartHeroUnlock partHeroNotUnlock;

    [SerializeField] private Button btnSort;
    [SerializeField] private TMP_Dropdown dropDownSort;
    
    private List<HeroInfoViewModel> _listHeroUnlock = new List<HeroInfoViewModel>();
    private List<HeroInfoViewModel> _listHeroNft = new List<HeroInfoViewModel>();
    private List<ICharacterData> _listHeroLocked = new List<ICharacterData>();
    
    private ContentManager content => ContentManager.Instance;
    
    private ListHeroViewModel VmListHero => APIManager.Data.VmListHero;

    protected override void AddListeners()
    {
        base.AddListeners();
        btnSort.onClick.AddListener(SortClicked);
    }
    
    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        btnSort.onClick.RemoveAllListeners();
    }

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        
        // Only Champion characters flagged ShowOnUI count toward the roster.
        var allHero =  content.Storage.CharacterDatas.Values
            .Where(charData => charData.CharacterType == CharacterType.Champion && charData.ShowOnUI)
            .ToArray();   
        //handle hero locked
        _listHeroLocked.Clear();
        var listCached = VmListHero.DictCachedHero.ToList();
        foreach (var item in allHero)
        {   
            // A hero counts as locked when no cached hero has an ingame_id equal to its CharID;
            // this scans the whole cached list once per hero.
            if (!listCached.Exists(x => x.Value.HeroData.ingame_id == item.CharID))
            {
                _listHeroLocked.Add(item);
            }
        }
        _listHeroUnlock.Clear();
        _listHeroNft.Clear();
        // Each cached hero goes into exactly one of the two owned lists, chosen by its character
        // data's IsNft flag.
        foreach (var item in VmListHero.DictCachedHero)
        {
            if (item.Value.CharacterData.IsNft)
            {
                _listHeroNft.Add(item.Value);
            }
            else
            {
                _listHeroUnlock.Add(item.Value);
            }
        }
        objPartNft.SetActive(_listHeroNft.Count > 0);
        objPartLockedHero.SetActive(_listHeroLocked.Count > 0);
       
        // Locked slots are filled here and not in UpdateUI, because sorting never reorders them.
        posContainHeroLock.FillData<ICharacterData, ItemUISlotHero>(_listHeroLocked, (data, view, index) => 
        {   
            view.LoadLockSlot(data);
        });
        UpdateUI();
    }

    private void UpdateUI()
    {
        posContainHeroUnlock.FillData<HeroInfoViewModel, ItemUISlotHero>(_listHeroUnlock, (data, view, index) => 
        {   
            view.LoadUnlockSlot(data);
        });
        posContainNftHero.FillData<HeroInfoViewModel, ItemUISlotHero>(_listHeroNft, (data, view, index) => 
        {   
            view.LoadUnlockSlot(data);
        });
        // With 5 owned heroes, 2 of them IsNft and 3 not, and totalHero at 20, the title shows
        // (5/20).
        txtTitle.text = $"Peto <color=#6CE242>({_listHeroUnlock.Count + _listHeroNft.Count}/{VmListHero.totalHero})";
    }

    private void SortClicked()
    {
        var indexSort = dropDownSort.value;
        Debug.Log(indexSort);
        //0:- rank-3,2,1 
        if (indexSort == 0)
        {
            // The lambda parameters are swapped, which makes the sort descending: rarities 1,3,2
            // become 3,2,1. List.Sort is unstable, so heroes with equal rarity can change places
            // between clicks.
            _listHeroUnlock.Sort((b, a) => a.HeroData.rarity.CompareTo(b.HeroData.rarity));
            _listHeroNft.Sort((b, a) => a.HeroData.rarity.CompareTo(b.HeroData.rarity));
            UpdateUI();
            return;
        }
        //1:- lv 999-1
        
        if (indexSort == 1)
        {
            // Same descending pattern on level; any dropdown value other than 0 or 1 leaves both
            // lists unchanged.
            _listHeroUnlock.Sort((b, a) => a.HeroData.level.CompareTo(b.HeroData.level));
            _listHeroNft.Sort((b, a) => a.HeroData.level.CompareTo(b.HeroData.level));
            UpdateUI();
            return;
        }
    }

    public void OnClickBack()
    {
        // After a 0.25 second delay, this asks for the main menu to open and then closes this
        // window.
        PetopiaExtentions.StartDelayMethod(this, 0.25f,() =>
        {
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
                new OpenWindowEventData(UINameType.MainMenuWindow));
            UI_Close();
        });
    }
}
