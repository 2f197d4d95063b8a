/*
 * Opens the main menu window and fetches windows by the string form of their UINameType, casting
 * each result to its concrete window class.
 */
using CombatSystem.GamePlay;
using UnityEngine;
using UnityEngine.SceneManagement;
using SceneCore;
using CombatSystem.Core;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using Lean.Gui;
using CombatSystem.GamePlay.Service;
using CombatSystem.GamePlay.Functional;

public class MainMenuUiManager : BaseUIManager
{
    public void OpenMainMenuWindow(MainMenuWindowProperties properties = null)
    {
        // A null properties argument is passed to UIFrame unchanged.
        UIFrame.OpenWindow<MainMenuWindowProperties>(UINameType.MainMenuWindow.ToString(), properties);
    }

    public MainMenuWindow GetMainmenuWindown()
    {
        // A window registered under this name with another type throws InvalidCastException, while
        // a null result casts to null.
        return (MainMenuWindow)GetWindow(UINameType.MainMenuWindow.ToString());

    }

    public HeroSelectionWindow GetHeroSelectionWindown()
    {
        return (HeroSelectionWindow)GetWindow(UINameType.HeroSelectionWindow.ToString());
    }

    public AdventureDetailLayout1 GetAdventureDetailLayout1()
    {
        return (AdventureDetailLayout1)GetWindow(UINameType.AdventureDetailLayout1.ToString());
    }

    public ChapterSelectionWindow GetChapterSelectionWindow()
    {
        return (ChapterSelectionWindow)GetWindow(UINameType.ChapterSelectionWindow.ToString());
    }

    public AdventureWindow GetAdventureWindow()
    {
        return (AdventureWindow)GetWindow(UINameType.AdventureWindow.ToString());
    }
}
