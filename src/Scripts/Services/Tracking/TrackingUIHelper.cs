using System;
using deVoid.UIFramework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for tracker component.
/// It provided the default value that will be common for each type of tracker.
/// Specifically, eventType, nextUINameType is base attribute so that we can set static for any of tracker component at the editor.
/// </summary>
public abstract class AUITracker : MonoBehaviour
{
    [SerializeField] protected string eventType;

    [SerializeField] protected string eventName;
    [SerializeField] protected string extraJson;

    public abstract void TriggerTrackingEvent();

    protected string GenerateEventId()
    {
        return $"event-id";
    }

    protected long GetCurrentTime()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

/// <summary>
/// Class to generate event of button click event.
/// This is a chilld of AUITracker class but it also requires Button attribute which is specified to button event.
/// </summary>
public class UI_ButtonTracker : AUITracker
{
    [SerializeField] private string category;
    [SerializeField] private Button button;
    [SerializeField] private UINameType nextUINameType;

    private void Awake()
    {
        this.button.onClick.AddListener(TriggerTrackingEvent);
    }

    private void OnDestroy()
    {
        this.button.onClick.RemoveListener(TriggerTrackingEvent);
    }

    public override void TriggerTrackingEvent()
    {
        this.eventName = (category != "" ? $"[{category}] " : "") + this.name;
        ButtonClickTrackingData buttonClickTrackingData = new ButtonClickTrackingData(this.nextUINameType.ToString(),
            GenerateEventId(), eventType, eventName, GetCurrentTime(), extraJson);
        APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.ButtonClick, buttonClickTrackingData);
    }
}

/// <summary>
/// Class to generate event of screen view event.
/// This is a chilld of AUITracker class but it also requires Window attribute which is specified to window event.
/// The window can be specified only with MonoBehviour since the logic is hooked on MonoBehaviour life cycle.
/// </summary>
public class UI_ScreenTracker : AUITracker
{
    [SerializeField] private GameObject trackingWindow;
    [SerializeField] private UINameType windowType;
    [SerializeField] private bool onlyAirBridge;

    private void Awake()
    {
        if (this.trackingWindow.TryGetComponent<IWindowController>(out var controller))
        {
            controller.InTransitionFinished += OnFadeIn;
            controller.OutTransitionFinished += OnFadeOut;
        }
        else
        {
            Debug.LogError("selecting screen is not valid window");
        }
    }

    private void OnDestroy()
    {
        if (this.trackingWindow.TryGetComponent<IWindowController>(out var controller))
        {
            controller.InTransitionFinished -= OnFadeIn;
            controller.OutTransitionFinished -= OnFadeOut;
        }
        else
        {
            Debug.LogError("selecting screen is not valid window");
        }
    }

    private void OnFadeIn(IUIScreenController controller)
    {
        TriggerTrackingEvent();
    }

    private void OnFadeOut(IUIScreenController controller)
    {
    }

    public override void TriggerTrackingEvent()
    {
        ScreenViewTrackingData screenViewTrackingData = new ScreenViewTrackingData(windowType.ToString(), GetCurrentTime(), GetCurrentTime(), onlyAirBridge, GenerateEventId(), eventType,
            eventName, GetCurrentTime(), extraJson);


        APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.ScreenView, screenViewTrackingData);
    }
}
