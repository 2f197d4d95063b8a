/*
 * Confirmation panel for logging out. Cancel and close only hide it, while confirm hides it, logs
 * out through the SDK helper and then invokes OnLogout.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using System;
using TMPro;
using Cysharp.Threading.Tasks;

public class LogoutPanel : APanel
{
    [SerializeField] private Button btnConfirm;
    [SerializeField] private Button btnCancle;
    [SerializeField] private Button btnClose;
    
    public Action OnLogout;

    void Awake()
    {
        btnCancle.onClick.AddListener(Close);
        btnClose.onClick.AddListener(Close);
        btnConfirm.onClick.AddListener(ConfirmClick);
    }
    
    private void OnDestroy(){
        btnCancle.onClick.RemoveAllListeners();
        btnClose.onClick.RemoveAllListeners();
        btnConfirm.onClick.RemoveAllListeners();
        // Clearing OnLogout drops the reference to whatever handler was assigned.
        OnLogout = null;
    }

    private void ConfirmClick()
    {
        Close();
        SdkGuildHelper.Logout().Forget();
        OnLogout?.Invoke();
    }
}
