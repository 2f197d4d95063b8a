/*
 * Drives the resource-loading scene from update checks to the login window. Start shows a progress
 * panel and stops early for maintenance or a required update. It then sets the environment from
 * remote config and initializes the SDKs. Next it waits for content, music, purchases and saved
 * data while raising progress to 100. Any failure lands in Start's catch, which shows a dialog
 * whose confirm button reruns Start, up to a retry limit. Login can also be opened later through
 * an OpenWindow event.
 */
using System;
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using EasyUI.PickerWheelUI;
using Mirai;
using ThirdPartyServices.Firebase;
using UnityEngine;
using VInspector;

public class LoadingResourceSceneController : MonoBehaviour
{
    [SerializeField] private LoadingUIManager loadingUIManager;
    [SerializeField] private SceneNameType nextSceneShouldLoad;

    [SerializeField] private UserDataLoadManager userDataLoadManager;
    [SerializeField] private AddressableInitializer addressableInitializer;

    /// <summary>
    /// retryCount counts confirm presses on the error dialog; nothing here resets it, so the limit
    /// covers the whole scene.
    /// </summary>
    int retryCount = 0;
    int maxRetryCount = 3;

    private void Awake()
    {
        RegisterListener();
    }

    private void OnDestroy()
    {
        RemoveListener();
    }

    private async void Start()
    {
        try
        {
            APIEventManager.Dispatcher.PostEvent(EventID.ShowPanel, new ShowPanelEventData(UINameType.LoadingProcessPanel));
            APIEventManager.Dispatcher.PostEvent(EventID.LoadingProcessPanelSetNote, "Checking for updates...");

            // Returning here leaves the loading panel up; the maintenance check is skipped when
            // the config says to ignore it.
            if (!APIManager.Config.ignoreMaintain && DevelopObjectManager.CheckForMaintainMode())
            {
                return;
            }

            InitializeEnv();

            // An available update also stops the sequence here.
            if (DevelopObjectManager.CheckForUpdate())
            {
                return;
            }

            await MiraiSDK.InitAsync();

            await AirBridgeInstance.Instance.Init();
            // Init is awaited and then Initialized is polled as well, before any dependency
            // loading.
            await UniTask.WaitUntil(() => AirBridgeInstance.Instance.Initialized);

            await WaitForDependenciesLoaded();

            APIEventManager.Dispatcher.PostEvent(EventID.HidePanel, new HidePanelEventData(UINameType.LoadingProcessPanel));

            OpenLoginWindow();
        }
        catch (Exception e)
        {
            Debug.LogError("START LOADING RESOURCE SCENE EXEPTION: " + e.Message);

            // With maxRetryCount 3, failures while retryCount is 0, 1 or 2 offer Retry; at 3 the
            // button reads Quit.
            string text = "";
            string rightButtonName = "";
            if (retryCount < maxRetryCount)
            {
                text = "There is an unexpected error occurred!\nPlease try again";
                rightButtonName = "Retry";
            }
            else
            {
                text = "Something wrong happened\nYou should restart app";
                rightButtonName = "Quit";
            }

            this.ShowConfirm(text, "Error",
            () =>
            {
                // At the limit, confirm calls Application.Quit; every press then increments the
                // counter and reruns Start from the top.
                if (retryCount == maxRetryCount)
                {
                    Application.Quit();
                }
                retryCount++;
                Start();
            }, textConfirm: rightButtonName, textCancel: "Cancel");
        }
    }

    /// <summary>
    /// forceDev wins outright; otherwise the platform's alpha_test list must contain the exact
    /// Application.version string, e.g. "1.2.0", to pick AlphaTest, else Production.
    /// </summary>
    private void InitializeEnv()
    {
        if (APIManager.Config.forceDev)
        {
            APIManager.Config.Environment = VersionEnvironment.Env.Dev;
            return;
        }

        try
        {
            RemoteConfigEnvironmentModel environmentModel = FirebaseServiceRemoteConfig.Get<RemoteConfigEnvironmentModel>(RemoteConfigType.Environment);
            var envData = environmentModel.GetPlatform();

            VersionEnvironment.Env configEnv = VersionEnvironment.Env.Production;

            if (envData.alpha_test.Contains(Application.version))
            {
                configEnv = VersionEnvironment.Env.AlphaTest;
            }

            VersionEnvironment.Environment = configEnv;
            APIManager.Config.Environment = VersionEnvironment.Environment;
        }
        catch (Exception e)
        {
            Debug.LogError("INITIALIZE ENV FAILED" + e.Message);
            // Rethrown so Start's catch shows the error dialog.
            throw new Exception("INITIALIZE ENV FAILED" + e.Message);
        }
    }

    private async Task WaitForDependenciesLoaded()
    {
        try
        {
            // Progress goes to 0, then 75 after purchases initialize, then 100 after saved data
            // loads.
            PanelM.ClearAll();
            APIEventManager.Dispatcher.PostEvent(EventID.LoadingProcessPanelSetNote, "Initializing");
            APIEventManager.Dispatcher.PostEvent(EventID.LoadingProcessPanelUpdateValue, 0f);

            await SdkGuildHelper.Initialize();

            await UniTask.WaitUntil(() => ContentManager.Instance != null && ContentManager.Instance.Initialized);

            await UniTask.WaitUntil(() => BGMManager.Instance != null);

            await UniTask.WaitUntil(() => InAppPurchaseInstance.Instance != null);

            await InitializeIAP();

            APIEventManager.Dispatcher.PostEvent(EventID.LoadingProcessPanelUpdateValue, 75f);

            await userDataLoadManager.LoadSavedData();

            APIEventManager.Dispatcher.PostEvent(EventID.LoadingProcessPanelUpdateValue, 100f);

            await UniTask.Delay(300);

            // first_open is posted on every successful pass through this method.
            APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData("first_open"));

            APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.SceneLoadingScreen));
        }
        catch (System.Exception e)
        {
            Debug.LogError("THROW ERROR at: WaitForDependenciesLoaded");
            // Any failure is replaced by a fixed-message exception, which Start's catch then
            // reports.
            throw new Exception("THROW ERROR at: WaitForDependenciesLoaded");
        }

    }


    private async Task InitializeIAP()
    {
        try
        {

            // Product config comes from remote config; a failed Get or Initialize comes out as a
            // fixed-message exception.
            var iapConfig = FirebaseServiceRemoteConfig.Get<RemoteConfigIapModel>(RemoteConfigType.InAppPurchaseProduct);

            if (InAppPurchaseInstance.Instance == null)
                await UniTask.WaitUntil(() => InAppPurchaseInstance.Instance != null);

            await InAppPurchaseInstance.Instance.Initialize(iapConfig.GetPlatform());

        }
        catch (System.Exception e)
        {
            throw new Exception("THROW ERROR: InitializeIAP");
        }
    }

    private void RegisterListener()
    {
        APIEventManager.Dispatcher.RegisterListener(EventID.OpenWindow, OnOpenWindow);
    }

    private void RemoveListener()
    {
        APIEventManager.Dispatcher.RemoveListener(EventID.OpenWindow, OnOpenWindow);
    }

    private void OnOpenWindow(object obj)
    {
        OpenWindowEventData parameters = (OpenWindowEventData)obj;
        OpenWindow(parameters);
    }

    private void OpenWindow(OpenWindowEventData parameters)
    {

        // Only LoginWindow is handled here; other window types are just logged.
        if (parameters.windowType == UINameType.LoginWindow)
        {
            OpenLoginWindow();
            return;
        }
        Debug.Log($"no handle for window: {parameters.windowType}");
    }

    private void OpenLoginWindow()
    {
        loadingUIManager.OpenWindow(UINameType.LoginWindow.ToString());
    }
}
