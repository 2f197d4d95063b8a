/*
 * Panel showing a user's profile: name, guild (with fallback text when there is none), an editable
 * description, rank, avatar and a 3D character with equipment. Show takes a UserInfoViewData
 * bundle and renders the character but not the avatar. ShowBasicInfo sets text, rank and avatar
 * from loose arguments without touching the character. Finishing an edit of the description shows
 * a toast and raises onUserEndEdit for the owning window. Most serialized references are
 * null-checked, so the panel works with parts left unassigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UserInfoViewPanel : APanel
{
    

    /// <summary>
    /// A single assignable delegate; the owner sets and clears it instead of adding listeners.
    /// </summary>
    public Action<string> onUserEndEdit;
    
    [SerializeField] private CharVisualComponent character3DRenderer2;
    [SerializeField] private TMP_Text textUserName;
    [SerializeField] private TMP_Text textGuildName;
    [SerializeField] private RankComponent rankComponent;
    [SerializeField] private AvatarComponent userAvatarComponent;
    [SerializeField] private TMP_InputField inputDescription;
    /// <summary>
    /// Shown whenever the guild name is null or empty.
    /// </summary>
    [SerializeField] private string notInGuildText  = "not participate";

    private UserInfoViewData viewData;
    
    private void Awake()
    {
        if (inputDescription != null)
        {
            inputDescription.onEndEdit.AddListener(OnEndEditDescription);
        }
    }

    private void OnDestroy()
    {
        if (inputDescription != null)
        {
            inputDescription.onEndEdit.RemoveListener(OnEndEditDescription); 
        }
    }

    private void OnEndEditDescription(string value)
    {
        Debug.Log("end edit: " + value);
        // The toast is shown here, before onUserEndEdit is invoked.
        ToastNew.Show("Introduction change successfully");
        onUserEndEdit?.Invoke(value);
    }

    public async void Show(UserInfoViewData userInfo)
    {
        // viewData is stored even when the argument is null; a null argument leaves every field as
        // it was.
        viewData = userInfo;
        if (userInfo == null)
        {
            return;
        }
        if (textUserName != null)
        {
            textUserName.text = userInfo.userName;
        }

        if (textGuildName != null)
        {
            textGuildName.text = string.IsNullOrEmpty(userInfo.guildName) ? notInGuildText : userInfo.guildName;
        }

        if (inputDescription != null)
        {
            // A null description becomes an empty string in the input field.
            inputDescription.text = string.IsNullOrEmpty(userInfo.userDescription) ? "" : userInfo.userDescription;
        }

        if (rankComponent != null)
        {
            rankComponent.SetRank(userInfo.rank);
        }


        if (character3DRenderer2 != null)
        {
            // The renderer is called twice: once with the raw equipment list, then through
            // ShowCharacter with equipment mapped to visual data.
            character3DRenderer2.ShowCharacter(userInfo.selectedCharacter, userInfo.equipments);
            ShowCharacter(userInfo.selectedCharacter, userInfo.equipments.Select(equipment =>
            {
                // Entries with no equipment object map to null in the sequence passed on.
                if (equipment != null && equipment.equipment != null)
                {
                    return new CharVisualComponent.ShowHeroEquipmentData()
                    {
                        ingame_id = equipment.equipment.ingame_id,
                        rarity = equipment.equipment.rarity
                    };
                }

                return null;
            }));
        }
    }

    public void ShowBasicInfo(string name,string guildName,string avatarUrl, string description,int rank)
    {
        if (textUserName != null)
        {
            textUserName.text = name;
        }

        if (textGuildName != null)
        {
            textGuildName.text = string.IsNullOrEmpty(guildName) ? notInGuildText : guildName;
        }

        if (inputDescription != null)
        {
            inputDescription.text = string.IsNullOrEmpty(description) ? "" : description;
        }

        if (rankComponent != null)
        {
            rankComponent.SetRank(rank);
        }
        if (userAvatarComponent != null)
        {
            userAvatarComponent.ApplyImageIcon(SdkGuildHelper.GetUserAvatarUrl(avatarUrl));
        }
    }

    public void ShowCharacter(int characterId,IEnumerable<CharVisualComponent.ShowHeroEquipmentData> equipments)
    {
        // Unlike Show, there is no null check here, so the renderer must be assigned.
        character3DRenderer2.ShowCharacterMinimal(characterId, equipments);
    }
    
    public override void Close()
    {
        base.Close();
    }

    /// <summary>
    /// Sets both readOnly and interactable, so a true value makes the field editable and a false
    /// value locks it.
    /// </summary>
    public void SetAbleToChangeDescription(bool value)
    {
        inputDescription.readOnly = !value;
        inputDescription.interactable = value;
    }
    
    public class UserInfoViewData
    {
        public string userName;
        public string userAvatarUrl;
        public string guildName;
        public int rank;
        public string userDescription;
        public int selectedCharacter;
        public List<HeroEquipmentDataModel> equipments;
    }
}
