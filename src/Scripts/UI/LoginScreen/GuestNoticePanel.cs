/*
 * Confirms guest login. Accept shows the API loading screen, logs in with the device ID, copies
 * the returned access and refresh tokens into the saved login record, hides the loading screen and
 * raises OnLoginSuccess. On any exception the loading screen is hidden, the error is shown and no
 * tokens are saved.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class GuestNoticePanel : APanel
{
    [SerializeField] private Button btnClose;
    [SerializeField] private Button btnAccept;
    public System.Action OnLoginSuccess;

    private void Awake()
    {
        btnClose.onClick.AddListener(Close);
        btnAccept.onClick.AddListener(AcceptClick);
    }

    private void OnDestroy()
    {
        btnClose.onClick.RemoveAllListeners();
        btnAccept.onClick.RemoveAllListeners();
        OnLoginSuccess = null;
    }

    private async UniTaskVoid ProcessLoginAsGuest()
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            // The record is read before the request but written only after the login call returns
            // without error.
            LoginSavedData savedData = LoginSavedDataHerlper.GetSavedData();
            var result = await APIGame.LoginAsGuest(PetopiaExtentions.DeviceID);
            // The panel closes as soon as the login call returns, before the tokens are stored.
            Close();
            savedData.accessToken = result.access_token;
            savedData.refreshToken = result.refresh_token;
            LoginSavedDataHerlper.SavedData(savedData);
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            OnLoginSuccess?.Invoke();
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this, e, null, false);
        }
    }

    private void AcceptClick()
    {
        // The click handler does not wait for the login; errors are caught inside
        // ProcessLoginAsGuest.
        ProcessLoginAsGuest().Forget();
    }
}
