/*
 * A Unity UI panel that lets the player pick a profile avatar from their owned heroes, plus a
 * helper that recolors the two tab buttons. Opening rebuilds the avatar grid from cached hero data
 * and sets the main avatar from the stored avatar code, or else from the lowest-ingame_id hero,
 * then shows the Peto tab. Clicking a grid entry marks it as chosen; the OK button sends that
 * choice to the server and, on success, moves the selected marker to it. chooseAvatar and
 * selectedAvatar carry state between these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using UnityEngine;
using UnityEngine.UI;

public class PanelAvatar : APanel
{
    [SerializeField] private Button btnClose;
    [SerializeField] private Button btnOk;
    [SerializeField] private Button tabPeto;
    [SerializeField] private Button tabMirai;
    [SerializeField] private GameObject contentPeto;
    [SerializeField] private GameObject contentMirai;
    [SerializeField] private Avatar avatarPrefab, avatarMain;
    [SerializeField] private Transform avatarContainer;

    private List<Avatar> avatars = new List<Avatar>();
    private AvatarTab avatarTabPeto, avatarTabMirai;

    private Avatar chooseAvatar, selectedAvatar;
    private int CurAvatarId = -1;

    public AvatarTab AvatarTabPeto
    {
        get
        {
            // When the field is null, the tab button's GameObject is wrapped on each access; the
            // wrapper only looks up components, so each instance colors the same Image and text.
            return avatarTabPeto ??
                   new AvatarTab(tabPeto.gameObject);
        }
    }

    public AvatarTab AvatarTabMirai
    {
        get
        {
            return avatarTabMirai ??
                   new AvatarTab(tabMirai.gameObject);
        }
    }

    /// <summary>
    /// Listeners are added once here and removed in OnDestroy.
    /// </summary>
    private void Awake()
    {
        btnClose.onClick.AddListener(Close);
        btnOk.onClick.AddListener(SelectClickedAsync);
        tabPeto.onClick.AddListener(TabPetoClick);
        tabMirai.onClick.AddListener(TabMiraiClick);
    }

    private void OnDestroy()
    {
        btnClose.onClick.RemoveAllListeners();
        btnOk.onClick.RemoveAllListeners();
        tabPeto.onClick.RemoveAllListeners();
        tabMirai.onClick.RemoveAllListeners();
    }

    public override void Open()
    {
        base.Open();

        // The grid is rebuilt before the tab switch, so each open shows fresh data on the Peto
        // tab.
        InitAvatar();
        TabPetoClick();
    }

    private void InitAvatar()
    {
        // Entries from a previous open are destroyed first so reopening does not duplicate them.
        foreach (var item in avatars) Destroy(item.gameObject);
        avatars.Clear();

        var myHeroes = APIManager.Data.VmListHero.DictCachedHero.Values.ToList();
        // An ascending sort makes myHeroes[0] the hero with the lowest ingame_id and keeps grid
        // order stable.
        myHeroes.Sort((a, b) => a.HeroData.ingame_id.CompareTo(b.HeroData.ingame_id));

        var contentManager = ContentManager.Instance;

        // If avatar_code parses but its character is missing or hidden, CurAvatarId keeps its
        // earlier value and no fallback runs; only a non-numeric code (for example "abc") falls
        // back to the first hero.
        if (int.TryParse(APIManager.Data.VmMyInfo.MyInfo.extra_data.avatar_code, out int avatarCode))
        {
            var id1 = avatarCode;
            var data = contentManager.GetCharacterData(id1);
            if (data != null && data.ShowOnUI)
            {
                avatarMain.Init(data, false, true);
                CurAvatarId = avatarCode;
            }

            //set main avatar
        }
        else if (myHeroes.Count > 0)
        {
            var id = myHeroes[0].HeroData.ingame_id;
            var data = contentManager.GetCharacterData(id);
            if (data != null && data.ShowOnUI)
            {
                avatarMain.Init(data, false, true);
                CurAvatarId = id;
                // The fallback hero is also stored as the player's avatar.
                APIManager.Data.VmMyInfo.UpdateAvatar(id);
            }
        }

        foreach (var item in myHeroes)
        {
            var heroData = contentManager.GetCharacterData(item.HeroData.ingame_id);
            if (heroData != null && heroData.ShowOnUI)
            {
                var avatar = Instantiate(avatarPrefab, avatarContainer);
                avatar.gameObject.SetActive(true);
                // The entry matching CurAvatarId starts selected and is remembered so a later
                // selection can clear its marker.
                var isChoose = CurAvatarId == item.HeroData.ingame_id;
                if (isChoose)
                {
                    selectedAvatar = avatar;
                }

                avatar.Init(heroData, isChoose, false);
                avatar.OnChoose = OnAvatarChoose;
                avatars.Add(avatar);
            }
        }
    }

    /// <summary>
    /// Only one entry shows the choosing highlight at a time; the previous one is turned off first.
    /// </summary>
    private void OnAvatarChoose(Avatar avatar)
    {
        if (chooseAvatar != null)
        {
            chooseAvatar.GoChoosing.SetActive(false);
        }

        chooseAvatar = avatar;
        chooseAvatar.GoChoosing.SetActive(true);
    }

    private async void SelectClickedAsync()
    {
        // Nothing happens if no entry is chosen or the chosen one is already the selected avatar.
        if (chooseAvatar == null || chooseAvatar.isSelected)
        {
            Debug.Log("same select or not select");
            return;
        }

        try
        {
            // If the request throws, the catch hides the loading screen and shows the error,
            // leaving chooseAvatar set so OK can be pressed again.
            this.ShowApiLoadingScreen();
            await APIManager.Data.VmMyInfo.UpdateAvatar(chooseAvatar.CharacterData.CharID);
            this.HideApiLoadingScreen();

            avatarMain.Init(chooseAvatar.CharacterData, false, true);

            // Every entry's choosing highlight and isSelected flag are cleared before the new
            // selection is marked.
            foreach (var avatar in avatars)
            {
                avatar.GoChoosing.SetActive(false);
                avatar.isSelected = false;
            }
            chooseAvatar.GoSelected.SetActive(true);
            if (selectedAvatar != null)
            {
                selectedAvatar.GoSelected.SetActive(false);
            }

            selectedAvatar = chooseAvatar;
            selectedAvatar.isSelected = true;
            // Clearing the choice means OK does nothing until another entry is clicked.
            chooseAvatar = null;
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    private void TabMiraiClick()
    {
        contentPeto.SetActive(false);
        contentMirai.SetActive(true);

        AvatarTabPeto.Choose(false);
        AvatarTabMirai.Choose(true);
    }

    private void TabPetoClick()
    {
        contentPeto.SetActive(true);
        contentMirai.SetActive(false);

        AvatarTabPeto.Choose(true);
        AvatarTabMirai.Choose(false);
    }
}

/// <summary>
/// Wraps a tab button's Image and first child text so Choose can color them for the active or
/// inactive state.
/// </summary>
public class AvatarTab
{
    public Image icnTitle;

    public TMPro.TMP_Text txtTitle;

    private const string color1 = "#BD9662";
    private const string color2 = "#CBA16F40";
    private const string white = "#FFFFFF";

    public AvatarTab(GameObject go)
    {
        icnTitle = go.GetComponent<Image>();
        txtTitle = go.GetComponentInChildren<TMPro.TMP_Text>();
    }


    public void Choose(bool isChoose)
    {
        // Chosen: icon #BD9662, text white. Not chosen: icon #CBA16F40 (same hue, low alpha), text
        // #BD9662.
        var fromColorString = isChoose ? color1 : color2;
        var toColorString = isChoose ? white : color1;

        // Either component may be absent on the wrapped GameObject, so each is checked before
        // coloring.
        if (icnTitle != null && ColorUtility.TryParseHtmlString(fromColorString, out var fromColor))
        {
            icnTitle.color = fromColor;
        }

        if (txtTitle != null && ColorUtility.TryParseHtmlString(toColorString, out var toColor))
        {
            txtTitle.color = toColor;
        }
    }
}
