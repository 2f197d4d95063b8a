/*
 * Renders one guild row of the world-boss leaderboard and reports taps with the row's index
 * through onSelect. ApplyData has three outcomes. An empty model makes the row invisible and
 * untappable. A missing inner model leaves the loading indicator on. A full model fills rank,
 * texts, avatar and frame, and highlights the row whose rank equals the viewer's guild rank.
 */
using APIManagerOutGame.APIManager_BE.DataAPI_Battle;
using Pipeline.GamePlay.LevelLoopSteps;

using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WorldBossLeaderboardBrowserItem : MonoBehaviour
{
	public System.Action<int> onSelect;
	[SerializeField] private string textGuildLevelFormat = "Level {0}";
	[SerializeField] private GameObject loadingObject;
	[SerializeField] private RankComponent rankComponent;
	[SerializeField] private AvatarComponent avatarComponent;
	[SerializeField] private TMP_Text textGuildName;
	[SerializeField] private TMP_Text textGuildLeader;
	[SerializeField] private TMP_Text textGuildLevel;
	[SerializeField] private TMP_Text textBossDamage;
	[SerializeField] private TMP_Text textTrophiesRewarded;
	[SerializeField] private GameObject highlightObject;
	[SerializeField] private Button buttonSelect;
	[SerializeField] private GuildBrowserItemTheme itemTheme;
	[SerializeField] private CanvasGroup canvasGroup;

	private int index;

    private void Awake()
    {
		buttonSelect.onClick.AddListener(OnClicked);
    }

    private void OnDestroy()
    {
		buttonSelect.onClick.RemoveListener(OnClicked);
	}
    private void OnClicked()
    {
		this.onSelect?.Invoke(this.index);
    }

    /// <summary>
    /// The index is stored before the empty check, so it always matches the latest binding. Because
    /// rows are recycled, the null-data path keeps the previous texts underneath the loading
    /// indicator.
    /// </summary>
    public async void ApplyData(int index, WorldBossGuildLeadboardDataModel model)
	{
		this.index = index;
		if (model.isEmptyModel)
		{
			loadingObject.SetActive(false);
			buttonSelect.interactable = false;
			canvasGroup.alpha = 0;
			return;
		}
        else
        {
			loadingObject.SetActive(true);
			buttonSelect.interactable = true;
			canvasGroup.alpha = 1;
		}
		var data = model.model;
		if (data == null)
        {
			Debug.Log($"data model at index {index} is null");
			return;
        }
		loadingObject.SetActive(false);
		SetItemRank(data.rank);
		// Matching is by rank, not by guild id: rank 4 with currentGuildRank 4 gets the special
		// theme.
		SetGuildItemTheme(data.rank == model.currentGuildRank);
		textGuildName.text = data.guildName;
		textGuildLeader.text = data.guildMasterName;
		textGuildLevel.text = string.Format(textGuildLevelFormat, data.level);
		textTrophiesRewarded.text = data.trophiesRewarded.ToString();
		textBossDamage.text = Helper.Math.MathHelper.ConvertNumberToText(data.bossDamage);
		// A null avatar URL is passed on as an empty string.
		avatarComponent.ApplyImageIcon(SdkGuildHelper.GetGuildIconPath(data.guildAvatarUrl ?? ""));
		avatarComponent.ShowFrameLevel(data.level);
	}

	private void SetItemRank(int rank)
	{
		rankComponent.SetRank(rank);
	}

	private void SetGuildItemTheme(bool isCurrentGuild)
    {
		if (isCurrentGuild)
		{
			itemTheme.SetSpecial();
        }
        else
        {
            itemTheme.SetNormalTheme();
        }
    }
}
