/*
 * Links the current guest account to a MiraiID. When the embedded login panel reports a token, the
 * token is checked for an existing link. If it is unused, the guest on this device is linked to
 * it, OnLoginMiraiIDSuccess is raised and the panel closes.
 */
using System;
using Cysharp.Threading.Tasks;
using Lean.Gui;
using UnityEngine;
using UnityEngine.UI;

public class PanelLinkMiraiId : APanel
{
    [SerializeField] private Button buttonClose;
    [SerializeField] private LoginMiraiIDPanel panelLoginMiraiID;

    public Action OnLoginMiraiIDSuccess;

    private void Awake()
    {
        // Plain assignment replaces any handler already set on the login panel.
        panelLoginMiraiID.OnLoginSuccess = (token) => { ProcessCheckLinkMirai(token).Forget(); };
    }

    private void Start()
    {
        buttonClose.onClick.AddListener(this.Close);
    }

    private void OnDestroy()
    {
        buttonClose.onClick.RemoveListener(this.Close);
    }

    private async UniTask ProcessCheckLinkMirai(string token)
    {
        try
        {
            this.ShowApiLoadingScreen();
            var used = await APIGame.CheckLinkedMiraiID(token);
            if (used)
            {
                throw new Exception($"This MiraiID already linked to another account!");
            }

            var success = await APIGame.LinkGuestByMiraiID(token, PetopiaExtentions.DeviceID);

            // A false result without an exception hides the loading screen but leaves this panel
            // open.
            if (success)
            {
                OnLoginMiraiIDSuccess?.Invoke();
                this.Close();
            }

            this.HideApiLoadingScreen();
        }
        catch (Exception e)
        {
            await SdkGuildHelper.Logout();
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }
}
