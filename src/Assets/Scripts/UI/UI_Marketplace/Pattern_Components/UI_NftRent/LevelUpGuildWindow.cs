/*
 * Runs a guild level-up dialog that compares the player's trophies and gems with the required
 * amounts and reports the result to a callback the caller supplies. OnPropertiesSet renders each
 * resource as a colored current value over the required one. The Level Up button either reports
 * false and leaves the window open, or closes it and reports true.
 */
using Coffee.UIEffects;
using ERC721;
using Helper.Math;
using Lean.Gui;
using System;
using System.Numerics;
using deVoid.UIFramework;
using DG.Tweening;
using Elmelor;
using Elmelor.GraphQl;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Filled by the opener. levelUpAction receives true when both resources meet their requirement and
/// false otherwise.
/// </summary>
[Serializable]
public class LevelUpGuildWindowProperties : WindowProperties
{
    public long requireTrophies;
    public long requireGems;
    public long currentTrophies;
    public long currentGem;
    public Action<bool> levelUpAction;
}
public class LevelUpGuildWindow : AWindowController<LevelUpGuildWindowProperties>
{
    /// <summary>
    /// {0} takes six hex digits with no '#', which the format supplies itself. {1} is the current
    /// amount and {2} the required amount.
    /// </summary>
    [SerializeField] private string textTrophiesFormat = "<color=#{0}>{1}</color>/{2}";
    [SerializeField] private string textGemFormat = "<color=#{0}>{1}</color>/{2}";
    [SerializeField] private TMP_Text textTrophies;
    [SerializeField] private TMP_Text textGem;
    [SerializeField] private Color textNormalColor;
    [SerializeField] private Color textNotEnoughColor;
    [SerializeField] private LeanButton buttonLevelUp;

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        // Example: 1,200 trophies against 1,500 required colors the current value with
        // textNotEnoughColor, while the required value keeps the text's default color.
        textTrophies.text = string.Format(textTrophiesFormat, CovertToHtmlColor(GetCurrentValueColor(Properties.currentTrophies, Properties.requireTrophies)), MathHelper.ConvertNumberToText(Properties.currentTrophies), MathHelper.ConvertNumberToText(Properties.requireTrophies));
        textGem.text = string.Format(textGemFormat, CovertToHtmlColor(GetCurrentValueColor(Properties.currentGem, Properties.requireGems)), MathHelper.ConvertNumberToText(Properties.currentGem), MathHelper.ConvertNumberToText(Properties.requireGems));
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        buttonLevelUp.OnClick.AddListener(OnLevelUpClicked);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        buttonLevelUp.OnClick.RemoveListener(OnLevelUpClicked);
    }

    /// <summary>
    /// A failed check leaves the window open. On success UI_Close is called first, so the callback
    /// runs after the close request.
    /// </summary>
    private async void OnLevelUpClicked()
    {
        if (CheckLevelUpCondition() == false)
        {
            Properties.levelUpAction?.Invoke(false);
            return;
        }
        UI_Close();
        Properties.levelUpAction?.Invoke(true);
    }

    /// <summary>
    /// Equal amounts count as enough, so 500 of 500 uses textNormalColor.
    /// </summary>
    private Color GetCurrentValueColor(long currentValue, long requireValue)
	{
        if (currentValue < requireValue)
        {
            return textNotEnoughColor;
        }
        return textNormalColor;
    }

	/// <summary>
	/// ColorUtility.ToHtmlStringRGB drops alpha and returns six hex digits with no leading '#'.
	/// </summary>
	private string CovertToHtmlColor(Color color)
	{
		var htmlColor = ColorUtility.ToHtmlStringRGB(color);
		return htmlColor;
	}

	/// <summary>
	/// Both resources must reach their requirement, and ties pass.
	/// </summary>
	private bool CheckLevelUpCondition()
    {
        if (Properties.currentGem < Properties.requireGems)
        {
            return false;
        }
        if (Properties.currentTrophies < Properties.requireTrophies)
        {
            return false;
        }
        return true;
    }
}
