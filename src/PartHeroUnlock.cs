/*
 * Rebuilds a container of hero slots. Init destroys every slot it created before, then
 * instantiates one prefab slot per entry in heroDatas under heroItemContainer and tracks it for
 * the next rebuild.
 */
using System.Collections.Generic;
using CombatSystem.Core;
using DG.Tweening;
using UnityEngine;

public class PartHeroUnlock : APanel
{
    [SerializeField] private ItemUISlotHero itemUISlotHeroPrefab;
    [SerializeField] private Transform heroItemContainer;
    
    private List<ItemUISlotHero> heroItems = new List<ItemUISlotHero>();

    public void Init(List<ICharacterData> heroDatas)
    {
        foreach (var heroItem in heroItems)
        {
            Destroy(heroItem.gameObject);
        }
        
        heroItems.Clear();
        foreach (var heroData in heroDatas)
        {
            var item = Instantiate(itemUISlotHeroPrefab, heroItemContainer);
            heroItems.Add(item);
        }
    }
}
