/*
 * Registers screens and panels with a UIFrame and opens, closes, shows and hides them by name.
 * Awake fetches the UIFrame, and Start then runs Init, which registers the objects listed in the
 * Inspector definitions. A window or popup that is not yet registered is loaded from Resources on
 * its first open, but only if its name is in listResWindow or listResPopup. Names are UINameType
 * values turned into strings, so registration and lookup keys must match them.
 */
using System;
using System.Collections.Generic;
using deVoid.UIFramework;
using UnityEngine;


    public class BaseUIManager : MonoBehaviour
    {
        /// <summary>
        /// Names allowed to load on demand from Resources as popups; listResWindow plays the same
        /// role for windows.
        /// </summary>
        [SerializeField]
        protected List<UINameType> listResPopup;

        [SerializeField]
        protected List<UINameType> listResWindow;
    
        /// <summary>
        /// Scene objects that Init registers under their layoutName.
        /// </summary>
        [SerializeField]
        protected List<UIDefineData> layoutDefinition = new List<UIDefineData>();
        [SerializeField]
        protected List<UIDefineData> panelDefinition = new List<UIDefineData>();
    
        [Serializable]
        public struct UIDefineData
        {
            public UINameType layoutName;
            public GameObject layoutGameObject;
        }
        
        /// <summary>
        /// False while Init runs and true once it has finished.
        /// </summary>
        public bool Initialized { get; private set; }
        public UIFrame UIFrame { get; set; } 
        
        protected virtual void Awake()
        {
            UIFrame = GetComponent<UIFrame>();
        }
        
        protected virtual void Start()
        {
            Init();
        }
        
        protected virtual void OnDestroy()
        {
            
        }
    
        public void Init()
        {
            Initialized = false;
    
            foreach (UIDefineData data in layoutDefinition)
            {
                IUIScreenController screen = null;
    
                // An entry whose object has no IUIScreenController is skipped without any error.
                if (data.layoutGameObject.TryGetComponent(out screen))
                {
                    UIFrame.RegisterScreen(data.layoutName.ToString(), screen, data.layoutGameObject.transform);
                }
            }
            
            foreach (UIDefineData data in panelDefinition)
            {
                IPanelController panel = null;
    
                if (data.layoutGameObject.TryGetComponent(out panel))
                {
                    UIFrame.RegisterPanel<IPanelController>(data.layoutName.ToString(), panel);
                }
            }
    
            Initialized = true;
        }
        
        
        /// <summary>
        /// Returns true only when the name is allowed for its kind, the prefab loads and the
        /// instance carries an IUIScreenController; that instance is then registered under the
        /// name.
        /// </summary>
        private bool SpawnUI(bool isWindow,UINameType layoutName)
        {
            if (isWindow)
            {
                if (!listResWindow.Exists(x => x.Equals(layoutName)))
                {
                    return false;
                }
            }
            else
            {
                if (!listResPopup.Exists(x => x.Equals(layoutName)))
                {
                    return false;
                }
            }
            // Windows load from UI/Windows/<name> into the window layer, and popups from
            // UI/Popups/<name> into the layer's PriorityParaLayerPos; for example, MailBoxPopup
            // resolves to UI/Popups/MailBoxPopup.
            var layout = Instantiate(Resources.Load<GameObject>
                ((isWindow ? "UI/Windows/" : "UI/Popups/")+layoutName), 
                (isWindow ? UIFrame.WindowLayer.transform : UIFrame.WindowLayer.PriorityParaLayerPos.transform));
            
            if (layout ==null )
            {
                Debug.LogError($"[UIConfig] This layout doesn't contain a ScreenController! Skipping {layoutName.ToString()}");
                return false;
            }
    
            var rectTransform = layout.GetComponent<RectTransform>();
            
            // Zeroing both offsets puts the instance's edges on its anchors, so with stretched
            // anchors it fills its layer.
            rectTransform.offsetMax = Vector2.zero;
            rectTransform.offsetMin = Vector2.zero;
        
            var screen = layout.GetComponent<IUIScreenController>();
            if (screen == null)
            {
                Debug.LogError($"UI {layoutName} is not screen");
                return false;
            }
            UIFrame.RegisterScreen(layoutName.ToString(), screen, layout.transform);
            
            return true;
        }
        
        private void SetUIParentRect(ref Transform objTransform)
        {
            var item = objTransform.GetComponent<RectTransform>();
            item.offsetMax = Vector2.zero;
            item.offsetMin = Vector2.zero;
        }
        
        public IWindowController GetCurrentOpeningWindow()
        {
            return UIFrame.WindowLayer.CurrentWindow;
        }
        public void CloseCurrentWindow()
        {
            UIFrame.CloseCurrentWindow();
        }
        
        /// <summary>
        /// Returns null rather than throwing for an unknown name; a window spawned on demand
        /// appears here only after its first open.
        /// </summary>
        public IWindowController GetWindow(string windowName)
        {
            if (UIFrame.WindowLayer.RegisteredScreens.TryGetValue(windowName,out var window))
            {
                return window;
            }
            return null;
        }
        
        private bool IsWindowRegistered(string windowName)
        {
            return UIFrame.WindowLayer.RegisteredScreens.ContainsKey(windowName);
        }
    
        private bool IsPanelRegistered(string panelName)
        {
            return UIFrame.PanelLayer.RegisteredScreens.ContainsKey(panelName);
        }
    
        /// <summary>
        /// isWindow matters only for a name that is not yet registered, where it picks the
        /// Resources folder, the allow-list and the layer; a registered name opens directly.
        /// </summary>
        public void OpenWindow(string windowName, WindowProperties properties = null, bool isWindow = true)
        {
            if (!IsWindowRegistered(windowName))
            {
                // If spawning fails, the call just returns, so a disallowed or unloadable name
                // opens nothing.
                if (!SpawnUI(isWindow, windowName.ToEnum<UINameType>()))
                    return;
                
                UIFrame.OpenWindow(windowName, properties);
                return;
            }
            
            UIFrame.OpenWindow(windowName, properties);
        }
        
        public void OpenPopup(string popupName, WindowProperties properties = null)
        {
            // Popups go through the window path and differ only in how they are spawned on first
            // open.
            OpenWindow(popupName,properties, false);
        }

        public void CloseWindow(string windowName)
        {
            // A request to close an unregistered name is ignored.
            if (!IsWindowRegistered(windowName))
            {
                
                return;
            }
            
            UIFrame.CloseWindow(windowName);
        }
    
        public void ShowPanel(string panelName, PanelProperties properties = null)
        {
            // Panels are never spawned on demand, so only panels registered in Init can be shown,
            // and other names are ignored.
            if (!IsPanelRegistered(panelName))
            {
                return;
            }
            
            UIFrame.ShowPanel(panelName, properties);
        }
        
        public void HidePanel(string panelName)
        {
            if (!IsPanelRegistered(panelName))
            {
                return;
            }
            
            UIFrame.HidePanel(panelName);
        }
    }
