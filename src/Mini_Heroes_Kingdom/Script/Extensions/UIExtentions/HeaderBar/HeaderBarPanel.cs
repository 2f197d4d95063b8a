/*
 * Shows the player's energy, gold, gem and unread-mail state in a header bar and routes its
 * currency and back buttons. Once properties are set, the panel subscribes to the view model's
 * PropertyChanged, and through AddListeners to inventory-update events; each of these re-runs
 * RefreshData, which pushes MyInfo into the HeaderBarComponent. Appearance-change events decide
 * which parts of the bar are visible and replace the back action. The first panel to wake becomes
 * the static Instance, which OnDestroy clears.
 */
using System;
using TMPro;
using UnityEngine;

    [Serializable]
    public class HeaderBarPanelProperties : deVoid.UIFramework.PanelProperties
    {
        public BaseUIManager uiManager;
        public MyInfoViewModel myInfoData;

        public HeaderBarPanelProperties(BaseUIManager uiManager, MyInfoViewModel myInfoData)
        {
            this.uiManager = uiManager;
            this.myInfoData = myInfoData;
        }
    }

    public class HeaderBarPanel : deVoid.UIFramework.APanelController<HeaderBarPanelProperties>
    {
        #region Fields
        
        [SerializeField]
        private HeaderBarComponent headerBarComponent;
        
        #endregion
        
        #region Events
        /// <summary>
        /// Back action taken from the latest appearance config; while it is null, back clicks do
        /// nothing.
        /// </summary>
        Action overrideBackClicked;
        #endregion

        #region Singleton

        public static HeaderBarPanel Instance { get; private set; }

        #endregion

        public HeaderBarComponent HeaderBar => headerBarComponent;

        #region Unity
        
        protected override void Awake()
        {
            base.Awake();
            // Only the first panel to wake claims Instance; any later one leaves the existing
            // reference in place.
            if (Instance == null) 
                Instance = this;
            
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Properties may never have been set, so both are checked before unsubscribing; a
            // handler left attached would keep the view model calling into a destroyed panel.
            if (Properties != null && Properties.myInfoData != null)
            {
                Properties.myInfoData.PropertyChanged -= OnInfoChanged;
            }
            
            Instance = null;
        }

        protected override void OnPropertiesSet()
        {
            base.OnPropertiesSet();
            // Requires myInfoData to be non-null here, unlike RefreshData, which tolerates null;
            // OnDestroy removes this subscription.
            Properties.myInfoData.PropertyChanged += OnInfoChanged;
            
            RefreshData();
        }

        protected override void AddListeners()
        {
            headerBarComponent.onGemClick.AddListener(OnGemClicked);
            headerBarComponent.onCoinClick.AddListener(OnCoinClicked);
            headerBarComponent.onEnergyClick.AddListener(OnEnergyClicked);
            headerBarComponent.onBackClick.AddListener(OnBackClick);
            
            
            // RemoveListeners unregisters these with the same handlers, so the two methods must
            // stay in step.
            APIEventManager.Dispatcher.RegisterListener(EventID.UserInventoryItemUpdate, OnInventoryUpdate);
            APIEventManager.Dispatcher.RegisterListener(EventID.ChangeHeaderBarAppearance, OnChangeAppearance);
        }

        protected override void RemoveListeners()
        {
            headerBarComponent.onGemClick.RemoveListener(OnGemClicked);
            headerBarComponent.onCoinClick.RemoveListener(OnCoinClicked);
            headerBarComponent.onEnergyClick.RemoveListener(OnEnergyClicked);
            headerBarComponent.onBackClick.RemoveListener(OnBackClick);
            
            
            APIEventManager.Dispatcher.RemoveListener(EventID.UserInventoryItemUpdate, OnInventoryUpdate);
            APIEventManager.Dispatcher.RemoveListener(EventID.ChangeHeaderBarAppearance, OnChangeAppearance);
        }

        #endregion

        #region Methods

        private void OnInventoryUpdate(object obj)
        {
            RefreshData();
        }

        private void OnBackClick()
        {
            overrideBackClicked?.Invoke();
        }

        public void OnGemClicked()
        {
            
            // When the shop is already the current window, the click goes to that window's own
            // handler instead of opening the shop again.
            if (Properties.uiManager.GetCurrentOpeningWindow().ScreenId == UINameType.ShopWindow.ToString())
            {
                (Properties.uiManager.GetCurrentOpeningWindow() as ShopWindow)
                    .OnGemClicked();
                return;
            }
            
            // Otherwise the shop opens with the gem tab highlighted and is marked as opened from
            // the header bar.
            var properties = new ShopWindowProperties()
            {
                isChange =  true,
                highlightTabIndex = ShopTabIndex.Gem,
                openFromHeaderBar = true
            };
            UIPetopiaExtionsion.ShowWindow(this, UINameType.ShopWindow,properties);
        }

        public void OnCoinClicked()
        {
            if (Properties.uiManager.GetCurrentOpeningWindow().ScreenId == UINameType.ShopWindow.ToString())
            {
                (Properties.uiManager.GetCurrentOpeningWindow() as ShopWindow)
                    .OnCoinClicked();
                return;
            }
            
            var properties = new ShopWindowProperties()
            {
                isChange =  true,
                highlightTabIndex = ShopTabIndex.Gold,
                openFromHeaderBar = true
            };
            UIPetopiaExtionsion.ShowWindow(this, UINameType.ShopWindow,properties);
        }

        public void OnEnergyClicked()
        {
            // Energy uses the event dispatcher rather than the UI manager, so the purchase window
            // is opened by whatever listens for OpenWindow.
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.EnergyPurchaseWindow));
        }

        private void OnInfoChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RefreshData();
        }

        /// <summary>
        /// Because this is async void, callers cannot await it; the mail badge updates only after
        /// the fetch completes, usually after RefreshData has returned.
        /// </summary>
        public async void RefreshUnreadMails()
        {
            await APIManager.Data.MailBoxViewModel.FetchNewMails();
            headerBarComponent.ShowMailNotification(APIManager.Data.MailBoxViewModel.NewMails > 0);
        }

        private void RefreshData()
        {
            // There is nothing to show until the view model holds MyInfo, and returning here also
            // skips the mail refresh.
            if (Properties.myInfoData == null || Properties.myInfoData.MyInfo == null)
            {
                return;
            }

            RefreshUnreadMails();

            var data = Properties.myInfoData.MyInfo;
            
            // Energy is shown against a limit of 100, while gold and gems keep SetData's default
            // of no limit.
            headerBarComponent.SetData(data.energy, data.gold, data.gem, 100, useSilent:true);
            
        }

        private void OnChangeAppearance(object obj)
        {
            // The payload must implement IHeaderBarAppearanceConfig; any other object makes this
            // cast throw.
            IHeaderBarAppearanceConfig config = (IHeaderBarAppearanceConfig)obj;

            headerBarComponent.SetWindowName(config.HeaderBarWindowName);
            // Each of these setters stores the flag and also shows or hides the matching objects
            // on the component.
            headerBarComponent.ShouldShowWindowName = config.ShouldHeaderBarShowWindowName;
            headerBarComponent.ShouldShowButtonBack = config.ShouldHeaderBarShowButtonBack;
            headerBarComponent.ShouldShowCurrencyButtons = config.ShouldHeaderBarShowCurrencyButtons;
            headerBarComponent.ShouldShowOptionButtons = config.ShouldHeaderBarShowOptionButtons;

            // This toggles the back button's parent, while ShouldShowButtonBack toggles the button
            // itself, so the button is visible only when both allow it.
            headerBarComponent.TurnOnBackButton(!config.HideBackButton);
            // Replaces the previous back action, so a config without one leaves back clicks doing
            // nothing.
            overrideBackClicked = config.OnBackAction;
            
        }
        #endregion
    }
