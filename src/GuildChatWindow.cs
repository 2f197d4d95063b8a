/*
 * Runs the guild chat popup. When properties are set, it fills the guild header and online count,
 * clears the history, loads the first page and redraws. Messages are kept oldest first in
 * guildChatHistory, which backs the scroll view through IGuildChatDatasource. Live messages arrive
 * through the SdkGuildHelper chat event, which is registered and removed together with the button
 * listeners. They are appended unless a message with the same id is already held.
 */
using System.Collections.Generic;
using UnityEngine;
using deVoid.UIFramework;
using TMPro;
using UnityEngine.UI;
using ObdaTorTools;
using Doozy.Runtime.Signals;
using System;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Mirai;
using Newtonsoft.Json.Linq;

[System.Serializable]
public class GuildChatWindowProperties : WindowProperties
{
    public string guildId;
    /// <summary>
    /// Passed through SdkGuildHelper.GetGuildIconPath before it is shown.
    /// </summary>
    public string guildAvatarPath;
    /// <summary>
    /// Drives the level frame on the guild icon.
    /// </summary>
    public int guildLevel;
}

public class GuildChatWindow : AWindowController<GuildChatWindowProperties>, IGuildChatDatasource
{
    [SerializeField]
    private AvatarComponent imageGuildIcon;

    [SerializeField]
    private TMP_Text textGuildName;

    [SerializeField]
    private TMP_Text textOnlineMembers;

    [SerializeField]
    private string textOnlineMemberFormat = "Online {0}/{1}";

    [SerializeField]
    private Button buttonClose;

    [SerializeField]
    private Button backgroundClose;

    [SerializeField]
    private GuildChatScrollView guildChatScrollView;

    [SerializeField] private TMP_InputField inputChat;

    [SerializeField] private Button buttonSendChat;
    
    private List<Message> guildChatHistory = new List<Message>();

    /// <summary>
    /// Page requested on open; it is reset to 1 every time properties are set.
    /// </summary>
    private int currentChatPage = 1;
    private int chatPageSize = 100;
    
    protected override void Awake()
    {
        // Only the data source is set; RefreshChatView waits for it to be non-null.
        guildChatScrollView.Datasource = this;
        base.Awake();
    }

    protected override async void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        this.textGuildName.text = SdkGuildHelper.GetMyGuild().Data.name;
        this.imageGuildIcon.ApplyImageIcon(SdkGuildHelper.GetGuildIconPath(Properties.guildAvatarPath));
        this.imageGuildIcon.ShowFrameLevel(Properties.guildLevel);
        this.textOnlineMembers.text = string.Format(textOnlineMemberFormat, SdkGuildHelper.onlineMembers.Count, SdkGuildHelper.GetMyGuild().Data.UserCount);
        // Cleared before loading so reopening the window does not repeat messages.
        ClearChatHistory();
        currentChatPage = 1;
        await LoadChatHistory(currentChatPage, chatPageSize);
        // Started without await; any error inside it is swallowed.
        RefreshChatView();
    }

    private async Task LoadChatHistory(int page = 1, int pageSize = 100)
    {
        var history =
            await SdkGuildHelper.GetUserChatHistory(page, pageSize);
        if (history != null)
        {
            // Requests user data for every author in one batch before the messages are added.
            var userIds = history.Select(message => message.user.userId);
            await SdkGuildHelper.SearchUserDatas(userIds, false);
            // The page is reversed and put ahead of existing entries; e.g. a page received as [c,
            // b, a] becomes [a, b, c] followed by anything already held.
            guildChatHistory.InsertRange(0, history.Reverse());
        }
    }

    private async Task RefreshChatView()
    {
        try
        {
            await UniTask.WaitUntil(() => guildChatScrollView.Datasource != null);
            guildChatScrollView.RefreshView();
        }
        catch
        {
        }
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        this.buttonClose.onClick.AddListener(OnCloseClicked);
        this.backgroundClose.onClick.AddListener(OnCloseClicked);
        this.buttonSendChat.onClick.AddListener(OnSendChatClicked);
        SdkGuildHelper.RegisterChatMessageEvent(OnReceiveChatMessage);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        this.buttonClose.onClick.RemoveListener(OnCloseClicked);
        this.backgroundClose.onClick.RemoveListener(OnCloseClicked);
        this.buttonSendChat.onClick.RemoveListener(OnSendChatClicked);
        SdkGuildHelper.RemoveChatMessageEvent(OnReceiveChatMessage);
    }

    private void OnCloseClicked()
    {
        UI_Close();
    }

    private void ClearChatHistory()
    {
        guildChatHistory.Clear();
    }

    private async void OnSendChatClicked()
    {
        // Whitespace-only or empty input is cleared without being sent.
        if (string.IsNullOrEmpty(inputChat.text) || string.IsNullOrWhiteSpace(inputChat.text))
        {
            inputChat.text = string.Empty;
            return;
        }
        try
        {
            // The input is cleared only after a successful send; a failure keeps the text and the
            // error is swallowed.
            await SdkGuildHelper.SendChat(inputChat.text);
            inputChat.text = string.Empty;
        }
        catch
        {
        }
    }

    /// <summary>
    /// Linear scan comparing _id; a null message never matches.
    /// </summary>
    private bool IsMessageExist(Message message)
    {
        foreach (var chatMessage in guildChatHistory)
        {
            if (message != null && chatMessage != null && chatMessage._id == message._id)
            {
                return true;
            }
        }
        
        return false;
    }
    
    private void OnReceiveChatMessage(Message message)
    {
        if (IsMessageExist(message))
        {
            return;
        }
        // Appended at the end, and the scroll view inserts just that last index.
        guildChatHistory.Add(message);
        guildChatScrollView.InsertOne(guildChatHistory.Count - 1);
    }

    /// <summary>
    /// Builds a fresh model on every call, which also starts a new user-data lookup for the author.
    /// </summary>
    private GuildMessageModel CreateMessageModel(Message item)
    {
        return new GuildMessageModel
        {
            userDataTask = SearchUserData(item.user.userId),
            guildRole = SdkGuildHelper.GetUserRole(item.user.userId),
            content = item.message,
            sendTime = item.createdAt.ToLocalTime(),
            isMine = SdkGuildHelper.IsMineUser(item.user.userId),
        };
    }

    /// <summary>
    /// Returns the first search result, or null when the search finds nothing.
    /// </summary>
    private async Task<SearchedUserData> SearchUserData(string userId)
    {
        var searchUserDataList = await SdkGuildHelper.SearchUserDatas(new List<string>() { userId }, false);
        if (searchUserDataList.Count > 0)
        {
            return searchUserDataList[0];
        }

        return null;
    }
    
    public GuildMessageModel GetDataAt(int index)
    {
        return CreateMessageModel(guildChatHistory[index]);
    }
    
    public int GetDataCount()
    {
        if (guildChatHistory == null)
        {
            return 0;
        }
        return guildChatHistory.Count;
    }
}
