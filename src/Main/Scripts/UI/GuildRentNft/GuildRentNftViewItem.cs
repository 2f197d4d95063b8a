/*
 * Shows one rentable hero entry in a list and reports clicks by position. SetData fills the name,
 * per-day price, star icons and an asynchronously loaded icon, and stores the index that a button
 * click passes to onSelect.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildRentNftViewItem : MonoBehaviour
{
    public int Index { get; set; }
    
    public Action<int> onSelect;

    [SerializeField] private Button button;
    
    [SerializeField] private Image imageHeroIcon;
    [SerializeField] private TMP_Text textHeroName;
    [SerializeField] private TMP_Text textRentPrice;
    /// <summary>
    /// The {0} placeholder is replaced by priceRentPerDay, so a price of 5 shows as "5/Day".
    /// </summary>
    [SerializeField] private string textRentPriceFormat = "{0}/Day";
    
    [SerializeField] private Image[] imageStars;

    private void Awake()
    {
        if (button != null)
        {
            button.onClick.AddListener(OnClicked);
        }
    }

    private void OnDestroy()
    {
        if (button != null)
        {
            button.onClick.RemoveListener(OnClicked);
        }
    }

    private void OnClicked()
    {
        // The stored index is sent, or nothing happens if no listener is attached.
        onSelect?.Invoke(Index);
    }
    
    public void SetData(GuildRentNftModel data, int index)
    {
        Index = index;
        textHeroName.text = data.heroName;
        if (textRentPrice != null)
        {
            textRentPrice.text = string.Format(textRentPriceFormat, data.priceRentPerDay);
        }

        SetStars(data.stars);
        // With an empty path, the icon is not reloaded and the previous sprite stays.
        if (!string.IsNullOrEmpty(data.heroIconPath))
        {
            SetHeroIcon(data.heroIconPath);
        }
    }

    private async void SetHeroIcon(string path)
    {
        var sprite = await CombatSystem.GamePlay.GraphicLoader.Instance.LoadSpriteAsync(path);
        // A failed load returns null and leaves the current sprite unchanged.
        if (sprite != null)
        {
            imageHeroIcon.sprite = sprite;
        }
    }

    private void SetStars(int stars)
    {
        for (int i = 0; i < imageStars.Length; i++)
        {
            // With 5 images and stars = 3, the first three are shown; zero or negative hides all,
            // and any value above the image count shows all.
            imageStars[i].gameObject.SetActive(i < stars);
        }
    }
}
