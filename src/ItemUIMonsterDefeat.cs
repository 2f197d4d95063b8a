/*
 * Shows one monster-defeat event card. LoadData fills the texts and the rendered monster, asks
 * whether the event has started, and then switches the card between a coming-soon look, a join
 * bar, the player's own rank bar and an ended look. The start and end countdowns share
 * _currentTime and one coroutine, and when either runs out OnRefreshData is raised so the owner
 * can reload the card. Joining goes through a confirm dialog, a register call and a refetch of the
 * event list before OnSuccessRegister fires. The guide button flips contentEmpty, and
 * CheckTurnOnIconGuild derives the guide icons and join bar from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using Lean.Gui;
using Reptile;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Helper;

public class ItemUIMonsterDefeat : MonoBehaviour
{
    [SerializeField] private TMP_Text lbTime;
    [SerializeField] private TMP_Text txtTime;
    [SerializeField] private TMP_Text txtMapTask;
    [SerializeField] private TMP_Text txtGuideInfo;
    [SerializeField] private TMP_Text txtJoinInfo;
    [SerializeField] private TMP_Text txtBtnJoinDisActive;
    [SerializeField] private Image imgFrame;
    [SerializeField] private Image iconMonster;
    [SerializeField] private LeanButton btnJoin;
    [SerializeField] private GameObject objUserInfo;
    [SerializeField] private GameObject objBarJoin;
    [SerializeField] private GameObject objIconGuide;
    [SerializeField] private GameObject objIconCloseGuide;
    [SerializeField] private GameObject objIconQuestMark;
    [SerializeField] private GameObject contentEmpty;
    [SerializeField] private GameObject objShadow;
    [SerializeField] private GameObject objContainerMode;
    [SerializeField] private GameObject objEndMode;
    [SerializeField] private RawImage imgChar;
    [SerializeField] private CharVisualComponent charComponent;


    [Header("BAR USER INFO")]
    [SerializeField] private TMP_Text txtUserName;
    [SerializeField] private TMP_Text txtKillValue;
    [SerializeField] private Image imgAvatar;
    [SerializeField] private ItemUISlotRank itemSlotRank;
    /// <summary>
    /// Set by LoadData and read later by the countdown loaders, the leaderboard request,
    /// registration and the leaderboard popup.
    /// </summary>
    private MonsterDefeatData _data;
    private bool _isRegisteredEvent;
    private bool _isEndEvent;
    /// <summary>
    /// Seconds left until the boundary the running countdown targets: the start before the event
    /// opens, the end after. It is also passed as endTime to the leaderboard popup.
    /// </summary>
    private float _currentTime;
    private IEnumerator _threadCountTime;
    public Action OnSuccessRegister;
    public Action OnRefreshData;

    public async UniTask LoadData(int slotIndex, MonsterDefeatData data)
    {
        // The card stays hidden while it is filled and is shown again on both the early return and
        // the normal end.
        gameObject.SetActive(false);
        _data = data;
        imgChar.texture = GraphicLoader.Instance.GetRenderTexture(slotIndex);
        charComponent.ShowMonster(data.MonsterID, slotIndex);
        // Only the exact text " Defeat" is removed, so an event named "X Defeat" shows as "X".
        txtMapTask.text = data.EventName.Replace(" Defeat", "");
        txtJoinInfo.text = data.ShortDescription;
        txtGuideInfo.text = data.LongDescription;
        // Clear resets to the unregistered layout and closes the guide panel, so the next call
        // reads contentEmpty as inactive and shows the open-guide icon.
        Clear();
        CheckTurnOnIconGuild();
        var result = await PetopiaExtentions.CheckEventCanStart(data.DateTimeStart);
        // When the event has not started, TurnOnEvent(false) has already begun the countdown to
        // the start, and the early return leaves that countdown running.
        TurnOnEvent(result);
        if (!result)
        {
            gameObject.SetActive(true);
            return;
        }
        TimeSpan timeStart = TimeSpan.FromSeconds(data.DateTimeEnd);
        TimeSpan utcTime = TimeSpan.FromSeconds(await APIGame.GetUtcTime());
        // Both values are seconds. The event counts as ended only when server time is strictly
        // later than DateTimeEnd; equal times still count as running.
        _isEndEvent = (int)TimeSpan.Compare(utcTime, timeStart) > 0;
        lbTime.transform.parent.gameObject.SetActive(!_isEndEvent);
        // The player counts as registered when the event data carries extra_data.
        _isRegisteredEvent = data.extra_data != null;
        objBarJoin.SetActive(!_isRegisteredEvent);
        btnJoin.gameObject.SetActive(!_isRegisteredEvent);
        objUserInfo.SetActive(_isRegisteredEvent);
        // The rank-and-mode container appears only for a registered player while the event is
        // still running.
        objContainerMode.SetActive(_isRegisteredEvent && !_isEndEvent);
        objEndMode.SetActive(_isEndEvent);
        // Update leaderboard UI
        if (_isRegisteredEvent) LoadStartedEventInfo();
        // A running event counts down to its end; an ended event gets a fixed label on the
        // disabled join button instead.
        if (!_isEndEvent) LoadTimeEnd();
        else txtBtnJoinDisActive.text = $"The event has ended";

        btnJoin.interactable = !_isEndEvent;

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Declared async void, so LoadData does not wait for the leaderboard and finishes showing the
    /// card first.
    /// </summary>
    private async void LoadStartedEventInfo()
    {
        //  Load leaderboard
        await LoadLeaderboard();
    }

    private void Clear()
    {
        objContainerMode.SetActive(false);
        objUserInfo.SetActive(false);
        objBarJoin.SetActive(true);
        btnJoin.gameObject.SetActive(true);
        contentEmpty.SetActive(false);

        imgAvatar.material = null;
    }

    /// <summary>
    /// Switches between the started look and the coming-soon look. In the coming-soon look the
    /// disabled material greys the join button and avatar, and the character image turns black.
    /// </summary>
    private void TurnOnEvent(bool isOn)
    {
        objIconQuestMark.SetActive(!isOn);
        btnJoin.interactable = isOn;
        objShadow.SetActive(isOn);
        objIconGuide.transform.parent.gameObject.SetActive(isOn);
        if (isOn)
        {
            btnJoin.targetGraphic.material = null;
            lbTime.text = $"End in:";
            imgFrame.material = null;
            imgChar.color = Color.white;
        }
        else
        {
            var material = DBM.Config.visualConfig.materialConfig.matDisableObject;
            btnJoin.targetGraphic.material = material;
            lbTime.text = $"Start in:";
            LoadTimeStart();
            imgAvatar.material = material;
            imgChar.color = Color.black;
            txtBtnJoinDisActive.text = $"Coming soon";
        }
    }

    /// <summary>
    /// The remaining time is start minus server time. If it is zero or negative, the coroutine loop
    /// never runs and OnRefreshData fires at once.
    /// </summary>
    private async void LoadTimeStart()
    {
        var utcTime = await APIGame.GetUtcTime();
        _currentTime = _data.DateTimeStart - utcTime;
        // Stopping first keeps a single countdown; two coroutines would both decrement
        // _currentTime and double its speed.
        StopAllCoroutines();
        StartCoroutine(CrCountDownTime());
    }

    private async void LoadTimeEnd()
    {
        var utcTime = await APIGame.GetUtcTime();
        _currentTime = _data.DateTimeEnd - utcTime;
        StopAllCoroutines();
        StartCoroutine(CrCountDownTime());
    }

    /// <summary>
    /// The value drops by one second per tick. From 2.5 the label shows 2.5, 1.5 and 0.5, then -0.5
    /// ends the loop and OnRefreshData is raised.
    /// </summary>
    private IEnumerator CrCountDownTime()
    {
        while (_currentTime > 0)
        {
            txtTime.text = PetopiaExtentions.CalculateRefreshTime(_currentTime);
            _currentTime--;
            yield return new WaitForSeconds(1f);
        }
        OnRefreshData?.Invoke();
    }

    private void CheckTurnOnIconGuild()
    {
        // The join bar shows only while the guide panel is closed and the player is not
        // registered.
        objBarJoin.SetActive(!contentEmpty.activeSelf && !_isRegisteredEvent);
        objIconGuide.SetActive(!contentEmpty.activeSelf);
        objIconCloseGuide.SetActive(contentEmpty.activeSelf);
    }

    /// <summary>
    /// Finds the player's own entry by user id in the event leaderboard. With no entry, the user
    /// bar is hidden. Otherwise it shows rank, a name cut by Truncate(10), the avatar, the kill
    /// count prefixed with "x", and the icon of the defeated monster when its data is found.
    /// </summary>
    private async UniTask LoadLeaderboard()
    {
        var leaderBoard = await APIGame.ListLeaderboardBasedEvent(_data.EventID);
        var myData = APIManager.Data.VmMyInfo.MyInfo;
        var myRank = leaderBoard.leaderboard.Find(x => x.user_id.Equals(myData.id));
        if (myRank != null)
        {
            itemSlotRank.LoadRank(myRank.rank);
            txtUserName.text = myData.Name.Truncate(10);
            imgAvatar.sprite = await GraphicLoader.Instance.LoadSpriteAsync(SdkGuildHelper.GetUserAvatarUrl(myData.extra_data.avatar_code));
            txtKillValue.text = "x" + myRank.extra_data.monster_defeated.killed.FormatTokenSemicolon();
            var data = ContentManager.Instance.GetCharacterData(myRank.extra_data.monster_defeated.monster_id);
            if (data != null)
            {
                iconMonster.sprite = await GraphicLoader.Instance.LoadSpriteAsync(data.IconPath);
            }
        }
        else
        {
            objUserInfo.SetActive(false);
        }
    }

    /// <summary>
    /// After a successful registration the shared event list is fetched again before
    /// OnSuccessRegister fires, so listeners see updated data. A false result shows no message, and
    /// any exception is logged and shown unless it is a cancellation.
    /// </summary>
    private async UniTask ProcessRegisterEvent()
    {
        this.ShowApiLoadingScreen();
        try
        {
            var isSuccess = await APIGame.RegisterMonsterDefeatEvent(_data.EventID);
            if (isSuccess)
            {
                ToastNew.Show("You have successfully accepted the Jungle Defeat mission", 1.5f);
                await APIManager.Data.VmMonsterDefeat.VmListMonsterDefeat.Fetch();
                OnSuccessRegister?.Invoke();
            }
            this.HideApiLoadingScreen();
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            Logger.LogException(e);
            e.ShowException(isIgnoreCancelException: true);
        }
    }

    public void OnClickJoin()
    {
        // Guest accounts stop here before any confirm dialog appears.
        if (PetopiaExtentions.IsGuest(this)) return;
        UIPetopiaExtionsion.ShowConfirm(this, $"Are you sure you want to join the {_data.EventName} mission", "Notice", () =>
        {
            ProcessRegisterEvent().Forget();
        }, true, true, null, "Join");
    }

    public void OnClickOpenLeaderboard()
    {
        Debug.LogError("Current Time: " + _currentTime);
        UIPetopiaExtionsion.ShowPopup(this, UINameType.MonsterLeaderboardPopup,
            new MonsterLeaderboardPopupProperties
            {
                data = _data,
                isResult = _isEndEvent,
                endTime = _currentTime
            });
    }

    public void OnClickGuide()
    {
        // Opens or closes the guide panel, then recomputes which guide icon and join bar are
        // visible.
        contentEmpty.SetActive(!contentEmpty.activeSelf);
        CheckTurnOnIconGuild();
    }
}
