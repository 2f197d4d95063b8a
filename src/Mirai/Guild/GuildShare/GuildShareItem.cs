/*
 * Renders one row of a guild share listing and reports button clicks back to its owner by row
 * position. A caller fills the row through ApplyData, which stores the index that both button
 * handlers later pass through onBuyClicked and onSellClicked, so the owner can map a click back to
 * its data. Awake subscribes the buttons and OnDestroy removes the same handlers.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildShareItem : MonoBehaviour
{
    [SerializeField] private Image imageCup;
    /// <summary>
    /// Indexed by rank minus one in SetGuildRank, so it needs at least three sprites to cover ranks
    /// 1 to 3.
    /// </summary>
    [SerializeField] private Sprite[] imageCups;
    [SerializeField] private TMP_Text textGuildIndex;
    [SerializeField] private AvatarComponent avatarComponent;
    [SerializeField] private TMP_Text textGuildName;
    [SerializeField] private TMP_Text textGuildLeader;
    [SerializeField] private TMP_Text textGuildShareQuantity;
    [SerializeField] private TMP_Text textGuildSharePrices;
    [SerializeField] private TMP_Text textMiraiPoint;

    [SerializeField] private Button buttonSell;
    [SerializeField] private Button buttonBuy;

    [SerializeField] private GameObject highlightObject;
    
    [SerializeField] public UnityEngine.Events.UnityEvent<int> onBuyClicked = new UnityEngine.Events.UnityEvent<int>();
    [SerializeField] public UnityEngine.Events.UnityEvent<int> onSellClicked = new UnityEngine.Events.UnityEvent<int>();

    /// <summary>
    /// Composite format whose one slot takes the data model's point value, so 25 gives "(+25 Mirai
    /// Points)".
    /// </summary>
    [SerializeField] private string miraiPointFormat = "(+{0} Mirai Points)";
    private string sharePriceFormat = "{0} ETH";
    /// <summary>
    /// Row position set by ApplyData; it stays 0 until ApplyData runs, so a click before then
    /// reports 0.
    /// </summary>
    private int index;

    private void Awake()
    {
        buttonSell.onClick.AddListener(OnSellClicked);
        buttonBuy.onClick.AddListener(OnBuyClicked);
    }
    private void OnDestroy()
    {
        buttonSell.onClick.RemoveListener(OnSellClicked);
        buttonBuy.onClick.RemoveListener(OnBuyClicked);
    }
    private void OnSellClicked()
    {
        onSellClicked?.Invoke(index);
    }

    private void OnBuyClicked()
    {
        onBuyClicked?.Invoke(index);
    }
    public void ApplyData(int index, GuildSharesDataModel dataModel)
    {
        this.index = index;
        SetGuildRank(dataModel.guildRank);
        textGuildName.text = dataModel.guildName;
        textGuildLeader.text = dataModel.guildLeader;
        textGuildShareQuantity.text = dataModel.sharesQuantity.ToString();
        // The custom format drops trailing zeros and keeps up to nine decimals, so 0.0500 shows as
        // "0.05 ETH" and 2 shows as "2 ETH".
        textGuildSharePrices.text = string.Format(sharePriceFormat, dataModel.sharesPrice.ToString("0.#########"));
        textMiraiPoint.text = string.Format(miraiPointFormat, dataModel.miraiPoint);
        avatarComponent.ApplyImageIcon(SdkGuildHelper.GetGuildIconPath(dataModel.guildAvatar));
        avatarComponent.ShowFrameLevel(dataModel.guildLevel);
    }

    private void SetGuildRank(int guildRank)
    {
        // Ranks 1 to 3 show a cup sprite and hide the number; any other value, including 0 or a
        // negative rank, shows the rank as text.
        if (guildRank >= 1 && guildRank <= 3)
        {
            textGuildIndex.gameObject.SetActive(false);
            imageCup.gameObject.SetActive(true);
            imageCup.sprite = imageCups[guildRank - 1];
        }
        else
        {
            textGuildIndex.gameObject.SetActive(true);
            imageCup.gameObject.SetActive(false);
            textGuildIndex.text = guildRank.ToString();
        }
    }

    /// <summary>
    /// Only the sell button is toggled here; the buy button keeps whatever visibility it already
    /// has.
    /// </summary>
    public void ShowSellButton(bool value)
    {
        buttonSell.gameObject.SetActive(value);
    }
}
