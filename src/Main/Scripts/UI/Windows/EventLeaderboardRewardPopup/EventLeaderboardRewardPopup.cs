/*
 * Shows an event's end-of-event ranking reward in one reusable window. When properties arrive,
 * OnPropertiesSet resets every part to an empty state, makes the window the controller's Delegate,
 * and lets the controller fill it through the public setters. Paging and claiming are reported
 * back to the controller. The controller answers by calling OnClaimRewardDone once the claim
 * finishes, which closes the window and then runs the opener's onRewardClaimed.
 */
using System;
using System.Collections.Generic;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// The generic end-of-event ranking popup: the event's controller fills it (rank, reward, a content prefab with the final
/// ranking, pages) through ILeaderboardRewardPopupDelegate; the claim button hands over to the controller.
public class EventLeaderboardRewardPopup : AWindowController<EventLeaderboardRewardPopupProperties>, ILeaderboardRewardPopupDelegate
{
    [SerializeField] private TMP_Text textTitle;
    [SerializeField] private TMP_Text textSubtitle;
    [SerializeField] private TMP_Text textTableTitle;
    [SerializeField] private TMP_Text textTargetName;
    [SerializeField] private TMP_Text textRank;
    [SerializeField] private TMP_Text textClaim;
    [SerializeField] private TMP_Text textPage;
    [SerializeField] private TMP_Text textTrophies;
    [SerializeField] private Button buttonClose;
    [SerializeField] private Button buttonClaim;
    [SerializeField] private Button buttonPreviousPage;
    [SerializeField] private Button buttonNextPage;
    [SerializeField] private Image imageFrame;
    [SerializeField] private Image imageHeader;
    [SerializeField] private Image imageGuildAvatar;
    [SerializeField] private GameObject characterRenderer;
    [SerializeField] private CharVisualComponent characterVisual;
    [SerializeField] private GameObject guildAvatarRenderer;
    [SerializeField] private GameObject guildDescription;
    [SerializeField] private GameObject pagination;
    [SerializeField] private GameObject trophiesReward;
    [SerializeField] private GameObject claimEffect;
    /// <summary>
    /// Seconds the claim effect plays when PlayEffectClaim gets no positive duration.
    /// </summary>
    [SerializeField] private float claimEffectDuration = 1f;
    [SerializeField] private Transform titleIconHolder;
    [SerializeField] private Transform contentHolder;
    [SerializeField] private Transform rewardContainer;
    [SerializeField] private RewardCell rewardCellPrefab;

    /// <summary>
    /// Cells spawned by ShowCurrentRewardedItem, kept so that the next call can destroy them.
    /// </summary>
    private readonly List<RewardCell> rewardCells = new List<RewardCell>();
    /// <summary>
    /// The spawned icon and content instances, destroyed before a replacement or a reset.
    /// </summary>
    private GameObject titleIcon;
    private GameObject content;
    /// <summary>
    /// Page state shared by the paging buttons and SetPagination; both values stay at least 1.
    /// </summary>
    private int currentPage = 1;
    private int maxPages = 1;
    /// <summary>
    /// Blocks repeat taps from the first claim until OnClaimRewardDone or the next opening.
    /// </summary>
    private bool isClaiming;
    /// <summary>
    /// The claim label as laid out in the prefab, captured at the first opening so that later
    /// openings can restore it.
    /// </summary>
    private string layoutClaimText;

    private IEventLeaderboardRewardPopupController Controller => Properties?.controller;

    protected override void AddListeners()
    {
        base.AddListeners();
        buttonClose.onClick.AddListener(CloseWindow);
        buttonClaim.onClick.AddListener(OnClaimClicked);
        // The lambdas read currentPage when clicked, so they follow SetPagination's latest value.
        buttonPreviousPage.onClick.AddListener(() => ChangePage(currentPage - 1));
        buttonNextPage.onClick.AddListener(() => ChangePage(currentPage + 1));
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        // RemoveAllListeners also drops any listener added elsewhere on these buttons.
        buttonClose.onClick.RemoveAllListeners();
        buttonClaim.onClick.RemoveAllListeners();
        buttonPreviousPage.onClick.RemoveAllListeners();
        buttonNextPage.onClick.RemoveAllListeners();
    }

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        // The claim lock is lifted here too, so a reopened popup can claim again even if the last
        // claim never finished.
        isClaiming = false;
        currentPage = 1;
        buttonClaim.interactable = true;
        if (claimEffect != null) claimEffect.SetActive(false);
        var data = Properties.properties;
        textTitle.text = data?.Title ?? "";
        textSubtitle.text = data?.Subtitle ?? "";
        textTableTitle.text = data?.TableTitle ?? "";
        // What an earlier event showed goes: each controller sets only what its own event has.
        layoutClaimText ??= textClaim.text;
        SetClaimButtonText(layoutClaimText);
        SetRankComponent(0);
        SetTextCurrentTargetName(null);
        ShowTrophiesRewards(false);
        ShowCurrentRewardedItem(null);
        ActivePagination(false);
        SetPagination(1, 1);
        ActiveCharacterRenderer(false);
        ActiveGuildAvatarRenderer(false);
        ActiveGuildDes(false);
        ReplaceTitleIconObject(null, out _);
        ReplaceContentObject(null, out _);
        if (Controller == null) return;
        // Set before OnSetProperties so the controller can call the setters during that call.
        Controller.Delegate = this;
        try
        {
            // A controller exception is logged instead of thrown, which leaves the popup open in
            // its reset state.
            Controller.OnSetProperties(data);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public override void UI_Close()
    {
        // The controller is told before the base close runs.
        Controller?.OnWindowClose();
        base.UI_Close();
    }

    private void OnClaimClicked()
    {
        // Ignored without a controller; once a claim starts, the button stays disabled until
        // OnClaimRewardDone or the next opening.
        if (isClaiming || Controller == null) return;
        isClaiming = true;
        buttonClaim.interactable = false;
        Controller.OnClaimAction();
    }

    private void ChangePage(int page)
    {
        // Out-of-range and same-page requests do nothing: with 3 pages and page 3 shown, next asks
        // for page 4 and is ignored.
        if (page < 1 || page > maxPages || page == currentPage) return;
        // The page is updated before the controller is told, so the label and buttons change even
        // if the controller does nothing.
        SetPagination(page, maxPages);
        Controller?.OnChangePagination(page);
    }

    public void CloseWindow() => UI_Close();

    public void SetClaimButtonText(string text) => textClaim.text = text;

    public void SetFrameBackground(Sprite sprite)
    {
        if (sprite != null) imageFrame.sprite = sprite;
    }

    public void SetHeaderLeaderboard(Sprite sprite)
    {
        if (sprite != null) imageHeader.sprite = sprite;
    }

    /// <summary>
    /// A rank of 0 or below shows "--", as after a reset.
    /// </summary>
    public void SetRankComponent(int rank) => textRank.text = rank > 0 ? rank.ToString() : "--";

    public void SetTextCurrentTargetName(string name) => textTargetName.text = name ?? "";

    public void ActiveCharacterRenderer(bool value) => characterRenderer.SetActive(value);

    public void ActiveGuildAvatarRenderer(bool value) => guildAvatarRenderer.SetActive(value);

    public void ActiveGuildDes(bool value) => guildDescription.SetActive(value);

    public async void ApplyGuildAvatar(string path)
    {
        if (string.IsNullOrEmpty(path) || GraphicLoader.Instance == null) return;
        try
        {
            var sprite = await GraphicLoader.Instance.LoadSpriteAsync(path);
            // this != null uses Unity's destroyed-object check to skip a popup destroyed while the
            // sprite loaded.
            if (this != null && sprite != null) imageGuildAvatar.sprite = sprite;
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[EventLeaderboardRewardPopup] guild avatar '{path}': {e.Message}");
        }
    }

    public void RenderCharacter3D(int characterId, IEnumerable<CharVisualComponent.ShowHeroEquipmentData> equipment)
    {
        characterRenderer.SetActive(true);
        characterVisual.ShowCharacterMinimal(characterId, equipment);
    }

    public void ShowCurrentRewardedItem(IEnumerable<RankingRewardItemModel> rankingRewards)
    {
        // Earlier cells are destroyed first, so each call replaces the row; null leaves the row
        // empty.
        foreach (var cell in rewardCells)
        {
            if (cell != null) Destroy(cell.gameObject);
        }
        rewardCells.Clear();
        if (rankingRewards == null) return;
        foreach (var reward in rankingRewards)
        {
            // Unparseable ids become 0, which no range check matches, so they fall through to
            // InitGameItem.
            int id = GameItemIDHelper.ConvertFromString(reward.itemId);
            var cell = Instantiate(rewardCellPrefab, rewardContainer);
            cell.gameObject.SetActive(true);
            // Chosen by id range: 200123 is equipment and gets its rarity, 100005 is a hero, and
            // anything else is a game item with its count.
            if (GameItemIDHelper.IsEquipmentId(id)) cell.InitEquip(id, reward.rarity).Forget();
            else if (GameItemIDHelper.IsCharacterId(id)) cell.InitHero(id).Forget();
            else cell.InitGameItem(id, reward.itemCount).Forget();
            rewardCells.Add(cell);
        }
    }

    public void ActivePagination(bool value) => pagination.SetActive(value);

    public void SetPagination(int currentPage, int maxPages)
    {
        // Clamped to at least 1: SetPagination(0, 0) shows "1/1" with both buttons disabled.
        this.currentPage = Mathf.Max(1, currentPage);
        this.maxPages = Mathf.Max(1, maxPages);
        textPage.text = $"{this.currentPage}/{this.maxPages}";
        buttonPreviousPage.interactable = this.currentPage > 1;
        buttonNextPage.interactable = this.currentPage < this.maxPages;
    }

    public async void PlayEffectClaim(Action callBack, float duration = 0, bool isUseDefaultParticle = true)
    {
        if (isUseDefaultParticle && claimEffect != null) claimEffect.SetActive(true);
        // A duration of 0 or less uses claimEffectDuration, e.g. the default 1 s becomes a 1000 ms
        // delay.
        await UniTask.Delay((int)((duration > 0 ? duration : claimEffectDuration) * 1000));
        // Stops if the popup was destroyed during the delay, so the callback never runs in that
        // case.
        if (this == null) return;
        // The effect is hidden even when isUseDefaultParticle kept it from showing.
        if (claimEffect != null) claimEffect.SetActive(false);
        callBack?.Invoke();
    }

    public void ReplaceTitleIconObject(GameObject iconObjectPrefab, out GameObject spawnedIconObject)
    {
        if (titleIcon != null) Destroy(titleIcon);
        // A null prefab only clears the old icon and returns null through the out parameter.
        titleIcon = spawnedIconObject = iconObjectPrefab == null ? null : Instantiate(iconObjectPrefab, titleIconHolder);
    }

    public void ReplaceContentObject(GameObject contentObjectPrefab, out GameObject spawnedObject)
    {
        if (content != null) Destroy(content);
        content = spawnedObject = contentObjectPrefab == null ? null : Instantiate(contentObjectPrefab, contentHolder);
    }

    public void ShowTrophiesRewards(bool active, int value = 0)
    {
        // Shown only when active and the value is positive; the text is set either way.
        trophiesReward.SetActive(active && value > 0);
        textTrophies.text = value.FormatTokenSemicolon();
    }

    // The claim is done: the opener's follow-up runs (its claim request, the next reward) and the popup closes.
    public void OnClaimRewardDone()
    {
        isClaiming = false;
        // Read before UI_Close so the callback runs after the window and its controller have
        // closed.
        var onClaimed = Properties?.onRewardClaimed;
        UI_Close();
        onClaimed?.Invoke();
    }
}
