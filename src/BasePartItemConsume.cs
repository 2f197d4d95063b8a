/*
 * Shared base for panels that show what an upgrade costs. Coin and diamond amounts go on currency
 * buttons, and every other required item gets a pooled material widget. Subclasses override the
 * empty Init, LevelUpSuccess and RarityUpSuccess hooks and call SetUpgradebleItem with an
 * IUpgradeable to repaint. Widgets are pooled under itemMaterailContain and tracked in itemMats,
 * so each repaint returns the previous widgets before placing new ones.
 */
using CombatSystem.Content;
using CombatSystem.Content.Scriptable;
using CombatSystem.Core;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Pool;

public abstract class BasePartItemConsume : MonoBehaviour
{
    [SerializeField] protected CurrencyButton btnCoin;
    [SerializeField] protected CurrencyButton btnDiamond;

    [SerializeField] protected ScriptableGameItem gameItemCoin;
    [SerializeField] protected ScriptableGameItem gameItemDiamond;

    [SerializeField] protected PartItemUpgradeMat itemMaterialPrefab;
    [SerializeField] protected Transform itemMaterailContain;
    [SerializeField] protected TMP_Text txtHighestLevel;

    protected List<PartItemUpgradeMat> itemMats = new();

    protected IObjectPool<PartItemUpgradeMat> itemPool;

    protected ContentManager content => ContentManager.Instance;

    protected ServiceManager service => ServiceManager.Instance;

    protected ScriptableUserInventory userInventory => UserInventoryManager.Instance.UserInventory;

    protected ILevelupService levelUpService => service.GetService<ILevelupService>();
    protected IRarityService rarityService => service.GetService<IRarityService>();

    protected void Awake()
    {
        // Create instantiates the prefab under the container, Get activates a widget and Release
        // deactivates it.
        itemPool = new ObjectPool<PartItemUpgradeMat>(ItemCreate, ItemGet, ItemRelease);
    }

    private void ItemRelease(PartItemUpgradeMat obj)
    {
        obj.gameObject.SetActive(false);
    }

    private void ItemGet(PartItemUpgradeMat obj)
    {
        obj.gameObject.SetActive(true);
    }

    private PartItemUpgradeMat ItemCreate()
    {
        return Instantiate(itemMaterialPrefab, itemMaterailContain);
    }

    public virtual void Init()
    {
    }

    public virtual void Init(HeroInfoViewModel heroViewModel)
    {
    }

    public void SetUpgradebleItem(IUpgradeable upgradeable)
    {
        // Creating the pool here as well covers calls that arrive before Awake has run.
        if (itemPool == null) itemPool = new ObjectPool<PartItemUpgradeMat>(ItemCreate, ItemGet, ItemRelease);

        itemMaterailContain.gameObject.SetActive(true);
        // Despite its name, coinReq tests the diamond item. The diamond button shows only when
        // that item is required.
        var coinReq = upgradeable.IsContainItem(gameItemDiamond);

        btnDiamond.gameObject.SetActive(coinReq);

        if (coinReq)
        {
            btnDiamond.SetAmount(upgradeable.GetAmount(gameItemDiamond), 0, true);
            // Owned count comes from the inventory by item ID. The amount turns red when more is
            // required than owned, e.g. 50 required with 30 owned.
            var owned = userInventory.DicItemByItem[gameItemDiamond.ID].count;
            if ((uint)upgradeable.GetAmount(gameItemDiamond) > owned)
            {
                btnDiamond.SetColor(Color.red);
            }
        }

        var coinReq2 = upgradeable.IsContainItem(gameItemCoin);
        btnCoin.gameObject.SetActive(coinReq2);
        if (coinReq2)
        {
            btnCoin.SetAmount(upgradeable.GetAmount(gameItemCoin), 0, true);
            var owned = userInventory.DicItemByItem[gameItemCoin.ID].count;
            if ((uint)upgradeable.GetAmount(gameItemCoin) > owned)
            {
                btnCoin.SetColor(Color.red);
            }
        }

        // Every widget from the last repaint goes back to the pool before the list is cleared, so
        // reused widgets are not tracked twice.
        foreach (var _item in itemMats)
        {
            itemPool.Release(_item);
        }

        itemMats.Clear();

        var itemList = upgradeable.upgradeItemDic;
        var count = 0;
        foreach (var item in itemList)
        {
            // Coin and diamond are skipped because the buttons already show them.
            // SetSiblingIndex(count) puts the remaining widgets first in the container in
            // dictionary order, since pooled widgets can come back at any sibling position.
            if (item.Key.Equals(gameItemDiamond) || item.Key.Equals(gameItemCoin)) continue;
            var itemMat = itemPool.Get();

            itemMat.Init(item.Key, upgradeable);
            itemMat.transform.SetSiblingIndex(count);
            count++;
            itemMats.Add(itemMat);
        }
    }

    public virtual void LevelUpSuccess()
    {
    }

    public virtual void RarityUpSuccess()
    {
    }
}
