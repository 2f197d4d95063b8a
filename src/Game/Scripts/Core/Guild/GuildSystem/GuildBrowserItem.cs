/*
 * Draws one row of the guild browser list. ApplyData receives a row index and a model wrapping a
 * task. Empty or faulted models make the row invisible and unclickable; others show a spinner
 * until the task finishes and then fill name, leader, level, members, trophies, rank, highlight
 * and avatar. The applyVersion counter lets a row that is reused for new data while an older task
 * is still pending discard the older result. A click raises onSelect with the index from the
 * latest ApplyData.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildBrowserItem : MonoBehaviour {
    [SerializeField] private string textGuildLevelFormat = "Level {0}";
    [SerializeField] private string textGuildMemberFormat = "{0}/{1}";

    [SerializeField] private GameObject   loadingObject;
    [SerializeField] private Image        imageCup;
    [SerializeField] private Sprite[]     cupsSprite;
    [SerializeField] private TMP_Text     textGuildIndex;
    [SerializeField] private AvatarComponent avatarComponent;
    [SerializeField] private TMP_Text     textGuildName;
    [SerializeField] private TMP_Text     textGuildLeader;
    [SerializeField] private TMP_Text     textGuildLevel;
    [SerializeField] private TMP_Text     textGuildMember;
    [SerializeField] private Color        fullMemberGuildColor;
    [SerializeField] private Color        normalMemberGuildColor;
    [SerializeField] private TMP_Text     textGuildTrophies;
    [SerializeField] private GameObject   highlightObject;
    [SerializeField] private Button       buttonSelect;
    [SerializeField] private GuildBrowserItemTheme itemTheme;
    [SerializeField] private CanvasGroup canvasGroup;

    public Action<int> onSelect;

    private int index;
    /// <summary>
    /// Incremented on each ApplyData. For example, if apply 3 is still loading when apply 4 starts,
    /// apply 3 resumes with version 3, which is not 4, and returns without touching the row.
    /// </summary>
    private int applyVersion;

    private void Awake() {
        buttonSelect.onClick.AddListener(OnClicked);
    }

    private void OnDestroy() {
        buttonSelect.onClick.RemoveListener(OnClicked);
    }

    public async void ApplyData(int index, GuildDataModel guildModelTask) {
        
        this.index = index;
        var version = ++applyVersion;

        // Checking IsFaulted first avoids awaiting a task that is already known to throw.
        if (guildModelTask.isEmptyModel || guildModelTask.model.IsFaulted) {
            loadingObject.gameObject.SetActive(false);
            buttonSelect.interactable = false;
            canvasGroup.alpha = 0;
            return;
        }

        loadingObject.gameObject.SetActive(true);
        buttonSelect.interactable = true;
        canvasGroup.alpha         = 1;
        try {
            // This first await only traps failures; the second await below reads the result of the
            // now-completed task.
            await guildModelTask.model;
        }
        catch (Exception e) {
            Debug.LogException(e);
            // Only the latest apply may hide the row, so a stale failure cannot blank newer data.
            if (version == applyVersion) {
                loadingObject.gameObject.SetActive(false);
                buttonSelect.interactable = false;
                canvasGroup.alpha = 0;
            }
            return;
        }
        var guildModel = await guildModelTask.model;

        if (version != applyVersion) {
            return;
        }

        if (guildModel == null) {
            Debug.Log("guild model is null");
            return;
        }

        loadingObject.gameObject.SetActive(false);
        SetItemRank(guildModel.guildRank);
        SetGuildItemTheme(guildModel.isCurrentGuild);
        textGuildName.text     = guildModel.guildName;
        textGuildLeader.text   = guildModel.guildLeader;
        textGuildLevel.text    = string.Format(textGuildLevelFormat, guildModel.guildLevel);
        textGuildMember.text   = string.Format(textGuildMemberFormat, guildModel.guildMember, guildModel.guildMaxMember);
        // A full guild, for example 30/30, gets fullMemberGuildColor.
        textGuildMember.color =
            guildModel.guildMember >= guildModel.guildMaxMember ? fullMemberGuildColor : normalMemberGuildColor;
        textGuildTrophies.text =  guildModel.guildTrophy.ToString();
        // Selection is kept in the model, so a reused row shows the right highlight for its new
        // index.
        ActiveHighlight(guildModelTask.selectedGuildIndex == index);
        avatarComponent.ApplyImageIcon(SdkGuildHelper.GetGuildIconPath(guildModel.metadata?.avatar ?? ""));
        avatarComponent.ShowFrameLevel(guildModel.guildLevel);
    }

    /// <summary>
    /// Public so the list owner can move the highlight without reapplying data.
    /// </summary>
    public void ActiveHighlight(bool action) {
        highlightObject.SetActive(action);
    }

    private void SetItemRank(int rank) {
        // Ranks 1 to 3 use cupsSprite[rank - 1], so the array needs at least three entries. Rank
        // 9999 is shown as "--", and other values, including zero, are shown as numbers.
        if (rank is <= 3 and > 0) {
            textGuildIndex.gameObject.SetActive(false);
            imageCup.gameObject.SetActive(true);
            imageCup.sprite = cupsSprite[rank - 1];
        }
        else {
            textGuildIndex.text = rank == 9999 ? "--" : string.Format("{0}", rank);
            textGuildIndex.gameObject.SetActive(true);
            imageCup.gameObject.SetActive(false);
        }
    }

    private void SetGuildItemTheme(bool isCurrentGuild) {
        if (isCurrentGuild)
            itemTheme.SetSpecial();
        else
            itemTheme.SetNormalTheme();
    }

    private void OnClicked() {
        onSelect?.Invoke(index);
    }
}
