/*
 * Persistent UI manager that turns dispatcher events into window and panel operations. The first
 * instance becomes Instance and survives scene loads, while later ones destroy their own objects.
 * Open and close requests are routed by window type, and each of the three loading screens is
 * guarded by its own flag so repeated show or hide calls do nothing. Scene-load events show the
 * scene loading screen and may auto-hide it. Item details are fetched before their popup opens.
 */
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using UnityEngine;

public class OverlayUI : BaseUIManager
{
    /// <summary>
    /// Each flag records whether its loading screen is open and is changed only in the matching
    /// Show and Hide helpers.
    /// </summary>
    private bool isLoadingScreenShow;
    private bool isSceneLoadingScreenShow;
    private bool isApiLoadingScreenShow;
    public static OverlayUI Instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            // Extra instances remove themselves so that one manager persists across scenes.
            Destroy(this.gameObject);
        }

        APIEventManager.Dispatcher.RegisterListener(EventID.OpenWindow, OnOpenWindow);
        APIEventManager.Dispatcher.RegisterListener(EventID.CloseWindow, OnCloseWindow);
        APIEventManager.Dispatcher.RegisterListener(EventID.ShowPanel, OnShowPanel);
        APIEventManager.Dispatcher.RegisterListener(EventID.HidePanel, OnHidePanel);
        APIEventManager.Dispatcher.RegisterListener(EventID.SceneStartLoading, OnSceneStartLoading);
        APIEventManager.Dispatcher.RegisterListener(EventID.SceneBeingLoading, OnSceneLoading);
        APIEventManager.Dispatcher.RegisterListener(EventID.SceneFinishLoading, OnSceneFinishLoading);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        APIEventManager.Dispatcher.RemoveListener(EventID.OpenWindow, OnOpenWindow);
        APIEventManager.Dispatcher.RemoveListener(EventID.CloseWindow, OnCloseWindow);
        APIEventManager.Dispatcher.RemoveListener(EventID.ShowPanel, OnShowPanel);
        APIEventManager.Dispatcher.RemoveListener(EventID.HidePanel, OnHidePanel);
        APIEventManager.Dispatcher.RemoveListener(EventID.SceneStartLoading, OnSceneStartLoading);
        APIEventManager.Dispatcher.RemoveListener(EventID.SceneBeingLoading, OnSceneLoading);
        APIEventManager.Dispatcher.RemoveListener(EventID.SceneFinishLoading, OnSceneFinishLoading);
    }

    private void OnOpenWindow(object e)
    {
        // The payload must be OpenWindowEventData. Types without a case are passed to OpenWindow
        // using their enum name as the window id.
        var eventData = (OpenWindowEventData)e;
        switch (eventData.windowType)
        {
            case UINameType.LoadingScreen:
                // The `as` cast yields null for properties of another type instead of throwing.
                ShowLoadingScreen(eventData.properties as LoadingScreenProperties);
                break;
            case UINameType.ApiLoadingScreen:
                ShowApiLoadingScreen(eventData.properties as LoadingScreenProperties);
                break;
            case UINameType.RewardCollectedPopup:
                OpenRewardCollectedPopup(eventData.properties);
                break;
            case UINameType.BoxOpenPanel:
                BoxOpenPanel(eventData.properties);
                break;
            case UINameType.ItemDetailPopup:
                // This is a hard cast, unlike the cases above, so properties of the wrong type
                // throw here.
                ShowItemDetail((ItemDetailPopupProperties)eventData.properties);
                break;
            // The scene loading screen opens only through scene-load events, so direct open
            // requests for it are dropped.
            case UINameType.SceneLoadingScreen:
                break;
            default:
                OpenWindow(eventData.windowType.ToString(), eventData.properties);
                break;
        }
    }

    private void OnCloseWindow(object obj)
    {
        // Only the three loading screens can be closed through this event; other types are
        // ignored.
        var eventData = (CloseWindowEventData)obj;
        switch (eventData.windowType)
        {
            case UINameType.LoadingScreen:
                HideLoadingScreen();
                break;
            case UINameType.SceneLoadingScreen:
                HideSceneLoadingScreen();
                break;
            case UINameType.ApiLoadingScreen:
                HideApiLoadingScreen();
                break;
        }
    }

    private void OnShowPanel(object obj)
    {
        var eventData = (ShowPanelEventData)obj;
        switch (eventData.panelType)
        {
            case UINameType.LoadingProcessPanel:
                ShowLoadingProcessPanel();
                break;
        }
    }

    private void OnHidePanel(object obj)
    {
        var eventData = (HidePanelEventData)obj;
        switch (eventData.panelType)
        {
            case UINameType.LoadingProcessPanel:
                HideLoadingProcessPanel();
                break;
        }
    }

    private void ShowLoadingProcessPanel()
    {
        ShowPanel(UINameType.LoadingProcessPanel.ToString());
    }

    private void HideLoadingProcessPanel()
    {
        HidePanel(UINameType.LoadingProcessPanel.ToString());
    }

    private void OnSceneStartLoading(object e)
    {
        // The payload must implement ISceneLoadParameters. The screen opens only when the
        // parameters ask for it.
        var parameters = (CombatSystem.Core.ISceneLoadParameters)e;
        if (parameters.ShowLoadingScreen)
        {
            ShowSceneLoadingScreen();
        }
    }

    private void OnSceneLoading(object e)
    {
    }

    private void OnSceneFinishLoading(object e)
    {
        var parameters = (CombatSystem.Core.ISceneLoadParameters)e;
        if (parameters.ShowLoadingScreen)
        {
            // When AutoHideLoadingScreen is false, the screen stays up until a CloseWindow event
            // for SceneLoadingScreen arrives.
            if (parameters.AutoHideLoadingScreen)
            {
                HideSceneLoadingScreen();
            }
        }
    }

    private void ShowSceneLoadingScreen()
    {
        if (isSceneLoadingScreenShow)
        {
            return;
        }

        isSceneLoadingScreenShow = true;
        OpenWindow(UINameType.SceneLoadingScreen.ToString());
    }

    private void HideSceneLoadingScreen()
    {
        if (!isSceneLoadingScreenShow)
        {
            return;
        }

        isSceneLoadingScreenShow = false;
        CloseWindow(UINameType.SceneLoadingScreen.ToString());
    }


    /// <summary>
    /// A request made while the screen is already open is dropped, along with its properties.
    /// </summary>
    private void ShowLoadingScreen(LoadingScreenProperties property)
    {
        if (isLoadingScreenShow)
        {
            return;
        }

        isLoadingScreenShow = true;
        OpenWindow(UINameType.LoadingScreen.ToString(), property);
    }

    private void HideLoadingScreen()
    {
        if (!isLoadingScreenShow)
        {
            return;
        }

        CloseWindow(UINameType.LoadingScreen.ToString());
        isLoadingScreenShow = false;
    }

    private void ShowApiLoadingScreen(LoadingScreenProperties properties)
    {
        if (isApiLoadingScreenShow)
        {
            return;
        }

        isApiLoadingScreenShow = true;
        OpenWindow(UINameType.ApiLoadingScreen.ToString(), properties);
    }

    private void HideApiLoadingScreen()
    {
        if (!isApiLoadingScreenShow)
        {
            return;
        }

        CloseWindow(UINameType.ApiLoadingScreen.ToString());
        isApiLoadingScreenShow = false;
    }

    private void OpenRewardCollectedPopup(deVoid.UIFramework.WindowProperties properties)
    {
        OpenWindow(UINameType.RewardCollectedPopup.ToString(), properties);
    }

    private void BoxOpenPanel(deVoid.UIFramework.WindowProperties properties)
    {
        OpenWindow(UINameType.BoxOpenPanel.ToString(), properties);
    }

    private async void ShowItemDetail(ItemDetailPopupProperties properties)
    {
        // Because this runs as async void, the window opens only after the fetch completes, and
        // fetch exceptions do not reach the event sender. A null result shows a 1.5s toast
        // instead.
        var data = await APIGame.GetItemDetailData(properties.itemID);
        if (data == null)
        {
            ToastNew.Show("Can not see info of this item", 1.5f);
            return;
        }
        // The fetched data is stored on the caller's properties object, which the popup then reads
        // in OnPropertiesSet.
        properties.data = data;
        OpenWindow(UINameType.ItemDetailPopup.ToString(), properties);
    }
}
