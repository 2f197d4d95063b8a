/*
 * Draws the header bar: three currency buttons, help, mail, settings and back buttons, and a
 * window-name label. A controller subscribes to the currency buttons' add-click events and the
 * back button's click through the exposed events, while the component handles help, mail and
 * settings itself. SetData pushes amounts and limits to the currency buttons, and each ShouldShow
 * property stores a flag and immediately shows or hides the matching objects.
 */
using CombatSystem.Content.Scriptable;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

    public class HeaderBarComponent : MonoBehaviour
    {
        #region Component Fields

        [SerializeField]
        private CurrencyButton buttonEnergy;
        [SerializeField]
        private CurrencyButton buttonDiamond;
        [SerializeField]
        private CurrencyButton buttonCoin;
        [SerializeField]
        private Button buttonHelp;
        [SerializeField]
        private Button buttonMail;
        [SerializeField] 
        private GameObject mailNotification;
        [SerializeField]
        private Button buttonSettings;
        [SerializeField]
        private Button buttonBack;

        [SerializeField]
        private TMP_Text textWindowName;

        #endregion

        #region Events

        /// <summary>
        /// These return the events owned by each CurrencyButton, so a listener added here sits on
        /// that button; gem clicks come from buttonDiamond.
        /// </summary>
        public Button.ButtonClickedEvent onGemClick => buttonDiamond.onAddClicked;
        public Button.ButtonClickedEvent onCoinClick => buttonCoin.onAddClicked;
        public Button.ButtonClickedEvent onEnergyClick => buttonEnergy.onAddClicked;
        public Button.ButtonClickedEvent onBackClick => buttonBack.onClick;

        #endregion

        #region Options
        /// <summary>
        /// Inspector values for the visibility flags; only the ShouldShow property setters also
        /// change the objects on screen.
        /// </summary>
        [Header("Options")]
        [SerializeField]
        private string windowName;
        [SerializeField]
        private bool shouldShowWindowName;
        [SerializeField]
        private bool shouldShowButtonBack;
        [SerializeField]
        private bool shouldShowCurrencyButtons;
        [SerializeField]
        private bool shouldShowOptionButtons;
        [SerializeField]
        private bool dontRedirectToShop;
        #endregion

        #region Item Datas

        [SerializeField]
        private ScriptableGameItem energyGameItemData;
        [SerializeField]
        private ScriptableGameItem coinGameItemData;
        [SerializeField]
        private ScriptableGameItem gemGameItemData;

        [SerializeField]
        private ScriptableUserInventory userInventory;

        #endregion
        
        public bool ShouldShowButtonBack
        {
            get => shouldShowButtonBack;

            set 
            {
                // The flag is stored before it is applied, so reading the property afterwards
                // matches what is shown.
                shouldShowButtonBack = value;
                ShowButtonBack(value);
            }
        }

        public bool ShouldShowWindowName
        {
            get => shouldShowWindowName;

            set 
            {
                shouldShowWindowName = value;
                ShowWindowName(value);
            }
        }

        public bool ShouldShowCurrencyButtons
        {
            get => shouldShowCurrencyButtons;

            set 
            {
                shouldShowCurrencyButtons = value;
                ShowCurrencyButtons(value);
            }
        }

        public bool ShouldShowOptionButtons
        {
            get => shouldShowOptionButtons;

            set 
            {
                shouldShowOptionButtons = value;
                ShowOptionButtons(value);
            }
        }

        public Button BtnBack => buttonBack;

        #region Unity

        private void Awake()
        {
            // Help, mail and settings are handled inside this component, and OnDestroy removes
            // these same listeners.
            buttonHelp.onClick.AddListener(OnHelpClicked);
            buttonMail.onClick.AddListener(OnMailClicked);
            buttonSettings.onClick.AddListener(OnSettingsClicked);
        }

        private void OnDestroy()
        {
            buttonHelp.onClick.RemoveListener(OnHelpClicked);
            buttonMail.onClick.RemoveListener(OnMailClicked);
            buttonSettings.onClick.RemoveListener(OnSettingsClicked);
        }

        #endregion

        #region Public

        /// <summary>
        /// energyLimit defaults to 100, and coin and gem default to no limit; useSilent is passed
        /// unchanged to all three buttons. For example, SetData(30, 500, 12) gives energy 30 with
        /// limit 100, and coin 500 and gem 12 with no limit.
        /// </summary>
        public void SetData(int energy, int coin, int gem, int? energyLimit = 100, int? coinLimit = null, int? gemLimit = null, bool useSilent = false)
        {
            buttonEnergy.SetAmount(energy,energyLimit,useSilent);
            buttonCoin.SetAmount(coin,coinLimit,useSilent);
            buttonDiamond.SetAmount(gem,gemLimit,useSilent);
        }

        public void SetUnReadEmails(int email)
        {
            
        }
        
        public void TurnOnBackButton(bool isOn)
        {
            // This hides the back button's parent object, which works apart from ShowButtonBack,
            // the method that toggles the button itself.
            BtnBack.transform.parent.gameObject.SetActive(isOn);
        }

        private void OnHelpClicked()
        {
        }

        private void OnMailClicked()
        {
            UIPetopiaExtionsion.ShowPopup(this, UINameType.MailBoxPopup);
        }

        public void ShowMailNotification(bool value)
        {
            // The mail badge is optional; without it, this call does nothing.
            if (mailNotification != null)
            {
                mailNotification.SetActive(value);
            }
        }

        private void OnSettingsClicked()
        {
            UIPetopiaExtionsion.ShowPopup(this, UINameType.SettingWindow);
        }

        public void SetWindowName(string windowName)
        {
            textWindowName.text = windowName;
        }

        public void ShowButtonBack(bool value)
        {
            buttonBack?.gameObject.SetActive(value);
        }

        public void ShowWindowName(bool value)
        {
            textWindowName.gameObject.SetActive(value);
        }

        public void ShowCurrencyButtons(bool value)
        {
            buttonDiamond?.gameObject.SetActive(value);
            buttonEnergy?.gameObject.SetActive(value);
            buttonCoin?.gameObject.SetActive(value);
        }

        public void ShowOptionButtons(bool value)
        {
            // Help stays hidden whatever value is passed; only mail and settings follow it.
            buttonHelp?.gameObject.SetActive(false);
            buttonMail?.gameObject.SetActive(value);
            buttonSettings?.gameObject.SetActive(value);
        }

        #endregion
    }
