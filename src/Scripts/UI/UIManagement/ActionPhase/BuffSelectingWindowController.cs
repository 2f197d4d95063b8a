/*
 * Fills the window from its properties each time they are set: the level text and progress bar,
 * one card per offered buff, and the reroll buttons. Cards are pooled and reused between rerolls,
 * and each card's icons load asynchronously. Picking a card closes the window and hands the buff
 * to the properties' callback.
 */
using System.Collections.Generic;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using deVoid.UIFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// The level-up choice: one buff card per offered buff (tap to take it), the level and its progress, and the rerolls.
public class BuffSelectingWindow : AWindowController<BuffSelectingWindowProperties>
{
    [SerializeField] private BuffSelector buffSelectorTemplate;
    [SerializeField] private Transform buffHolder;
    [SerializeField] private TMP_Text textLevel;
    [SerializeField] private Slider sliderLevelProgress;
    [SerializeField] private Button buttonRerollGem;
    [SerializeField] private TMP_Text textRerollGemPrice;
    [SerializeField] private Button buttonRerollAd;
    [SerializeField] private string levelFormat = "Lv.{0}";

    private readonly List<BuffSelector> cards = new List<BuffSelector>();
    /// <summary>
    /// Records the latest buff shown on each card, so icon loads that finish after the card was
    /// given another buff are dropped.
    /// </summary>
    private readonly Dictionary<BuffSelector, IDungeonBuffConfig> cardBuffs = new Dictionary<BuffSelector, IDungeonBuffConfig>();

    protected override void AddListeners()
    {
        base.AddListeners();
        buttonRerollGem.onClick.AddListener(OnRerollGemClicked);
        buttonRerollAd.onClick.AddListener(OnRerollAdClicked);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        buttonRerollGem.onClick.RemoveListener(OnRerollGemClicked);
        buttonRerollAd.onClick.RemoveListener(OnRerollAdClicked);
    }

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        buffSelectorTemplate.Hide();
        textLevel.text = string.Format(levelFormat, Properties.currentLevel);
        sliderLevelProgress.gameObject.SetActive(Properties.showExpProgressBar);
        // The maximum is at least 1, so a zero maximum still gives a valid bar.
        sliderLevelProgress.maxValue = Mathf.Max(1f, Properties.currentMaxLevelProgress);
        sliderLevelProgress.value = Properties.currentLevelProgress;
        ShowBuffs(Properties.buffs ?? new IDungeonBuffConfig[0]);

        var reroll = Properties.rerollPaymentConfig;
        // Both buttons need a config and rerolls left; for example, a limit of 3 with 3 already
        // rerolled hides both. The ad button also checks the ad count against the same limit.
        bool canReroll = reroll != null && reroll.currentRerolled < reroll.rerollLimit;
        buttonRerollGem.gameObject.SetActive(canReroll && reroll.allowGemReroll);
        buttonRerollAd.gameObject.SetActive(canReroll && reroll.allowAdsReroll && reroll.currentWatchAdRerolled < reroll.rerollLimit);
        if (canReroll) textRerollGemPrice.text = reroll.rerolGemPrice.ToString();
    }

    private void ShowBuffs(IDungeonBuffConfig[] buffs)
    {
        for (int i = 0; i < buffs.Length; i++)
        {
            // The pool grows by one card only when the index reaches its size, so earlier cards
            // are reused.
            if (i == cards.Count) cards.Add(Instantiate(buffSelectorTemplate, buffHolder));
            var card = cards[i];
            var buff = buffs[i];
            // The text is shown at once with no sprites; LoadIcons fills the sprites in later.
            card.ApplyData(null, null, buff.Name, buff.Description, buff.Level);
            cardBuffs[card] = buff;
            LoadIcons(card, buff);
            var button = card.GetComponent<Button>() ?? card.gameObject.AddComponent<Button>();
            // Clearing first keeps a reused card from also firing the buff it showed before.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => OnBuffSelected(buff));
            card.Show();
        }
        // Cards beyond the new count are hidden; for example, four cards and three buffs hide the
        // fourth.
        for (int i = buffs.Length; i < cards.Count; i++) cards[i].Hide();
    }

    private async void LoadIcons(BuffSelector card, IDungeonBuffConfig buff)
    {
        var icon = await GraphicLoader.Instance.LoadSpriteAsync(buff.IconPath);
        var background = await GraphicLoader.Instance.LoadSpriteAsync(buff.BuffTypeBackgroundPath);
        // Applies the sprites only if the card still exists, still holds this buff, and at least
        // one sprite loaded.
        if (card != null && cardBuffs.TryGetValue(card, out var current) && current == buff && (icon != null || background != null)) card.ApplyData(icon, background, buff.Name, buff.Description, buff.Level);
    }

    private void OnBuffSelected(IDungeonBuffConfig buff)
    {
        // The callback is kept in a local before UI_Close runs, and the buff is handed on only
        // after the window has closed.
        var callback = Properties.selectBuffCallback;
        UI_Close();
        callback?.Invoke(buff);
    }

    private void OnRerollGemClicked()
    {
        // The window takes no payment itself; it only raises the config's request, and does
        // nothing when the config or the callback is null.
        Properties.rerollPaymentConfig?.OnRerollRequested?.Invoke();
    }

    private void OnRerollAdClicked()
    {
        Properties.rerollPaymentConfig?.OnReqestWatchAd?.Invoke();
    }
}
