using System;
using deVoid.UIFramework;
using UnityEngine;

/// Which window the main menu opens when it loads; a finished match can ask for another one (used once).
[CreateAssetMenu(fileName = "MainMenuSceneData", menuName = "ScriptableContent/MainMenuSceneData")]
public class MainMenuSceneData : SingletonScriptableObject<MainMenuSceneData>
{
    [SerializeField] private UINameType defaultStartedWindow = UINameType.MainMenuWindow;

    /// <summary>
    /// Set only at runtime and never serialized, so an override does not persist into the asset
    /// between play sessions.
    /// </summary>
    [NonSerialized] public bool useOverrideStartedWindow;
    [NonSerialized] public UINameType overrideStartedWindowType;
    [NonSerialized] public WindowProperties overrideStartedWindowProperties;

    public UINameType DefaultStartedWindow => defaultStartedWindow;
}
