/*
 * Edits a guild's settings in a window: off-chain fields (description, avatar) and on-chain fields
 * (name, master and fraction-owner earning percentages, seat price). Setting properties fills
 * every field from them and works out whether an edit window is waiting, open or closed, which
 * then drives a per-frame countdown in Update. Each input's end-edit handler validates the text
 * and either stores it in a current* field or keeps the previous value, and submit reads those
 * stored values rather than the raw input text. The window also serves as datasource and delegate
 * for the avatar picker, keeping a tentative and a committed avatar index.
 */
using System;
using System.Linq;
using UnityEngine;
using deVoid.UIFramework;
using UnityEngine.UI;
using UnityEngine.Serialization;
using TMPro;
using Game.Extensions;
using Game.Voody.UniLinq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using FancyScrollView;
using ScriptableObjectArchitecture;

/// <summary>
/// A controller for the Guild Setting Window.
/// </summary>
public class GuildSettingWindow : AWindowController<GuildSettingWindowProperties>, IAvatarBrowserDatasource, IAvatarBrowserDelegate
{
    [SerializeField] private TMP_Text textTile;
    [SerializeField] private AvatarComponent guildAvatarComponent;
    [SerializeField] private TMP_InputField inputFieldGuildName;
    [SerializeField] private TMP_InputField inputFieldGuildDescription;
    [SerializeField] private TMP_InputField inputGuildMasterEarnings;
    [SerializeField] private TMP_Text textGuildEditLimit;
    [SerializeField] private TMP_Text textGuildEditTimeLimit;
    [SerializeField] private TMP_Text textGuildEditTimeTitle;
    [SerializeField] private TMP_Text textGuildMasterEarnings;
    [SerializeField] private TMP_InputField inputFractionOwnerEarnings;
    [SerializeField] private TMP_Text textFractionOwnerEarnings;
    [SerializeField] private TMP_Text textSeatOwnerEarnings;
    [SerializeField] private TMP_InputField inputSlotPriceIos;
    [SerializeField] private TMP_Text textSlotPrice;
    [SerializeField] private Image[] editIcons;
    [SerializeField] private TMP_Text textSlotMinimumPrice;
    [SerializeField] private ScriptableGuildAvatarConfig guildAvatars;
    [SerializeField] private AvatarSelectHolder avatarSelectHolder;
    [SerializeField] private RectTransform holderTransform;
    [SerializeField] private float viewOnlySizeBonus;

    /// <summary>
    /// Holder size captured the first time properties are set, so later property sets restore that
    /// same size.
    /// </summary>
    private Vector2? defaultHolderSize;
    private string selectedGuildSymbol;
    /// <summary>
    /// Avatar highlighted in the picker; it becomes selectedAvatarIndex only when the pick is
    /// confirmed.
    /// </summary>
    private int currentSelectAvatarIndex;
    private int selectedAvatarIndex;
    private float currentGuildMasterEarnings;
    private float currentGuildFractionOwnerEarnings;
    private double currentSlotPrice;
    /// <summary>
    /// Seconds left in the current countdown, to either the start or the end of the edit window;
    /// Update counts it down to 0.
    /// </summary>
    private float timeRemainEdit;

    private UpdateStatus currentUpdateStatus = UpdateStatus.Unavailable;
    private string textGuildEditFormatNormal = "Guild earning edit {0}";
    private string textOutOfGuildEditFormatNormal = "Guild earning edit <color=#FF6161>{0}</color>";
    [SerializeField] private string textBeforeUpdatePeriod = "Available in";
    [SerializeField] private string textInUpdatePeriod = "Expired in";

    private enum UpdateStatus
    {
        Waiting = 0,
        Available = 1,
        Unavailable = 2,
    }

    protected override void Awake()
    {
        base.Awake();
        avatarSelectHolder.SetDatasource(this);
        avatarSelectHolder.SetDelegate(this);
        textSlotMinimumPrice.text = SdkGuildHelper.GetGuildMinimumSlotPriceText();
    }

    /// <summary>
    /// Fields are filled first, then the title, then the holder is reset to its cached size.
    /// </summary>
    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        ApplyPropertiesField();
        textTile.text = Properties.title;
        if (!defaultHolderSize.HasValue)
        {
            defaultHolderSize = holderTransform.sizeDelta;
        }
        holderTransform.sizeDelta = defaultHolderSize.Value;
    }

    // Update is called once per frame
    void Update()
    {
        // Once the countdown hits 0 it stops here; it only resumes if DetectCanUpdateInfoPeriod
        // sets a new positive value.
        if (timeRemainEdit > 0)
        {
            timeRemainEdit = Mathf.Max(timeRemainEdit - Time.deltaTime, 0.0f);
            if (timeRemainEdit == 0)
            {
                // At the end of a Waiting countdown the status is recomputed, which normally moves
                // to Available with a fresh countdown to the end time; at the end of an Available
                // one it becomes Unavailable and the earnings inputs lock.
                if (currentUpdateStatus == UpdateStatus.Waiting || currentUpdateStatus == UpdateStatus.Available)
                {
                    DetectCanUpdateInfoPeriod(Properties.startAllowUpdateTimestamp, Properties.endAllowUpdateTimestamp);
                    OpenToEditOnChainFields();
                }
                textGuildEditTimeLimit.text = "<color=#FF6161>" + "00:00:00" + "</color>";
                return;
            }

            SetResetInTime(timeRemainEdit);
        }
    }

    private void SetResetInTime(float second)
    {
        //Convert the seconds to TimeSpan. TimeSpan has a TotalHours property unlike Datetime
        TimeSpan t = TimeSpan.FromSeconds(second);
        //Next we format it to the desired string format with '0' padding. Note that time is in 24 hour format now.
        string formatedTime = t.ToString(@"hh\:mm\:ss");
        //Show the ouput
        textGuildEditTimeLimit.text = formatedTime;
    }

    private void ApplyPropertiesField()
    {
        // Earnings are cached as floats; the end-edit handlers and the submit read these cached
        // values, not the input text.
        currentGuildMasterEarnings = (float)Properties.guildMasterEarning;
        currentGuildFractionOwnerEarnings = (float)Properties.guildFractionOwnerEarnings;
        currentSlotPrice = Properties.guildSeatPrice;
        // A count of 0 or less is shown with the red format.
        if (Properties.numberAllowUpdate <= 0)
        {
            textGuildEditLimit.text = string.Format(textOutOfGuildEditFormatNormal, Properties.numberAllowUpdate);
        }
        else
        {
            textGuildEditLimit.text = string.Format(textGuildEditFormatNormal, Properties.numberAllowUpdate);
        }
        // DetectCanUpdateInfoPeriod below overwrites this with the real countdown.
        timeRemainEdit = Properties.endAllowUpdateTimestamp;
        // Both the tentative and the committed avatar start at the guild's current avatar.
        selectedAvatarIndex = currentSelectAvatarIndex = FindGuildIconIndex(Properties.avatarCode);
        guildAvatarComponent.ApplyImageIcon(Properties.avatarCode);
        inputFieldGuildName.text = Properties.guildName;
        inputFieldGuildDescription.text = Properties.guildDescription;
        inputGuildMasterEarnings.text = currentGuildMasterEarnings.ToString();
        inputFractionOwnerEarnings.text = currentGuildFractionOwnerEarnings.ToString();
        inputSlotPriceIos.text = Properties.guildSeatPrice.ToString();
        textGuildMasterEarnings.text = SdkGuildHelper.FormatPercentInput(currentGuildMasterEarnings);
        textFractionOwnerEarnings.text = SdkGuildHelper.FormatPercentInput(currentGuildFractionOwnerEarnings);
        // Seat owners get what remains of 100 percent, e.g. 30 and 20 leave 50.
        textSeatOwnerEarnings.text = SdkGuildHelper.FormatPercentInput(100 - currentGuildMasterEarnings - currentGuildFractionOwnerEarnings);
        textSlotPrice.text = SdkGuildHelper.FormatSeatPrice(currentSlotPrice);
        DetectCanUpdateInfoPeriod(Properties.startAllowUpdateTimestamp, Properties.endAllowUpdateTimestamp);
        OpenToEditOnChainFields();
    }

    /// <summary>
    /// Editing needs the current time in [start, end) and at least one remaining update. Only the
    /// two earnings inputs and the edit icons follow this; the other inputs are left as they are.
    /// </summary>
    private void OpenToEditOnChainFields()
    {
        var currentTimestamp = TimeUtil.ToTimestampSeconds(DateTime.UtcNow);
        bool isInEditPeriod = (currentTimestamp >= Properties.startAllowUpdateTimestamp &&
                              currentTimestamp < Properties.endAllowUpdateTimestamp) &&
                              Properties.numberAllowUpdate > 0;
        inputGuildMasterEarnings.interactable = isInEditPeriod;
        inputFractionOwnerEarnings.interactable = isInEditPeriod;
        foreach (var e in editIcons)
        {
            if (e != null)
            {
                e.gameObject.SetActive(isInEditPeriod);
            }
        }
    }

    /// <summary>
    /// Picks one of three states from the current time. With now = 1000, start = 1200, end = 5000
    /// it is Waiting with 200 s left; with now = 2000 it is Available with 3000 s left; with now
    /// &gt;= 5000 it is Unavailable and the countdown is 0.
    /// </summary>
    private void DetectCanUpdateInfoPeriod(long startAllowUpdate, long endAllowUpdate)
    {
        var currentTimestamp = TimeUtil.ToTimestampSeconds(DateTime.UtcNow);
        if (currentTimestamp < startAllowUpdate)
        {
            timeRemainEdit = startAllowUpdate - currentTimestamp;
            currentUpdateStatus = UpdateStatus.Waiting;
            textGuildEditTimeTitle.text = "Available in";
        }
        else if (currentTimestamp >= startAllowUpdate && currentTimestamp < endAllowUpdate)
        {
            timeRemainEdit = endAllowUpdate - currentTimestamp;
            currentUpdateStatus = UpdateStatus.Available;
            textGuildEditTimeTitle.text = "Expired in";
        }
        else
        {
            // The title text is not changed in this branch, so it keeps its previous value.
            timeRemainEdit = 0;
            currentUpdateStatus = UpdateStatus.Unavailable;
            textGuildEditTimeLimit.text = "<color=#FF6161>00:00:00</color>";
        }
    }

    /// <summary>
    /// An avatar code not in the config falls back to index 0, the first avatar.
    /// </summary>
    private int FindGuildIconIndex(string iconPath)
    {
        for (int i = 0; i < guildAvatars.Count; i++)
        {
            if (guildAvatars[i].Equals(iconPath))
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Add any additional listeners here.
    /// </summary>
    protected override void AddListeners()
    {
        base.AddListeners();
        avatarSelectHolder.onConfirmAvatar.AddListener(OnConfirmAvatar);
        inputFieldGuildDescription.onEndEdit.AddListener(OnGuildDescriptionEndEdit);
        inputGuildMasterEarnings.onEndEdit.AddListener(OnInputGuildMasterEarningsEndEdit);
        inputFractionOwnerEarnings.onEndEdit.AddListener(OnFractionOwnerEarningsEndEdit);
        inputSlotPriceIos.onEndEdit.AddListener(OnSlotPriceEndEdit);
        inputGuildMasterEarnings.onValueChanged.AddListener(OnInputGuildMasterEarningValueChanged);
        inputFractionOwnerEarnings.onValueChanged.AddListener(OnFractionOwnerEarningValueChanged);
        inputSlotPriceIos.onValueChanged.AddListener(OnSlotPriceValueChanged);
    }

    /// <summary>
    /// Remember to remove your listeners!
    /// </summary>
    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        inputFieldGuildDescription.onEndEdit.RemoveListener(OnGuildDescriptionEndEdit);
        avatarSelectHolder.onConfirmAvatar.RemoveListener(OnConfirmAvatar);
        inputGuildMasterEarnings.onEndEdit.RemoveListener(OnInputGuildMasterEarningsEndEdit);
        inputFractionOwnerEarnings.onEndEdit.RemoveListener(OnFractionOwnerEarningsEndEdit);
        inputSlotPriceIos.onEndEdit.RemoveListener(OnSlotPriceEndEdit);
        inputGuildMasterEarnings.onValueChanged.RemoveListener(OnInputGuildMasterEarningValueChanged);
        inputFractionOwnerEarnings.onValueChanged.RemoveListener(OnFractionOwnerEarningValueChanged);
        inputSlotPriceIos.onValueChanged.RemoveListener(OnSlotPriceValueChanged);
    }

    private void OnGuildDescriptionEndEdit(string value)
    {

    }

    private void OnInputGuildMasterEarningsEndEdit(string value)
    {
        // Values from 10 to 80 inclusive are stored; an out-of-range or empty entry keeps the
        // previous value.
        if (!string.IsNullOrEmpty(value) && !string.IsNullOrWhiteSpace(value))
        {
            var inputValue = float.Parse(value);
            if (inputValue < 10 || inputValue > 80)
            {
                ToastNew.Show("Guild Master Earning must greater than 10% and less than 80%", 1.5f);
            }
            else
            {
                currentGuildMasterEarnings = inputValue;
            }
        }
        else
        {
            ToastNew.Show("This input cannot be empty", 1.5f);
        }

        // The input is rewritten from the stored value, so a rejected entry is reverted on screen.
        inputGuildMasterEarnings.text = currentGuildMasterEarnings.ToString();
        textGuildMasterEarnings.text = SdkGuildHelper.FormatPercentInput(currentGuildMasterEarnings);
        // The seat-owner share is floored at 10: master 50 and fraction 45 give 5, which is shown
        // as 10.
        float seatOwnerEarnings = Mathf.Max(100 - (currentGuildMasterEarnings + currentGuildFractionOwnerEarnings), 10);
        textSeatOwnerEarnings.text = SdkGuildHelper.FormatPercentInput(seatOwnerEarnings);
    }

    /// <summary>
    /// Same rules as the master earnings handler, applied to the fraction-owner share.
    /// </summary>
    private void OnFractionOwnerEarningsEndEdit(string value)
    {
        if (!string.IsNullOrEmpty(value) && !string.IsNullOrWhiteSpace(value))
        {
            var inputValue = float.Parse(value);
            if (inputValue < 10 || inputValue > 80)
            {
                ToastNew.Show("Fraction Owners must greater than 10% and less than 80%", 1.5f);
            }
            else
            {
                currentGuildFractionOwnerEarnings = inputValue;
            }
        }
        else
        {
            ToastNew.Show("This input cannot be empty", 1.5f);
        }

        inputFractionOwnerEarnings.text = currentGuildFractionOwnerEarnings.ToString();
        textFractionOwnerEarnings.text = SdkGuildHelper.FormatPercentInput(currentGuildFractionOwnerEarnings);
        float seatOwnerEarnings = Mathf.Max(100 - (currentGuildMasterEarnings + currentGuildFractionOwnerEarnings), 10);
        textSeatOwnerEarnings.text = SdkGuildHelper.FormatPercentInput(seatOwnerEarnings);
    }

    private void OnSlotPriceEndEdit(string value)
    {
        if (!string.IsNullOrEmpty(value) && !string.IsNullOrWhiteSpace(value))
        {
            double inputValue = Helper.Math.MathHelper.ParseDouble(value);
            // A price equal to the minimum is accepted; a lower one keeps the previous price. Only
            // the label is reset here, not the input text.
            if (inputValue >= SdkGuildHelper.GetGuildMinimumSlotPrice())
            {
                currentSlotPrice = inputValue;
            }
            else
            {
                ToastNew.Show($"Seat price cannot be lower than {SdkGuildHelper.FormatSeatPrice(SdkGuildHelper.GetGuildMinimumSlotPrice())}", 1.5f);
            }
        }
        else
        {
            ToastNew.Show("This input cannot be empty", 1.5f);
        }
        textSlotPrice.text = SdkGuildHelper.FormatSeatPrice(currentSlotPrice);
    }

    /// <summary>
    /// Live preview of the raw text while typing; the end-edit handler then replaces it with the
    /// formatted stored value.
    /// </summary>
    private void OnInputGuildMasterEarningValueChanged(string value)
    {
        textGuildMasterEarnings.text = value + " %";
    }

    private void OnFractionOwnerEarningValueChanged(string value)
    {
        textFractionOwnerEarnings.text = value + " %";
    }

    private void OnSlotPriceValueChanged(string value)
    {
        textSlotPrice.text = value + " ETH";
    }

    /// <summary>
    /// Commits the picker's tentative index and updates the shown icon. Closing the picker without
    /// confirming leaves the committed avatar unchanged.
    /// </summary>
    private void OnConfirmAvatar()
    {
        selectedAvatarIndex = currentSelectAvatarIndex;
        selectedGuildSymbol = GetDataAt(selectedAvatarIndex).imageUrl;
        guildAvatarComponent.ApplyImageIcon(selectedGuildSymbol);
        avatarSelectHolder.Hide();
    }

    public void OnClickChangeGuildIcon()
    {
        avatarSelectHolder.Show();
    }

    /// <summary>
    /// Intended to be hooked up to your button's OnClick event.
    /// </summary>
    public void OnClickConfirmGuildOnOffChain()
    {
        var guildDescription = inputFieldGuildDescription.text;
        var avatarCode = GetDataAt(selectedAvatarIndex).imageUrl;
        UI_Close();
        Properties.onSubmitUpdateGuildOffChain?.Invoke(new UpdateGuildForm { guildId = Properties.guildId, guildDescription = guildDescription, avatar = avatarCode });
    }

    public void OnClickConfirmGuildOnChain()
    {
        try
        {
            var guildName = inputFieldGuildName.text;
            var guildDescription = inputFieldGuildDescription.text;
            var guildMasterEarnings = inputGuildMasterEarnings.text;
            var fractionOwnerEarnings = inputFractionOwnerEarnings.text;
            if (!ValidateFormData(guildName, guildDescription))
            {
                return;
            }

            // Earnings and price come from the values stored by the end-edit handlers, so text
            // that was rejected on end edit never reaches the form.
            float inputGuildMasterEarning = currentGuildMasterEarnings;
            float inputFractionOwnerEarning = currentGuildFractionOwnerEarnings;
            // The same floor of 10 is applied here, which makes the total check below reject
            // splits whose remainder is under 10.
            float inputSeatOwnerEarning = Mathf.Max(100 - currentGuildMasterEarnings - currentGuildFractionOwnerEarnings, 10);
            double inputSeatPrice = currentSlotPrice;
            var avatarCode = GetDataAt(selectedAvatarIndex).imageUrl;

            if (inputSeatPrice < SdkGuildHelper.GetGuildMinimumSlotPrice())
            {
                ToastNew.Show("Seat price cannot be lower than  0.0005 ETH", 1.5f);
                return;
            }
            // Master 50 and fraction 40 give seat 10 for a total of 100, which passes; master 50
            // and fraction 45 give seat 10 for a total of 105, which is rejected.
            if (inputGuildMasterEarning + inputFractionOwnerEarning + inputSeatOwnerEarning > 100)
            {
                ToastNew.Show("Total guild earnings cannot be over 100%", 1.5f);
                return;
            }
            // The window closes before the callback is invoked; the form carries no seat-owner
            // share.
            UI_Close();
            Properties.onSubmitUpdateGuildOnChain?.Invoke(new UpdateGuildForm { guildId = Properties.guildId, guildName = guildName, guildDescription = guildDescription, seatPrice = inputSeatPrice, avatar = avatarCode, masterEarning = inputGuildMasterEarning, fractionEarning = inputFractionOwnerEarning });
        }
        catch (Exception err)
        {
            this.HideApiLoadingScreen();
            this.ShowException(err);
        }
    }

    /// <summary>
    /// The name must be non-blank and 6 to 25 characters. A description of exactly 500 characters
    /// still passes.
    /// </summary>
    private bool ValidateFormData(string guildName, string guildDescription)
    {
        if (string.IsNullOrEmpty(guildName) || string.IsNullOrWhiteSpace(guildName))
        {
            ToastNew.Show("Guild name cannot be empty", 1.5f);
            return false;
        }

        if (guildName.Length < 6 || guildName.Length > 25)
        {
            ToastNew.Show("Guild name must have 6 to 25 characters", 1.5f);
            return false;
        }

        if (guildDescription.Length > 500)
        {
            ToastNew.Show("Guild description must have less than 500 characters", 1.5f);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Picker callback: only the tentative index changes, and the view is refreshed so the
    /// highlight moves.
    /// </summary>
    public void OnItemClicked(int index)
    {
        currentSelectAvatarIndex = index;
        avatarSelectHolder.RefreshView();
    }

    /// <summary>
    /// Builds a fresh model on each call, with flags for the tentative and committed selections.
    /// The index is used directly on the config, so it has to be below GetDataCount.
    /// </summary>
    public AvatarModel GetDataAt(int index)
    {
        return new AvatarModel
        {
            imageUrl = guildAvatars[index],
            isTemporarySelected = index == currentSelectAvatarIndex,
            isSelected = index == selectedAvatarIndex,
        };
    }

    public int GetDataCount()
    {
        return guildAvatars.Count;
    }
}
