/*
 * Draws one row of the mail list: title, sender, a preview of the first reward, a claimed marker
 * and a selection highlight. The reward preview is dimmed for read mail with nothing left to
 * claim. The row keeps the index of its latest binding and reports it through onSelect when
 * tapped, so a recycled row reports the item it now shows.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class MailDrawerItem : MonoBehaviour
{
    [SerializeField] private TMP_Text textMailTitle;
    [SerializeField] private TMP_Text textMailSender;
    [SerializeField] private RewardCell item;
    [SerializeField] private Button button;
    [SerializeField] private GameObject selectObject;
    [SerializeField] private Image background;
    [SerializeField] private GameObject itemClaimedStatus;
    [SerializeField] private Color unreadColor;
    [SerializeField] private Color readColor;
    [SerializeField] private Texture2D defaultItemIcon;
    [SerializeField] private Texture2D defaultItemFrame;
    [SerializeField] private CanvasGroup itemCanvasGroup;
    /// <summary>
    /// Preview opacity for read mail with no unclaimed rewards.
    /// </summary>
    [SerializeField] private float readItemAlpha = 0.55f;

    public int Index { get; private set; }
    public Action<int> onSelect;

    private void Awake()
    {
        button.onClick.AddListener(OnClicked);
    }

    private void OnDestroy()
    {
        button.onClick.RemoveListener(OnClicked);
    }

    private void OnClicked()
    {
        onSelect?.Invoke(Index);
    }

    public void ApplyData(MailBoxItemData data, int index)
    {
        Index = index;
        SetData(data);
        // The row is highlighted only when the model's selected index equals this row's index, so
        // -1 matches no row.
        selectObject.SetActive(data.selectedIndex == index);
    }

    public void SetData(MailBoxItemData itemData)
    {
        textMailTitle.text = itemData.mailData.title;
        textMailSender.text = itemData.mailData.sender;
        bool hasItem = (itemData.mailData.items != null && itemData.mailData.items.Count > 0)
                       || itemData.mailData.trophy > 0;
        item.gameObject.SetActive(hasItem);
        itemClaimedStatus.gameObject.SetActive(hasItem && itemData.mailData.itemClaimed);
        SetMailStatus(itemData.mailData.status, hasItem, itemData.mailData.itemClaimed);
        if(hasItem)
        {
            // The preview shows only the first item; the trophy is shown only when there are no
            // items.
            SetMailItem(itemData.mailData.items, itemData.mailData.trophy);
            item.SetClaim(itemData.mailData.itemClaimed);
        }
    }

    private void SetMailItem(List<MailItemData> items, int trophy)
    {
        if (items != null && items.Count > 0)
        {
            var mailItemData = items[0];
            var itemId = GameItemIDHelper.ConvertFromString(mailItemData.item_id);
            if (GameItemIDHelper.IsGameItemId(mailItemData.item_id))
            {
                item.InitGameItem(itemId, mailItemData.quantity);
            }
            else if (GameItemIDHelper.IsEquipmentId(mailItemData.item_id))
            {
                item.InitEquip(itemId, mailItemData.rarity);
            }
            else if (GameItemIDHelper.IsCharacterId(itemId))
            {
                item.InitHero(itemId);
            }    
        }
        else
        {
            item.SetTrophy(trophy);
        }
    }

    private void SetMailStatus(MailData.Status status, bool hasItem, bool itemClaimed)
    {
        ItemCanvasGroupStatusEffect(status, hasItem, itemClaimed);
    }

    /// <summary>
    /// Unclaimed rewards keep the preview fully opaque whatever the read state. Otherwise unread
    /// mail stays at 1 and read mail drops to readItemAlpha, 0.55 by default.
    /// </summary>
    private void ItemCanvasGroupStatusEffect(MailData.Status status, bool hasItem, bool itemClaimed)
    {
        if (hasItem && !itemClaimed)
        {
            itemCanvasGroup.alpha = 1f;
            return;
        }

        switch (status)
        {
            case MailData.Status.unread:
                itemCanvasGroup.alpha = 1f;
                break;
            case MailData.Status.read:
                itemCanvasGroup.alpha = readItemAlpha;
                break;
        }
    }
}
