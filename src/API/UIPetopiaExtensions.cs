using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BehaviorDesigner.Runtime.Tasks.Unity.UnityGameObject;
using BestHTTP;
using CombatSystem.Content;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using Game.UI;
using Helper.Singleton;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Every helper here posts an event on APIEventManager.Dispatcher instead of calling a window
/// directly. The extended `source` object is never read, so any object, including null, can be
/// passed.
/// </summary>
public static class UIPetopiaExtionsion
{
    /// <summary>
    /// Use when we need to open a WINDOW from other objects without involving the Service Locator.
    /// Prefer to call this method from the UI object itself or its extensions.
    /// </summary>
    /// <param name="windowType">Window type defined in the NameType.UI.cs file.</param>
    /// <param name="properties">The properties of the window</param>
    /// <param name="isEmptyProperties">If properties is null or empty, we will take the data from ROUTING</param>
    public static void ShowWindow(this object source, UINameType windowType, WindowProperties properties = null,
        bool isEmptyProperties = false)
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
            new OpenWindowEventData(windowType, properties, isEmptyProperties));
    }

    /// <summary>
    /// Use when we need to open a POPUP from other objects without involving the Service Locator.
    /// Prefer to call this method from the UI object itself or its extensions.
    /// </summary>
    /// <param name="windowType">Window type defined in the NameType.UI.cs file.</param>
    /// <param name="properties">The properties of the window</param>
    /// <param name="isEmptyProperties">If properties is null or empty, we will take the data from ROUTING</param>
    public static void ShowPopup(this object source, UINameType windowType, WindowProperties properties = null,
        bool isEmptyProperties = false)
    {
        // This differs from ShowWindow only by the trailing `true` passed to OpenWindowEventData.
        // Both post the same OpenWindow event.
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
            new OpenWindowEventData(windowType, properties, isEmptyProperties, true));
    }

    /// <summary>
    /// Use for debug on mobile builds
    /// </summary>
    /// <param name="message"></param>
    public static void ShowToast(this object source, string message)
    {
        ToastProperties toastProperties = new ToastProperties(message);
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.Toast,toastProperties));
    }

    /// <summary>
    /// Use when we need to open a CONTROLLER POPUP from other objects without involving the Service Locator.
    /// </summary>
    /// <param name="message">Message of popup</param>
    /// <param name="title">Title of popup. Default is "Announce"</param>
    /// <param name="confirmCallback">Callback of button confirm</param>
    /// <param name="isShowConfirm">Is show confirm button. Defatult is true</param>
    /// <param name="isShowCancel">Is show cancel button. Defatult is false</param>
    /// <param name="cancelCallback">Callback of button cancel</param>
    /// <param name="textConfirm">Text of button confirm</param>
    /// <param name="textCancel">Text of button cancel</param>
    public static void ShowConfirm(this object source, String message, string title = "",
        Action confirmCallback = null,
        bool isShowConfirm = true, bool isShowCancel = false, Action cancelCallback = null,
        string textConfirm = "Ok", string textCancel = "Cancel", bool isCloseable = true)
    {
        // `title` must not be null, because `Equals` is called on it. An empty title becomes
        // "Announce".
        title = title.Equals("") ? "Announce" : title;
        // A null or empty message becomes "". Every "%20" becomes a space, so "Try%20again" is
        // shown as "Try again".
        message = String.IsNullOrEmpty(message) ? "" : message.Replace("%20", " ");
        // The argument order of ControllerPopup.ShowConfirm differs from this method's order.
        // `textConfirm` comes before `confirmCallback`, and `textCancel` comes before
        // `cancelCallback`.
        ControllerPopup.ShowConfirm(message, title, textConfirm, confirmCallback, isShowConfirm, textCancel,
            cancelCallback, isShowCancel, isCloseable);
    }

    /// <summary>
    /// Use when we need to open ITEM DETAIL POPUP from other objects without involving the Service Locator.
    /// </summary>
    /// <param name="itemId">ID của item</param>
    /// <param name="itemRarity">Độ hiếm nếu là PetGene </param>
    /// <param name="parent">TransformParent của Item</param>
    public static void ShowItemDetail(this object source, String itemId, RectTransform parent, int itemRarity = 0, TypeAppearItemDetail typeAppear = TypeAppearItemDetail.Right)
    {
        ItemDetailPopupProperties properties = new ItemDetailPopupProperties()
        {
            itemID = itemId,
            parent = parent,
            itemRarity = itemRarity,
            typeAppear = typeAppear
        };
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
            new OpenWindowEventData(UINameType.ItemDetailPopup, properties));
    }

    /// <summary>
    /// Use when we need to open APILOADINGSCREEN from other objects without involving the Service Locator.
    /// </summary>
    /// <param name="showLoadingText">Có hiện text dang tải dữ liệu (default)</param>
    /// <param name="text">Nội dung text hiển thị (default là '' )</param>
    /// <param name="showImage">Có hiện hình dang tải dữ liệu</param>
    public static void ShowApiLoadingScreen(this object source, bool showLoadingText = true, string text = "",
        bool showImage = false, bool isShowWithButtonCancel = false, CancellationTokenSource cts = null)
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.ApiLoadingScreen,
            new LoadingScreenProperties(showLoadingText, text, showImage, isShowWithButtonCancel, cts)));
    }

    /// <summary>
    /// Use when we need to open Feedback Window from other objects without involving the Service Locator.
    /// </summary>
    public static void ShowUserFeedback(this object source, string tile, string content, Action<string, string, string> sendCallback = null, Action closeCallback = null)
    {
        UserFeedbackPopupProperties properties = new UserFeedbackPopupProperties()
        {
            title = tile,
            content = content,
            onClose = closeCallback,
            onSendFeedbackCallback = sendCallback
        };
        var eventData = new OpenWindowEventData(UINameType.UserFeedbackPopup, properties);
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, eventData);
    }

    /// <summary>
    /// This is the same as ShowApiLoadingScreen with the loading text on, empty text, no image and
    /// the cancel button shown.
    /// </summary>
    public static void ShowApiLoadingScreenWithCancel(this object source, CancellationTokenSource cts = null)
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
            new OpenWindowEventData(UINameType.ApiLoadingScreen,
                new LoadingScreenProperties(true, "", false, true, cts)));
    }

    public static void HideApiLoadingScreen(this object source)
    {
        // This closes the loading screen opened by either ShowApiLoadingScreen variant.
        APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.ApiLoadingScreen));
    }

    /// <summary>
    /// Use when we need to show exception's message from other objects without involving the Service Locator.
    /// </summary>
    public static void ShowException(this object source, Exception ex, Action confirmCallback = null,
        bool isShowCancel = false, string customMessage = "", string title = "Notice")
    {
        var e = ex;
        // Every exception is logged first, including cancellations that later show no dialog.
        Logger.LogException(e);

        var message = "";
        // Only AsyncHTTPException gets status-code handling. Every other exception goes to the
        // else branch.
        var exception = e as AsyncHTTPException;
        if (exception != null)
        {
            Action confirmAction;
            switch (exception.StatusCode)
            {
                // Status 0 shows a fixed connection message and returns early. `customMessage` and
                // the caller's `title` are ignored here.
                case 0: //FAILED
                    ShowConfirm(e,
                        "Internet connection lost. Please check the connection and try again.",
                        confirmCallback: confirmCallback,
                        isShowConfirm: true, isShowCancel: isShowCancel, title: "Notice");
                    return;
                case 401: //UnAuthorized
                    // The caller's `confirmCallback` is replaced here. Confirming always runs
                    // GoToInitSource.
                    ShowConfirm(e, "This account was logged in on another device!", "Notice",
                        () => { GoToInitSource(); });
                    return;
                case 403:
                {
                    // On the InitResource scene, confirming does nothing. On any other scene it
                    // returns to InitResource through GoToInitSource.
                    confirmAction = GameSceneManager.Instance.CurrentActiveScene == SceneNameType.InitResource
                        ? () => { return; }
                        : () => { GoToInitSource(); };

                    // The cancel button, labelled "Ban Appeal", runs the same scene action as
                    // confirm and then opens the appeal form.
                    Action cancelCallback = () =>
                    {
                        confirmAction();
                        SdkGuildHelper.OpenUrl(
                            "https://appeal.example/forms/ban-appeal");
                    };

                    string bannedTitle;
                    string content;
                    bannedTitle = "Account Banned";
                    content =
                        "This account has been permanently banned for using prohibited third-party software or exploitative behaviors that cause severe damage to our community and the game's competitive integrity. This action will not be reversed.";

                    ShowConfirm(e, content, confirmCallback: confirmAction,
                        isShowConfirm: true, isShowCancel: true, title: bannedTitle,
                        cancelCallback: cancelCallback, textConfirm: "Ok", textCancel: "Ban Appeal", isCloseable: true);
                    return;
                }
                default:
                {
                    RestfulDataWrapper<object> serverResponse = null;
                    try
                    {
                        // A body that is not JSON is swallowed by the empty catch.
                        // `serverResponse` then stays null and the status-code message below is
                        // used.
                        serverResponse = JsonConvert.DeserializeObject<RestfulDataWrapper<object>>(exception.Content);
                    }
                    catch (JsonException)
                    {
                    }

                    if (serverResponse != null)
                    {
                        message = string.IsNullOrEmpty(customMessage)
                            ? serverResponse.message
                            : customMessage;
                    }
                    else
                    {
                        // This is the fallback when no server body could be read. A 404 shows as
                        // "(404) " followed by the exception message.
                        message = $"({exception.StatusCode}) {exception.Message}";
                    }

                    // The break leads to the shared dialog below, which uses the caller's callback
                    // and title.
                    break;
                }
            }
        }
        else
        {
            // A cancelled task shows nothing; it was only logged. Other OperationCanceledException
            // types still fall through to the generic message.
            if (e is TaskCanceledException)
            {
                return;
            }

            // SDKGuildHelperException text is shown as is, without the "An error has occurred!"
            // wrapping.
            if (e is SDKGuildHelperException)
                message = e.Message;
            else
            {
                message = "An error has occurred!\n" + e.Message + "\nPlease try again.";
            }
        }

        // A non-empty `customMessage` replaces any computed message on every path that reaches
        // this call.
        ShowConfirm(e, string.IsNullOrEmpty(customMessage) ? message : customMessage,
            confirmCallback: confirmCallback,
            isShowConfirm: true, isShowCancel: isShowCancel, title: title);
    }

    // Shows the exception's message; a cancelled call shows nothing when isIgnoreCancelException is set.
    public static void ShowException(this Exception e, Action confirmCallback = null, bool isIgnoreCancelException = false)
    {
        // OperationCanceledException also covers TaskCanceledException. With the flag off, a
        // TaskCanceledException is still silenced by the check in the overload below.
        if (isIgnoreCancelException && e is OperationCanceledException) return;
        // The exception is passed as both the extended source and the exception. `isShowCancel`
        // and `title` take their defaults.
        ShowException(e, e, confirmCallback);
    }

    /// <summary>
    /// This clears the in-memory tokens and selected hero, then the persisted tokens. It signs out
    /// of the SDK and reloads InitResource.
    /// </summary>
    private static void GoToInitSource()
    {
        APIManager.Data.tokenData.access_token = "";
        APIManager.Data.tokenData.refresh_token = "";
        APIManager.Data.VmListHero.ClearSelectedHero();
        APIManager.ClearLogout();

        // The saved copy is cleared and written back so the tokens do not remain in stored login
        // data.
        var data = LoginSavedDataHerlper.GetSavedData();
        data.accessToken = "";
        data.refreshToken = "";

        LoginSavedDataHerlper.SavedData(data);
        // Logout is not awaited, so the scene load below starts without waiting for it.
        SdkGuildHelper.Logout().Forget();

        // AutoHideLoadingScreen is false, so the loading screen stays up after the scene loads.
        Singleton<GameSceneManager>.Instance.LoadScene(new SceneLoadParameters()
        {
            SceneType = SceneNameType.InitResource,

            ShowLoadingScreen = true,
            AutoHideLoadingScreen = false,
        });
    }

    /// <summary>
    /// This pulls the JSON between the first '{' and the last '}' of the message. "Err
    /// {\"errorCode\":12}" becomes "[12] " plus the AuthenErrorCode text.
    /// </summary>
    public static void ShowExceptionLogin(this object source, Exception e)
    {
        var message = string.IsNullOrEmpty(e.Message) ? e.ToString() : e.Message;
        try
        {
            var firstIndex = message.IndexOf('{');
            var lastIndex = message.LastIndexOf('}') + 1;
            // When there are no braces, Substring throws and the raw message is kept. Once
            // Substring succeeds, a later failure leaves the braced substring as the shown text.
            message = message.Substring(firstIndex, lastIndex - firstIndex);
            var response = JObject.Parse(message);
            var errorCode1 = response["errorCode"];
            var errorCode2 = response["codeError"];
            // "errorCode" wins when present and non-empty; otherwise "codeError" is used. When
            // both are missing, the cast of null throws and is swallowed.
            int errorCode = errorCode1 == null || string.IsNullOrEmpty(errorCode1.ToString()) ? (int)errorCode2 : (int)errorCode1;
            message = $"[{errorCode}] {AuthenErrorCode.GetAuthenErrorMessage(errorCode)}";
        }
        catch (Exception ex)
        {
        }

        ShowConfirm(null, message, "Notice", null,
            true, false, null, "Ok", "Cancel", true);
    }
}
