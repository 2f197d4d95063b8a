/*
 * Two-button confirmation panel. Each button first closes the panel and then raises its own
 * callback, OnGoToShopClick or OnClose, so whoever opened it learns the choice after the panel has
 * already closed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PanelConfirmGoToShop : APanel
{
    [SerializeField] private Button btnClose;
    [SerializeField] private Button btnGoToShop;

    public Action OnGoToShopClick;
    public Action OnClose;

    private void Awake()
    {
        btnClose.onClick.AddListener(CloseClicked);
        btnGoToShop.onClick.AddListener(GoToShopClick);
    }

    private void OnDestroy()
    {
        btnClose.onClick.RemoveAllListeners();
        btnGoToShop.onClick.RemoveAllListeners();

        OnGoToShopClick = null;
    }

    private void GoToShopClick()
    {
        Close();
        OnGoToShopClick?.Invoke();
    }

    private void CloseClicked()
    {
        Close();
        OnClose?.Invoke();
    }
}
