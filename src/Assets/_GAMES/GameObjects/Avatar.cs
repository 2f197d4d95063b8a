/*
 * Shows one selectable character portrait. Init stores the character data, hides the choosing and
 * notify markers, sets the selected marker and starts loading the icon in the background. A click
 * hands this Avatar to whatever callback is assigned to OnChoose, so the owner decides what
 * choosing means.
 */
using System;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;
using UnityEngine.UI;

public class Avatar : MonoBehaviour
{
    public ICharacterData CharacterData { get; set; }

    [SerializeField] Button btnChoose;
    [SerializeField] GameObject goChoosing;
    [SerializeField] GameObject goNotify;
    [SerializeField] GameObject goSelected;
    [SerializeField] Image imgIcon;
    public GameObject GoChoosing => goChoosing;
    public GameObject GoSelected => goSelected;
    public bool isSelected { get; set; }
    public Action<Avatar> OnChoose;

    void Awake()
    {
        btnChoose.onClick.AddListener(ChooseClicked);
    }

    void OnDestroy()
    {
        btnChoose.onClick.RemoveAllListeners();
    }

    public void Init(ICharacterData characterData, bool isSelect, bool isMain = false)
    {
        CharacterData = characterData;
        // Not awaited, so the sprite can arrive after Init returns; a null sprite from the loader
        // keeps the current image.
        SetIconAsync();
        goChoosing.SetActive(false);
        goNotify.SetActive(false);
        // The selected marker shows only for a selected avatar that is not the main one, while
        // isSelected records the flag in every case.
        goSelected.SetActive(!isMain & isSelect);
        isSelected = isSelect;
    }


    void ChooseClicked()
    {
        OnChoose?.Invoke(this);
    }

    async void SetIconAsync()
    {
        var avt = await GraphicLoader.Instance.LoadSpriteAsync(CharacterData.IconPath);
        if(avt != null)
        {
            imgIcon.sprite = avt;   
        }
    }
}
