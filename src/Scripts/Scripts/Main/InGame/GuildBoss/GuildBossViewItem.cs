/*
 * Renders one guild boss row and runs its countdown. SetData chooses between a locked layout with
 * texts and an available layout showing health, the top damage dealer, the ticket cost and either
 * a play or a lock button. SetData also stores the row index and the remaining seconds. Update
 * then counts those seconds down each frame and raises onItemRefresh once they reach zero. Button
 * clicks become the index-based callbacks the scroll view wires up.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using Controller;
using Helper.Math;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GuildBossViewItem : MonoBehaviour
{
    public Action<int> onPlayClicked;
    public Action<int> onLeaderBoardClicked;
    public Action<int> onSelect;
    public Action<int> onItemRefresh;
    /// <summary>
    /// Row index set by SetData and passed to every callback, so the owner knows which boss was
    /// clicked.
    /// </summary>
    public int Index { get; private set; }

    [SerializeField] private Button buttonSelect;
    [SerializeField] private GameObject availableLayout;
    [SerializeField] private GameObject comingSoonLayout;
    [SerializeField] private Button buttonLeaderboard;
    [SerializeField] private TMP_Text textResetTime;
    [SerializeField] private string resetTimeFormat = "Reset in: <color=#70FA64>{0}</color>";
    [SerializeField] private string comebackTimeFormat = "Boss will return at <color=#70FA64>{0}</color> UTC";
    [SerializeField] private TMP_Text textBossName;
    [SerializeField] private RawImage imageBossBackground;

    [SerializeField] private Character3dVisualComponent characterRenderer;
    
    [SerializeField] private GameObject bossDeadHolder; 
    [SerializeField] private Image imageBossHpFill;
    [SerializeField] private TMP_Text textBossHp;
    [SerializeField] private string bossHpFormat = "{0}/{1}";

    public GameObject topUserHolder;
    [SerializeField] private AvatarComponent userAvatar;
    [SerializeField] private TMP_Text textTopUserName;
    [SerializeField] private TMP_Text textDamageCaused;
    [SerializeField] private string bossDestroyedText = "Boss has been destroyed";
    [SerializeField] private UltimateButton buttonPlay;
    [SerializeField] private UltimateButton buttonLock;
    [SerializeField] private TMP_Text textTicketRequired;
    [SerializeField] string notEnoughTicketText = "Not Enough Ticket";

    [SerializeField] private TMP_Text textLockContent;
    [SerializeField] private TMP_Text textComingSoonContent;

    /// <summary>
    /// Kept from the last SetData so that Update leaves the comeback time text in place for a
    /// defeated boss.
    /// </summary>
    private bool isBossDefeated = false;
    /// <summary>
    /// Seconds until reset; zero means expired, which also blocks the play button.
    /// </summary>
    private float timeRemaining = 0;
    
    private void Awake()
    {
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

    private void Update()
    {
        // The countdown stops at zero, so onItemRefresh fires only on the frame it gets there, not
        // on every later frame.
        if (timeRemaining > 0)
        {
            timeRemaining = Mathf.Max(timeRemaining - Time.deltaTime, 0);
            
            if (!isBossDefeated)
            {
                SetResetInTime(timeRemaining);
            }

            if (timeRemaining == 0)
            {
                onItemRefresh?.Invoke(Index);
            }
        }
    }

    private void SetResetInTime(float second)
    {
        var time = TimeSpan.FromSeconds(second);
        // Formats as hours, minutes and seconds; for example, 3725 seconds shows 01:02:05.
        textResetTime.text = string.Format(resetTimeFormat, time.ToString(@"hh\:mm\:ss"));
    }
    
    private void OnSelectClicked()
    {
        onSelect?.Invoke(Index);
    }

    private void OnLeaderboardClicked()
    {
        onLeaderBoardClicked?.Invoke(Index);
    }

    private void OnPlayClicked()
    {
        // An expired timer means the boss entry is refreshing, so a toast is shown instead of the
        // play callback.
        if (timeRemaining == 0)
        {
            ToastNew.Show($"This boss fight is refreshing", 1.5f);
            return;
        }
        onPlayClicked?.Invoke(Index);
    }

    public void SetData(GuildBossItemModel model, int index)
    {
        Index = index;
        if (model.isLock)
        {
            comingSoonLayout.gameObject.SetActive(true);
            availableLayout.gameObject.SetActive(false);
            
            textLockContent.text = model.lockContent;
            textComingSoonContent.text = model.lockDescription;
        }
        else
        {
            comingSoonLayout.gameObject.SetActive(false);
            availableLayout.gameObject.SetActive(true);

            // Tickets are enough when currentTicket is at least ticketRequired, so 2 of 2
            // qualifies; zero or negative health counts as defeated.
            bool enoughTicket = model.currentTicket >= model.ticketRequired;
            bool bossDefeated = model.bossCurrentHp <= 0;
            
            isBossDefeated = bossDefeated;
            textBossName.text = model.bossName;
            textBossHp.text = string.Format(bossHpFormat, model.bossCurrentHp, model.bossMaxHp);
            // The fill is current health over max health, clamped to 0..1; for example, 250 of
            // 1000 gives 0.25.
            imageBossHpFill.fillAmount = Mathf.Clamp01((float)model.bossCurrentHp / (float)model.bossMaxHp);
        
            textTicketRequired.text = model.ticketRequired.ToString();
        
            timeRemaining = model.remainTime;

            topUserHolder.gameObject.SetActive(model.topUser != null);
            bossDeadHolder.SetActive(bossDefeated);

            // The 3D boss model is rendered only while the boss is alive.
            if (!bossDefeated)
            {
                RenderBossCharacter(model.ingameBossCharId);
            }

            if (model.topUser != null)
            {
                // A top user without a name is shown by user id instead.
                textTopUserName.text = string.IsNullOrEmpty(model.topUser.user_name) ? 
                    $"User {model.topUser.user_id}": model.topUser.user_name;
                textDamageCaused.text = MathHelper.ConvertNumberToText(model.topUser.total_damage);
                userAvatar.ApplyImageIcon(SdkGuildHelper.GetUserAvatarUrl(model.topUser.user_avatar ?? ""));
            }
        
            // Exactly one of the play and lock buttons is shown, and play appears only when
            // tickets suffice and the boss is alive.
            buttonPlay.gameObject.SetActive(enoughTicket && !bossDefeated);
            buttonLock.gameObject.SetActive(!enoughTicket || bossDefeated);

            if (enoughTicket && !bossDefeated)
            {
                // Play keeps the normal look while daily plays remain; for example, 3 plays
                // against a limit of 3 turns it grey.
                bool usePreparedImage = model.playCount < model.limitPlayPerDay;
                buttonPlay.SetState(usePreparedImage ? UltimateButton.State.normal : UltimateButton.State.grey, usePreparedImage);
            }
            else
            {
                buttonLock.SetState(UltimateButton.State.grey, false);
                if (!enoughTicket)
                {
                    buttonLock.SetText(notEnoughTicketText);
                }
                else if (bossDefeated)
                {
                    buttonLock.SetText(bossDestroyedText);
                }
            }

            // A defeated boss shows the UTC clock time it returns, which is now plus remainTime.
            // For example, 3600 seconds at 10:00 UTC shows 11:00 in the current culture's short
            // time format. A living boss shows the countdown instead.
            if (bossDefeated)
            {
                var time = DateTime.UtcNow;
                time = time.AddSeconds(model.remainTime);
                textResetTime.text = string.Format(comebackTimeFormat, time.ToShortTimeString());
            }
            else
            {
                SetResetInTime(timeRemaining);
            }
        }
    }
    
    private async void RenderBossCharacter(int ingameBossId)
    {
        characterRenderer.ShowCharacter(ingameBossId);
        // The character renderer's output texture is displayed through the background RawImage.
        imageBossBackground.texture = characterRenderer.OutputTexture;
        imageBossBackground.gameObject.SetActive(true);
    }
}
