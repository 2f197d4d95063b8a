/*
 * Displays one reward entry, either a game item with an amount or an equipment piece by id and
 * rarity. Each Init overload first hides both views through ResetPart, then shows and fills only
 * its own, so no more than one view is ever visible.
 */
using CombatSystem.Core;
using UnityEngine;

public class PackItemCell : MonoBehaviour
{
    [SerializeField] private PartItemUpgradeMat gameItemView;
    [SerializeField] private HeroEquipmentItem equipItemView;

    public void Init(IGameItem gameItem, int mount)
    {
        ResetPart();
        gameItemView.gameObject.SetActive(true);
        gameItemView.Init(gameItem, mount);
    }

    public void Init(int idEquip, int rarityId)
    {
        ResetPart();
        equipItemView.gameObject.SetActive(true);
        equipItemView.InitForReward(idEquip, rarityId);
    }

    private void ResetPart()
    {
        gameItemView.gameObject.SetActive(false);
        equipItemView.gameObject.SetActive(false);
    }
}
