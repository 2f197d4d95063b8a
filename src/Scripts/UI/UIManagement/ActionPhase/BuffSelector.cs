/*
 * Show and Hide switch the whole card object on or off, and ApplyData writes its texts and images.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// A buff card: icon over its type background, name, description and level.
public class BuffSelector : MonoBehaviour
{
    [SerializeField] private Image imageIcon;
    [SerializeField] private Image imageBackground;
    [SerializeField] private TMP_Text textName;
    [SerializeField] private TMP_Text textDescription;
    [SerializeField] private TMP_Text textLevel;
    [SerializeField] private string levelFormat = "Lv.{0}";

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ApplyData(Sprite icon, Sprite bgSprite, string buffName, string description, int level)
    {
        // Null sprites keep the current icon and background, while the texts are always replaced.
        if (icon != null) imageIcon.sprite = icon;
        if (bgSprite != null) imageBackground.sprite = bgSprite;
        textName.text = buffName;
        textDescription.text = description;
        // The level goes through a serialized format string: level 3 with the default shows Lv.3.
        textLevel.text = string.Format(levelFormat, level);
    }
}
