/*
 * Renders one world-boss card in a scroll list and forwards its button clicks to the owner as
 * callbacks carrying the card's Index. SetData fills the card from a WorldBossItemModel. A locked
 * entry shows only its lock description, a dead boss hides the play and timer controls, and a live
 * boss gets its HP, cost icon, 3D character render and a play button whose state depends on the
 * event end date and the plays left today. Index is assigned in SetData, so the callbacks report a
 * meaningful index only after it has run. Update counts the remaining time down each frame and
 * raises onItemRefresh once when it reaches zero, so the owner can reload the data.
 */
using System;
using CombatSystem.Content;
using CombatSystem.Content.Scriptable;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using reneverse.sdk;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WorldBossViewItem : MonoBehaviour
{
    /// <summary>
    /// Callbacks set by the owning list. Each one receives Index, so the owner can map the click
    /// back to its data entry.
    /// </summary>
    public Action<int> onPlay;
    public Action<int> onViewLeaderboard;
    public Action<int> onSelect;
    public Action<int> onItemRefresh;
    
    [SerializeField] private Button buttonSelect;
    [SerializeField] private GameObject availableHolder;
    [SerializeField] private GameObject notAvailableHolder;
    [SerializeField] private GameObject endTimeHolder;
    [SerializeField] private TMP_Text textEndTime;
    [SerializeField] private TMP_Text textWorldBossName;
    [SerializeField] private TMP_Text textBossHp;
    [SerializeField] private Image imageBossHpProcess;
    [SerializeField] private Button buttonLeaderboard;
    [SerializeField] private RawImage imageBoss;
    [SerializeField] private Character3dVisualComponent characterRenderer;
    [SerializeField] private GameObject diedBossHolder;
    [SerializeField] private UltimateButton buttonPlay;
    [SerializeField] private UltimateButton buttonLocked;
    [SerializeField] private Image imageIconPrice;
    [SerializeField] private TMP_Text textEnergyPrice;
    [SerializeField] private TMP_Text textLockDescription;
    
    private string bossHpFormat = "{0}/{1}";
    /// <summary>
    /// Shows plays left against the daily limit, e.g. "Play 2/3". The out-of-play variant colours
    /// the same numbers and is used when no plays remain, e.g. "Play 0/3".
    /// </summary>
    private string playButtonTextFormat = "Play {0}/{1}";
    private string outOfPlayPlayButtonTextFormat = "Play <color=#FF8744>{0}/{1}</color>";

    public string eventEndText = "The event has ended.";
    public int Index { get; private set; }

    /// <summary>
    /// Seconds left on this card's countdown. Zero means the countdown is idle and Update does
    /// nothing.
    /// </summary>
    private float endTime = 0f;

    private void Awake()
    {
        // Listeners added here are removed one for one in OnDestroy.
        buttonLeaderboard.onClick.AddListener(OnLeaderboardClicked);
        buttonPlay.onClick.AddListener(OnPlayClicked);
        buttonSelect.onClick.AddListener(OnSelectClicked);
    }

    private void OnDestroy()
    {
        buttonLeaderboard.onClick.RemoveListener(OnLeaderboardClicked);
        buttonPlay.onClick.RemoveListener(OnPlayClicked);
        buttonSelect.onClick.RemoveListener(OnSelectClicked);
    }

    private void OnLeaderboardClicked()
    {
        onViewLeaderboard?.Invoke(Index);
    }

    private void OnPlayClicked()
    {
        onPlay?.Invoke(Index);
    }

    private void OnSelectClicked()
    {
        onSelect?.Invoke(Index);
    }

    private void Update()
    {
        if (endTime > 0)
        {
            // Clamping at zero makes the equality test below fire exactly once. Example: 0.3 s
            // left and a deltaTime of 0.5 gives max(-0.2, 0) = 0, so the text shows 00:00:00 and
            // the refresh is raised. On later frames endTime is no longer > 0, so nothing runs.
            endTime = Mathf.Max(endTime - Time.deltaTime, 0);
            SetEndTimeText(endTime);
            if (endTime == 0)
            {
                onItemRefresh?.Invoke(Index);
            }
        }
    }
    
    /// <summary>
    /// Under one day it shows hh:mm:ss, e.g. 3725 s shows 01:02:05. From one day up it shows only
    /// whole days, e.g. 90000 s shows "1 day" and 200000 s shows "2 days".
    /// </summary>
    private void SetEndTimeText(float endTime)
    {
        var time = TimeSpan.FromSeconds(endTime);
        if (time.Days < 1)
        {
            textEndTime.text = time.ToString("hh':'mm':'ss");
            return;
        }

        var day = time.Days;
        textEndTime.text = $"{day} {(day > 1 ? "days" : "day")}";
    }

    public void SetData(WorldBossItemModel model, int index)
    {
        Index = index;

        // A locked entry shows only notAvailableHolder with its description, and the method
        // returns before any boss field is read.
        availableHolder.SetActive(!model.isLocked);
        notAvailableHolder.SetActive(model.isLocked);
        if (model.isLocked)
        {
            textLockDescription.text = model.lockDescription ?? "";
            return;
        }

        textWorldBossName.text = model.bossName;
        textBossHp.text = string.Format(bossHpFormat, Helper.Math.MathHelper.ConvertNumberToText((long)model.bossCurrentHp),
            Helper.Math.MathHelper.ConvertNumberToText((long)model.bossMaxHp));
        // Clamp01 keeps the HP bar fill within 0..1.
        imageBossHpProcess.fillAmount =
            Mathf.Clamp01(model.bossCurrentHp / model.bossMaxHp);
        
        // A dead boss (HP at or below 0) shows the died holder and hides the render, both buttons
        // and the timer. The return below then skips the cost, the render and the countdown.
        var isBossDied = model.bossCurrentHp <= 0;
        diedBossHolder.SetActive(isBossDied);
        imageBoss.gameObject.SetActive(!isBossDied);
        buttonPlay.gameObject.SetActive(model.bossCurrentHp > 0);
        buttonLocked.gameObject.SetActive(model.bossCurrentHp > 0);
        endTimeHolder.SetActive(!isBossDied);
        if (isBossDied)
        {
            return;
        }
        
        // The price icon is loaded only when playCostItem is a game item id with content.
        // Otherwise the sprite is left as it was, while the price text is always set.
        if (GameItemIDHelper.IsGameItemId(model.playCostItem))
        {
            var item = ContentManager.Instance.GetGameItem(Convert.ToInt32(model.playCostItem));
            if (item != null)
            {
                ApplyIconPrice(item.IconPath);
            }
        }
        textEnergyPrice.text = model.playCost.ToString();

        if (!isBossDied)
        {
            RenderBossCharacter(model.ingameBossCharId);
        }

        // Compares the current UTC time, as timestamp seconds, against the event end. canPlay is
        // true while playCount is below limitPlayPerDay, e.g. a limit of 3 with a count of 1
        // leaves 2 plays.
        var isEnded = TimeUtil.ToTimestampSeconds(DateTime.UtcNow) >= model.endDate; 
        var canPlay = model.limitPlayPerDay - model.playCount > 0;
        // Update play button
        if (isEnded)
        {
            // Once the event has ended, the greyed locked button with eventEndText replaces the
            // play button.
            buttonPlay.gameObject.SetActive(false);
            buttonLocked.gameObject.SetActive(true);
            buttonLocked.SetState(UltimateButton.State.grey, false);
            buttonLocked.SetText(eventEndText);
        }
        else
        {
            buttonPlay.gameObject.SetActive(true);
            buttonLocked.gameObject.SetActive(false);
            // The button is yellow when plays remain and grey otherwise, and the same condition is
            // passed as the second argument.
            buttonPlay.SetState(canPlay && !isEnded ? UltimateButton.State.yellow : UltimateButton.State.grey, canPlay && !isEnded);
            buttonPlay.SetText(string.Format(canPlay ? playButtonTextFormat : outOfPlayPlayButtonTextFormat, model.limitPlayPerDay - model.playCount, model.limitPlayPerDay));
        }
        
        // Update time end
        CalculateEndTime(model.remainTime);
    }

    /// <summary>
    /// The load runs fire-and-forget, and the sprite is assigned when it completes. Exceptions are
    /// caught and ignored, so a failed load leaves the previous sprite.
    /// </summary>
    async void ApplyIconPrice(string iconPath)
    {
        try
        {
            imageIconPrice.sprite =
                await GraphicLoader.Instance.LoadSpriteAsync(iconPath);
        }
        catch (Exception e)
        {
        }
    }
    
    /// <summary>
    /// The value passed in is a remaining-seconds count taken from model.remainTime. The label is
    /// set at once so it is not blank until the first Update.
    /// </summary>
    private void CalculateEndTime(long endDate)
    {
        endTime = endDate;
        SetEndTimeText(endDate);
    }

    /// <summary>
    /// Shows the character through the renderer and displays its OutputTexture in imageBoss.
    /// </summary>
    private async void RenderBossCharacter(int ingameBossId)
    {
        characterRenderer.ShowCharacter(ingameBossId, null);
        imageBoss.texture = characterRenderer.OutputTexture;
        imageBoss.gameObject.SetActive(true);
    }
}
