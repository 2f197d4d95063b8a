/*
 * Floating option panel that shows a member's avatar, name and trophies for the last three days at
 * a given position, and offers a kick button. Show copies the properties and colors the trophy
 * line by whether kicking is allowed. It shrinks the panel and hides the kick button unless the
 * member can be kicked, is not banned and is not a selling slot. Button listeners are added in
 * Awake and removed in OnDestroy, and Show must run before the kick button is used because the
 * kick handler reads Properties.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class GuildOfficeMemberOptionPopupProperties
{
    public Vector3 panelPosition;
    public string userAvatarUrl;
    public string username;
    public int lastTrophies3Days;
    public bool canKick;
    public bool isBanned;
    public Action onKickCallback;
    public bool isSellingSlot;
}

public class GuildOfficeMemberOptionPopup : MonoBehaviour
{
    [SerializeField] private RectTransform panelHolder;
    [SerializeField] private AvatarComponent avatarComponent;
    [SerializeField] private TMP_Text textUsername;
    [SerializeField] private TMP_Text textTrophiesLast3Days;
    /// <summary>
    /// {0} takes the trophy count and {1} the color as a "#RRGGBBAA" hex string.
    /// </summary>
    [SerializeField] private string textTrophiesFormat = "<color={1}>{0}</color> Last 3 Days";
    [SerializeField] private Image imageTrophy;
    [SerializeField] private Color normalColor;
    [SerializeField] private Color notEnoughColor;
    [SerializeField] private Button buttonClose;
    [SerializeField] private UltimateButton buttonKick;
    [SerializeField] private string buttonKickText = "Kick Member";

    private GuildOfficeMemberOptionPopupProperties Properties = null;
    
    [SerializeField] private RectTransform contentHolderTransform;
    [SerializeField] private Vector2 defaultSize;
    [SerializeField] private Vector2 minimalSize;

    private void Awake()
    {
        AddListeners();
    }

    private void OnDestroy()
    {
        RemoveListeners();
    }

    public void Show(GuildOfficeMemberOptionPopupProperties properties)
    {
        Properties = properties;
        avatarComponent.ApplyImageIcon(SdkGuildHelper.GetUserAvatarUrl(Properties.userAvatarUrl));
        textUsername.text = Properties.username;
        panelHolder.position = Properties.panelPosition;

        var textColor = properties.canKick ? normalColor : notEnoughColor;
        imageTrophy.color = textColor;
        // Example: 120 trophies with a pure red color gives "<color=#FF0000FF>120</color> Last 3
        // Days".
        textTrophiesLast3Days.text = string.Format(textTrophiesFormat, Properties.lastTrophies3Days,
            $"#{ColorUtility.ToHtmlStringRGBA(textColor)}");
        // When canKick is false, the button is disabled here rather than hidden; the visibility
        // check below applies the stricter rule.
        buttonKick.SetState(Properties.canKick ? UltimateButton.State.Normal : UltimateButton.State.Disabled, Properties.canKick);
        buttonKick.SetText(buttonKickText);
        gameObject.SetActive(true);

        var isCanKick = properties.canKick && !properties.isBanned && !properties.isSellingSlot;
        contentHolderTransform.sizeDelta = isCanKick ? defaultSize : minimalSize;
        buttonKick.gameObject.SetActive(isCanKick);
    }

    protected void AddListeners()
    {
        buttonClose.onClick.AddListener(OnCloseClicked);
        buttonKick.onClick.AddListener(OnKickUser);
    }

    protected void RemoveListeners()
    {
        buttonClose.onClick.RemoveListener(OnCloseClicked);
        buttonKick.onClick.RemoveListener(OnKickUser);
    }

    private void OnCloseClicked()
    {
        gameObject.SetActive(false);
    }
    
    private void OnKickUser()
    {
        // This guards against a click on a disabled button. The panel hides itself before the
        // callback runs.
        if (!Properties.canKick)
        {
            return;
        }
        gameObject.SetActive(false);
       Properties.onKickCallback?.Invoke();
    }
}
