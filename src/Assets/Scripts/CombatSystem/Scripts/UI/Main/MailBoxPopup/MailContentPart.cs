/*
 * Shows one mail's detail pane: its text, date, reward cells, and claim and delete buttons. Claim
 * or delete taps are reported through the two callbacks with the shown mail's id. ShowMail stores
 * the id and claim state that the button handlers and reward cells read later. Reward cells are
 * pooled and reused across mails, and a looping tween scrolls the title area back and forth.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using Lean.Gui;
using CombatSystem.Core;
using CombatSystem.Extension;
using Doozy.Runtime.UIManager.Containers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MailContentPart : MonoBehaviour
{
    [SerializeField] private GameObject contentHolder;
    [SerializeField] private TMP_Text textMailTitle;
    [SerializeField] private ScrollRect scrollView;
    [SerializeField] private TMP_Text textMailDate;
    [SerializeField] private string senderTextFormat = "Fron: {0}";
    [SerializeField] private TMP_Text textSender;
    [SerializeField] private TMP_Text textMailContent;
    [SerializeField] private RectTransform mailContentRect;
    [SerializeField] private LeanButton buttonClaimMailReward;
    [SerializeField] private LeanButton buttonDeleteMail;
    [SerializeField] private GameObject itemHolder;
    [SerializeField] private RewardCell rewardItemPrefab;
    [SerializeField] private GameObject rewardCover;
    
    /// <summary>
    /// Set by the owning window; each callback receives the id stored by the last ShowMail call.
    /// </summary>
    public Action<int> onDeleteMail;
    public Action<int> onClaimMailItem;

    private bool itemClaimed;
    private int mailId;

    /// <summary>
    /// Pool of reward cells. Cells beyond the current mail's rewards are kept but hidden.
    /// </summary>
    private List<RewardCell> currentItems = new List<RewardCell>(); 

    private IRarityService rarityService => ServiceManager.Instance.GetService<IRarityService>();
    /// <summary>
    /// Current title scroll tween, killed before a new one starts.
    /// </summary>
    private Sequence sequence;
    private int trophy;

    private void Awake()
    {
        buttonDeleteMail.OnClick.AddListener(OnDeleteMail);
        buttonClaimMailReward.OnClick.AddListener(OnClaimMailReward);
    }

    private void OnDestroy()
    {
        buttonDeleteMail.OnClick.RemoveListener(OnDeleteMail);
        buttonClaimMailReward.OnClick.RemoveListener(OnClaimMailReward);
    }

    private void OnDeleteMail()
    {
        onDeleteMail?.Invoke(mailId);
    }

    private void OnClaimMailReward()
    {
        onClaimMailItem?.Invoke(mailId);
    }

    public void ShowMail(int mailId,string title, string sender, long timeStamp, string content, List<MailItemData> items, bool itemClaimed, MailData.Status status, int trophy)
    {
        this.mailId = mailId;
        contentHolder.SetActive(true);
        textMailTitle.text = title;
        textSender.text = string.Format(senderTextFormat, sender);
        DateTime dateTime = timeStamp.ToDateTimeFromSeconds();
        // Formatted with the invariant culture so the text doesn't change with the device locale.
        textMailDate.text = dateTime.ToString("dd-MM-yyyy HH:mm tt", CultureInfo.InvariantCulture);
        textMailContent.text = content;
        this.itemClaimed = itemClaimed;
        this.trophy = trophy;

        // A trophy alone counts as a reward, even when the item list is null or empty.
        bool hasItem = (items != null && items.Count > 0) || trophy > 0;

        itemHolder.SetActive(hasItem);
        rewardCover.SetActive(hasItem);
        // Claim is offered only while rewards are unclaimed. Delete is offered only for read mail
        // that has no rewards or has already claimed them. A read mail with 50 unclaimed trophies
        // shows claim and hides delete; after claiming, delete appears.
        buttonClaimMailReward.gameObject.SetActive(hasItem && !itemClaimed);
        buttonDeleteMail.gameObject.SetActive((itemClaimed || !hasItem) && status == MailData.Status.read);

        if (hasItem)
        {
            ShowMailItems(items ?? new List<MailItemData>());
        }

        DoAnimateTitle();
    }

    /// <summary>
    /// Each cycle waits 3 s, scrolls the title bar from 0 to 1 over 10 s, waits another 3 s and
    /// scrolls back over 10 s, 26 s in all. It repeats without end (-1 loops).
    /// </summary>
    private void DoAnimateTitle()
    {
        if (sequence != null)
        {
            sequence.Kill();
            sequence = null;
        }
        
        sequence = DOTween.Sequence();
        sequence.Append(DOVirtual.Float(0, 1, 10f, (vl) =>
        {
            scrollView.horizontalScrollbar.value = vl;
        }).SetDelay(3f));  
        sequence.Append(DOVirtual.Float(1, 0, 10f, (vl) =>
        {
            scrollView.horizontalScrollbar.value = vl;
        }).SetDelay(3f));
        sequence.SetLoops(-1);
        sequence.Play();
    }

    /// <summary>
    /// Hides every pooled cell, then fills cells by index, creating new ones only when the pool is
    /// short. The trophy cell takes the slot right after the items: two items and a trophy use
    /// slots 0, 1 and 2, and any further slots stay hidden.
    /// </summary>
    private void ShowMailItems(List<MailItemData> items)
    {
        foreach (var currentItem in currentItems)
        {
            currentItem.gameObject.SetActive(false);
        }
        
        for (int i = 0; i < items.Count; i++)
        {
            RewardCell itemUI;
            if (i >= currentItems.Count)
            {
                itemUI = GameObject.Instantiate(rewardItemPrefab, itemHolder.transform);
                currentItems.Add(itemUI);
            }
            else
            {
                itemUI = currentItems[i];
                itemUI.gameObject.SetActive(true);
            }
            ApplyRewardItem(itemUI, items[i]);
        }

        if (trophy > 0)
        {
            int indexReward = items.Count;
            RewardCell itemUI;
            if (indexReward >= currentItems.Count)
            {
                itemUI = GameObject.Instantiate(rewardItemPrefab, itemHolder.transform);
                currentItems.Add(itemUI);
            }
            else
            {
                itemUI = currentItems[indexReward];
                itemUI.gameObject.SetActive(true);
            }
                
            itemUI.SetTrophy(trophy);
            itemUI.SetClaim(itemClaimed);
        }
        
    }

    /// <summary>
    /// Picks the cell layout by id group and marks the cell with the mail's claim state. Ids in no
    /// group get no Init call, only the claim mark.
    /// </summary>
    private void ApplyRewardItem(RewardCell itemUI, MailItemData mailItemData)
    {
        var itemId = GameItemIDHelper.ConvertFromString(mailItemData.item_id);
        int isClaim = this.itemClaimed ? 1: 0;
        if (GameItemIDHelper.IsGameItemId(mailItemData.item_id))
        {
            itemUI.InitGameItem(itemId, mailItemData.quantity);
        }
        else if (GameItemIDHelper.IsEquipmentId(mailItemData.item_id))
        {
            itemUI.InitEquip(itemId, mailItemData.rarity);
        }
        else if (GameItemIDHelper.IsCharacterId(itemId))
        {
            itemUI.InitHero(itemId);
        }
        
        bool isClaim1 = isClaim == 1;
        itemUI.SetClaim(isClaim1);
    }

    /// <summary>
    /// Hides only the pane; the stored id and the title tween are left as they are.
    /// </summary>
    public void HideContent()
    {
        contentHolder.SetActive(false);
    }
}
