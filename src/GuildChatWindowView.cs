/*
 * Chat list view on an OSA recycling scroll view. GuildChatScrollView asks its data source for the
 * count and a model per index, and creates view holders that each wrap a ChatScrollViewItem. The
 * item renders one message: which side it sits on, colours, role, a relative send time refreshed
 * every second, and a user name and avatar loaded asynchronously. The visualSizeChanged flag on
 * each model decides whether binding an item schedules a size pass; a height change sets the flag
 * and a scroll view resize clears it for every model.
 */
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using Com.TheFallenGames.OSA.CustomParams;
using Doozy.Runtime.UIManager.Components;
using Mirai;
using System;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChatScrollViewItem : MonoBehaviour
{
    [SerializeField] private ContentSizeFitter contentSizeFitter;

    [SerializeField] private Image[] imageUserAvatars;

    [SerializeField] private TMP_Text textUserName;

    [SerializeField] private TMP_Text textSendTime;

    [SerializeField] private TMP_Text textMemberRole;

    [SerializeField] private GameObject crown;

    [SerializeField] private TMP_Text textContent;

    [SerializeField] private VerticalLayoutGroup contentLayoutGroup;

    [SerializeField] private GameObject leftAvatarHolder;

    [SerializeField] private GameObject leftArrow;

    [SerializeField] private GameObject rightAvatarHolder;

    [SerializeField] private GameObject rightArrow;
    
    /// <summary>
    /// The side that shows an avatar gets this wider padding, and the other side gets
    /// paddingWithoutAvatar.
    /// </summary>
    [SerializeField] private int paddingWithAvatar = 129;

    [SerializeField] private int paddingWithoutAvatar = 22;

    [SerializeField] private Color mineLayoutColor;

    [SerializeField] private Color otherLayoutColor;

    [SerializeField] private Color mineTextContentColor;

    [SerializeField] private Color otherTextContentColor;
    
    [SerializeField] private Image[] imagesTheme;

    [SerializeField] private Color guildLeaderTextColor;

    [SerializeField] private Color mineTextTitleColor;

    [SerializeField] private Color otherTextTitleColor;

    /// <summary>
    /// Kept so Update can recompute the relative time text.
    /// </summary>
    private DateTime sendTime;

    /// <summary>
    /// Compared after each await, so results for a model this recycled item no longer shows are
    /// dropped.
    /// </summary>
    private GuildMessageModel currentModel;

    private float currentCountTime;
    /// <summary>
    /// Seconds between refreshes of the send-time text.
    /// </summary>
    private float refreshTime = 1;
    
    public void MarkRebuild()
    {
        contentSizeFitter.enabled = true;
    }

    public void UnMarkRebuild()
    {
        contentSizeFitter.enabled = false;
    }

    private void Update()
    {
        // The accumulator is clamped to refreshTime so the equality test hits exactly, updating
        // the text about once per second.
        currentCountTime = Mathf.Min(currentCountTime + Time.deltaTime, refreshTime);
        if (currentCountTime == refreshTime)
        {
            currentCountTime = 0;
            textSendTime.text = GetSendTimeText(sendTime);
        }
    }

    /// <summary>
    /// Synchronous fields are set first; the name waits for the user-data task and is skipped if
    /// the item was rebound to another model meanwhile.
    /// </summary>
    public async void SetData(GuildMessageModel model)
    {
        currentModel = model;
        currentCountTime = 0;
        sendTime = model.sendTime;
        textSendTime.text = GetSendTimeText(model.sendTime);
        textMemberRole.text = SdkGuildHelper.GetRoleText(model.guildRole);
        crown.gameObject.SetActive(model.guildRole == SdkGuildHelper.GuildRole.Leader);
        textContent.text = model.content;
        SwitchLayout(model.isMine, model.guildRole);
        var originalChatUserData = await model.userDataTask;
        if (currentModel != model)
        {
            return;
        }
        textUserName.text = SdkGuildHelper.GetUserName(originalChatUserData);
        
        // The avatar loads in a second async step that carries its own stale-model check.
        SetChatItemAvatar(SdkGuildHelper.GetUserAvatarUrl(originalChatUserData.extra_data.avatar_code));

    }

    private async void SetChatItemAvatar(string avatarCode)
    {
        var requestModel = currentModel;
        var avatarImage = await CombatSystem.GamePlay.GraphicLoader.Instance.LoadSpriteAsync(avatarCode); 
        if (requestModel != currentModel)
        {
            return;
        }
        foreach (var imageUserAvatar in imageUserAvatars)
        {
            imageUserAvatar.sprite = avatarImage;
        }
    }

    /// <summary>
    /// Own messages put the avatar on the right; e.g. isMine gives left padding 22 and right
    /// padding 129 with the default values.
    /// </summary>
    private void SwitchLayout(bool isMine, SdkGuildHelper.GuildRole guildRole)
    {
        leftAvatarHolder.SetActive(!isMine);
        leftArrow.SetActive(!isMine);
        rightAvatarHolder.SetActive(isMine);
        rightArrow.SetActive(isMine);

        contentLayoutGroup.padding.left = isMine ? paddingWithoutAvatar : paddingWithAvatar;
        contentLayoutGroup.padding.right = isMine ? paddingWithAvatar : paddingWithoutAvatar;

        foreach (var imageTheme in imagesTheme)
        {
            imageTheme.color = isMine ? mineLayoutColor : otherLayoutColor;
        }

        textContent.color = isMine ? mineTextContentColor : otherTextContentColor;
        textSendTime.color = isMine ? mineTextTitleColor : otherTextTitleColor;

        // The leader colour on the role text overrides the mine/other title colour.
        if (guildRole == SdkGuildHelper.GuildRole.Leader)
        {
            textMemberRole.color = guildLeaderTextColor;
        }
        else
        {
            textMemberRole.color = isMine ? mineTextTitleColor : otherTextTitleColor;
        }
    }

    /// <summary>
    /// Example: 3h20m ago gives TotalDays 0 and TotalHours 3, so "3h ago"; 7.5 days gives "7d ago";
    /// 8 days shows the short date; under a minute gives "&gt;1m ago".
    /// </summary>
    private string GetSendTimeText(DateTime sendDate)
    {
        var timeSpan = DateTimeOffset.Now.LocalDateTime - sendDate;
        if ((int)timeSpan.TotalDays > 7)
        {
            return sendDate.ToShortDateString();
        } 
        else if ((int)timeSpan.TotalDays > 0)
        {
            return $"{((int)timeSpan.TotalDays)}d ago";
        }
        else if ((int)timeSpan.TotalHours > 0)
        {
            return $"{((int)timeSpan.TotalHours)}h ago";
        }
        else if ((int)timeSpan.TotalMinutes > 0)
        {
            return $"{((int)timeSpan.TotalMinutes)}m ago";
        }
        
        return ">1m ago";
    }
}

public class GuildChatScrollView : OSA<BaseParamsWithPrefab, GuildChatViewHolder>
{
    public IGuildChatDatasource Datasource { get; set; }
    
    [SerializeField] private bool freezeEndEdge;

    [SerializeField] private bool keepVelocityOnCountChange;
    
    protected override GuildChatViewHolder CreateViewsHolder(int itemIndex)
    {
        var newView = new GuildChatViewHolder();
        newView.Init(_Params.ItemPrefab, _Params.Content, itemIndex);
        return newView;
    }

    public void RefreshView()
    {
        // Rebuilds every item from the data source count.
        ResetItems(Datasource.GetDataCount(), freezeEndEdge);
    }

    public void InsertOne(int index)
    {
        // Inserts one item when the adapter supports it; otherwise it falls back to a full reset
        // with the new count.
        if (InsertAtIndexSupported)
            InsertItems(index, 1, freezeEndEdge, keepVelocityOnCountChange);
        else
            ResetItems(Datasource.GetDataCount(), freezeEndEdge, keepVelocityOnCountChange);
    }

    /// <summary>
    /// Binds the model. A model already flagged as resized stops here; any other is marked for
    /// rebuild, and a twin pass is scheduled to measure its height.
    /// </summary>
    protected override void UpdateViewsHolder(GuildChatViewHolder newOrRecycled)
    {
        var model = Datasource.GetDataAt(newOrRecycled.ItemIndex);
        newOrRecycled.UpdateModel(model);
        if (model.visualSizeChanged)
        {
            return;
        }

        newOrRecycled.MarkForRebuild();
        ScheduleComputeVisibilityTwinPass(true);
    }
    
    protected override void OnItemHeightChangedPreTwinPass(GuildChatViewHolder viewsHolder)
    {
        base.OnItemHeightChangedPreTwinPass(viewsHolder);
        // Flags the model after its height is measured, so later binds of the same index skip the
        // extra pass.
        Datasource.GetDataAt(viewsHolder.ItemIndex).visualSizeChanged = true;
    }
    
    protected override void RebuildLayoutDueToScrollViewSizeChange()
    {
        // Clearing every flag first makes each item be measured again on its next bind.
        SetAllModelsHavePendingSizeChange();
        base.RebuildLayoutDueToScrollViewSizeChange();
    }

    private void SetAllModelsHavePendingSizeChange()
    {
        int count = Datasource.GetDataCount();
        for (int i = 0; i < count; i++)
        {
            Datasource.GetDataAt(i).visualSizeChanged = false;
        }
    }
}

public interface IGuildChatDatasource
{
    /// <summary>
    /// Called again for the same index on each bind and after height changes.
    /// </summary>
    GuildMessageModel GetDataAt(int index);
    int GetDataCount();
}

public class GuildMessageModel
{
    /// <summary>
    /// Awaited by ChatScrollViewItem.SetData to fill the user name and avatar.
    /// </summary>
    public Task<SearchedUserData> userDataTask;
    public SdkGuildHelper.GuildRole guildRole;
    public string content;
    public bool isMine;
    public DateTime sendTime;
    /// <summary>
    /// True once a height change has been recorded for this message's item; false means it still
    /// needs measuring.
    /// </summary>
    public bool visualSizeChanged;
}

public class GuildChatViewHolder : BaseItemViewsHolder
{
    private ChatScrollViewItem viewItem;

    public override void CollectViews()
    {
        base.CollectViews();
        // The prefab root must carry a ChatScrollViewItem.
        viewItem = root.GetComponent<ChatScrollViewItem>();
    }
    
    public void UpdateModel(GuildMessageModel model)
    {
        viewItem.SetData(model);
    }
    
    public override void MarkForRebuild()
    {
        base.MarkForRebuild();
    }
	
    public override void UnmarkForRebuild()
    {
        base.UnmarkForRebuild();
    }
}
