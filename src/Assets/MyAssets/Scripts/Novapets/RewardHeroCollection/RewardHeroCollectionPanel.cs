/*
 * Shows collected heroes either one per tap or all at once, then reveals buttons leading to the
 * hero list or the main menu. _currIndex tracks how far the reveal has gone. Once it reaches the
 * list count, or when forceShowAll is set, every hero appears with a staggered scale-in and the
 * done title replaces the normal one. OnRewardDone runs on TurnOff and is then cleared, so it
 * fires at most once per assignment.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Lean.Gui;
using TMPro;
using UnityEngine;

public class RewardHeroCollectionPanel : BasePanel, IBackClickHandler
{ 
    [SerializeField] private TMP_Text txtTitle;
    [SerializeField] private TMP_Text txtRemaining;
    [SerializeField] private GameObject objTitleDone;
    [SerializeField] private Transform posContainReward;
    [SerializeField] private LeanButton btnGoHeroList;
    [SerializeField] private LeanButton btnBackMainMenu;

    private List<HeroInfoViewModel> _listHeroInfoModel = new List<HeroInfoViewModel>();
    public  Action                  OnRewardDone;
    private int                     _currIndex     = 0;
    private bool                    _forceShowAll  = false;
    
    protected override void AddListener()
    {
        base.AddListener();
        btnGoHeroList.OnClick.RemoveAllListeners();
        btnBackMainMenu.OnClick.RemoveAllListeners();
        btnGoHeroList.OnClick.AddListener(OnClickHeroList);
        btnBackMainMenu.OnClick.AddListener(OnClickBackMainMenu);
    }

    public void Setup(List<HeroInfoViewModel> listHeroInfoModel, bool forceShowAll = true)
    {
        _listHeroInfoModel = listHeroInfoModel;
        _forceShowAll = forceShowAll;
        txtTitle.text = "You got";
        TurnOnBtnGroup(false);

        TurnOnTitleDone(false);
        // A single hero starts past the end (index 1 of 1) and goes straight to the all-shown
        // state; larger lists start at 0.
        _currIndex = _listHeroInfoModel.Count>1?0 : 1;
        Show();
    }

    public override void TurnOff()
    {
        OnRewardDone?.Invoke();
        OnRewardDone = null;
        base.TurnOff();
    }

    private void Show()
    {
        var isDoneCollect = _currIndex >= _listHeroInfoModel.Count;
        // Heroes left after the one on screen, so 3 heroes at index 0 shows 2.
        txtRemaining.text = string.Format("{0}", _listHeroInfoModel.Count - _currIndex -1);
        var showAll = isDoneCollect || _forceShowAll;
        txtRemaining.transform.parent.gameObject.SetActive(!showAll);
        if (showAll)
        {
            TurnOnBtnGroup(true);
            TurnOnTitleDone(true);
        }
        List<HeroInfoViewModel> listData = !showAll? new List<HeroInfoViewModel>() { _listHeroInfoModel[_currIndex]} : _listHeroInfoModel;
        posContainReward.FillData<HeroInfoViewModel,ItemUISlotHero>(listData, (data,view, index) =>
         {
             // Each slot scales from 0 to 1 over half a second, delayed 0.1 s per position, so the
             // third slot starts 0.2 s later.
             view.transform.DOScale(1, 0.5f).From(0).SetEase(Ease.OutBack).SetDelay(index * 0.1f);
             view.LoadUnlockSlot(data); 
         });
    }

    private void TurnOnBtnGroup(bool isOn)
    {
        btnBackMainMenu.gameObject.SetActive(isOn);
        btnGoHeroList.gameObject.SetActive(isOn);
    }

    private void TurnOnTitleDone(bool isDone)
    {
        txtTitle.transform.parent.gameObject.SetActive(!isDone);
        objTitleDone.SetActive(isDone);
    }

        public void OnTap()
        {
            // Taps do nothing once everything is shown, or when all heroes were shown from the
            // start.
            if (_currIndex >= _listHeroInfoModel.Count || _forceShowAll)
                return;
            _currIndex++;
            Show();
        }

    private void OnClickHeroList()
    {
        TurnOff();
        UIPetopiaExtionsion.ShowWindow(this,UINameType.ListHeroWindow);
    }
    
    private void OnClickBackMainMenu()
    {
        TurnOff();
        UIPetopiaExtionsion.ShowWindow(this,UINameType.MainMenuWindow);
    }
    public void BackClick()
    {
        // Back closes the panel only after the one-by-one reveal has reached the end.
        if(_currIndex >= _listHeroInfoModel.Count)
            TurnOff();
    }
}
