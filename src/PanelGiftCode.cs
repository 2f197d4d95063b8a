/*
 * Redeems a typed gift code. The exchange button is enabled only while the input is non-empty.
 * Pressing it either runs a local developer command, for codes with a fixed prefix that are never
 * sent to the server, or claims the code through APIGame. After a claim it refreshes the player's
 * info, sorts the returned rewards into heroes, equipment and stackable items, and posts an event
 * that opens the reward popup. GiftCodeData is the shape of each returned reward entry.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Lean.Gui;
using TMPro;
using UnityEngine;

public class PanelGiftCode : APanel
{
    [SerializeField] private TMP_InputField ipfCode;
    [SerializeField] private LeanButton btnExchange;

    private void Awake()
    {
        btnExchange.OnClick.RemoveAllListeners();
        btnExchange.OnClick.AddListener(() => { ProcessExchangeGift().Forget(); });

        ipfCode.onValueChanged.RemoveAllListeners();
        // Keeps the button disabled while the field is empty, so an empty code cannot be submitted
        // from the button.
        ipfCode.onValueChanged.AddListener((value) => { btnExchange.interactable = !string.IsNullOrEmpty(value); });
    }

    public override void Open()
    {
        base.Open();
        // Each opening starts with a blank field and a disabled button, whatever was typed the
        // last time.
        ipfCode.text = "";
        btnExchange.interactable = false;
    }

    private async UniTask ProcessExchangeGift()
    {
        // Any text with this prefix returns below without calling the server, even when it matches
        // none of the listed commands.
        if (ipfCode.text.StartsWith("cydavia_oi_"))
        {
            if (ipfCode.text.Equals("cydavia_oi_mo_log_len"))
            {
                DevelopObjectManager.ActiveLogMode(true);
            }
            else if (ipfCode.text.Equals("cydavia_oi_tat_log"))
            {
                DevelopObjectManager.ActiveLogMode(false);
            }
            else if (ipfCode.text.Equals("cydavia_oi_qua_dev_di"))
            {
                // These two commands ask for confirmation first. On confirm they write or delete
                // the same three PlayerPrefs keys and quit the application.
                this.ShowConfirm("CHAC CHUA ?", "lmao", 
                () =>
                {
                    PlayerPrefs.SetString("cydavia", "oi");
                    PlayerPrefs.SetString("open", "door");
                    PlayerPrefs.SetString("out", "?");

                    Application.Quit();
                });
            }
            else if (ipfCode.text.Equals("cydavia_oi_ve_day"))
            {
                this.ShowConfirm("CHAC CHUA ?", "lmao", 
                () =>
                {
                    PlayerPrefs.DeleteKey("cydavia");
                    PlayerPrefs.DeleteKey("open");
                    PlayerPrefs.DeleteKey("out");

                    Application.Quit();
                });
            }

            return;
        }

        try
        {
            this.ShowApiLoadingScreen();
            var data = await APIGame.ClaimGiftCode(ipfCode.text);
            // Player info is fetched again before the popup, so balances shown afterwards include
            // the claimed rewards.
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            this.HideApiLoadingScreen();
            List<KeyValuePair<int, int>> itemIdAmounts = new List<KeyValuePair<int, int>>();
            List<KeyValuePair<int, int>> equipments = new List<KeyValuePair<int, int>>();
            List<int> heroIds = new List<int>();
            // Sorting uses the string id. A character adds only its numeric id. Equipment keeps
            // (itemId, rarity). Anything else keeps (itemId, amount), so an entry with id "5" and
            // amount 3 that is neither character nor equipment becomes (5, 3).
            foreach (var item in data)
            {
                if (GameItemIDHelper.IsCharacterId(item.id))
                {
                    heroIds.Add(item.itemId);
                }
                else if (GameItemIDHelper.IsEquipmentId(item.id))
                {
                    equipments.Add(new KeyValuePair<int, int>(item.itemId, item.rarity));
                }
                else
                {
                    itemIdAmounts.Add(new KeyValuePair<int, int>(item.itemId, item.amount));
                }
            }

            RewardCollectedPopupProperties properties =
                new RewardCollectedPopupProperties(itemIdAmounts, equipments, heroIds);

            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
                new OpenWindowEventData(UINameType.RewardCollectedPopup, properties));
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            e.ShowException();
        }
    }
}

[Serializable]
public class GiftCodeData
{
    public string id;
    public int amount;
    public int rarity;

    /// <summary>
    /// Parses id on every access. A non-numeric id throws FormatException, which in
    /// ProcessExchangeGift ends up in its catch block.
    /// </summary>
    public int itemId => int.Parse(id);
}
