/*
 * Shows guild season rewards from remote config on two pages, each tied to a toggle: the first
 * holds special rewards that can open an info panel, the other holds normal rewards. Selecting a
 * toggle shows its page, and the page buttons wrap around.
 */
#region

using Lean.Gui;
using System.Collections.Generic;
using ThirdPartyServices.Firebase;
using UnityEngine;

#endregion

public class RewardGuildSeasonPanel : APanel
{
    #region DEFINE PROPERTIES

    [SerializeField]
    private Transform posPageOne;
    [SerializeField]
    private Transform posPageOther;
    [SerializeField]
    private List<LeanToggle> listToggle;
    [SerializeField]
    private GameObject[] arrObjBtnChangePage;
    [SerializeField]
    private SeeNftInfoGuildSeasonPanel panelSeeInfoReward;

    private ItemUIRewardGuildSeason[] _arrItemPageOne;
    private int _currentPage;
    private int _maxPage;

    #endregion

    #region DEFINE METHODS

    private void Awake()
    {
        // Page-one items are existing children; Start pairs them with special_page entries by
        // index.
        _arrItemPageOne = posPageOne.GetComponentsInChildren<ItemUIRewardGuildSeason>();
        foreach (var toggle in listToggle)
        {
            toggle.TurnOff();
            toggle.OnOn.RemoveAllListeners();
            toggle.OnOn.AddListener(OnChangeTab);
        }
        panelSeeInfoReward.gameObject.SetActive(false);
    }

    private void Start()
    {
        var data = FirebaseServiceRemoteConfig.Get<RemoteConfigGuildRewardModel>(RemoteConfigType.GuildSeasonPoolReward);
        for (var i = 0; i < _arrItemPageOne.Length; i++)
        {
            // special_page needs at least as many entries as page-one items; a null entry leaves
            // its item unloaded and without an info handler.
            var dataSpecial = data.special_page[i];
            if (dataSpecial == null)
                continue;
            _arrItemPageOne[i].LoadData(dataSpecial);
            _arrItemPageOne[i].OnSeeInfoReward = (valueNftReward) =>
            {
                panelSeeInfoReward.OpenWithParam(valueNftReward);
            };
        }

        posPageOther.FillData<RemoteConfigGuildRewardData, ItemUIRewardGuildSeason>(data.normal_page, (dataItem, view, index) =>
        {
            view.LoadData(dataItem);
        });

        _maxPage = 2;
        _currentPage = 0;
        // Turning the first toggle on fires OnChangeTab, which shows page one.
        listToggle[0].TurnOn();
    }

    private void OnChangeTab()
    {
        // Page one is visible only when the first toggle is the one switched on.
        var isActivePageOne = listToggle.FindIndex(x => x.On) == 0;
        posPageOne.gameObject.SetActive(isActivePageOne);
        posPageOther.gameObject.SetActive(!isActivePageOne);
    }

    /// <summary>
    /// With two pages, next from page 1 wraps to 0 and previous from 0 wraps to 1.
    /// </summary>
    public void OnClickNextPage()
    {
        _currentPage++;
        if (_currentPage >= _maxPage)
        {
            _currentPage = 0;
        }
        listToggle[_currentPage].TurnOn();
    }

    public void OnClickPreviousPage()
    {
        _currentPage--;
        if (_currentPage < 0)
        {
            _currentPage = _maxPage - 1;
        }
        listToggle[_currentPage].TurnOn();
    }

    public void OnClickPage(int pageIndex)
    {
        _currentPage = pageIndex;
        listToggle[_currentPage].TurnOn();
    }

    #endregion
}
