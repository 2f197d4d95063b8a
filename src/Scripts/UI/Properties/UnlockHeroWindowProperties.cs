/*
 * Builds the properties for the hero-unlock window and sets up its header bar. The bar shows the
 * name, currency, option and back buttons, while HideBackButton is set. BackClick opens the hero
 * list window with newly created list properties.
 */
using Lean.Gui;
using Lean.Transition.Method;
using PathologicalGames;
using System;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using deVoid.UIFramework;
using TMPro;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using CombatSystem.GamePlay.Properties;
using UnityEngine.ResourceManagement.AsyncOperations;

[Serializable]
public class UnlockHeroWindowProperties : BaseMenuWindowProperties
{
	public ICharacterData CharacterData;

	public UnlockHeroWindowProperties()
	{
		HeaderBarWindowName = "Hero Selection";
		ShouldHeaderBarShowCurrencyButtons = true;
		ShouldHeaderBarShowOptionButtons = true;
		ShouldHeaderBarShowWindowName = true;
		ShouldHeaderBarShowButtonBack = true;
		HideBackButton = true;
	}
	private void BackClick()
	{
		var listHeroWindowProperties = new ListHeroWindowProperties();

        UIPetopiaExtionsion.ShowWindow(this, UINameType.ListHeroWindow, listHeroWindowProperties, false);

    }
}
