/*
 * Shows the items returned by detaching equipment, one pooled PartItemUpgradeMat per dictionary
 * entry with its amount. Each Init first releases the previous entries back to the pool, which
 * hides them, and then takes new ones. The pool is created lazily through ItemPool and
 * instantiates new slots under itemMaterailContain.
 */
using System.Collections.Generic;
using CombatSystem.Core;
using DBM;
using UnityEngine;
using UnityEngine.Pool;

public class PartItemDetachEquip : MonoBehaviour
{
    [SerializeField]
    protected PartItemUpgradeMat itemMaterialPrefab;
    [SerializeField]
    protected Transform itemMaterailContain;
    protected List<PartItemUpgradeMat> itemMats = new();
    protected IObjectPool<PartItemUpgradeMat> itemPool;
    public IObjectPool<PartItemUpgradeMat> ItemPool
    {
        get => itemPool ?? (itemPool = new ObjectPool<PartItemUpgradeMat>(ItemCreate, ItemGet, ItemRelease));
    }

    private void ItemRelease(PartItemUpgradeMat obj) => obj.gameObject.SetActive(false);
    private void ItemGet(PartItemUpgradeMat obj) => obj.gameObject.SetActive(true);
    private PartItemUpgradeMat ItemCreate() => GameObject.Instantiate(itemMaterialPrefab, itemMaterailContain);

    public void Init(Dictionary<IGameItem, int> detachItems)
    {
        foreach (PartItemUpgradeMat itemMat in itemMats)
        {
            // A non-empty itemMats means ItemPool has already created the pool, so the field is
            // set here.
            itemPool.Release(itemMat);
        }

        itemMats.Clear();

        foreach (var detachItem in detachItems)
        {
            PartItemUpgradeMat itemMat = ItemPool.Get();
            itemMat.Init(detachItem.Key, detachItem.Value);
            itemMats.Add(itemMat);
        }
    }
}
