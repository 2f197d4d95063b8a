/*
 * Builds the adventure list screen. Each time properties are set, the previous mode buttons are
 * destroyed and one clone of the hidden prefab is made for every active adventure config, labelled
 * with its name and made non-interactable when the view model says that dungeon is not available.
 * Clicking a clone opens the config's own detail layout window, after fetching challenge and user
 * data from the server when that layout is the second kind. Back posts an event that reopens the
 * main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using LevelEditor.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class AdventureWindowProperties : BaseMenuWindowProperties
{
    public AdventureWindowProperties()
    {
        HeaderBarWindowName = "Adventure";
        ShouldHeaderBarShowCurrencyButtons = true;
        ShouldHeaderBarShowOptionButtons = true;
        ShouldHeaderBarShowWindowName = true;
        ShouldHeaderBarShowButtonBack = true;
        OnBackAction = OnClickBack;
    }

    private void OnClickBack()
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.MainMenuWindow));
    }
}

/// The adventure modes: one button per active adventure, opening that adventure's detail layout.
public class AdventureWindow : BaseMainMenuWindow<AdventureWindowProperties>
{
    [SerializeField] private Button buttonModePrefab;
    [SerializeField] private Transform modeContainer;

    private readonly List<Button> buttonModes = new List<Button>();

    private DungeonGameViewModel GameViewModel => APIManager.Data.GameViewModel;

    public Button GetFirstButtonMode()
    {
        // Returns the first built button, or the inactive prefab when no active adventure produced
        // one.
        return buttonModes.Count > 0 ? buttonModes[0] : buttonModePrefab;
    }

    protected override async void OnSetProperties(AdventureWindowProperties props)
    {
        buttonModePrefab.gameObject.SetActive(false);
        foreach (var button in buttonModes)
        {
            // Unity's overloaded equality reports destroyed objects as null, so buttons already
            // gone are skipped.
            if (button != null) Destroy(button.gameObject);
        }
        buttonModes.Clear();

        // A null config list is treated as empty, and the window then shows no buttons.
        var adventures = GameViewModel.adventureConfigs ?? Enumerable.Empty<IAdventureConfig>();
        foreach (var config in adventures.Where(c => c.Active))
        {
            var button = Instantiate(buttonModePrefab, modeContainer);
            button.gameObject.SetActive(true);
            var label = button.GetComponentInChildren<TMP_Text>(true);
            if (label != null) label.text = config.Name;
            button.interactable = GameViewModel.IsAvailableAdventureDungeon(config);
            // The foreach variable is new on each iteration, so each listener captures and opens
            // its own adventure.
            button.onClick.AddListener(() => OnModeClicked(config));
            buttonModes.Add(button);
        }

        // Two frames later, the fifth tutorial is started at step 2 unless it is already complete.
        await UniTask.DelayFrame(2);
        if (!TutorialSystem.Instance.IsCompleteTut(E_Tutorial.Tutorial5))
            TutorialSystem.Instance.ActiveTut(E_Tutorial.Tutorial5, 2);
    }

    private async void OnModeClicked(IAdventureConfig config)
    {
        try
        {
            if (config.DetailLayoutType == UINameType.AdventureDetailLayout2)
            {
                // Only the second detail layout needs these fetches; if one fails, the catch hides
                // the loading screen, shows the error and the detail window is not opened.
                this.ShowApiLoadingScreen(true);
                await GameViewModel.FetchAdventureChallenges();
                await GameViewModel.FetchAdventureV2UserData();
                this.HideApiLoadingScreen();
            }

            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
                new OpenWindowEventData(config.DetailLayoutType, new AdventureDetailWindowProperties(config)));
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }
}
