/*
 * Tracks opened panels in an active list and a disabled list, so a panel type is reused under the
 * same parent instead of duplicated. Open searches the active list, then the disabled one, and
 * only then falls back to Create. Containers are looked up once per component type and cached.
 * ClearAll destroys every listed panel and empties both lists.
 */
using System.Collections.Generic;
using UnityEngine;

/// A parent the panel manager opens panels under; kept across scenes.
public class PanelContainer : MonoBehaviour
{
}

/// The top-most panel container, for overlays that must cover everything (the API waiting screen).
public class TopContainer : PanelContainer
{
}

/// Opens BasePanels by type: reuses an open or turned-off one, else takes the one placed under the container,
/// else instantiates the prefab Resources/UI/Panels/<Type>, else builds a new one.
public static class PanelM
{
    private const string PrefabFolder = "UI/Panels/";
    /// <summary>
    /// One cached container per component type; an entry whose object was destroyed compares equal
    /// to null and is looked up again.
    /// </summary>
    private static readonly Dictionary<System.Type, Component> containers = new Dictionary<System.Type, Component>();

    public static List<BasePanel> ActivePanelPool { get; } = new List<BasePanel>();
    public static List<BasePanel> DisablePool { get; } = new List<BasePanel>();

    public static T Open<T>() where T : BasePanel
    {
        return Open<T>(GetContainerOrCreate<PanelContainer>());
    }

    public static T Open<T>(Component container) where T : BasePanel
    {
        var parent = container != null ? container.transform : GetContainerOrCreate<PanelContainer>().transform;
        // Only panels under the chosen parent are searched, so the same type can be open once
        // under each container, for example a sheet container and the global one.
        var panel = Find<T>(ActivePanelPool, parent) ?? Find<T>(DisablePool, parent) ?? Create<T>(parent);
        // Removing the panel from both lists before adding it keeps it listed once, at the end of
        // the active list, whichever list it came from.
        DisablePool.Remove(panel);
        ActivePanelPool.Remove(panel);
        ActivePanelPool.Add(panel);
        panel.transform.SetAsLastSibling();
        panel.TurnOn();
        return panel;
    }

    public static T GetPanel<T>() where T : BasePanel
    {
        return Find<T>(ActivePanelPool, null);
    }

    public static T GetContainerOrCreate<T>() where T : Component
    {
        if (containers.TryGetValue(typeof(T), out var cached) && cached != null) return (T)cached;
        var container = Object.FindObjectOfType<T>();
        if (container == null)
        {
            container = new GameObject(typeof(T).Name).AddComponent<T>();
            Object.DontDestroyOnLoad(container.gameObject);
        }
        containers[typeof(T)] = container;
        return container;
    }

    public static void ClearAll()
    {
        foreach (var panel in new List<BasePanel>(ActivePanelPool))
            if (panel != null) Object.Destroy(panel.gameObject);
        foreach (var panel in new List<BasePanel>(DisablePool))
            if (panel != null) Object.Destroy(panel.gameObject);
        ActivePanelPool.Clear();
        DisablePool.Clear();
    }

    private static T Find<T>(List<BasePanel> pool, Transform under) where T : BasePanel
    {
        // Destroyed panels compare equal to null in Unity, so they are dropped from the pool
        // before the search.
        pool.RemoveAll(p => p == null);
        return pool.Find(p => p is T && (under == null || p.transform.IsChildOf(under))) as T;
    }

    private static T Create<T>(Transform parent) where T : BasePanel
    {
        // The key joins the parent and type names; for example, a type named ShopPanel under the
        // PanelContainer gives PanelContainer/ShopPanel.
        var key = parent.name + "/" + typeof(T).Name;
        // Inactive children are included, so a panel placed in the scene but turned off is adopted
        // before any prefab is loaded.
        var panel = parent.GetComponentInChildren<T>(true);
        if (panel == null)
        {
            var prefab = Resources.Load<T>(PrefabFolder + typeof(T).Name);
            if (prefab != null)
            {
                panel = Object.Instantiate(prefab, parent);
            }
            else
            {
                var go = new GameObject(typeof(T).Name);
                go.transform.SetParent(parent, false);
                panel = go.AddComponent<T>();
            }
        }
        panel.Key = key;
        return panel;
    }
}
