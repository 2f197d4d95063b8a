/*
 * Base component for UI panels that show and hide themselves with optional transition animations
 * while keeping PanelM's active and disabled pools in step. TurnOn activates the object, runs the
 * in-animation when custom animation is enabled, and then TurnOnDone raises InTransitionFinished,
 * may hide the panels beneath, and queues a screen-view tracking event. TurnOff takes the panel
 * out of the active pool and records it in the disabled pool unless a panel with the same key is
 * already there. It then shows the panels beneath again and animates out, ending by destroying or
 * deactivating the object. OnDestroy removes the panel from both pools and raises OnDestroyEvent.
 */
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using UnityEngine;


[DisallowMultipleComponent]
public abstract class BasePanel : MonoBehaviour
{
    /// <summary>
    /// Backing field for Key; it stays null until Key is read or set.
    /// </summary>
    private string _key = null;
    [SerializeField]
    private bool destroyOnTurnOff = false;
    [SerializeField]
    private bool hideBackPanel = false;
    [SerializeField]
    private bool isUseCustomAnim = false;
    [Tooltip("Animation that shows the screen")]
    [SerializeField]
    private ATransitionComponent animIn = null;
    [Tooltip("Animation that hides the screen")]
    [SerializeField]
    private ATransitionComponent animOut = null;

    /// <summary>
    /// When no key was set, or an empty one was, the GameObject name is used and cached, so
    /// renaming the object later does not change the key that TurnOff compares.
    /// </summary>
    public string Key
    {
        get
        {
            if(string.IsNullOrEmpty(_key))
            {
                _key = this.name;
            }
            return _key;
        }
        set
        {
            _key = value;
        }
    }

    /// <summary>
    /// Raised last in OnDestroy, after the panel has left both pools and removed its listeners.
    /// </summary>
    internal event System.Action OnDestroyEvent;

    public ATransitionComponent AnimIn
    {
        get
        {
            return animIn;
        }

        set
        {
            animIn = value;
        }
    }

    public ATransitionComponent AnimOut
    {
        get
        {
            return animOut;
        }

        set
        {
            animOut = value;
        }
    }

    public System.Action InTransitionFinished { get; set; }
    public System.Action OutTransitionFinished { get; set; }

    /// <summary>
    /// Subclasses overriding Awake should call base so AddListener still runs.
    /// </summary>
    protected virtual void Awake()
    {
        AddListener();
    }

    protected virtual void OnDestroy()
    {
        if (PanelM.ActivePanelPool.Contains(this))
        {
            PanelM.ActivePanelPool.Remove(this);
        }
        if (PanelM.DisablePool.Contains(this))
        {
            PanelM.DisablePool.Remove(this);
        }
        RemoveListener();
        OnDestroyEvent?.Invoke();
    }

    protected virtual void AddListener()
    {
    }

    protected virtual void RemoveListener()
    {

    }

    /// <summary>
    /// The object is activated before animating so the transition runs on an active transform;
    /// without custom animation or AnimIn, the finish path runs synchronously.
    /// </summary>
    public virtual void TurnOn()
    {
        gameObject.SetActive(true);
        if (isUseCustomAnim && AnimIn != null)
        {
            DoAnimation(AnimIn, TurnOnDone, true);
        }
        else
        {
            TurnOnDone();
        }
    }
    
    protected virtual void AfterTurnOn()
    {
        TrackingExtensions.Queue(new Tracking.ScreenViewPayload(WindowName: "BasePanel", WindowSubName: this.Key));
    }

    protected virtual void TurnOnDone()
    {
        InTransitionFinished?.Invoke();
        if (hideBackPanel)
        {
            SetActiveBackPanel(false);
        }
        AfterTurnOn();
    }

    /// <summary>
    /// Starts at the second-to-last sibling, skipping the last child, and walks downwards past
    /// non-panels and panels in DisablePool. Example: children A, B (hides back panels), C, this: C
    /// then B are toggled and the loop stops, leaving A untouched.
    /// </summary>
    private void SetActiveBackPanel(bool isShow)
    {
        for (int i = transform.parent.childCount - 2; i >= 0; i--)
        {
            BasePanel child = transform.parent.GetChild(i).GetComponent<BasePanel>();
            if (child != null && !PanelM.DisablePool.Contains(child))
            {
                child.gameObject.SetActive(isShow);
                if (child.hideBackPanel)
                {
                    break;
                }
            }
        }
    }

    public virtual void TurnOff()
    {
        // Leaves the active pool first, even when the method returns early below.
        PanelM.ActivePanelPool.Remove(this);
        // A panel with the same Key already in DisablePool means the turn-off counts as done, so
        // back panels, animation and deactivation are all skipped.
        if (PanelM.DisablePool.Exists(x => x.Key.Equals(this.Key)))
        {
            return;
        }
        else
        {
            PanelM.DisablePool.Add(this);
        }
        if (hideBackPanel)
        {
            SetActiveBackPanel(true);
        }
        if (isUseCustomAnim && AnimOut != null)
        {
            DoAnimation(AnimOut, TurnOffDone, false);
        }
        else
        {
            TurnOffDone();
        }

    }

    /// <summary>
    /// Calls TurnOff and awaits nothing, so the returned task completes as soon as TurnOff returns.
    /// </summary>
    public async UniTask TurnOffWaitAnim()
    {
        TurnOff();
    }

    /// <summary>
    /// Same flow as TurnOff, but the caller can leave the panels beneath hidden.
    /// </summary>
    public virtual void TurnOff(bool skipActiveBackPanel)
    {
        PanelM.ActivePanelPool.Remove(this);
        if (PanelM.DisablePool.Exists(x => x.Key == this.Key))
        {
            return;
        }
        else
        {
            PanelM.DisablePool.Add(this);
        }
        if (hideBackPanel && !skipActiveBackPanel)
        {
            SetActiveBackPanel(true);
        }
        if (isUseCustomAnim && AnimOut != null)
        {
            DoAnimation(AnimOut, TurnOffDone, false);
        }
        else
        {
            TurnOffDone();
        }
    }

    /// <summary>
    /// OutTransitionFinished fires before the object is destroyed or deactivated.
    /// </summary>
    protected virtual void TurnOffDone()
    {
        OutTransitionFinished?.Invoke();
        if (destroyOnTurnOff)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// With no animation the visibility is set directly and the callback runs at once; otherwise
    /// the object is only activated for showing, and hiding waits for the callback to deactivate
    /// it.
    /// </summary>
    protected virtual void DoAnimation(ATransitionComponent animation, System.Action callWhenFinished, bool isVisible)
    {
        if (animation == null)
        {
            gameObject.SetActive(isVisible);
            callWhenFinished?.Invoke();
        }
        else
        {
            if (isVisible && !gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            animation.Animate(transform, callWhenFinished);
        }

    }

}
