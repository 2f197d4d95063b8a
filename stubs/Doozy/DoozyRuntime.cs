// Stand-in for Doozy UI Manager v4 (Doozy.Runtime.*: signals, UIButton/UIToggle/UIToggleGroup, UIPopup, UIView) and
// the v3 namespaces the game only imports (Doozy.Engine.*).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Doozy.Runtime.Signals;

namespace Doozy.Runtime.Signals
{
    public partial class Signal
    {
        public SignalStream stream { get; internal set; }
        public string message { get; internal set; }
        public bool hasValue { get; internal set; }
        public object valueAsObject { get; internal set; }

        public static bool Send(string streamCategory, string streamName, string message = "")
            => SignalsService.GetStream(streamCategory, streamName).SendSignal(message);

        public static bool Send<T>(string streamCategory, string streamName, T signalValue, string message = "")
            => SignalsService.GetStream(streamCategory, streamName).SendSignal(signalValue, message);
    }

    public class SignalReceiver
    {
        private Action<Signal> onSignal;

        public SignalReceiver SetOnSignalCallback(Action<Signal> callback)
        {
            onSignal = callback;
            return this;
        }

        internal void Receive(Signal signal) => onSignal?.Invoke(signal);
    }

    // A named channel: a signal sent on it reaches every receiver connected at that moment.
    public class SignalStream
    {
        private readonly List<SignalReceiver> receivers = new List<SignalReceiver>();

        public SignalStream(string category, string name)
        {
            this.category = category;
            this.name = name;
        }

        public string category { get; }
        public string name { get; }

        public SignalStream ConnectReceiver(SignalReceiver receiver)
        {
            if (receiver != null && !receivers.Contains(receiver)) receivers.Add(receiver);
            return this;
        }

        public SignalStream DisconnectReceiver(SignalReceiver receiver)
        {
            receivers.Remove(receiver);
            return this;
        }

        public bool SendSignal(string message = "") => Dispatch(new Signal { stream = this, message = message });

        public bool SendSignal<T>(T signalValue, string message = "")
            => Dispatch(new Signal { stream = this, message = message, hasValue = true, valueAsObject = signalValue });

        private bool Dispatch(Signal signal)
        {
            foreach (var receiver in receivers.ToArray()) receiver.Receive(signal);
            return true;
        }
    }

    public static class SignalsService
    {
        private static readonly Dictionary<string, SignalStream> streams = new Dictionary<string, SignalStream>();

        public static SignalStream GetStream(string streamCategory, string streamName)
        {
            var key = streamCategory + "/" + streamName;
            if (!streams.TryGetValue(key, out var stream)) streams[key] = stream = new SignalStream(streamCategory, streamName);
            return stream;
        }
    }

    public abstract class BaseStreamListener : MonoBehaviour
    {
        private SignalReceiver receiverInstance;

        protected SignalReceiver receiver => receiverInstance ??= new SignalReceiver().SetOnSignalCallback(ProcessSignal);
        public bool isConnected { get; private set; }

        protected void Connect()
        {
            if (isConnected) return;
            ConnectReceiver();
            isConnected = true;
        }

        protected void Disconnect()
        {
            if (!isConnected) return;
            DisconnectReceiver();
            isConnected = false;
        }

        protected abstract void ConnectReceiver();
        protected abstract void DisconnectReceiver();
        protected abstract void ProcessSignal(Signal signal);
    }
}

namespace Doozy.Runtime.UIManager
{
    public enum ShowHideExecute { Show, Hide, InstantShow, InstantHide, ReverseShow, ReverseHide }
}

namespace Doozy.Runtime.UIManager.Components
{
    public class UIButton : Selectable, IPointerClickHandler
    {
        public UnityEvent onClickEvent = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) onClickEvent.Invoke();
        }
    }

    public class UIToggle : Selectable, IPointerClickHandler
    {
        [SerializeField] private bool isOnValue;

        public bool isOn
        {
            get => isOnValue;
            set => SetIsOn(value);
        }

        /// <summary>
        /// The animateChange argument is not read in this stub, so the state always switches at
        /// once; in Doozy's UIToggle it chooses whether the change plays the toggle's animations.
        /// </summary>
        public void SetIsOn(bool newValue, bool animateChange = true, bool triggerValueChanged = true)
        {
            if (isOnValue == newValue) return;
            isOnValue = newValue;
            if (triggerValueChanged) FindGroup()?.ToggleChanged(this);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) SetIsOn(!isOnValue);
        }

        // The toggle's group: the nearest UIToggleGroup above it (in the prefab this was set in the inspector).
        internal UIToggleGroup FindGroup()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<UIToggleGroup>();
                if (group != null) return group;
            }
            return null;
        }
    }

    public class UIToggleGroup : MonoBehaviour
    {
        public enum ControlMode { Passive, OneToggleOn }

        public ControlMode Mode = ControlMode.OneToggleOn;
        public UnityEvent<UIToggle> OnToggleTriggeredCallback = new UnityEvent<UIToggle>();
        private int lastOn = -1;

        // The toggle turned on last; before any change, the one that is on (as the prefab sets it).
        public int lastToggleOnIndex
        {
            get => lastOn >= 0 ? lastOn : toggles.FindIndex(t => t.isOn);
            private set => lastOn = value;
        }

        private readonly List<UIToggle> registered = new List<UIToggle>();

        // The group's toggles: those under it (the nearest group above a toggle owns it).
        public List<UIToggle> toggles
        {
            get
            {
                registered.RemoveAll(t => t == null);
                foreach (var toggle in GetComponentsInChildren<UIToggle>(true))
                    if (!registered.Contains(toggle) && toggle.FindGroup() == this) registered.Add(toggle);
                return registered;
            }
        }

        internal void ToggleChanged(UIToggle toggle)
        {
            var all = toggles;
            if (toggle.isOn)
            {
                lastToggleOnIndex = all.IndexOf(toggle);
                if (Mode == ControlMode.OneToggleOn)
                    foreach (var other in all.ToArray())
                        if (other != toggle) other.SetIsOn(false, false, false);
            }
            OnToggleTriggeredCallback.Invoke(toggle);
        }
    }
}

namespace Doozy.Runtime.UIManager.Containers
{
    public class UIViewSignalData
    {
        public string viewCategory;
        public string viewName;
        public ShowHideExecute execute;
        public UIView view;

        public UIViewSignalData(string viewCategory, string viewName, ShowHideExecute execute, UIView view)
        {
            this.viewCategory = viewCategory;
            this.viewName = viewName;
            this.execute = execute;
            this.view = view;
        }
    }

    // A view announces every show/hide on the shared UIView stream.
    public class UIView : MonoBehaviour
    {
        public static SignalStream stream => SignalsService.GetStream("UIView", "UIView");

        public string viewCategory;
        public string viewName;
        public bool isVisible { get; private set; }

        public void Show() => SetVisible(true, ShowHideExecute.Show);
        public void Hide() => SetVisible(false, ShowHideExecute.Hide);

        /// <summary>
        /// Visibility changes at once here by activating or deactivating the GameObject, with none
        /// of the show or hide animations that Doozy's UIView plays.
        /// </summary>
        private void SetVisible(bool visible, ShowHideExecute execute)
        {
            if (visible) gameObject.SetActive(true);
            isVisible = visible;
            stream.SendSignal(new UIViewSignalData(viewCategory, viewName, execute, this));
            if (!visible) gameObject.SetActive(false);
        }
    }

    // UIPopup.Get(name) builds the popup prefab of that name: Resources/UI/Popups/<name>.prefab.json where one ships,
    // else a blank GameObject; it carries UIPopup and, when the program has one, the MonoBehaviour of the same name
    // (e.g. "ConfirmPopup" -> Game.UI.ConfirmPopup).
    public class UIPopup : MonoBehaviour
    {
        private static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

        /// <summary>
        /// These three flags are only stored and nothing in this stub reads them, so the back
        /// button, an overlay click or a button click never hides the popup, as they do in Doozy's
        /// UIPopup.
        /// </summary>
        public bool HideOnBackButton = true;
        public bool HideOnClickOverlay = true;
        public bool HideOnAnyButton;
        public bool isVisible { get; private set; }

        public static UIPopup Get(string popupName)
        {
            var prefab = Resources.Load<GameObject>("UI/Popups/" + popupName);
            var go = prefab != null ? Instantiate(prefab) : new GameObject();
            go.name = popupName;
            var popup = go.GetComponent<UIPopup>() ?? go.AddComponent<UIPopup>();
            var type = FindComponentType(popupName);
            if (type != null && go.GetComponent(type) == null) go.AddComponent(type);
            return popup;
        }

        /// <summary>
        /// Show and Hide here switch the popup at once with no show or hide animation, and Hide
        /// destroys it straight away, while Doozy's UIPopup plays its animations before it finishes
        /// hiding.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
            isVisible = true;
        }

        public void Hide()
        {
            isVisible = false;
            gameObject.SetActive(false);
            Destroy(gameObject);
        }

        private static Type FindComponentType(string name)
        {
            if (componentTypes.TryGetValue(name, out var found)) return found;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                    if (t != null && t.Name == name && !t.IsAbstract && !t.IsGenericTypeDefinition &&
                        typeof(MonoBehaviour).IsAssignableFrom(t) && t != typeof(UIPopup))
                    {
                        found = t;
                        break;
                    }
                if (found != null) break;
            }
            componentTypes[name] = found;
            return found;
        }
    }
}

namespace Doozy.Engine.UI { }
namespace Doozy.Engine.Soundy { }
namespace Doozy.Engine.Progress { }
