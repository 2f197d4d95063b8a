/*
 * Builds a horizontally scrolling shop from section and item data and keeps the scroll position
 * and the selected section index in step. SetData clears old views and registers prefabs on first
 * use. It then creates one view per listable section whose template is registered and which has
 * items, and hides the canvas until every section reports IsInitComplete. ScrollToSection and
 * ForceScroll move the holder so a chosen section sits at the layout's left padding.
 * OnScrollValueChanged works the other way, mapping a dragged holder position back to a section
 * index through onScrollingIndexChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class ShopSectionController : MonoBehaviour
{
    /// <summary>
    /// Links a section template code to the prefab that is instantiated for sections using it.
    /// </summary>
    [Serializable]
    public class ShopSectionInfo
    {
        public string sectionNameType;
        public AShopSection shopSectionPrefab;
    }

    /// <summary>
    /// Links an item layout code to the item prefab that sections request through GetItemPrefab.
    /// </summary>
    [Serializable]
    public class ShopItemInfo
    {
        public string itemNameType;
        public AShopItem shopItemPrefab;
    }

    public Action<AShopItem, IShopItemData> onItemSelect;
    public Action<IDictionary<string, string>> onMiraiShopCallback;

    [SerializeField] private ShopSectionInfo[] shopSectionPrefabs;
    [SerializeField] private ShopItemInfo[] shopItemPrefabs;
    [SerializeField] private Transform sectionHolder;
    [SerializeField] private HorizontalLayoutGroup layoutGroup;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private float tweenAnimateTime = 0.35f;

    public UnityEvent<int> onScrollingIndexChanged = new UnityEvent<int>();
    public CanvasGroup CanvasGroup => canvasGroup;
    /// <summary>
    /// Live section views in the order they were added, which matches their order in the holder and
    /// the indices used by scrolling and onScrollingIndexChanged.
    /// </summary>
    public List<AShopSection> sections = new List<AShopSection>();
    public Dictionary<string, AShopSection> DicSectionPrefab => dicSectionPrefab;
    
    private Dictionary<string, AShopSection> dicSectionPrefab = new Dictionary<string, AShopSection>();
    private Dictionary<string, AShopItem> dicShopItemPrefab = new Dictionary<string, AShopItem>();

    /// <summary>
    /// Set by Initialize so the prefab dictionaries are built only once, on the first SetData call.
    /// </summary>
    private bool isInitialized = false;
    /// <summary>
    /// The running ScrollToSection animation, killed before a new one starts so two tweens never
    /// drive the holder at once.
    /// </summary>
    private Tween tween;

    private void Start()
    {
        scrollRect.onValueChanged.AddListener(OnScrollValueChanged);
    }

    private void OnDestroy()
    {
        scrollRect.onValueChanged.RemoveListener(OnScrollValueChanged);
    }

    /// <summary>
    /// Maps the holder's offset to a section window only while the primary mouse button is held, so
    /// programmatic tweens do not trigger it. Example: padding.left 20, section 1 at x 500 and
    /// width 400 gives a window of 280 to 480, so a holder at x -300 reports index 1.
    /// </summary>
    private void OnScrollValueChanged(Vector2 value)
    {
        if (Input.GetMouseButton(0))
        {
            // The holder moves left as the user scrolls right, so its offset is negative and the
            // absolute value gives the distance scrolled.
            var sectionHolderPositionAbsolute = Mathf.Abs((sectionHolder as RectTransform)!.anchoredPosition.x);

            for (var i = 0; i < sections.Count; i++)
            {
                var section = sections[i];
                var sectionRectTransform = section.transform as RectTransform;

                var sectionDistancePos = sectionRectTransform!.anchoredPosition.x - layoutGroup.padding.left;
                // Sections after the first start their window half a width earlier, so the switch
                // happens before the section fully reaches the left edge.
                if (i > 0)
                {
                    sectionDistancePos -= sectionRectTransform.sizeDelta.x / 2f;
                }

                var sectionWidthPos = sectionDistancePos + sectionRectTransform.sizeDelta.x / 2f;

                // The bounds are strict, so a position exactly on a boundary matches no section.
                // The loop stops at the first match, so at most one event fires per scroll change.
                if (sectionHolderPositionAbsolute > sectionDistancePos && sectionHolderPositionAbsolute < sectionWidthPos)
                {
                    //fire event
                    onScrollingIndexChanged?.Invoke(i);
                    
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Returns to its caller at once and finishes later. It waits until every section has laid out,
    /// because anchored positions are not final before that.
    /// </summary>
    public async void ScrollToSection(int index)
    {
        //wait all section init complete
        await UniTask.WaitUntil(IsCompleteLayout, PlayerLoopTiming.Update);
        
        if (index < 0 || index >= sections.Count)
        {
            return;
        }
        
        tween.Kill();

        var section = sections[index];
        var sectionPos = (section.transform as RectTransform)!.anchoredPosition;

        // Places the section's anchored x at the left padding. Example: padding 20 and a section
        // at x 500 give a holder x of -480.
        var xPos = layoutGroup.padding.left - sectionPos.x;
        tween = (sectionHolder as RectTransform)!
            .DOAnchorPosX(xPos, tweenAnimateTime)
            .OnComplete(() =>
            {
                //fire event
                onScrollingIndexChanged?.Invoke(index);
            });
    }

    /// <summary>
    /// Uses the same target as ScrollToSection but jumps there in one step and raises no index
    /// event.
    /// </summary>
    public async void ForceScroll(int index)
    {
        //wait all section init complete
        await UniTask.WaitUntil(IsCompleteLayout, PlayerLoopTiming.Update);
        
        if (index < 0 || index >= sections.Count)
        {
            return;
        }

        var section = sections[index];
        var sectionPos = (section.transform as RectTransform)!.anchoredPosition;

        var xPos = layoutGroup.padding.left - sectionPos.x;
        var rectTransform = sectionHolder as RectTransform;
        var sectionHolderPos = rectTransform!.anchoredPosition;
        sectionHolderPos.x = xPos;
        rectTransform.anchoredPosition = sectionHolderPos;
    }
    
    /// <summary>
    /// Rebuilds both prefab lookups from the serialized arrays. When a key appears twice, an error
    /// is logged and the first entry is kept.
    /// </summary>
    private void Initialize()
    {
        dicSectionPrefab.Clear();
        dicShopItemPrefab.Clear();

        foreach (var sec in shopSectionPrefabs)
        {
            if (dicSectionPrefab.ContainsKey(sec.sectionNameType))
            {
                Debug.LogError($"section item prefab {sec.sectionNameType} was registered ");
                continue;
            }

            dicSectionPrefab.Add(sec.sectionNameType, sec.shopSectionPrefab);
        }

        foreach (var item in shopItemPrefabs)
        {
            if (dicShopItemPrefab.ContainsKey(item.itemNameType))
            {
                Debug.LogError($"shop item prefab {item.itemNameType} was registered ");
                continue;
            }

            dicShopItemPrefab.Add(item.itemNameType, item.shopItemPrefab);
        }

        isInitialized = true;
    }

    /// <summary>
    /// Replaces the whole shop. This is async void, so callers continue before layout finishes and
    /// the canvas stays transparent until then.
    /// </summary>
    public async void SetData(IEnumerable<ISectionData> sectionDatas, IEnumerable<IShopItemData> itemDatas)
    {
        // ClearShop empties sections first, so any view found by GetAvailableShopItem below was
        // created earlier in this same call.
        ClearShop();

        if (!isInitialized)
        {
            Initialize();
        }

        foreach (var section in sectionDatas)
        {
            if (section.ListInShop == false)
            {
                continue;
            }

            // If sectionDatas holds a duplicate Id, the existing view is returned and set up
            // again, and AddShopSection will not add it twice.
            var shopSection = GetAvailableShopItem(section, itemDatas);
            if (shopSection == null)
            {
                continue;
            }

            var itemsPropose = GetShopItemsBySectionId(itemDatas, section.Id);

            shopSection.onItemSelect = OnItemSelect;
            shopSection.SetData(
                section.Id,
                section.Name,
                GetLayoutType(section.LayoutCode),
                GetShopItemsBySectionId(itemDatas, section.Id),
                GetLocalItemCurrency,
                CheckItemIsPurchased,
                GetItemPrefab);

            AddShopSection(shopSection);
        }

        // Hidden while sections initialise, then the layout is rebuilt at once so positions are
        // correct on the first visible frame.
        CanvasGroup.alpha = 0f;
        await UniTask.WaitUntil(IsCompleteLayout, PlayerLoopTiming.Update);
        LayoutRebuilder.ForceRebuildLayoutImmediate(sectionHolder as RectTransform);
        CanvasGroup.alpha = 1f;
    }

    /// <summary>
    /// True when every section reports IsInitComplete, and also true for an empty list, so waiting
    /// on an empty shop ends at once.
    /// </summary>
    private bool IsCompleteLayout()
    {
        foreach (var section in sections)
        {
            if (section.IsInitComplete == false)
            {
                return false;
            }
        }

        return true;
    }

    private void AddShopSection(AShopSection sec)
    {
        if (sections.Contains(sec))
        {
            return;
        }

        sections.Add(sec);
    }

    private AShopSection GetAvailableShopItem(ISectionData section, IEnumerable<IShopItemData> itemDatas)
    {
        foreach (var section1 in sections)
        {
            if (section1.SectionId == section.Id)
            {
                return section1;
            }
        }

        return CreateShopSectionView(section, itemDatas);
    }

    /// <summary>
    /// Items paid by ad or game item get an empty currency string, and every other item is priced
    /// in USD.
    /// </summary>
    private string GetLocalItemCurrency(IShopItemData data)
    {
        if (data.UseAd) return "";

        if (data.UseGameItem) return "";

        return "USD";
    }

    private bool CheckItemIsPurchased(IShopItemData obj)
    {
        return false;
    }

    /// <summary>
    /// Returns null when the item's ItemLayout has no registered prefab.
    /// </summary>
    private AShopItem GetItemPrefab(IShopItemData data)
    {
        if (dicShopItemPrefab.ContainsKey(data.ItemLayout))
        {
            return dicShopItemPrefab[data.ItemLayout];
        }

        return null;
    }

    /// <summary>
    /// Keeps items in the section that are either not store purchases or store purchases not yet
    /// owned as non-consumables. The result is a deferred LINQ query, so the purchase check runs
    /// each time it is enumerated.
    /// </summary>
    private IEnumerable<IShopItemData> GetShopItemsBySectionId(IEnumerable<IShopItemData> itemDatas, int sectionId)
    {
        Predicate<IShopItemData> isNonConsumablePurchased = item =>
            IsItemUseStorePurchase(item) &&
            !InAppPurchaseInstance.Instance.CheckPurchasedNonConsumable(item.GetStoreIapProduct());

        return itemDatas.Where(item =>
            item.SectionId == sectionId &&
            (!IsItemUseStorePurchase(item) || isNonConsumablePurchased(item)));
    }

    /// <summary>
    /// An item is a store purchase when it is paid with neither game items nor ads.
    /// </summary>
    private bool IsItemUseStorePurchase(IShopItemData item)
    {
        return !item.UseGameItem && !item.UseAd;
    }

    private void OnItemSelect(AShopItem shopItem, IShopItemData item)
    {
        onItemSelect?.Invoke(shopItem, item);
    }

    /// <summary>
    /// Matching is case-sensitive. Unknown codes log an error and fall back to horizontal.
    /// </summary>
    private LayoutType GetLayoutType(string layoutCode)
    {
        switch (layoutCode)
        {
            case "grid":
                return LayoutType.grid;
            case "horizontal":
                return LayoutType.horizontal;
            case "special":
                return LayoutType.special;
        }

        Debug.LogError("Layout not config");
        return LayoutType.horizontal;
    }

    /// <summary>
    /// Returns null when the template is not registered or no item at all has this section's Id.
    /// This check looks at the unfiltered items, so a section can be created even when every item
    /// is later filtered out.
    /// </summary>
    private AShopSection CreateShopSectionView(ISectionData data, IEnumerable<IShopItemData> itemDatas)
    {
        if (!dicSectionPrefab.ContainsKey(data.TemplateCode))
        {
            return null;
        }

        if (itemDatas.FirstOrDefault(x => x.SectionId == data.Id) == null)
        {
            return null;
        }

        // Parented to sectionHolder so the HorizontalLayoutGroup positions it.
        var section = Instantiate(dicSectionPrefab[data.TemplateCode], sectionHolder);
        section.onMiraiShopCallback = OnMiraiShopCallback;
        return section;
    }

    private void OnMiraiShopCallback(IDictionary<string, string> dictionary)
    {
        onMiraiShopCallback?.Invoke(dictionary);
    }
    
    private void ClearShop()
    {
        // The list is copied and emptied before destroying, because Destroy is deferred to the end
        // of the frame and sections must already be empty when SetData refills it.
        var originSections = new List<AShopSection>(sections);
        sections.Clear();
        
        foreach (var sec in originSections)
        {
            Destroy(sec.gameObject);
        }
        originSections.Clear();
    }
}
