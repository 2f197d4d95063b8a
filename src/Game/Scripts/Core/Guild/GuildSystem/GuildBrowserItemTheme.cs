/*
 * Recolors a guild browser entry between two serialized color schemes. SetSpecial and
 * SetNormalTheme each set the background image color and two groups of texts: main texts take a
 * scheme's main color and sub texts its sub color.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildBrowserItemTheme : MonoBehaviour {
    [SerializeField] private TMP_Text[] mainTexts;
    [SerializeField] private TMP_Text[] subTexts;
    [SerializeField] private Image backgroundImage;

    [SerializeField] private ColorScheme specialTheme;
    [SerializeField] private ColorScheme normalTheme;

    public void SetSpecial() {
        backgroundImage.color = specialTheme.mainColor;
        SetTextsColor(mainTexts, specialTheme.mainColor);
        SetTextsColor(subTexts, specialTheme.subColor);
    }

    public void SetNormalTheme() {
        backgroundImage.color = specialTheme.subColor;
        SetTextsColor(mainTexts, normalTheme.mainColor);
        SetTextsColor(subTexts, normalTheme.subColor);
    }

    /// <summary>
    /// Gives every text in the collection the same color; an empty array changes nothing.
    /// </summary>
    private void SetTextsColor(IEnumerable<TMP_Text> texts, Color color) {
        foreach (var text in texts) {
            text.color = color;
        }
    }
    
    
    [System.Serializable]
    public struct ColorScheme {
        public Color mainColor;
        public Color subColor;
    }
}
