/*
 * Shows a gallery window for champions that are not yet unlocked, with info and skill tabs, a
 * character preview and the controls for unlocking the hero on show. OnSetProperties builds the
 * list of locked champions and then calls Init, which rebuilds the whole view for the current
 * character; Next and Previous move through that list with wraparound and call Init again.
 * HandleUnlock chooses between a hero's special and coin unlock configs, and SetButton turns the
 * chosen config into either an unlock button that jumps to another window or a row of buy entries.
 * A finished purchase opens a hero reward window, and closing it closes this window, reloads hero
 * and equipment data and opens the hero list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using Cysharp.Threading.Tasks;
using CombatSystem.Core;
using DG.Tweening;
using Lean.Gui;
using LandeRix;
using ScriptableObjectArchitecture;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable CS4014
public class UnlockHeroWindow : BaseMainMenuWindow<UnlockHeroWindowProperties>
{
    [SerializeField] string windowName = "Hero Gallery";
    /// <summary>
    /// Raised from OnDisable with the current value of idCharacter.
    /// </summary>
    [SerializeField] IntGameEvent idCharacterEvent;
    [SerializeField] IntVariable idCharacter;

    [SerializeField] Button btnUnlock;
    [SerializeField] private Button btnPrevious;
    [SerializeField] private Button btnNext;
    [SerializeField] private GameObject goBuyPrefab;
    [SerializeField] private Transform goBuyContainer;
    [SerializeField] private TMP_Text txtUnlockCondition;
    [SerializeField] SheetUIContainer sheetContainer;
    [SerializeField] List<LeanToggle> listToggleTab;
    [SerializeField] private CharVisualComponent charVisual;

    // data
    ICharacterData _charData;
    /// <summary>
    /// Navigation order for Next and Previous. It is filled only while empty, so later openings
    /// reuse the first list even if unlock states have changed since.
    /// </summary>
    private List<ICharacterData> _charNotUnlocks = new List<ICharacterData>();
    /// <summary>
    /// Buy entries instantiated by SetButton, destroyed by the next SetButton call that finds an
    /// unlock config.
    /// </summary>
    private List<GameObject> _goBuyLst = new List<GameObject>();
    HandleUnlock _handleUnlock;
    private ContentManager content => ContentManager.Instance;

    protected override void OnSetProperties(UnlockHeroWindowProperties props)
    {
        // Clears the navigation debounce so a delayed reset left over from an earlier opening
        // cannot block clicks.
        _clicked = false;
        if (_charNotUnlocks.Count<= 0)
        {
            var listChar = content.Storage.CharacterDatas.Values.Where(charData =>
                charData.CharacterType == CharacterType.Champion && charData.ShowOnUI).ToArray();
            _charNotUnlocks.Clear();
            foreach (var t in listChar)
            {
                if (!t.SavedData.IsUnlock)
                {
                    _charNotUnlocks.Add(t);
                }
            }
        }
        // The given character need not be in _charNotUnlocks; IndexOf then returns -1, so Next
        // goes to index 0 and Previous gets -2, which wraps to the last entry.
        _charData = props.CharacterData;
        Init();
    }

    void Init()
    {
        // The preview loads asynchronously and is not awaited.
        charVisual.ShowCharacter(_charData.CharID).Forget();
        // Init runs on every navigation, so listeners are cleared before adding to avoid calling
        // OnChangeTab several times per toggle.
        foreach (var toggle in listToggleTab)
        {
            toggle.TurnOff();
            toggle.OnOn.RemoveAllListeners();
            toggle.OnOn.AddListener(OnChangeTab);
        }
        
        // The special config's unlock type picks the condition object, which decides later in
        // GetUnlockConfig whether the special or the coin config applies.
        _handleUnlock = null;
        if (_charData.SpecialUnlockConfig != null)
        {
            switch (_charData.SpecialUnlockConfig.HeroUnlockType)
            {
                case HeroUnlockType.Campaign:
                    _handleUnlock = new HandleUnlock(_charData.SpecialUnlockConfig, _charData.CoinUnlockConfig, new CampaingUseSpecialConfig());
                    break;
                case HeroUnlockType.ShopIAPPack:
                    _handleUnlock = new HandleUnlock(_charData.SpecialUnlockConfig, _charData.CoinUnlockConfig, new ShopIAPUseSpecilaConfig());
                    break;
                case HeroUnlockType.Login7Day:
                    _handleUnlock = new HandleUnlock(_charData.SpecialUnlockConfig, _charData.CoinUnlockConfig, new Login7DaySpecialConfig());
                    break;
                default:
                    _handleUnlock = new HandleUnlock(_charData.SpecialUnlockConfig, _charData.CoinUnlockConfig, new DefaultSpecialConfig());
                    break;
            }
        }
        else
        {
            // Without a special config a handler is still built with the default condition, so the
            // coin config can still be chosen.
            _handleUnlock = new HandleUnlock(_charData.SpecialUnlockConfig, _charData.CoinUnlockConfig, new DefaultSpecialConfig());
        }

        // Buttons are set before tab 0 is turned on, which fires OnChangeTab for the first sheet.
        SetButton();
        //START STATUS
        listToggleTab[0].TurnOn();
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        btnUnlock.onClick.AddListener(UnlockClick);
        btnPrevious.onClick.AddListener(PreviousClick);
        btnNext.onClick.AddListener(NextClick);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        // RemoveAllListeners also drops any listener added to these buttons elsewhere, not only
        // the ones from AddListeners.
        btnUnlock.onClick.RemoveAllListeners();
        btnPrevious.onClick.RemoveAllListeners();
        btnNext.onClick.RemoveAllListeners();
    }

    void OnChangeTab()
    {
        // Tab 1 opens the skill sheet; any other index, including -1 when no toggle is on, opens
        // the info sheet.
        var index = listToggleTab.FindIndex(x => x.On);
        if (index == 1)
        {
            sheetContainer.Open<HeroSkillSheet>().SetupShowGallery(_charData);
        }
        else
        {
            sheetContainer.Open<HeroInfoSheet>().SetupShowGallery(_charData);
        }
    }
    
    private void OnDisable()
    {
        // Turns off the active tab, then tells listeners of idCharacterEvent the value held in
        // idCharacter.
        var index = listToggleTab.FindIndex(x => x.On);
        listToggleTab[index].TurnOff();
        idCharacterEvent.Raise(idCharacter.Value);
    }
    
    void UnlockClick()
    {
        // The window closes before navigating, whether or not a target is found.
        UI_Close();
        if (_handleUnlock != null)
        {
            var unlockConfig = _handleUnlock.GetUnlockConfig();
            if (unlockConfig != null)
            {
                // Campaign goes to Campaign, ShopIAPPack to Shop, Login7Day to Login7day, and
                // every other type to Event.
                var windownType = unlockConfig.HeroUnlockType switch
                {
                    HeroUnlockType.Campaign => GotoWindownType.Campaign,
                    HeroUnlockType.ShopIAPPack => GotoWindownType.Shop,
                    HeroUnlockType.Login7Day => GotoWindownType.Login7day,
                    _ => GotoWindownType.Event,
                };
                QuestHelper.DicUnlockHeroGoto[windownType].Invoke();
            }
        }
    }

    /// <summary>
    /// Debounce shared by Next and Previous, cleared by a 0.75 second DOTween delayed call.
    /// </summary>
    private bool _clicked;
    void NextClick()
    {
        if (_charData == null)
        {
            return;
        }

        if (_clicked)
        {
            return;
        }
        
        // Example: clicks at 0 s and 0.5 s; the second is ignored because the flag stays set until
        // 0.75 s.
        _clicked = true;
        DOVirtual.DelayedCall(0.75f, () =>
        {
            _clicked = false;
        });
        
        // Wraps forward: with 3 entries and the current one at index 2, 3 is out of range and
        // becomes 0.
        int index = _charNotUnlocks.IndexOf(_charData) + 1;
        if (index >= _charNotUnlocks.Count)
        {
            index = 0;
        }

        _charData = _charNotUnlocks[index];
        Init();
    }

    void PreviousClick()
    {
        if (_charData == null)
        {
            return;
        }
        
        if (_clicked)
        {
            return;
        }
        
        _clicked = true;
        DOVirtual.DelayedCall(0.75f, () =>
        {
            _clicked = false;
        });
        
        // Wraps backward: from index 0, -1 becomes Count - 1.
        int index = _charNotUnlocks.IndexOf(_charData) - 1;
        if (index < 0)
        {
            index = _charNotUnlocks.Count - 1;
        }

        _charData = _charNotUnlocks[index];
        Init();
    }

    void SetButton()
    {
        if (_handleUnlock != null)
        {
            // When no config is found the buttons and buy entries from the previous hero are left
            // as they were.
            var childData = _handleUnlock.GetUnlockConfig();
            if (childData != null)
            {
                foreach (var go in _goBuyLst)
                {
                    Destroy(go);
                }
                _goBuyLst.Clear();
                btnUnlock.gameObject.SetActive(false);
                goBuyContainer.gameObject.SetActive(false);
                // Every type other than Shop shows the unlock button with the config's description
                // as the condition text.
                if (childData.HeroUnlockType != HeroUnlockType.Shop)
                {
                    btnUnlock.gameObject.SetActive(true);
                    txtUnlockCondition.text = childData.Description;
                }
                else //Shop
                {
                    // A shop config lists cost item ids and cost values in parallel arrays.
                    var shop = (IUnlockHeroShop)childData;
                    if (shop != null)
                    {
                        goBuyContainer.gameObject.SetActive(true);
                        // Entries are built only when both arrays have the same length, one per
                        // cost value; the item ids are compared only by length here and every
                        // entry shares the same bundleId.
                        if (shop.CostItemIds.Length == shop.CostValue.Length)
                        {
                            foreach (var cost in shop.CostValue)
                            {
                                var go = Instantiate(goBuyPrefab, goBuyContainer);
                                go.SetActive(true);
                                var handleBuy = new HandleGoBuy(go, shop.bundleId);
                                handleBuy.SetCost(cost);
                                handleBuy.onBuyComplete = () =>
                                {
                                    CompleteBuy();
                                };
                                _goBuyLst.Add(go);
                            }
                        }
                    }
                }
            }
        }
    }
    #region Component in Mobile

    /// <summary>
    /// Closes first, then awaits the hero list reload and the equipment reload in that order before
    /// opening the hero list window.
    /// </summary>
    private async void CompleteBuy()
    {
        UI_Close();
        await APIManager.Data.VmListHero.ReloadHeroList();
        await APIManager.Data.EquipmentViewModel.GetListEquipmentDataModelAsync();
        this.ShowWindow(UINameType.ListHeroWindow);
    }
    
    /// <summary>
    /// Wraps one instantiated buy prefab: reads its cost text and root button and runs the shop
    /// purchase for a bundle id.
    /// </summary>
    public class HandleGoBuy
    {
        public GameObject go;
        public TMP_Text txtCost;
        public Button btnBuy;

        private string bundleId;
        PurchaseHandle purchaseHandle = new PurchaseHandle();
        public Action onBuyComplete;

        public HandleGoBuy(GameObject go, string bundleId)
        {
            this.go = go;
            // If the child path is missing txtCost stays null and SetCost does nothing.
            this.txtCost = go.transform.Find("cost/frame/txt_cost")?.GetComponent<TMP_Text>(); ;
            this.btnBuy = go.GetComponent<Button>();
            this.bundleId = bundleId;
            btnBuy.onClick.AddListener(OnBuyClicked);
        }

        public void SetCost(int cost)
        {
            if (txtCost != null)
            {
                txtCost.text = cost.ToString();
            }
        }

        private void OnBuyClicked()
        {
            // The bundle id must be non-empty and present in the shop's item dictionary, otherwise
            // only a toast is shown.
            var dicShop = APIManager.Data.ShopViewModel.DicShopItemById;
            if (!string.IsNullOrEmpty(bundleId) && dicShop.ContainsKey(bundleId))
            {
                // The callback receives the purchased shop item; it first posts a tracking event
                // with the item's store event id and price, then shows the reward.
                purchaseHandle.PurchaseNonIap(dicShop[bundleId], (shopItem) =>
                {
                    APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent,
                        new BaseAirBridgeEventData(AirBridgeInstance.GetInAppPurchaseEventId(shopItem.GetStoreIapProduct()), shopItem.Price));
                    //Show hero reward
                    var heroBundleId = shopItem.HeroIds;
                    // Hero ids arrive as strings; non-numeric ones are skipped and only the first
                    // numeric one is shown, so ["abc", "12", "7"] shows hero 12.
                    List<int> idsInt = new List<int>();
                    for (int i = 0; i < heroBundleId.Count; i++)
                    {
                        if (int.TryParse(heroBundleId[i], out var id))
                        {
                            idsInt.Add(id);
                        }
                    }

                    if (idsInt.Count > 0)
                    {
                        var id = idsInt[0];
                        var properties = new RewardHeroWindowProperties();
                        properties.IdHeroUnlock = id;
                        // Closing the reward window is what triggers onBuyComplete, and so the
                        // window's CompleteBuy.
                        properties.onClose = () =>
                        {
                            onBuyComplete?.Invoke();
                        };
                        var eventData = new OpenWindowEventData(UINameType.RewardHero, properties);
                        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, eventData);
                    }
                    else
                    {
                        ToastNew.Show("Invalid hero bundle id.", 1.5f);
                    }
                });
            }
            else
            {
                ToastNew.Show("Invalid hero bundle id.", 1.5f);
            }
        }
    }
    
    #endregion
    
    /// <summary>
    /// Holds a hero's special and coin unlock configs and a condition object that chooses between
    /// them.
    /// </summary>
    public class HandleUnlock
    {
        public IUnlockHeroConfig SpecialConfig;
        public IUnlockHeroConfig CoinConfig;
        public IUseSpecialConfig ConditionConfig;

        public HandleUnlock(IUnlockHeroConfig specialConfig, IUnlockHeroConfig coinConfig, IUseSpecialConfig conditionConfig)
        {
            SpecialConfig = specialConfig;
            CoinConfig = coinConfig;
            ConditionConfig = conditionConfig;
        }

        /// <summary>
        /// Returns null only when both configs are null; with no condition object it returns the
        /// special config, which may itself be null; otherwise IsUseSpecialConfig picks special
        /// when true and coin when false.
        /// </summary>
        public IUnlockHeroConfig GetUnlockConfig()
        {
            if (SpecialConfig == null && CoinConfig == null)
            {
                return null;
            }

            if (ConditionConfig == null)
            {
                return SpecialConfig;
            }
            else
            {
                if (ConditionConfig.IsUseSpecialConfig())
                {
                    return SpecialConfig;
                }
                else
                {
                    return CoinConfig;
                }
            }
        }
    }
}
