/*
 * Renders a single buff slot. SetData stores the config, starts two icon loads through
 * GraphicLoader and lights one star per buff level. A button click raises onSelect with the slot
 * itself, so the row can read BuffConfig from it. SetData does not await the icon loads, so each
 * image updates whenever its own load completes.
 */
using System;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SkillAvailableItem : EnhancedScrollerCellView
{
    private const string ICON_BUFF_TYPE_PATH = "Icon/BuffType/{0}";

    [SerializeField] private RawImage skillImage;
    [SerializeField] private RawImage buffTypeImage;
    [SerializeField] private Sprite defaultIcon;
    [SerializeField]
    private GameObject[] stars;
    [SerializeField]
    private Button button;

    public UnityEvent<SkillAvailableItem> onSelect { get; set; } = new();

    public IDungeonBuffConfig BuffConfig { get; private set; }

    private void Awake()
    {
        button.onClick.AddListener(OnButtonClicked);
    }

    private void OnDestroy()
    {
        button.onClick.RemoveListener(OnButtonClicked);
    }

    private void OnButtonClicked()
    {
        onSelect?.Invoke(this);
    }

    public async void SetData(IDungeonBuffConfig buff)
    {
        BuffConfig = buff;
        ApplyBuffIcon(buff.IconPath);
        ApplyBuffTypeIcon(buff.BuffTypeIconPath);

        // Stars are lit by index against Level; with Level 3 and five stars, stars 0 to 2 are
        // active and stars 3 to 4 are hidden.
        for (int i = 0; i < stars.Length; i++)
        {
            if (i < buff.Level)
            {
                stars[i].SetActive(true);
            }
            else
            {
                stars[i].SetActive(false);
            }
        }
    }

    private async void ApplyBuffIcon(string iconPath)
    {
        try
        {
            var tex = await GraphicLoader.Instance.LoadTextureAsync(iconPath);
            // A null texture from the loader falls back to the default sprite's texture. A thrown
            // exception does the same and is logged, so it never escapes the async void method.
            skillImage.texture = tex ?? (Texture) defaultIcon.texture;
        }
        catch (Exception e)
        {
            skillImage.texture = defaultIcon.texture;
            Debug.LogError(e);
        }
    }

    private async void ApplyBuffTypeIcon(string iconPath)
    {
        try
        {
            var tex = await GraphicLoader.Instance.LoadTextureAsync(iconPath);
            buffTypeImage.texture = tex ?? (Texture) defaultIcon.texture;
        }
        catch (Exception e)
        {
            buffTypeImage.texture = defaultIcon.texture;
            Debug.LogError(e);
        }
    }

}
