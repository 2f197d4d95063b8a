/*
 * Scene loading window that shows the themed background when opened. While it is alive, it
 * forwards each scene-progress event's percent to the loading process panel through the
 * dispatcher.
 */
using deVoid.UIFramework;
using UnityEngine;
using UnityEngine.UI;

public class SceneLoadingScreen : AWindowController
{
    [SerializeField] private Image imageBackground;

    protected override void Awake()
    {
        base.Awake();
        APIEventManager.Dispatcher.RegisterListener(EventID.SceneBeingLoading, OnSceneBeingLoad);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        APIEventManager.Dispatcher.RemoveListener(EventID.SceneBeingLoading, OnSceneBeingLoad);
    }

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        var config = SingletonScriptableObject<AppThemeConfig>.GetInstance();
        this.imageBackground.sprite = config.loadingBackground;
    }

    private void OnSceneBeingLoad(object e)
    {
        var parameters = (CombatSystem.Core.ISceneLoadParameters)e;
        // The percent is forwarded unchanged, so it must box as a float on a 0–100 scale for the
        // panel to unbox and show it.
        APIEventManager.Dispatcher.PostEvent(EventID.LoadingProcessPanelUpdateValue, parameters.Percent);
    }
}
