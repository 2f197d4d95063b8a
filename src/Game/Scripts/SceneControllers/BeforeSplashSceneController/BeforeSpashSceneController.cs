/*
 * Runs the first startup scene. It sets the frame rate and logging and resets two main-menu flags.
 * After service-time setup and a fixed delay, it initializes Firebase and its remote config, then
 * loads the resource-init scene.
 */
using Cysharp.Threading.Tasks;
using Game.Core;
using Game.Runtime;
using Helper.Singleton;
using ScriptableObjectArchitecture;
using UnityEngine;

public class BeforeSpashSceneController : MonoBehaviour
{
    [SerializeField]
    private BoolVariable useLock30Fps;

    [SerializeField]
    private float delayChangeScene = 3.5f;

    private void Awake()
    {
        Application.targetFrameRate = 60;
        // vSync must be off for targetFrameRate to take effect.
        QualitySettings.vSyncCount = 0;
        Debug.unityLogger.logEnabled = APIManager.Config.isActiveLog;
        MainMenuWindow.racingShowed = false;
        MainMenuWindow.survivalShowed = false;
    }

    private async void Start()
    {
        if (CombatSystem.GamePlay.BGMManager.Instance != null)
        {
            CombatSystem.GamePlay.BGMManager.Instance.StopPlayingBGMusic();
        }

        FactoryHelper.Setup();

        await ServiceTime.Init();

        await UniTask.WaitUntil(() => GameSceneManager.Instance);
        // Seconds to milliseconds: the default 3.5 waits 3500 ms.
        await UniTask.Delay((int)(delayChangeScene * 1000f));
        // Init Firebase
        await ThirdPartyServices.Firebase.FirebaseService.Init();

        // The next scene loads whether or not remote config succeeded; a failure is only logged.
        ThirdPartyServices.Firebase.FirebaseServiceRemoteConfig.Init(status =>
        {
            if (!status)
            {
                Debug.LogError("FirebaseServiceRemoteConfig Init Error");
            }

            GameSceneManager.Instance.LoadScene(new CombatSystem.Content.SceneLoadParameters()
            {
                SceneType = SceneNameType.InitResource,
                ShowLoadingScreen = true,
                AutoHideLoadingScreen = false,
            });
        });
    }
}
