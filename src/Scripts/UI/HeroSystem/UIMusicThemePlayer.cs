/*
 * In Awake it subscribes to the InTransitionFinished event of a screen controller on the same
 * object, and after each finished in-transition asks the BGM manager to play the configured music
 * id; it unsubscribes on destroy.
 */
using CombatSystem.GamePlay;
using deVoid.UIFramework;
using UnityEngine;

/// Switches the background music when the screen it sits on has finished opening.
public class UIMusicThemePlayer : MonoBehaviour
{
    [SerializeField] protected int playMusicConfigID;

    private IUIScreenController screen;

    protected virtual void Awake()
    {
        screen = GetComponent<IUIScreenController>();
        if (screen != null) screen.InTransitionFinished += OnTransitionFinished;
    }

    protected virtual void OnDestroy()
    {
        if (screen != null) screen.InTransitionFinished -= OnTransitionFinished;
    }

    protected virtual void OnTransitionFinished(IUIScreenController obj)
    {
        if (BGMManager.Instance != null) BGMManager.Instance.PlayBGMusic(playMusicConfigID);
    }
}
