/*
 * Keeps one persistent component that receives deep links, both the URL the app launched with and
 * any that arrive later. It passes each URL with the expected prefix to the static callback as a
 * dictionary of parameters.
 */
using Game.Runtime;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeepLinkInstance : MonoBehaviour
{
    public static DeepLinkInstance Instance { get; private set; }
    public static Action<Dictionary<string, string>> OnAirBridgeDeepLinkCallback;

    void Awake()
    {
        // The first instance claims the singleton and survives scene loads. Any later copy
        // destroys itself, so the handler is registered only once.
        if (Instance == null)
        {
            Instance = this;
            Application.deepLinkActivated += OnDeepLinkActivated;

            // Handles a link that launched the app, because deepLinkActivated covers only links
            // that arrive while the app is running.
            if (!string.IsNullOrEmpty(Application.absoluteURL))
            {
                OnDeepLinkActivated(Application.absoluteURL);
            }

            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnDeepLinkActivated(string url)
    {
        Debug.Log("DEEP LINK ACTIVATED: " + url);

        ProcessAirBridgeDeepLink(url);
    }

    private void ProcessAirBridgeDeepLink(string url)
    {
        // Other URLs are logged and then ignored.
        if (url.StartsWith("petopia://?airbridge"))
        {
            OnAirBridgeDeepLinkCallback?.Invoke(url.ToParams());
        }
    }

}
