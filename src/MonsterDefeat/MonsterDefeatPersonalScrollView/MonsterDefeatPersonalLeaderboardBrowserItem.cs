/*
 * Holds the views for one personal monster-defeat leaderboard row: rank, user and guild avatars,
 * names, trophy text, reward slot, theme and canvas group. The private helpers pass the rank to
 * the rank component and pick the special theme when isOwner is true, otherwise the normal theme.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MonsterDefeatPersonalLeaderboardBrowserItem : MonoBehaviour
{
    [SerializeField] private RankComponent rankComponent;
    [SerializeField] private GameObject loadingObject;
    [SerializeField] private AvatarComponent avatarComponent;
    [SerializeField] private AvatarComponent guildAvatarComponent;
    [SerializeField] private TMP_Text textUsername;
    [SerializeField] private TMP_Text textGuildName;
    [SerializeField] private TMP_Text textTrophiesRewarded;
    [SerializeField] private Transform posReward;
    [SerializeField] private GuildBrowserItemTheme itemTheme;
    [SerializeField] private CanvasGroup canvasGroup;
    private int index;
    /// <summary>
    /// Looked up from ServiceManager on every access, not cached in a field.
    /// </summary>
    private IRarityService rarityService => ServiceManager.Instance.GetService<IRarityService>();

    public async void ApplyData(int index, MonsterDefeatRankingModel data)
    {
    }

    private void SetItemRank(int rank)
    {
        rankComponent.SetRank(rank);
    }

    private void SetPersonalItemTheme(bool isOwner)
    {
        if (isOwner)
        {
            itemTheme.SetSpecial();
        }
        else
        {
            itemTheme.SetNormalTheme();
        }
    }
}
