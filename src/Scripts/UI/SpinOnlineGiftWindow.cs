/*
 * Shows a daily spin wheel of online gifts, asks the server to roll it, and counts down to the
 * next allowed spin or to local midnight. OnPropertiesSet and RefreshView both pass gift data to
 * ApplySpinStatus, which builds the wheel pieces from content data and loaded icons, then sets the
 * buttons and status text. Update ticks one of two countdowns each frame and asks for a refresh
 * once when it reaches zero. A spin gets the server result first, then animates the wheel to that
 * piece, and OnSpinEnd refreshes and opens a reward popup. isSpinning and isRefreshing stop spins,
 * refreshes and closing from overlapping.
 */
using Cysharp.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using deVoid.UIFramework;
using EasyUI.PickerWheelUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SpinOnlineGiftWindow : AWindowController<SpinOnlineGiftWindowProperties>
{
    [SerializeField] private Button buttonBack;
    [SerializeField] private UltimateButton spinButton;
    [SerializeField] private UltimateButton buttonSkipWaiting;
    [SerializeField] private TMP_Text textStatus;
    [SerializeField] private TMP_Text textRemainSpins;

    [SerializeField] private string skipAdName;
    [SerializeField] private string textNormalStatus = "Spin the wheel to win valuable rewards";
    [SerializeField] private string textNextSpinFormat = "Next spins refresh in <color=#{0}>{1}</color>";
    [SerializeField] private string textRemainSpinsFormat = "Remaining spins: <color=#{0}>{1}/{2}</color>";
    [SerializeField] private string textOutOfSpinFormat = "You've run out of spins, come back tomorrow <color=#{0}>{1}</color>";
    [SerializeField] private string textSpinsButtonNormal = "Spin";
    [SerializeField] private string textSpinButtonOutOfSpin = "Out of spins";

    [SerializeField] private float spinDuration = 1.8f;
    [SerializeField] private Color colorAvailable;
    [SerializeField] private Color colorUnavailable;
    [SerializeField] private float delayCloseTime = 1.5f;
    [SerializeField] private float delayShowReward = 0.5f;
    [SerializeField] private RectTransform highlighter;
    [SerializeField] private PickerWheel pickerWheel;

    /// <summary>
    /// Seconds until the next spin unlocks, set from data.next_roll in ApplySpinStatus and lowered
    /// by frame time in Update.
    /// </summary>
    private float nextSpinRefreshTime;
    /// <summary>
    /// Seconds until local midnight, used only once every daily spin has been claimed.
    /// </summary>
    private float tomorrowRefreshTime;
    private bool isSpinning;

    private OnlineGiftData onlineGiftData;
    private bool isRefreshing;
    /// <summary>
    /// Latch so a countdown at zero triggers one refresh; only ApplySpinStatus clears it, and only
    /// when it sets a positive countdown.
    /// </summary>
    private bool spinRefreshRequested;

    private IRarityService RarityService => ServiceManager.Instance.GetService<IRarityService>();

    /// <summary>
    /// The method is async void, so errors from ApplySpinStatus are caught and shown here; nothing
    /// awaits this method to receive them.
    /// </summary>
    protected override async void OnPropertiesSet()
    {
        try
        {
            await ApplySpinStatus(Properties.onlineGiftData);
        }
        catch (Exception ex)
        {
            this.ShowException(ex);
        }
    }

    private void Update()
    {
        if (onlineGiftData == null) return;

        // The two conditions exclude each other, because the first needs a spin left and the
        // second needs none; when rolling is allowed and spins remain, neither countdown runs.
        if (!onlineGiftData.can_roll && CheckIfHaveRemainSpin(onlineGiftData))
        {
            UpdateSpinRefreshTime();
        }
        if (!CheckIfHaveRemainSpin(onlineGiftData))
        {
            UpdateTomorrowRefreshTime();
        }
    }

    private async void UpdateTomorrowRefreshTime()
    {
        if (tomorrowRefreshTime > 0)
        {
            // Clamping at zero lets the else branch run on a later frame; e.g. 0.01 s left with a
            // 0.016 s frame gives 0, and the refresh is asked for on the next frame.
            tomorrowRefreshTime = Mathf.Max(0, tomorrowRefreshTime - Time.deltaTime);
            ShowTextTomorrowTimeText(tomorrowRefreshTime);
        }
        else if (!spinRefreshRequested)
        {
            // Set before awaiting so frames that run during the request do not start more
            // refreshes; RefreshView(true) rethrows so the failure reaches ShowException.
            spinRefreshRequested = true;
            try
            {
                await RefreshView(true);
            }
            catch (Exception ex)
            {
                this.ShowException(ex);
            }
        }
    }

    private async void UpdateSpinRefreshTime()
    {
        if (nextSpinRefreshTime > 0)
        {
            nextSpinRefreshTime = Mathf.Max(0, nextSpinRefreshTime - Time.deltaTime);
            ShowTextRemainSpinText(nextSpinRefreshTime);
        }
        else if (!spinRefreshRequested)
        {
            // Same latch as the tomorrow countdown; both countdowns share one flag.
            spinRefreshRequested = true;
            try
            {
                await RefreshView(true);
            }
            catch (Exception ex)
            {
                this.ShowException(ex);
            }
        }
    }

    private void ShowTextRemainSpinText(float time)
    {
        // The time is formatted as hours, minutes and seconds; e.g. 3725 s gives "01:02:05", and
        // with hh a span of a day or more loses its days part.
        textStatus.text = string.Format(
            textNextSpinFormat,
            ColorUtility.ToHtmlStringRGB(colorAvailable),
            TimeSpan.FromSeconds(time).ToString(@"hh\:mm\:ss")
        );
    }

    private void ShowTextTomorrowTimeText(float time)
    {
        textStatus.text = string.Format(
            textOutOfSpinFormat,
            ColorUtility.ToHtmlStringRGB(colorAvailable),
            TimeSpan.FromSeconds(time).ToString(@"hh\:mm\:ss")
        );
    }

    private async Task ApplySpinStatus(OnlineGiftData data)
    {
        onlineGiftData = data;
        // The loading screen is hidden on a conversion failure before rethrowing, or at the end of
        // a normal run.
        this.ShowApiLoadingScreen(true);
        var wheel = pickerWheel;
        try
        {
            wheel.wheelPieces = (await ConvertItems(data.data)).ToArray();
        }
        catch
        {
            this.HideApiLoadingScreen();
            throw;
        }

        // Initialize runs after wheelPieces is assigned, so the wheel is built from the new
        // pieces.
        pickerWheel.Initialize();
        // The highlighter turns 60 degrees per index and points at the last piece; e.g. six items
        // give index 5, which is 300 degrees.
        SetHighlightPosition(data.data.Count - 1);

        var haveRemainSpin = CheckIfHaveRemainSpin(data);
        // These two expressions are exact opposites, so exactly one of the skip button and the
        // spin button is visible: skip only while waiting with spins left.
        buttonSkipWaiting.gameObject.SetActive(!data.can_roll & haveRemainSpin);
        spinButton.gameObject.SetActive(data.can_roll || !haveRemainSpin);

        if (!haveRemainSpin)
        {
            spinButton.SetState(UltimateButton.State.grey, false);
            spinButton.SetText(textSpinButtonOutOfSpin);
        }
        else
        {
            spinButton.SetState(UltimateButton.State.yellow, true);
            spinButton.SetText(textSpinsButtonNormal);
        }
        
        // Shows remaining over the daily maximum; e.g. max 5 and claimed 2 give "3/5".
        textRemainSpins.text = string.Format(
            textRemainSpinsFormat,
            ColorUtility.ToHtmlStringRGB(GetRemainSpinColorStatus(data)),
            data.max_roll_per_day - data.claimed_count,
            data.max_roll_per_day
        );

        if (haveRemainSpin)
        {
            if (data.can_roll)
            {
                textStatus.text = textNormalStatus;
            }
            else
            {
                nextSpinRefreshTime = data.next_roll;
                // When the server reports no wait, the latch stays set, so Update does not keep
                // asking for a refresh that returns zero again.
                if (nextSpinRefreshTime > 0) spinRefreshRequested = false;
                ShowTextRemainSpinText(nextSpinRefreshTime);
            }
        }
        else
        {
            var tomorrow = GetTomorrowDate();
            // Seconds until the next local midnight; e.g. at 23:00 this is 3600.
            tomorrowRefreshTime = (float)(tomorrow - DateTime.Now).TotalSeconds;
            if (tomorrowRefreshTime > 0) spinRefreshRequested = false;
            ShowTextTomorrowTimeText(tomorrowRefreshTime);
        }
        this.HideApiLoadingScreen();
    }

    private DateTime GetTomorrowDate()
    {
        return DateTime.Today.AddDays(1);
    }

    private Color GetRemainSpinColorStatus(OnlineGiftData data)
    {
        if (!CheckIfHaveRemainSpin(data))
            return colorUnavailable;
        return colorAvailable;
    }

    private bool CheckIfHaveRemainSpin(OnlineGiftData data)
    {
        // Spins remain only while claimed_count is below max_roll_per_day; equal or higher counts
        // as out of spins.
        return data.claimed_count < data.max_roll_per_day;
    }

    private void SetHighlightPosition(int index)
    {
        highlighter.localRotation = Quaternion.Euler(0, 0, index * 60);
    }

    private async Task<IEnumerable<WheelPieceRarity>> ConvertItems(List<OnlineGiftItemData> items)
    {
        List<WheelPieceRarity> pieces = new List<WheelPieceRarity>();
        foreach (var item in items)
        {
            pieces.Add(await ConvertToWheelPiece(item));
        }
        return pieces;
    }

    private async Task<WheelPieceRarity> ConvertToWheelPiece(OnlineGiftItemData item)
    {
        // If the item has no hero, no usable item id and no equipment, the piece keeps its
        // defaults and the icon path stays empty.
        WheelPieceRarity wheelPiece = new();
        string path = string.Empty;
        string rarityIconPath = string.Empty;
        // Checked in a fixed order (hero, then item, then equipment), and only the first entry of
        // each list is used.
        if (!string.IsNullOrEmpty(item.hero_id))
        {
            var characterData = ContentManager.Instance.GetCharacterData(Convert.ToInt32(item.hero_id));
            path = characterData.IconPath;
            wheelPiece.Label = characterData.CharacterName;
            wheelPiece.Amount = 1;
        }
        else if (item.item_ids.Count > 0 && !string.IsNullOrEmpty(item.item_ids[0]))
        {
            var itemData = ContentManager.Instance.GetGameItem(Convert.ToInt32(item.item_ids[0]));
            path = itemData.IconPath;
            wheelPiece.Label = itemData.Name;
            wheelPiece.Amount = item.item_values[0];
        }
        else if (item.equipment_ids.Count > 0)
        {
            var equipmentData = ContentManager.Instance.GetEquipmentData(Convert.ToInt32(item.equipment_ids[0]));
            path = equipmentData.IconPath;
            wheelPiece.Label = equipmentData.Name;
            wheelPiece.Amount = item.equipment_values[0];
            rarityIconPath = RarityService.GetRarity(item.equipment_rarities[0]).Data.EquipIconPath;
        }
        // Texture load errors are swallowed, so a piece may lack Icon or RarityIcon; lookup errors
        // above this block still reach the caller.
        try
        {
            wheelPiece.Icon = await GraphicLoader.Instance.LoadTextureAsync(path);
            if (!string.IsNullOrEmpty(rarityIconPath))
            {
                wheelPiece.RarityIcon = await GraphicLoader.Instance.LoadTextureAsync(rarityIconPath);
            }
        }
        catch { }
        return wheelPiece;
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        buttonBack.onClick.AddListener(OnBackClicked);
        spinButton.onClick.AddListener(OnSpinClicked);
        buttonSkipWaiting.onClick.AddListener(OnSkipWaiting);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        buttonBack.onClick.RemoveListener(OnBackClicked);
        spinButton.onClick.RemoveListener(OnSpinClicked);
        buttonSkipWaiting.onClick.RemoveListener(OnSkipWaiting);
    }

    private void OnSkipWaiting()
    {
        // Availability is checked before posting the show-ads event, so the player gets a message
        // instead of a failed ad.
        var canShowAd = GoogleAdService.Instance.CanShowAd(AdType.Rewarded, skipAdName);
        if (!canShowAd)
        {
            this.ShowConfirm("Cannot watch ads for now!\nPlease try again later");
            return;
        }
        // OnRewardAdClosed runs when the ad closes; the error callback only logs.
        APIEventManager.Dispatcher.PostEvent(EventID.ShowAds, new ShowAdEventData(AdType.Rewarded, skipAdName, OnRewardAdClosed, (string error) =>
        {
            Debug.LogError(error);
        }));
    }

    private async void OnRewardAdClosed(ShowAdEventData eventData)
    {
        try
        {
            this.ShowApiLoadingScreen(true);
            // Only a rewarded view asks the server to unlock a roll; if the server declines, the
            // view is left as it is.
            if (eventData.isRewarded)
            {
                var result = await APIManager.Data.OnlineGiftViewModel.ForceEnableRoll();
                if (!result)
                {
                    UnityEngine.Debug.Log($"Force load enable roll {result}");
                    this.HideApiLoadingScreen();
                    return;
                }
                await RefreshView(true);
            }
            this.HideApiLoadingScreen();
        }
        catch (System.Exception ex)
        {
            this.HideApiLoadingScreen();
            this.ShowException(ex);
        }
    }

    private async void OnSpinClicked()
    {
        // The flag is set before the first await, so a second click during the server roll is
        // ignored.
        if (isSpinning) return;
        try
        {
            isSpinning = true;
            spinButton.SetState(UltimateButton.State.grey, false);
            buttonBack.gameObject.SetActive(false);
            // Listeners from earlier spins are removed so an older result cannot fire again.
            pickerWheel.onSpinEnd.RemoveAllListeners();
            var spinResult = await APIManager.Data.OnlineGiftViewModel.Roll();
            // The handler ignores the piece the wheel reports and uses the captured server result.
            UnityAction<WheelPiece> unityAction = (wheelPice) => OnSpinEnd(spinResult);
            pickerWheel.onSpinEnd.AddListener(unityAction);
            // reward_id is one-based and wheel indices are zero-based; e.g. reward_id 3 spins to
            // piece 2.
            pickerWheel.Spin(spinResult.reward_id - 1, spinDuration);
        }
        catch (Exception ex)
        {
            // On a failed roll, the spin state, the back button and the spin button are restored
            // so the player can try again.
            isSpinning = false;
            buttonBack.gameObject.SetActive(true);
            spinButton.SetState(UltimateButton.State.yellow, true);
            this.ShowException(ex);
        }
    }

    private async void OnSpinEnd(OnlineGiftRollResultData rollResult)
    {
        // The delay is given in milliseconds; e.g. 0.5 s becomes 500.
        await UniTask.Delay((int)(delayShowReward * 1000));
        try
        {
            // Player info is fetched before the wheel refresh; errors are only shown, and the
            // reward popup still opens.
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            await RefreshView();
        }
        catch (Exception ex)
        {
            this.ShowException(ex);
        }

        // Show collected item
        IEnumerable<KeyValuePair<int, int>> items = GetItemRewardFrom(rollResult.rewards).Select(reward => new KeyValuePair<int, int>(Convert.ToInt32(reward.id), reward.amount));
        // An equipment reward without a rarity is shown at rarity 1.
        IEnumerable<KeyValuePair<int, int>> equipments = GetEquipmentRewardFrom(rollResult.rewards).Select(reward => new KeyValuePair<int, int>(Convert.ToInt32(reward.id), reward.rarity ?? 1));
        IEnumerable<int> heroes = GetHeroRewardFrom(rollResult.rewards).Select(reward => Convert.ToInt32(reward.id));
        var properties = new RewardCollectedPopupProperties(items, equipments, heroes);
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup, properties, false, false));

        isSpinning = false;
        spinButton.SetState(UltimateButton.State.yellow, true);
        buttonBack.gameObject.SetActive(true);
    }

    private async Task RefreshView(bool throwException = false)
    {
        // A call made while a refresh is in flight returns at once without fetching.
        if (isRefreshing) return;
        try
        {
            isRefreshing = true;
            var property = Properties;
            // The new data is stored back into Properties, so later reads see the latest server
            // state.
            property.onlineGiftData = await APIManager.Data.OnlineGiftViewModel.GetOnlineGiftData();
            await ApplySpinStatus(Properties.onlineGiftData);
            isRefreshing = false;
        }
        catch (Exception ex)
        {
            isRefreshing = false;
            Debug.LogError(ex);
            // The countdown and ad paths pass true so the caller shows the error; OnSpinEnd uses
            // the default, so its refresh errors are only logged here.
            if (throwException)
            {
                throw ex;
            }
        }
    }

    /// <summary>
    /// Rewards are split by what the helper makes of their id; a reward that none of the three
    /// checks accepts does not appear in the popup.
    /// </summary>
    private IEnumerable<OnlineGiftResultItemData> GetItemRewardFrom(IEnumerable<OnlineGiftResultItemData> allReward)
    {
        return allReward.Where(reward => GameItemIDHelper.IsGameItemId(reward.id));
    }

    private IEnumerable<OnlineGiftResultItemData> GetEquipmentRewardFrom(IEnumerable<OnlineGiftResultItemData> allReward)
    {
        return allReward.Where(reward => GameItemIDHelper.IsEquipmentId(reward.id));
    }

    private IEnumerable<OnlineGiftResultItemData> GetHeroRewardFrom(IEnumerable<OnlineGiftResultItemData> allReward)
    {
        return allReward.Where(reward => GameItemIDHelper.IsCharacterId(reward.id));
    }

    private void OnBackClicked()
    {
        // Closing is blocked while a spin or a refresh is running.
        if (isRefreshing || isSpinning) return;
        UI_Close();
    }
}
