/*
 * Top-level login screen. Opening it shows the terms panel only while the saved policy flag is
 * set, opens the account panel, closes the age panel and starts an SDK logout. A token from the
 * account panel is passed on through OnLoginSuccess after a login tracking event is posted. The
 * guest button only opens the guest notice panel.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using AirBridge;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using CombatSystem.Core;
using Mirai.Runtime;

public class LoginPanel : APanel
{
    [Header("Main")]
    [SerializeField] private Button btnLoginAsGuest;
    [SerializeField] private Button btnIgnoreLogin;


    [Header("Panel")]
    [SerializeField] private GuestNoticePanel panelGuestNotice;
    [SerializeField] private TermPolicyPanel panelTermPolicy;
    [SerializeField] private ChooseAgePanel panelChooseAge;
    [SerializeField] private LoginMiraiIDPanel panelLoginMiraiID;

    public Action<string> OnLoginSuccess;
    public Action OnLoginFailure;
    public Action OnIngoreLogin;

    #region Init
    private void Awake()
    {
        btnLoginAsGuest.onClick.AddListener(LoginAsGuestClick);
        btnIgnoreLogin.onClick.AddListener(IngoreLoginClick);
        // Subscribed in Awake and removed in OnDestroy, so the child panel keeps no handler after
        // this one is gone.
        panelLoginMiraiID.OnLoginSuccess += LoginSuccess;
        // The ignore button starts hidden, so OnIngoreLogin can fire only once something shows it
        // again.
        btnIgnoreLogin.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        panelLoginMiraiID.OnLoginSuccess -= LoginSuccess;
        btnLoginAsGuest.onClick.RemoveAllListeners();
        btnIgnoreLogin.onClick.RemoveAllListeners();
    }

    public override void Open()
    {
        base.Open();
        // GetSavedData saves a default record on first run whose policy flag is true, so a first
        // launch shows the terms panel.
        if(LoginSavedDataHerlper.GetSavedData().isShowPolicy)
        {
            panelTermPolicy.Open();
        }
        else
        {
            panelTermPolicy.Close();

        }
        panelLoginMiraiID.Open();
        panelChooseAge.Close();
        Clear();
    }
    #endregion

    private void LoginSuccess(string miraiToken)
    {
        APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent,
           new BaseAirBridgeEventData("all_login", 0));
        OnLoginSuccess?.Invoke(miraiToken);
    }

    public void Clear()
    {
        // The logout is started but not awaited, so Open returns before it finishes.
        SdkGuildHelper.Logout().Forget();
    }


    private void IngoreLoginClick()
    {
        OnIngoreLogin?.Invoke();
    }

    private void LoginAsGuestClick()
    {
        // The guest login itself runs from that panel's Accept button.
        panelGuestNotice.Open();
    }
}
