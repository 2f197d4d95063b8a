/*
 * Popup showing the terms of a single hero lease: level, a hero card, days, cost, and remaining
 * rent time with a progress bar, filled from its properties when they are set. Its only input is a
 * close button.
 */
using deVoid.UIFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GuildRentLeaseNftHeroPopupProperties : WindowProperties
{
    public string title;
    public string heroAvatar;
    public int heroLevel;
    public string heroName;
    public int heroStars;
    public int days;
    public int cost;
    public long rentRemainTime;
    public long rentDuration;
}

public class GuildRentLeaseNftHeroPopup : AWindowController<GuildRentLeaseNftHeroPopupProperties>
{
    [SerializeField] private Button buttonClose;
    
    [SerializeField] private TMP_Text textHeroLevel; 
    /// <summary>
    /// Composite format with the level as {0}; the default turns level 7 into Lv.7.
    /// </summary>
    [SerializeField] private string heroLevelFormat = "Lv.{0}";
    
    [SerializeField] private GuildRentNftViewItem heroRentItem;

    [SerializeField] private TMP_Text textDays;
    [SerializeField] private TMP_Text textCost;
    [SerializeField] private TMP_Text textOwnerPolicy;
    [SerializeField] private TMP_Text textGuildPolicy;
    
    [SerializeField] private TMP_Text textRentRemainTime;
    /// <summary>
    /// Composite format that receives the remaining-time text as {0}.
    /// </summary>
    [SerializeField] private string remainTimeFormat;

    [SerializeField] private Image imageRentProcess;

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();

        textHeroLevel.text = string.Format(heroLevelFormat, Properties.heroLevel);
        
        // The card is shown outside a list, so it gets index -1, and the model's priceRentPerDay
        // stays at its default of 0.
        heroRentItem.SetData(
            new GuildRentNftModel()
            {
                heroIconPath = Properties.heroAvatar,
                heroName = Properties.heroName,
                stars = Properties.heroStars,
            }, -1);

        textDays.text = Properties.days.ToString();
        // Cost is shown as a dollar amount, so 25 becomes $25.
        textCost.text = $"${Properties.cost}";
        textRentRemainTime.text = string.Format(remainTimeFormat, GetDateText(Properties.rentRemainTime));
        imageRentProcess.fillAmount = GetRentProcess(Properties.rentRemainTime, Properties.rentDuration);
    }

    private float GetRentProcess(long rentRemainTime, long rentDuration)
    {
        return 0.5f;
    }

    private string GetDateText(long rentRemainTime)
    {
        return "";
    }

    /// <summary>
    /// Paired with RemoveListeners so the close handler is removed together with the other
    /// listeners.
    /// </summary>
    protected override void AddListeners()
    {
        base.AddListeners();
        buttonClose.onClick.AddListener(OnCloseClicked);
    }
    
    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        buttonClose.onClick.RemoveListener(OnCloseClicked);
    }

    private void OnCloseClicked()
    {
        UI_Close();
    }
}
