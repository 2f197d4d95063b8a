/*
 * Eight-step hero tutorial using the BaseTutorial CurStep gate: Active runs only the current step,
 * and each step raises CurStep once its click handler is hooked. Steps chain through their
 * handlers. The intro callback starts step 1, the upgrade toggle starts step 3, the level-up click
 * pauses input before step 4, and the equip click starts step 6. Step 6 marks the tutorial
 * complete after a short wait, leaving CurStep at 7. From there, OnUpdate starts step 7 on a mouse
 * release while the event system is off. Step 7 points at the header back button and posts two
 * tracking events when it is clicked.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Random = UnityEngine.Random;
using System;
using TutVfx;
using UnityEngine;
using UnityEngine.UI;



namespace CombatSystem.Core
{
    public class Tutorial4 : BaseTutorial
    {

        /// <summary>
        /// UI references cached by the Get methods at the bottom; the Complete handlers read
        /// heroSelectionWindow through this field.
        /// </summary>
        MainMenuUiManager mainmenuManager;
        MainMenuWindow mainMenuWindow;
        HeroSelectionWindow heroSelectionWindow;
        /// <summary>
        /// Milliseconds that CompleteStep3 keeps the event system disabled before starting step 4.
        /// </summary>
        int delay = 300;

        public Tutorial4(E_Tutorial id) : base(id)
        {
        }

        /// <summary>
        /// Only a call matching CurStep runs, and it records this tutorial as tutSystem's active
        /// one before dispatching.
        /// </summary>
        public override void Active(int step)
        {
            if (step != CurStep) return;

            tutSystem.CurTutActive = this;
            switch (step)
            {
                case 0: Step0(); break;
                case 1: Step1(); break;
                case 2: Step2(); break;
                case 3: Step3(); break;
                case 4: Step4(); break;
                case 5: Step5(); break;
                case 6: Step6(); break;
                case 7: Step7(); break;
            }

        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // CurStep - 1 != 6 is the same as CurStep != 7, the value Step6 leaves behind. Only in
            // that state does a left mouse release with the event system disabled clear the
            // overlay, re-enable input and start step 7.
            if (CurStep - 1 != 6) return;
            if (Input.GetMouseButtonUp(0))
            {
                if(GetEventSystem().enabled == false)
                {
                    uiTutorial.ResetAll();
                    GetEventSystem().enabled = true;
                    Active(7);
                    return;
                }

            }
        }





        /// <summary>
        /// CurStep becomes 1 at once, so Active(1) in the intro's close callback only runs if the
        /// callback fires after this method returns.
        /// </summary>
        private void Step0()
        {
            uiTutorial.ActiveHeroInfoFeatureTut(true, () =>
            {
                Active(1);
                uiTutorial.ActiveHeroInfoFeatureTut(false);
            });

            CurStep++;
        }

        private void Step1()
        {
            // Returns before CurStep++ when the window is missing, so Active(1) can be retried.
            MainMenuWindow mainMenuWindow = GetMainMenuWindown();
            if (mainMenuWindow == null)
                return;

            Vector3 pos = mainMenuWindow.btnHeroes.transform.GetChild(0).position;
            Vector2 offset = new Vector2(140, 145);

            uiTutorial.ShowTut(E_TutMask.Rect_top_right, pos, "Unlock the Hero feature", offset, uiTutorial.icnHero);
            uiTutorial.ActiveHand(pos);
            uiTutorial.ActiveOption(true, E_TutMask.Rect_top_right);
            uiTutorial.ActiveVfxSquare(pos, offset);

            // The handler only clears and unhooks; nothing in this class starts step 2 after this
            // click.
            mainMenuWindow.btnHeroes.onClick.AddListener(CompleteStep1);




            CurStep++;

        }

        private void CompleteStep1()
        {
            uiTutorial.ResetAll();
            GetMainMenuWindown().btnHeroes.onClick.RemoveListener(CompleteStep1);
        }


        private void Step2()
        {
            // The local shadows the field, but GetHeroSelectionWindow also fills the field, which
            // CompleteStep2 and CompleteStep4 read.
            HeroSelectionWindow heroSelectionWindow = GetHeroSelectionWindow();
            if (heroSelectionWindow == null)
                return;

            Vector3 pos = heroSelectionWindow.PosToggleUpgradeHero.position;
            Vector2 offset = new Vector2(160, 170);

            uiTutorial.ShowTut(E_TutMask.Rect_top_left, pos, "Upgrade Hero to increase Power", offset, true, 0.8f, true);
            uiTutorial.ActiveHand(pos);
            uiTutorial.ActiveVfxSquare(pos, offset);
            // CurStep advances only if the toggle carries a Button. Otherwise the error is logged
            // and CurStep stays at 2, so the step can be run again.
            if (heroSelectionWindow.PosToggleUpgradeHero.TryGetComponent(out Button Upgrademission))
            {
                Upgrademission.onClick.AddListener(CompleteStep2);
                CurStep++;
            }
            else
            {
                Debug.LogError("Can not get Button Upgrade at HeroSelectWindow");
            }
        }

        private void CompleteStep2()
        {
            uiTutorial.ResetAll();
            // Step 3 starts only if the Button is found again on the cached window's toggle.
            if (heroSelectionWindow.PosToggleUpgradeHero.TryGetComponent(out Button btn))
            {
                btn.onClick.RemoveListener(CompleteStep2);
                Active(3);
            }
            else
            {
                Debug.LogError("Can not get Button Upgrade at HeroSelectWindow");
            }
        }
        private void Step3()
        {
            // Returns without advancing when no HeroUpgradeSheet is returned, so Active(3) can be
            // retried.
            HeroUpgradeSheet upgradeSheet = PanelM.GetPanel<HeroUpgradeSheet>();
            if (upgradeSheet == null)
                return;

            Vector3 pos = upgradeSheet.BtnLevelUp.transform.GetChild(0).position;
            Vector2 offset = new Vector2(295, 87);

            uiTutorial.ShowTut(E_TutMask.Rect_top_left, pos, "Tap to level up Hero", offset, true, 0.8f, true);
            uiTutorial.ActiveVfxSquare(pos, offset);
            uiTutorial.ActiveHand(pos);
            upgradeSheet.BtnLevelUp.OnClick.AddListener(CompleteStep3);
            CurStep++;



        }

        /// <summary>
        /// Being async void, the click returns at the first await. For delay (300 ms) the event
        /// system is off, and with ignoreTimeScale false the wait follows Time.timeScale. Input is
        /// turned back on before step 4 starts.
        /// </summary>
        private async void CompleteStep3()
        {
            uiTutorial.ResetAll();

            HeroUpgradeSheet upgradeSheet = PanelM.GetPanel<HeroUpgradeSheet>();
            if (upgradeSheet != null)
            {
                upgradeSheet.BtnLevelUp.OnClick.RemoveListener(CompleteStep3);
            }

            GetEventSystem().enabled = false;
            await UniTask.Delay(delay, false, PlayerLoopTiming.Update);
            GetEventSystem().enabled = true;

            Active(4);
        }

        private void Step4()
        {
            HeroSelectionWindow heroSelectionWindow = GetHeroSelectionWindow();
            if (heroSelectionWindow == null)
                return;

            Vector3 pos = heroSelectionWindow.PosToggleInventory.position;
            Vector2 offset = new Vector2(160, 170);

            uiTutorial.ShowTut(E_TutMask.Rect_top_left, pos, "Hero Inventory", offset, true, 0.8f, true);
            uiTutorial.ActiveHand(pos);
            uiTutorial.ActiveVfxSquare(pos, offset);
            // As in Step2, CurStep moves to 5 only when the inventory toggle has a Button;
            // otherwise the step stays open.
            if (heroSelectionWindow.PosToggleInventory.TryGetComponent(out Button btn))
            {
                btn.onClick.AddListener(CompleteStep4);
                CurStep++;
            }
            else
            {
                Debug.LogError("Can not get Button Inventory at HeroSelectWindow");
            }
        }

        /// <summary>
        /// Clears the overlay and unhooks; no call to Active(5) is made here.
        /// </summary>
        private void CompleteStep4()
        {
            uiTutorial.ResetAll();
            if (heroSelectionWindow.PosToggleInventory.TryGetComponent(out Button btn))
            {
                btn.onClick.RemoveListener(CompleteStep4);
            }
            else
            {
                Debug.LogError("Can not get Button Inventory at HeroSelectWindow");
            }
        }

        private void Step5()
        {
            HeroInventorySheet inventorySheet = PanelM.GetPanel<HeroInventorySheet>();
            if (inventorySheet == null)
                return;

            // Anchors the highlight on the first child of the SecondEquip button.
            Vector3 pos = inventorySheet.SecondEquip.transform.GetChild(0).position;
            Vector2 offset = new Vector2(160, 160);

            uiTutorial.ShowTut(E_TutMask.Rect_top_left, pos, "Equip new item to increase Power", offset, true, 0.8f, true);
            uiTutorial.ActiveHand(pos);
            uiTutorial.ActiveVfxSquare(pos, offset);
            inventorySheet.SecondEquip.onClick.AddListener(CompleteStep5);
            CurStep++;
        }

        private void CompleteStep5()
        {
            uiTutorial.ResetAll();
            HeroInventorySheet inventorySheet = PanelM.GetPanel<HeroInventorySheet>();
            if (inventorySheet != null)
            {
                inventorySheet.SecondEquip.onClick.RemoveListener(CompleteStep5);
            }
            // Step 6 is started only after the overlay is cleared and the listener removed.
            Active(6);
        }

        /// <summary>
        /// async void: after a 50 ms Update-timed wait, CurStep goes to 7 and Complete is called.
        /// That makes OnUpdate's mouse-release check live for step 7.
        /// </summary>
        private async void Step6()
        {
            await UniTask.Delay(50, false, PlayerLoopTiming.Update);
            HeroInventorySheet inventorySheet = PanelM.GetPanel<HeroInventorySheet>();

            Debug.LogError("Chinh lai Tutorial step 6: muc Equip Item");
            CurStep++;

            Complete();
        }

        private void CompleteStep6()
        {
            uiTutorial.ResetAll();
            Debug.LogError("Chinh lai Tutorial step 6: hoan thanh equip item");
            Active(7);
        }

        private void Step7()
        {
            // The hero selection window must still be found for step 7 to run, although the
            // highlight is placed on the header bar's back button.
            HeroSelectionWindow heroSelectionWindow = GetHeroSelectionWindow();
            if (heroSelectionWindow == null)
            {
                return;
            }

            Vector3 pos = HeaderBarPanel.Instance.HeaderBar.BtnBack.transform.position;
            // The mask and square sit 100 units to the right of the back button's position.
            pos.x += 100;
            Vector2 offset = new Vector2(260, 120);

            uiTutorial.ShowTut(E_TutMask.Rect_bottom, pos, "Back", offset, true, 0.8f, true);
            uiTutorial.ActiveVfxSquare(pos, offset);

            // The hand is moved 60 down and 20 left from the shifted point, ending 80 right of the
            // button, and flipped by a 180-degree Y rotation.
            pos.y -= 60;
            pos.x -= 20;
            uiTutorial.ActiveHand(pos);
            Vector3 rotateAngdle = new Vector3(0, 180, 0);
            uiTutorial.SetHandRotate(rotateAngdle);

            HeaderBarPanel.Instance.HeaderBar.onBackClick.AddListener(CompleteStep7);



            CurStep++;
        }

        /// <summary>
        /// Complete has already been called in Step6 and is called again here. The handler then
        /// unhooks and posts two tracking events, first_complete_tutorial then complete_tutorial,
        /// each with 0 and null as the other arguments.
        /// </summary>
        private void CompleteStep7()
        {
            uiTutorial.ResetAll();
            Complete();
            HeaderBarPanel.Instance.HeaderBar.onBackClick.RemoveListener(CompleteStep7);
            APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData("first_complete_tutorial", 0, null));
            APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData("complete_tutorial", 0, null));


        }

        /// <summary>
        /// Searches the scene only while the cache is null. Unity's null check treats a destroyed
        /// manager as null, which triggers a fresh search.
        /// </summary>
        private MainMenuUiManager GetMainMenuManager()
        {
            if (mainmenuManager == null)
            {
                mainmenuManager = UnityEngine.Object.FindAnyObjectByType<MainMenuUiManager>();
            }

            return mainmenuManager;
        }

        /// <summary>
        /// Returns null without caching when no manager exists, so a later call retries;
        /// GetHeroSelectionWindow follows the same pattern.
        /// </summary>
        private MainMenuWindow GetMainMenuWindown()
        {
            if (mainMenuWindow == null)
            {
                MainMenuUiManager mainmanager = GetMainMenuManager();
                if (mainmanager == null)
                {
                    return null;
                }

                mainMenuWindow = mainmanager.GetMainmenuWindown();
            }

            return mainMenuWindow;
        }

        private HeroSelectionWindow GetHeroSelectionWindow()
        {
            if (heroSelectionWindow == null)
            {
                MainMenuUiManager mainmanager = GetMainMenuManager();
                if (mainmanager == null)
                {
                    return null;
                }

                heroSelectionWindow = mainmanager.GetHeroSelectionWindown();
            }

            return heroSelectionWindow;
        }
    }

}
