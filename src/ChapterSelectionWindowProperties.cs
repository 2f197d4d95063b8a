/*
 * Sets up the menu header for the chapter selection window: its title and the currency, option,
 * window name and back controls it shows. The back action posts an OpenWindow event for the main
 * menu window.
 */
using System;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using CombatSystem.UI;
using LevelEditor.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

    
    [Serializable]
    public class ChapterSelectionWindowProperties : BaseMenuWindowProperties
    {
        public ChapterSelectionWindowProperties()
        {
            HeaderBarWindowName = "Chapter Selection";
            ShouldHeaderBarShowCurrencyButtons = true;
            ShouldHeaderBarShowOptionButtons = true;
            ShouldHeaderBarShowWindowName = true;
            ShouldHeaderBarShowButtonBack = true;
            // Assigned in the constructor, so every instance's back button leads to the main menu.
            OnBackAction = OnClickBack;
        }
        
        private void OnClickBack()
        {
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.MainMenuWindow, null, false, false));
        }
       
     
        
    }
