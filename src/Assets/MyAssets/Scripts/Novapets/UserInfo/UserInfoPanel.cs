/*
 * A small popup placed at a given screen position that shows another user's avatar, name and
 * three-day trophy count, with a kick button and a link to their full profile. Setup reads a
 * UserInfoPanelProperties and colours the trophy line by whether the user can be kicked. Holding
 * the mouse outside the panel closes it.
 */
using System;
using Lean.Gui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class UserInfoPanelProperties
{
    public bool      showRightArrow;
    public Vector3   panelPosition;
    public Action    onKickCallback;
    public bool      isSellingSlot;
    public string    userName;
    public string    avatarPath;
    public int       trophy;
    public bool      canKick;
    public bool      isBanned;
    public int       userId;
}

public class UserInfoPanel : BasePanel
{
    [SerializeField]                 private RectTransform panelHolder;
    [SerializeField]                 private AvatarComponent avatarComponent;
    [SerializeField]                 private TMP_Text                textUsername;
    [SerializeField]                 private TMP_Text                textTrophiesLast3Days;
    [SerializeField]                 private Image                   imageTrophy;
    [SerializeField]                 private Color                   normalColor;
    [SerializeField]                 private Color                   notEnoughColor;
    [SerializeField] private UltimateButton buttonKick;
    [SerializeField]                 private GameObject[]            arrObjArrow;
    
    private RectTransform            _rectTransform;


    /// <summary>
    /// Looks up the component on first access and reuses it afterwards.
    /// </summary>
    private RectTransform RectTransform => _rectTransform ?? (_rectTransform = GetComponent<RectTransform>());
    
    [Header("Language")]
    [SerializeField]                 private string                  textTrophiesFormat = "<color={1}>{0}</color> Last 3 Days";
    [SerializeField]                 private string buttonKickText       = "Kick Member";
    private                                  UserInfoPanelProperties         _properties;

    void OpenUserProfile()
    {
        var panelProperties = new OtherUserProfilePopupProperties
        {
            userName = _properties.userName,
            userID = _properties.userId,
        };

        // The panel closes before the profile popup opens, so only the popup stays on screen.
        TurnOff();
        UIPetopiaExtionsion.ShowPopup(this,  UINameType.OtherUserProfilePopup, panelProperties);
    }
    public void Setup(UserInfoPanelProperties properties)
    {
        _properties      = properties;

        avatarComponent.ApplyImageIcon(SdkGuildHelper.GetUserAvatarUrl(properties.avatarPath));
        textUsername.text = properties.userName;
        panelHolder.position = properties.panelPosition;
        
        // Index 0 is the arrow shown when showRightArrow is false and index 1 when it is true, so
        // the array needs at least two entries.
        arrObjArrow[0].SetActive(!properties.showRightArrow);
        arrObjArrow[1].SetActive(properties.showRightArrow);

        var trophiesTextColor = properties.canKick ? normalColor : notEnoughColor;
        imageTrophy.color            = properties.canKick ? normalColor : notEnoughColor;
        textTrophiesLast3Days.text   = string.Format(textTrophiesFormat, properties.trophy, "#" + ColorUtility.ToHtmlStringRGBA(trophiesTextColor));
        
        
        // The button is interactable only when canKick is true; its visibility is decided below.
        buttonKick.SetState(properties.canKick ? UltimateButton.State.Normal : UltimateButton.State.Disabled, properties.canKick);
        buttonKick.SetText(buttonKickText);

        // Shown only for a kickable user who is neither banned nor in a selling slot.
        var showButtonKick = properties.canKick && !properties.isBanned && !properties.isSellingSlot;
        
        if (showButtonKick)
        {
            buttonKick.gameObject.SetActive(showButtonKick);
        }
    }

    private void Update()
    {
        // GetMouseButton is true on every frame the button is held, so pressing or dragging
        // anywhere outside this panel's rect closes it.
        if (Input.GetMouseButton(0) && 
            !RectTransformUtility.RectangleContainsScreenPoint(RectTransform, Input.mousePosition))
        {
            TurnOff();
        }
    }

    public void OnClickKickUser()
    {
        // The panel closes before the callback runs; a null callback is skipped.
        TurnOff();
        _properties.onKickCallback?.Invoke();
    }
}
