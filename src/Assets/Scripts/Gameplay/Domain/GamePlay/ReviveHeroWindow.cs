using System.Collections.Generic;
using System.Linq;
using deVoid.UIFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// The hero fell: revive with the first revive item the player holds (by priority) or by watching a rewarded ad, before the
/// countdown runs out; giving up (or the countdown) ends the run.
public class ReviveHeroWindow : AWindowController<GameReviveWindowProperties>
{
    [SerializeField] private TMP_Text textCountdown;
    [SerializeField] private Button buttonUseItem;
    [SerializeField] private TMP_Text textItemAmount;
    [SerializeField] private Button buttonWatchAd;
    [SerializeField] private Button buttonCancel;

    private const string AdPlacement = "revive_hero";
    private float timeLeft;
    private bool answered;
    private Dictionary<int, uint> itemNeed;

    protected override void AddListeners()
    {
        base.AddListeners();
        buttonUseItem.onClick.AddListener(OnUseItemClicked);
        buttonWatchAd.onClick.AddListener(OnWatchAdClicked);
        buttonCancel.onClick.AddListener(OnCancelClicked);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        buttonUseItem.onClick.RemoveListener(OnUseItemClicked);
        buttonWatchAd.onClick.RemoveListener(OnWatchAdClicked);
        buttonCancel.onClick.RemoveListener(OnCancelClicked);
    }

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        answered = false;
        timeLeft = Properties.waitTime;
        itemNeed = (Properties.reviveItemConfigs ?? new LevelEditor.Core.DungeonReviveItemConfig[0])
            .OrderBy(c => c.priority)
            .Select(c => new Dictionary<int, uint> { [c.itemId] = (uint)c.amount })
            .FirstOrDefault(need => UserInventoryManager.Instance.IsInventoryHasItems(need));
        buttonUseItem.interactable = itemNeed != null;
        textItemAmount.text = itemNeed == null ? "" : "x" + itemNeed.Values.First();
        buttonWatchAd.gameObject.SetActive(Properties.onWatchAdRevive != null);
        buttonWatchAd.interactable = GoogleAdService.Instance.CanShowAd(AdType.Rewarded, AdPlacement);
        ShowCountdown();
    }

    // The game is paused while the window shows, so the countdown runs on unscaled time.
    private void Update()
    {
        if (answered || !IsVisible || Properties.waitTime <= 0f) return;
        timeLeft -= Time.unscaledDeltaTime;
        ShowCountdown();
        if (timeLeft <= 0f) OnCancelClicked();
    }

    private void ShowCountdown()
    {
        textCountdown.text = Mathf.CeilToInt(Mathf.Max(0f, timeLeft)).ToString();
    }

    private void OnUseItemClicked()
    {
        if (itemNeed == null) return;
        Answer();
        Properties.onUseItemRevive?.Invoke(itemNeed);
    }

    // The countdown stops while the ad plays; a watched ad revives, an ad that cannot play leaves the choice open.
    private void OnWatchAdClicked()
    {
        answered = true;
        APIEventManager.Dispatcher.PostEvent(EventID.ShowAds, new ShowAdEventData(AdType.Rewarded, AdPlacement, ad =>
        {
            if (!ad.isRewarded)
            {
                answered = false;
                return;
            }
            UI_Close();
            Properties.onWatchAdRevive?.Invoke();
        }, error =>
        {
            answered = false;
            buttonWatchAd.interactable = false;
            ToastNew.Show("No ad is available right now");
        }));
    }

    private void OnCancelClicked()
    {
        Answer();
        Properties.onCancelRevive?.Invoke();
    }

    private void Answer()
    {
        answered = true;
        UI_Close();
    }
}
