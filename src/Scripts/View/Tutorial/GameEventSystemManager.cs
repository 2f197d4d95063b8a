using Helper.Singleton;
using UnityEngine;
using UnityEngine.EventSystems;

/// Holds the game's one EventSystem across scenes; the tutorial disables it to block input while a hint appears.
[RequireComponent(typeof(EventSystem))]
public class GameEventSystemManager : Singleton<GameEventSystemManager>
{
    protected override void Awake()
    {
        base.Awake();
        if (Instance == this) DontDestroyOnLoad(gameObject);
    }
}
