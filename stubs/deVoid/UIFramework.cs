// Stand-in for the deVoid UI Framework (yankooliveira/uiframework): screen controllers, properties, layers and the frame.
// The interfaces (IUIScreenController, IWindowController, IPanelController, IWindowProperties, IPanelProperties,
// WindowPriority, PanelPriority) live in src/Main/Runtime/UIFramework/.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace deVoid.UIFramework
{
    public interface IScreenProperties { }

    [Serializable]
    public class WindowProperties : IWindowProperties
    {
        [SerializeField] protected bool hideOnForegroundLost = true;
        [SerializeField] protected WindowPriority windowQueuePriority = WindowPriority.ForceForeground;
        [SerializeField] protected bool isPopup;
        [SerializeField] protected bool isHideDarken;

        public WindowPriority WindowQueuePriority { get => windowQueuePriority; set => windowQueuePriority = value; }
        public bool HideOnForegroundLost { get => hideOnForegroundLost; set => hideOnForegroundLost = value; }
        public bool IsPopup { get => isPopup; set => isPopup = value; }
        public bool IsHideDarken { get => isHideDarken; set => isHideDarken = value; }
        public bool SuppressPrefabProperties { get; set; }
    }

    [Serializable]
    public class PanelProperties : IPanelProperties
    {
        [SerializeField] private PanelPriority priority;
        public PanelPriority Priority { get => priority; set => priority = value; }
    }

    // Base of every transition: the default one completes at once.
    public class ATransitionComponent : MonoBehaviour
    {
        /// <summary>
        /// The framework declares Animate abstract. Here it has a body, so a plain
        /// ATransitionComponent also works as a transition.
        /// </summary>
        public virtual void Animate(Transform target, Action callWhenFinished) => callWhenFinished?.Invoke();
    }

    public abstract class AUIScreenController<TProps> : MonoBehaviour, IUIScreenController where TProps : IScreenProperties
    {
        // Transitions are plain references (no prefab sets them here); null means show/hide at once.
        protected ATransitionComponent animIn;
        protected ATransitionComponent animOut;
        [SerializeField] private TProps properties = CreateDefaultProperties();

        public string ScreenId { get; set; }
        public bool IsVisible { get; private set; }
        public Action<IUIScreenController> InTransitionFinished { get; set; }
        public Action<IUIScreenController> OutTransitionFinished { get; set; }
        public Action<IUIScreenController> CloseRequest { get; set; }
        public Action<IUIScreenController> ScreenDestroyed { get; set; }

        // Unity always deserializes the prefab's properties object (a layout may set its window settings, e.g. isPopup); a
        // screen without one gets a default one on first use.
        protected TProps Properties
        {
            get
            {
                if (properties == null) properties = CreateDefaultProperties();
                return properties;
            }
            set => properties = value;
        }

        private static TProps CreateDefaultProperties()
        {
            var type = typeof(TProps);
            if (type.IsAbstract || type.IsInterface) return default;
            // A blank object run through the nearest parameterless constructor (its own, else a base such as WindowProperties).
            var obj = RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor == null) continue;
                ctor.Invoke(obj, null);
                break;
            }
            return (TProps)obj;
        }

        protected virtual void Awake() => AddListeners();

        protected virtual void OnDestroy()
        {
            ScreenDestroyed?.Invoke(this);
            InTransitionFinished = null;
            OutTransitionFinished = null;
            CloseRequest = null;
            ScreenDestroyed = null;
            RemoveListeners();
        }

        protected virtual void AddListeners() { }
        protected virtual void RemoveListeners() { }
        protected virtual void OnPropertiesSet() { }
        protected virtual void WhileHiding() { }
        protected virtual void SetProperties(TProps props) => properties = props;

        public void Show(IScreenProperties props = null)
        {
            if (props != null)
            {
                if (props is TProps typed) SetProperties(typed);
                else
                {
                    Debug.LogError($"[{GetType().Name}] Properties passed have wrong type! ({props.GetType().Name} instead of {typeof(TProps).Name})");
                    return;
                }
            }

            OnPropertiesSet();
            if (!gameObject.activeSelf) DoAnimation(animIn, OnTransitionInFinished, true);
            else OnTransitionInFinished();
        }

        public void Hide(bool animate = true)
        {
            DoAnimation(animate ? animOut : null, OnTransitionOutFinished, false);
            WhileHiding();
        }

        private void DoAnimation(ATransitionComponent transition, Action whenFinished, bool visible)
        {
            if (transition == null)
            {
                gameObject.SetActive(visible);
                whenFinished?.Invoke();
                return;
            }
            if (visible && !gameObject.activeSelf) gameObject.SetActive(true);
            transition.Animate(transform, whenFinished);
        }

        private void OnTransitionInFinished()
        {
            IsVisible = true;
            InTransitionFinished?.Invoke(this);
        }

        private void OnTransitionOutFinished()
        {
            IsVisible = false;
            gameObject.SetActive(false);
            OutTransitionFinished?.Invoke(this);
        }
    }

    public abstract class AWindowController<TProps> : AUIScreenController<TProps>, IWindowController where TProps : IWindowProperties
    {
        public bool HideOnForegroundLost => Properties != null && Properties.HideOnForegroundLost;
        public bool IsPopup => Properties != null && Properties.IsPopup;
        public bool IsHideDarken => Properties != null && Properties.IsHideDarken;
        public WindowPriority WindowPriority => Properties != null ? Properties.WindowQueuePriority : WindowPriority.ForceForeground;

        public IScreenProperties GetProperties() => Properties;

        public virtual void UI_Close() => CloseRequest?.Invoke(this);

        // Unless the caller suppresses them, the prefab's (here: the controller's current) window settings win.
        protected override void SetProperties(TProps props)
        {
            if (props == null) return;
            var current = Properties;
            if (!props.SuppressPrefabProperties && current != null)
            {
                props.HideOnForegroundLost = current.HideOnForegroundLost;
                props.WindowQueuePriority = current.WindowQueuePriority;
                props.IsPopup = current.IsPopup;
                props.IsHideDarken = current.IsHideDarken;
            }
            base.SetProperties(props);
        }
    }

    public abstract class AWindowController : AWindowController<WindowProperties> { }

    public abstract class APanelController<TProps> : AUIScreenController<TProps>, IPanelController where TProps : IPanelProperties
    {
        public PanelPriority Priority => Properties != null ? Properties.Priority : PanelPriority.None;
    }

    public abstract class APanelController : APanelController<PanelProperties> { }

    public abstract class AUILayer<TScreen> : MonoBehaviour where TScreen : IUIScreenController
    {
        public Dictionary<string, TScreen> RegisteredScreens { get; } = new Dictionary<string, TScreen>();

        public abstract void ShowScreen(TScreen screen);
        public abstract void ShowScreen<TProps>(TScreen screen, TProps properties) where TProps : IScreenProperties;
        public abstract void HideScreen(TScreen screen);

        public virtual void ReparentScreen(IUIScreenController controller, Transform screenTransform)
        {
            screenTransform.SetParent(transform, false);
        }

        public virtual void RegisterScreen(string screenId, TScreen controller)
        {
            if (RegisteredScreens.ContainsKey(screenId))
            {
                Debug.LogError($"[{GetType().Name}] Screen controller already registered for id: {screenId}");
                return;
            }
            controller.ScreenId = screenId;
            RegisteredScreens.Add(screenId, controller);
            controller.ScreenDestroyed += OnScreenDestroyed;
        }

        public virtual void UnregisterScreen(string screenId, TScreen controller)
        {
            controller.ScreenDestroyed -= OnScreenDestroyed;
            RegisteredScreens.Remove(screenId);
        }

        public bool TryGetScreen(string screenId, out TScreen controller)
        {
            if (RegisteredScreens.TryGetValue(screenId, out controller)) return true;
            Debug.LogError($"[{GetType().Name}] Screen id {screenId} not registered!");
            return false;
        }

        private void OnScreenDestroyed(IUIScreenController screen)
        {
            if (!string.IsNullOrEmpty(screen.ScreenId) && RegisteredScreens.TryGetValue(screen.ScreenId, out var registered)
                                                      && ReferenceEquals(registered, screen))
                UnregisterScreen(screen.ScreenId, registered);
            OnScreenGone((TScreen)screen);
        }

        protected virtual void OnScreenGone(TScreen screen) { }
    }

    /// <summary>
    /// Panel priority has no effect on placement here, since the inherited ReparentScreen puts
    /// every panel directly under this layer. The framework parents each panel under the para layer
    /// for its priority.
    /// </summary>
    public class PanelUILayer : AUILayer<IPanelController>
    {
        public override void ShowScreen(IPanelController screen) => screen.Show();
        public override void ShowScreen<TProps>(IPanelController screen, TProps properties) => screen.Show(properties);
        public override void HideScreen(IPanelController screen) => screen.Hide();
    }

    // Holds the popups and the darkened background behind them.
    public class WindowParaLayer : MonoBehaviour
    {
        private readonly List<IWindowController> popups = new List<IWindowController>();
        public bool IsDarkened { get; private set; }

        public void AddScreen(IWindowController popup, Transform screenTransform)
        {
            screenTransform.SetParent(transform, false);
            if (!popups.Contains(popup)) popups.Add(popup);
        }

        public void RefreshDarken()
        {
            popups.RemoveAll(p => p == null || (p as UnityEngine.Object) == null);
            IsDarkened = popups.Exists(p => p.IsVisible && !p.IsHideDarken);
        }

        /// <summary>
        /// Darkening is only the IsDarkened flag in this stub. The framework activates a background
        /// object and moves it to the last sibling, behind the popups shown after it.
        /// </summary>
        public void DarkenBG(IWindowController popup) => IsDarkened |= !popup.IsHideDarken;
    }

    public class WindowUILayer : AUILayer<IWindowController>
    {
        private struct Entry
        {
            public IWindowController Screen;
            public IWindowProperties Properties;
        }

        private readonly Queue<Entry> windowQueue = new Queue<Entry>();
        private readonly Stack<Entry> windowHistory = new Stack<Entry>();
        private WindowParaLayer priorityParaLayer;

        public IWindowController CurrentWindow { get; private set; }

        public WindowParaLayer PriorityParaLayerPos
        {
            get
            {
                if (priorityParaLayer == null)
                {
                    priorityParaLayer = GetComponentInChildren<WindowParaLayer>(true);
                    if (priorityParaLayer == null)
                    {
                        // The framework takes this layer from a serialized field set in the prefab
                        // rather than finding or creating it.
                        var go = new GameObject("PriorityWindowParaLayer");
                        go.transform.SetParent(transform, false);
                        priorityParaLayer = go.AddComponent<WindowParaLayer>();
                    }
                }
                return priorityParaLayer;
            }
        }

        public override void ReparentScreen(IUIScreenController controller, Transform screenTransform)
        {
            if (controller is IWindowController window)
            {
                // No prefab says which windows are popups: one the game spawned into the popup layer is one.
                if (!window.IsPopup && screenTransform.parent == PriorityParaLayerPos.transform && window.GetProperties() is IWindowProperties props)
                    props.IsPopup = true;
                if (window.IsPopup)
                {
                    PriorityParaLayerPos.AddScreen(window, screenTransform);
                    return;
                }
            }
            base.ReparentScreen(controller, screenTransform);
        }

        public override void RegisterScreen(string screenId, IWindowController controller)
        {
            base.RegisterScreen(screenId, controller);
            controller.OutTransitionFinished += OnOutAnimationFinished;
            controller.CloseRequest += OnCloseRequestedByWindow;
        }

        public override void UnregisterScreen(string screenId, IWindowController controller)
        {
            base.UnregisterScreen(screenId, controller);
            controller.OutTransitionFinished -= OnOutAnimationFinished;
            controller.CloseRequest -= OnCloseRequestedByWindow;
        }

        public override void ShowScreen(IWindowController screen) => ShowScreen<IWindowProperties>(screen, null);

        public override void ShowScreen<TProps>(IWindowController screen, TProps properties)
        {
            var windowProps = properties as IWindowProperties;
            if (ShouldEnqueue(screen, windowProps)) windowQueue.Enqueue(new Entry { Screen = screen, Properties = windowProps });
            else DoShow(new Entry { Screen = screen, Properties = windowProps });
        }

        public override void HideScreen(IWindowController screen)
        {
            if (screen == null) return;
            if (!ReferenceEquals(screen, CurrentWindow))
            {
                Debug.LogError($"[WindowUILayer] Hide requested on WindowId {screen.ScreenId} but that's not the currently open one ({(CurrentWindow != null ? CurrentWindow.ScreenId : "none")})! Ignoring request.");
                return;
            }
            windowHistory.Pop();
            // The framework also tracks windows in transition and raises requests to block and
            // unblock input while they animate. This layer does neither, on hide or on show.
            screen.Hide();
            CurrentWindow = null;
            if (windowQueue.Count > 0) DoShow(windowQueue.Dequeue());
            else if (windowHistory.Count > 0) DoShow(windowHistory.Pop());
        }

        private bool ShouldEnqueue(IWindowController controller, IWindowProperties props)
        {
            if (CurrentWindow == null && windowQueue.Count == 0) return false;
            if (props != null && props.SuppressPrefabProperties) return props.WindowQueuePriority != WindowPriority.ForceForeground;
            return controller.WindowPriority != WindowPriority.ForceForeground;
        }

        private void DoShow(Entry entry)
        {
            if (ReferenceEquals(CurrentWindow, entry.Screen))
                Debug.LogWarning($"[WindowUILayer] The requested WindowId ({CurrentWindow.ScreenId}) is already open! This adds a duplicate to the history.");
            else if (CurrentWindow != null && CurrentWindow.HideOnForegroundLost && !entry.Screen.IsPopup)
                CurrentWindow.Hide();

            windowHistory.Push(entry);
            entry.Screen.Show(entry.Properties);
            CurrentWindow = entry.Screen;
            if (entry.Screen.IsPopup) PriorityParaLayerPos.DarkenBG(entry.Screen);
        }

        private void OnCloseRequestedByWindow(IUIScreenController screen) => HideScreen(screen as IWindowController);

        private void OnOutAnimationFinished(IUIScreenController screen)
        {
            if (screen is IWindowController window && window.IsPopup) PriorityParaLayerPos.RefreshDarken();
        }

        protected override void OnScreenGone(IWindowController screen)
        {
            if (ReferenceEquals(CurrentWindow, screen)) CurrentWindow = null;
            RemoveFrom(windowQueue, screen);
            var kept = new List<Entry>(windowHistory);
            kept.RemoveAll(e => ReferenceEquals(e.Screen, screen));
            windowHistory.Clear();
            for (int i = kept.Count - 1; i >= 0; i--) windowHistory.Push(kept[i]);
        }

        private static void RemoveFrom(Queue<Entry> queue, IWindowController screen)
        {
            var kept = new List<Entry>(queue);
            queue.Clear();
            foreach (var e in kept)
                if (!ReferenceEquals(e.Screen, screen)) queue.Enqueue(e);
        }
    }

    public class UIFrame : MonoBehaviour
    {
        [SerializeField] protected bool initializeOnAwake = true;
        private Canvas mainCanvas;
        private PanelUILayer panelLayer;
        private WindowUILayer windowLayer;

        public bool Initialized { get; private set; }

        public Canvas MainCanvas
        {
            get
            {
                if (mainCanvas == null) mainCanvas = GetComponent<Canvas>();
                // A Canvas is added when the frame has none. The framework only returns the one it
                // finds.
                if (mainCanvas == null) mainCanvas = gameObject.AddComponent<Canvas>();
                return mainCanvas;
            }
        }

        public WindowUILayer WindowLayer
        {
            get
            {
                if (windowLayer == null) windowLayer = FindOrCreateLayer<WindowUILayer>("WindowLayer");
                return windowLayer;
            }
        }

        public PanelUILayer PanelLayer
        {
            get
            {
                if (panelLayer == null) panelLayer = FindOrCreateLayer<PanelUILayer>("PanelLayer");
                return panelLayer;
            }
        }

        protected virtual void Awake()
        {
            if (initializeOnAwake) Initialize();
        }

        public virtual void Initialize()
        {
            _ = PanelLayer;
            _ = WindowLayer;
            _ = WindowLayer.PriorityParaLayerPos;
            Initialized = true;
        }

        private T FindOrCreateLayer<T>(string name) where T : Component
        {
            var layer = GetComponentInChildren<T>(true);
            if (layer != null) return layer;
            // The framework logs an error when a layer is missing from the frame's children
            // instead of creating one.
            var go = new GameObject(name);
            go.transform.SetParent(transform, false);
            return go.AddComponent<T>();
        }

        // Windows go to the window layer (popups to its para layer), everything else to the panel layer.
        public void RegisterScreen(string screenId, IUIScreenController controller, Transform screenTransform)
        {
            if (controller is IWindowController window)
            {
                WindowLayer.RegisterScreen(screenId, window);
                if (screenTransform != null) WindowLayer.ReparentScreen(controller, screenTransform);
            }
            else if (controller is IPanelController panel)
            {
                PanelLayer.RegisterScreen(screenId, panel);
                if (screenTransform != null) PanelLayer.ReparentScreen(controller, screenTransform);
            }
            else return;
            // A screen that is not open yet starts hidden, as its prefab would.
            if (!controller.IsVisible && controller is Component component && component.gameObject.activeSelf)
                component.gameObject.SetActive(false);
        }

        public void RegisterPanel<TPanel>(string screenId, TPanel controller) where TPanel : IPanelController
            => RegisterScreen(screenId, controller, (controller as Component)?.transform);

        public void OpenWindow(string screenId)
        {
            if (WindowLayer.TryGetScreen(screenId, out var window)) WindowLayer.ShowScreen(window);
        }

        public void OpenWindow<T>(string screenId, T properties) where T : IWindowProperties
        {
            if (WindowLayer.TryGetScreen(screenId, out var window)) WindowLayer.ShowScreen(window, properties);
        }

        public void CloseWindow(string screenId)
        {
            if (WindowLayer.TryGetScreen(screenId, out var window)) WindowLayer.HideScreen(window);
        }

        public void CloseCurrentWindow()
        {
            if (WindowLayer.CurrentWindow != null) WindowLayer.HideScreen(WindowLayer.CurrentWindow);
        }

        public void ShowPanel(string screenId)
        {
            if (PanelLayer.TryGetScreen(screenId, out var panel)) PanelLayer.ShowScreen(panel);
        }

        public void ShowPanel<T>(string screenId, T properties) where T : IPanelProperties
        {
            if (PanelLayer.TryGetScreen(screenId, out var panel)) PanelLayer.ShowScreen(panel, properties);
        }

        public void HidePanel(string screenId)
        {
            if (PanelLayer.TryGetScreen(screenId, out var panel)) PanelLayer.HideScreen(panel);
        }
    }
}

namespace deVoid.Exceptions { }
