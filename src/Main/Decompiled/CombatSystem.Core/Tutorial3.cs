/*
 * Guides the player from the main menu into the campaign by highlighting, in turn, a feature
 * panel, the campaign button, the first chapter and its play button. Active(step) runs only the
 * step equal to CurStep and advances CurStep for steps 0 to 3. Step0's panel callback calls
 * Active(1), button listeners clear the highlights, and OnUpdate calls Active(3) while the mouse
 * is held after step 2 has run. Window lookups are cached in fields and reused across steps.
 */
using System;
using LevelEditor.Core;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using UnityEngine;
using UnityEngine.UI;

namespace CombatSystem.Core
{
	public class Tutorial3 : BaseTutorial
	{
		private MainMenuUiManager mainmenuManager;

		private MainMenuWindow mainMenuWindow;

		private ChapterSelectionWindow chapterSelectionWindow;

		public Tutorial3(E_Tutorial id)
			: base(id)
		{
		}

		public override void Active(int step)
		{
			if (step != base.CurStep)
			{
				return;
			}
			this.tutSystem.CurTutActive = this;
			switch (step)
			{
			case 0:
				Step0();
				base.CurStep = base.CurStep + 1;
				break;
			case 1:
				Step1();
				base.CurStep = base.CurStep + 1;
				break;
			case 2:
				Step2();
				base.CurStep = base.CurStep + 1;
				break;
			case 3:
				Step3();
				base.CurStep = base.CurStep + 1;
				break;
			default:
				break;
			}
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			// CurStep is 3 after Active(2). Holding any mouse button anywhere dismisses the
			// chapter prompt, turns back on the EventSystem that Step2 turned off, and moves on to
			// the play button.
			if (base.CurStep - 1 == 2 && Input.GetMouseButton(0))
			{
				this.uiTutorial.ResetAll();
				this.GetEventSystem().enabled = true;
				this.tutSystem.CurTutActive = null;
				this.Active(3);
			}
		}

		private void Step0()
		{
			// The callback runs after Active(0) has already set CurStep to 1, so its Active(1)
			// call passes the step check.
			this.uiTutorial.ActiveCampaignFeatureTut(true, delegate
			{
				this.Active(1);
				this.uiTutorial.ActiveCampaignFeatureTut(false, null);
			});
		}

		private void Step1()
		{
			// If the main menu window is not found, nothing is shown, yet Active still advances
			// CurStep.
			MainMenuWindow mainMenuWindow = this.GetMainMenuWindown();
			if (mainMenuWindow == null)
			{
				return;
			}
			Vector3 position = mainMenuWindow.btnCampaign.transform.GetChild(0).position;
			Vector2 uiSize = new Vector2(290f, 320f);
			this.uiTutorial.ShowTut(E_TutMask.Rect_top_left, position, "Tap to join the Campaign", uiSize, this.uiTutorial.icnCampaign, false);
			this.uiTutorial.ActiveHand(position);
			this.uiTutorial.ActiveVfxSquare(position, uiSize);
			// CompleteStep1 removes this listener on the first click, so the listener fires once.
			mainMenuWindow.btnCampaign.onClick.AddListener(this.CompleteStep1);
		}

		private void CompleteStep1()
		{
			this.uiTutorial.ResetAll();
			this.GetMainMenuWindown().btnCampaign.onClick.RemoveListener(this.CompleteStep1);
		}

		private void Step2()
		{
			// The EventSystem is turned off before the lookup, so it stays off even when the
			// chapter window is missing. OnUpdate turns it back on.
			this.GetEventSystem().enabled = false;
			ChapterSelectionWindow chapterWindow = this.GetChapterWindow();
			if (chapterWindow == null)
			{
				return;
			}
			Vector3 position = chapterWindow.FirstItem.transform.GetChild(0).position;
			Vector2 uiSize = new Vector2(570f, 770f);
			this.uiTutorial.ShowTut(E_TutMask.Rect_top_right, position, "Select the Campaign", uiSize, true, 0.8f, true);
			this.uiTutorial.ActiveVfxSquare(position, uiSize);
		}

		private void Step3()
		{
			ChapterSelectionWindow chapterWindow = this.GetChapterWindow();
			if (chapterWindow == null)
			{
				return;
			}
			Vector3 position = chapterWindow.FirstItem.BtnPlay.transform.GetChild(2).position;
			Vector2 uiSize = new Vector2(330f, 100f);
			this.uiTutorial.ShowTut(E_TutMask.Rect_top_right, position, "Tap to play", uiSize, true, 0.8f, true);
			this.uiTutorial.ActiveVfxSquare(position, uiSize);
			this.uiTutorial.ActiveHand(position);
			Button btnPlay = chapterWindow.FirstItem.BtnPlay;
			// Scrolling is turned off so the play button stays under the highlight until it is
			// tapped.
			chapterWindow.Scroll.enabled = false;
			btnPlay.onClick.AddListener(this.CompleteStep3);
		}

		private void CompleteStep3()
		{
			this.uiTutorial.ResetAll();
			ChapterSelectionWindow chapterWindow = this.GetChapterWindow();
			// Completes the tutorial before the null check, so completion happens even when the
			// chapter window is gone.
			base.Complete();
			if (chapterWindow == null)
			{
				return;
			}
			chapterWindow.Scroll.enabled = true;
			chapterWindow.FirstItem.BtnPlay.onClick.RemoveListener(this.CompleteStep3);
		}

		private MainMenuUiManager GetMainMenuManager()
		{
			// Unity's overloaded == treats a destroyed manager as null, so the manager is looked
			// up again.
			if (this.mainmenuManager == null)
			{
				this.mainmenuManager = UnityEngine.Object.FindAnyObjectByType<MainMenuUiManager>();
			}
			return this.mainmenuManager;
		}

		private MainMenuWindow GetMainMenuWindown()
		{
			if (this.mainMenuWindow == null)
			{
				MainMenuUiManager mainMenuManager = this.GetMainMenuManager();
				if (mainMenuManager == null)
				{
					return null;
				}
				this.mainMenuWindow = mainMenuManager.GetMainmenuWindown();
			}
			return this.mainMenuWindow;
		}

		private ChapterSelectionWindow GetChapterWindow()
		{
			if (this.chapterSelectionWindow == null)
			{
				MainMenuUiManager mainMenuManager = this.GetMainMenuManager();
				if (mainMenuManager == null)
				{
					return null;
				}
				this.chapterSelectionWindow = mainMenuManager.GetChapterSelectionWindow();
			}
			return this.chapterSelectionWindow;
		}

		private bool IsClickTrf(Transform trf)
		{
			return TutorialSystem.IsClickTrf(trf);
		}
	}
}
