/*
 * Drives a guild donation dialog in which the player chooses how many gems or how much gold to
 * donate toward a trophy cap. Setting properties computes the remaining trophies. Selecting a tab
 * turns that into a min/max donation range using the tab's trophies-per-unit ratio. The amount
 * changes by typing, by tapping or holding plus/minus, or by jumping to min or max, and each path
 * ends in OnSetDonateAmount to refresh the labels. Holding is detected in Update from pointer
 * flags, and Donate passes the amount to the active tab's callback and closes the window.
 */
using System;
using deVoid.UIFramework;
using Lean.Gui;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Data passed in when the window opens; OnPropertiesSet reads it to configure the tab, limits and
/// donate button.
/// </summary>
[Serializable]
public class GuildDonateWindowProperties : WindowProperties
{
    public int selectedTab;
    public int minimumGemRequired;
    public int minimumCoinRequired;
    public int maximumTrophies;
    public int donatedTrophies;
    /// <summary>
    /// Trophies earned per gem; OnSetDonateAmount multiplies by it and OnTabSelect divides the
    /// remaining trophies by it.
    /// </summary>
    public float donateGemRatioConvert;
    public float donateCoinRatioConvert;
    public Action<int> onGemDonate;
    public Action<int> onGoldDonate;
    /// <summary>
    /// When false, the donate button is hidden and the limit object is shown instead.
    /// </summary>
    public bool canDonate;
}

public class GuildDonateWindow : AWindowController<GuildDonateWindowProperties>
{
    /// <summary>
    /// Cast to TabName, so 0 is Gem and 1 is Gold.
    /// </summary>
    private int currentTabIndex;
    
    [SerializeField] private TMP_Text textTitle;
    [SerializeField] private Image imageGold;
    [SerializeField] private Image imageGem;
    [SerializeField] private TMP_Text textDonateAmountTicket;
    [SerializeField] private TMP_Text textTrophies;
    [SerializeField] private TabBar tabBar;
    [SerializeField] private TMP_InputField textCurrentDonateAmount;
    [SerializeField] private Button buttonBackward;
    [SerializeField] private Button buttonForward;

    [SerializeField]
    private string textTitleFormat = "{0} Donate";

    [SerializeField] private string textTrophiesFormat = "{0}/{1}";
    [SerializeField] private EventTrigger minusEventTrigger;
    [SerializeField] private EventTrigger plusEventTrigger;
    [SerializeField] private LeanButton buttonDonate;
    [SerializeField] private GameObject donateLimitObject;

    /// <summary>
    /// Created in Awake and given callbacks in AddListeners, so a press and a release on each
    /// button can be told apart.
    /// </summary>
    private EventTrigger.Entry minusPointerDownEntry;
    private EventTrigger.Entry minusPointerUpEntry;
    private EventTrigger.Entry plusPointerDownEntry;
    private EventTrigger.Entry plusPointerUpEntry;

    private int maxDonateAmount;
    private int minDonateAmount;
    private int currentDonateAmount;

    /// <summary>
    /// Shared by both buttons; counts up to holdTimeTrigger (seconds) to decide that a press has
    /// become a hold.
    /// </summary>
    private float currentHoldDetectTime;
    private float currentHoldTime;
    private float holdTimeTrigger = 0.5f;

    private bool isMinusPressed;
    private bool wasMinusHold;
    private bool isPlusPressed;
    private bool wasPlusHold;
    /// <summary>
    /// Seconds to wait after each repeated step while holding. Turns 0 to 7 use their own entry,
    /// and every later turn uses the last entry, so repeats speed up from once a second to about
    /// once a frame.
    /// </summary>
    private float[] nextAddDonateAmountTick = new float[] { 1, 1, 0.5f, 0.25f, 0.1f, 
                                                          0.05f, 0.025f, 0.01f, 0.005f, 0.001f};
    private int currentAddAmountTurn;
    /// <summary>
    /// Countdown to the next repeated step; zero means a step is due.
    /// </summary>
    private float currentAddDonateAmountTick;
    /// <summary>
    /// Trophies still allowed before the cap, set in OnPropertiesSet and used for the maximum in
    /// OnTabSelect.
    /// </summary>
    private int trophiesDonateRemain;

    /// <summary>
    /// The entries are made here, before base.Awake, because AddListeners attaches callbacks to
    /// them and needs them to exist.
    /// </summary>
    protected override void Awake()
    {
        //Create event trigger entry
        minusPointerDownEntry = new EventTrigger.Entry() { eventID = EventTriggerType.PointerDown };
        minusPointerUpEntry = new EventTrigger.Entry() { eventID = EventTriggerType.PointerUp };

        plusPointerDownEntry = new EventTrigger.Entry() { eventID = EventTriggerType.PointerDown };
        plusPointerUpEntry = new EventTrigger.Entry() { eventID = EventTriggerType.PointerUp };

        //Add event trigger entry to button
        minusEventTrigger.triggers.Add(minusPointerDownEntry);
        minusEventTrigger.triggers.Add(minusPointerUpEntry);
        
        plusEventTrigger.triggers.Add(plusPointerDownEntry);
        plusEventTrigger.triggers.Add(plusPointerUpEntry);

        textCurrentDonateAmount.onEndEdit.AddListener(OnTextAmountEdited);
        
        // Selects the stored tab in the tab bar; the donation limits themselves are computed later
        // by OnTabSelect.
        tabBar.InitializeTabs();
        tabBar.SelectTab(currentTabIndex, false);
        
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        minusEventTrigger.triggers.Remove(minusPointerDownEntry);
        minusEventTrigger.triggers.Remove(minusPointerUpEntry);

        plusEventTrigger.triggers.Remove(plusPointerDownEntry);
        plusEventTrigger.triggers.Remove(plusPointerUpEntry);
        
        textCurrentDonateAmount.onEndEdit.RemoveListener(OnTextAmountEdited);
    }

    /// <summary>
    /// Unparseable or negative text becomes 0 and is then clamped, so with min 10 and max 50,
    /// typing "abc" yields 10 and typing "80" yields 50.
    /// </summary>
    private void OnTextAmountEdited(string value)
    {
        var amount = 0;

        if (int.TryParse(value, out amount))
        {
            if (amount < 0)
                amount = 0;
        }
        else
            amount = 0;

        // With no trophies left (max 0) the amount is forced to 0 rather than clamped up to the
        // minimum.
        currentDonateAmount = maxDonateAmount == 0? 0 : Mathf.Clamp(amount, minDonateAmount, maxDonateAmount);
        OnSetDonateAmount(currentDonateAmount);
    }

    /// <summary>
    /// A press counts as a hold after 0.5 s. That frame returns early, so the first repeated step
    /// happens on the next frame.
    /// </summary>
    private void Update()
    {
        if (isPlusPressed && !wasPlusHold)
        {
            currentHoldDetectTime = Mathf.Min(currentHoldDetectTime + Time.deltaTime, holdTimeTrigger);

            if (currentHoldDetectTime == holdTimeTrigger)
            {
                wasPlusHold = true;
                currentHoldDetectTime = 0;
                return;
            }
        }

        if (isMinusPressed && !wasMinusHold)
        {
            currentHoldDetectTime = Mathf.Min(currentHoldDetectTime + Time.deltaTime, holdTimeTrigger);

            if (currentHoldDetectTime == holdTimeTrigger)
            {
                wasMinusHold = true;
                currentHoldDetectTime = 0;
                return;
            }
        }

        //Do the increase by hold
        if (wasMinusHold || wasPlusHold)
        {
            currentHoldTime += Time.deltaTime;

            if (wasMinusHold)
            {
                IncreaseDonateOverTime(-1);
                return;
            }

            if (wasPlusHold)
            {
                IncreaseDonateOverTime(1);
                return;
            }
        }
    }

    private void IncreaseDonateOverTime(int value)
    {
        // The first step after a hold fires at once, and each later step waits for the countdown.
        // With min 10 that gives +10, then +10 after 1 s, +10 after another 1 s, then +10 every
        // 0.5 s, and so on.
        if (currentAddDonateAmountTick == 0)
        {
            AddDonateAmount(value * minDonateAmount);
            currentAddDonateAmountTick = GetNextAddDonateTick(currentAddAmountTurn);
            currentAddAmountTurn++;
        } 
        else
        {
            currentAddDonateAmountTick = Mathf.Max(currentAddDonateAmountTick - Time.deltaTime, 0f);
        }
    }

    private float GetNextAddDonateTick(int currentAddAmountTurn)
    {
        if (currentAddAmountTurn < 8)
        {
            return nextAddDonateAmountTick[currentAddAmountTurn];
        }

        return nextAddDonateAmountTick[9];
    }

    /// <summary>
    /// Resets all hold and repeat state so each press starts a fresh hold timeline, and marks only
    /// plus as pressed.
    /// </summary>
    private void OnPlusPointerDown(BaseEventData args)
    {
        wasPlusHold = false;
        wasMinusHold = false;

        currentHoldTime = 0;
        currentAddAmountTurn = 0;
        currentAddDonateAmountTick = 0;
        
        isPlusPressed = true;
        isMinusPressed = false;

        if(!wasMinusHold)
            currentHoldDetectTime = 0;
    }
    
    private void OnPlusPointerUp(BaseEventData args)
    {
        // A release before the hold threshold counts as one tap step. Releasing after a hold adds
        // nothing extra.
        if (!wasPlusHold && isPlusPressed)
        {
            AddDonateAmount(minDonateAmount);
        }

        wasPlusHold = false;
        isPlusPressed = false;
    }

    private void OnMinusPointerDown(BaseEventData args)
    {
        wasPlusHold = false;
        wasMinusHold = false;

        currentHoldTime = 0;
        currentAddAmountTurn = 0;
        currentAddDonateAmountTick = 0;
        
        isMinusPressed = true;
        isPlusPressed = false;

        if(!wasPlusHold)
            currentHoldDetectTime = 0;
    }

    private void OnMinusPointerUp(BaseEventData args)
    {
        if (!wasMinusHold && isMinusPressed)
        {
            AddDonateAmount(-minDonateAmount);
        }

        wasMinusHold = false;
        isMinusPressed = false;
    }

    /// <summary>
    /// Steps are multiples of the minimum donation, clamped into [min, max]. With min 10 and max
    /// 35, pressing plus at 30 gives 35.
    /// </summary>
    private void AddDonateAmount(int value)
    {
        currentDonateAmount = maxDonateAmount == 0? 0 : Mathf.Clamp(currentDonateAmount + value, minDonateAmount, maxDonateAmount);
        OnSetDonateAmount(currentDonateAmount);
    }


    /// <summary>
    /// trophiesDonateRemain must be set before OnTabSelect, which uses it to compute the maximum
    /// donation.
    /// </summary>
    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        currentTabIndex = Properties.selectedTab;
        buttonDonate.gameObject.SetActive(Properties.canDonate);
        donateLimitObject.SetActive(!Properties.canDonate);
        trophiesDonateRemain = Properties.maximumTrophies - Properties.donatedTrophies;
        tabBar.SelectTab(currentTabIndex, false);
        // Called directly so the limits and labels are computed even though the tab bar was synced
        // with the flag set to false.
        OnTabSelect(currentTabIndex);
    }

    private void OnTabSelect(int index)
    {
        currentTabIndex = index;
        // The enum name fills the format, giving for example "Gem Donate".
        textTitle.text = string.Format(textTitleFormat, (TabName)index);

        switch ((TabName)index)
        {
            case TabName.Gem:
                // Rounded up so the maximum can reach the cap. With 95 trophies left and a ratio
                // of 10, 9.5 becomes 10 gems, worth 100 trophies.
                maxDonateAmount = Mathf.CeilToInt(trophiesDonateRemain / Properties.donateGemRatioConvert);
                minDonateAmount = Properties.minimumGemRequired;
                imageGem.gameObject.SetActive(true);
                imageGold.gameObject.SetActive(false);
                break;
            case TabName.Gold:
                maxDonateAmount = Mathf.CeilToInt(trophiesDonateRemain / Properties.donateCoinRatioConvert);
                minDonateAmount = Properties.minimumCoinRequired;
                imageGem.gameObject.SetActive(false);
                imageGold.gameObject.SetActive(true);
                break;
        }

        // Each tab switch resets the amount to that tab's minimum.
        currentDonateAmount = minDonateAmount;
        OnSetDonateAmount(currentDonateAmount);
    }

    /// <summary>
    /// Refreshes the amount label, the trophy progress text and the input field from one amount,
    /// without clamping.
    /// </summary>
    private void OnSetDonateAmount(int amount)
    {
        textDonateAmountTicket.text = amount.ToString();

        var convertToTrophies = 0;

        switch ((TabName)currentTabIndex)
        {
            case TabName.Gem:
                // The cast truncates: 3 units at a ratio of 2.5 shows 7 trophies, not 7.5.
                convertToTrophies = (int)(Properties.donateGemRatioConvert * amount);
                break;
            case TabName.Gold:
                convertToTrophies = (int)(Properties.donateCoinRatioConvert * amount);
                break;
        }

        // Shows the trophies already donated plus this donation, out of the maximum.
        textTrophies.text = string.Format(textTrophiesFormat, (convertToTrophies + Properties.donatedTrophies), Properties.maximumTrophies);
        textCurrentDonateAmount.text = amount.ToString();
    }

    /// <summary>
    /// Hooks the tab bar, the min/max buttons, the pointer entries and the donate button;
    /// RemoveListeners undoes each one.
    /// </summary>
    protected override void AddListeners()
    {
        base.AddListeners();
        tabBar.onSelectTab.AddListener(OnTabSelect);
        buttonBackward.onClick.AddListener(OnBackwardClicked);
        buttonForward.onClick.AddListener(OnForwardClicked);

        //Add pointer down and pointer up callback
        minusPointerDownEntry.callback.AddListener(OnMinusPointerDown);
        minusPointerUpEntry.callback.AddListener(OnMinusPointerUp);
        plusPointerDownEntry.callback.AddListener(OnPlusPointerDown);
        plusPointerUpEntry.callback.AddListener(OnPlusPointerUp);

        buttonDonate.OnClick.AddListener(OnDonateClicked);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        tabBar.onSelectTab.RemoveListener(OnTabSelect);
        buttonBackward.onClick.RemoveListener(OnBackwardClicked);
        buttonForward.onClick.RemoveListener(OnForwardClicked);

        minusPointerDownEntry.callback.RemoveListener(OnMinusPointerDown);
        minusPointerUpEntry.callback.RemoveListener(OnMinusPointerUp);
        plusPointerDownEntry.callback.RemoveListener(OnPlusPointerDown);
        plusPointerUpEntry.callback.RemoveListener(OnPlusPointerUp);
        
        buttonDonate.OnClick.RemoveListener(OnDonateClicked);
    }

    /// <summary>
    /// Jumps straight to the minimum donation.
    /// </summary>
    private void OnBackwardClicked()
    {
        currentDonateAmount = minDonateAmount;
        OnSetDonateAmount(currentDonateAmount);
    }

    /// <summary>
    /// Jumps straight to the maximum donation, which is 0 when no trophies remain.
    /// </summary>
    private void OnForwardClicked()
    {
        currentDonateAmount = maxDonateAmount;
        OnSetDonateAmount(currentDonateAmount);
    }
    
    /// <summary>
    /// Either callback may be null, and the window closes whether or not one ran.
    /// </summary>
    private void OnDonateClicked()
    {
        switch ((TabName)currentTabIndex)
        {
            case TabName.Gem:
                Properties.onGemDonate?.Invoke(currentDonateAmount);
                break;
            case TabName.Gold:
                Properties.onGoldDonate?.Invoke(currentDonateAmount);
                break;
        }

        UI_Close();
    }
    
    
    /// <summary>
    /// Values must follow the tab order in the tab bar, since tab indexes are cast to this enum.
    /// </summary>
    public enum TabName
    {
        Gem,
        Gold
    }
}
