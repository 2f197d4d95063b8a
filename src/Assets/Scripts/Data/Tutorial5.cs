/*
 * Four-step adventure tutorial gated by BaseTutorial's CurStep. Active runs only the current step,
 * and each step raises CurStep once its highlight is set up. Step 0 shows the feature intro and
 * starts step 1 from its close callback. Steps 1 to 3 highlight the adventure button, the first
 * mode button and the challenge button. Each hooks a click handler that clears the overlay and
 * unhooks itself; nothing in this class calls Active for steps 2 or 3. UI objects are found
 * through MainMenuUiManager and cached in fields.
 */
using UnityEngine;
using UnityEngine.UI;
namespace CombatSystem.Core
{
    public class Tutorial5 : BaseTutorial
    {
        /// <summary>
        /// Cached UI references, each filled by its Get method on the first successful lookup and
        /// reused afterwards.
        /// </summary>
        MainMenuUiManager mainmenuManager;
        MainMenuWindow mainMenuWindow;
        AdventureWindow adventureWindow;
        AdventureDetailLayout1 adventureDetailLayout1;
        int delay = 500;


        public Tutorial5(E_Tutorial id) : base(id)
        {
        }

        /// <summary>
        /// Any step other than CurStep is ignored, so repeated or early calls do nothing. A
        /// matching call first records this tutorial as tutSystem's active one, then dispatches.
        /// </summary>
        public override void Active(int step)
        {
            if (step != CurStep) return;

            tutSystem.CurTutActive = this;
            switch (step)
            {
                case 0:
                    Step0();
                    break;
                case 1:
                    Step1();
                    break;
                case 2:
                    Step2();
                    break;
                case 3:
                    Step3();
                    break;

            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
        }


        /// <summary>
        /// CurStep becomes 1 right here, so Active(1) in the close callback only takes effect if
        /// the callback fires after this method returns. The callback hides the intro after
        /// starting step 1.
        /// </summary>
        private void Step0()
        {
            uiTutorial.ActiveAdventureFeatureTut(true, () =>
            {
                Active(1);
                uiTutorial.ActiveAdventureFeatureTut(false);
            });

            CurStep++;
        }

        private void Step1()
        {
            // If the window can't be found, the method returns before CurStep++, which leaves step
            // 1 open for a later Active(1).
            MainMenuWindow mainMenuWindow = GetMainMenuWindown();
            if (mainMenuWindow == null)
                return;

            // The mask, hand and square effect all use the position of the button's first child,
            // and ShowTut and ActiveVfxSquare receive the same offset.
            Vector3 pos = mainMenuWindow.btnAdventure.transform.GetChild(0).position;
            Vector2 offset = new Vector2(295, 320);

            uiTutorial.ShowTut(E_TutMask.Rect_top_left, pos, "Adventure", offset, uiTutorial.icnAdventure);
            uiTutorial.ActiveHand(pos);
            uiTutorial.ActiveVfxSquare(pos, offset);

            mainMenuWindow.btnAdventure.onClick.AddListener(CompleteStep1);

            CurStep++;
        }

        /// <summary>
        /// Clears the overlay and removes itself, so later adventure clicks no longer reach it; it
        /// does not start step 2.
        /// </summary>
        private void CompleteStep1()
        {
            uiTutorial.ResetAll();
            GetMainMenuWindown().btnAdventure.onClick.RemoveListener(CompleteStep1);


        }


        private void Step2()
        {
            // This local shadows the field, but GetAdventureWindow also stores the window in the
            // field, which is what CompleteStep2 reads.
            AdventureWindow adventureWindow = GetAdventureWindow();
            if (adventureWindow == null)
                return;

            Vector3 pos = adventureWindow.GetFirstButtonMode().transform.position;
            Vector2 offset = new Vector2(532, 836);

            uiTutorial.ShowTut(E_TutMask.Rect_top_right, pos, "Select adventure mode", offset, true, 0.8f, true);
            uiTutorial.ActiveVfxSquare(pos, offset);
            adventureWindow.GetFirstButtonMode().onClick.AddListener(CompleteStep2);

            CurStep++;




        }

        private void CompleteStep2()
        {
            uiTutorial.ResetAll();
            adventureWindow.GetFirstButtonMode().onClick.RemoveListener(CompleteStep2);

        }
        private void Step3()
        {
            AdventureDetailLayout1 layout = GetAdventureLayout1();
            if (layout == null)
                return;

            Vector3 pos = layout.ButtonChallenge.transform.position;
            Vector2 offset = new Vector2(357, 109);

            uiTutorial.ShowTut(E_TutMask.Rect_top_left, pos, "Click to play adventure mode", offset, true, 0.8f, true);
            uiTutorial.ActiveHandTap(true, pos);
            uiTutorial.ActiveVfxSquare(pos, offset);
            layout.ButtonChallenge.onClick.AddListener(CompleteStep3);

            // Complete is called as soon as the step 3 highlight is in place, without waiting for
            // the challenge click. CompleteStep3 then only clears the overlay and unhooks.
            CurStep++;

            Complete();

        }

        private void CompleteStep3()
        {
            uiTutorial.ResetAll();
            GetAdventureLayout1().ButtonChallenge.onClick.RemoveListener(CompleteStep3);
        }


        /// <summary>
        /// Searches the scene only while the cache is null. Unity's null check also treats a
        /// destroyed manager as null, which triggers a fresh search.
        /// </summary>
        MainMenuUiManager GetMainMenuManager()
        {
            if (mainmenuManager == null)
            {
                mainmenuManager = GameObject.FindAnyObjectByType<MainMenuUiManager>();
            }

            return mainmenuManager;
        }

        /// <summary>
        /// Returns null without caching when no manager exists, so the next call tries again. The
        /// adventure window and layout getters follow the same pattern.
        /// </summary>
        MainMenuWindow GetMainMenuWindown()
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
        AdventureWindow GetAdventureWindow()
        {
            if (adventureWindow == null)
            {
                MainMenuUiManager mainmanager = GetMainMenuManager();
                if (mainmanager == null)
                {
                    return null;
                }

                adventureWindow = mainmanager.GetAdventureWindow();
            }

            return adventureWindow;
        }
        AdventureDetailLayout1 GetAdventureLayout1()
        {
            if (adventureDetailLayout1 == null)
            {
                MainMenuUiManager mainmanager = GetMainMenuManager();
                if (mainmanager == null)
                {
                    return null;
                }

                adventureDetailLayout1 = mainmanager.GetAdventureDetailLayout1();
            }

            return adventureDetailLayout1;
        }
    }
}
