/*
 * Drives an in-game combat tutorial as a numbered sequence of steps. Active(step) runs a step only
 * when it matches CurStep. OnUpdate watches mouse presses on the highlighted control and advances
 * steps 2 to 7 and 9. Steps 0, 1, 8 and 10 advance CurStep as soon as they run. Each prompt step
 * first stops the player, locks monster spells and turns off the EventSystem for a delay. It then
 * pauses the monsters' behavior trees and shows the mask, text and hand, and the matching OnUpdate
 * branch restarts the monsters and clears the prompt. The ingameWindow cached by Step2 and the
 * isDown flag are shared between the step methods and OnUpdate.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using LevelEditor.Core;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using Helper;

namespace CombatSystem.Core
{
	public class Tutorial2 : BaseTutorial
	{
		/// <summary>
		/// Cached by Step2 and then read by later steps and by OnUpdate without another lookup; it
		/// stays null if no ActionPhaseUIManager exists yet.
		/// </summary>
		private InGameWindow ingameWindow;

		/// <summary>
		/// Camera smooth speed saved by Step7 before it slows the pan, and restored by OnUpdate at
		/// step 7.
		/// </summary>
		private float originCamSpeed;

		/// <summary>
		/// Lets Step3 run its setup only once per instance; it is set true on first entry and is
		/// not cleared in this class.
		/// </summary>
		private bool isActiveTut3;

		/// <summary>
		/// Set when a press starts on the highlighted skill joystick in steps 4 and 5, so only the
		/// release of that press advances the step.
		/// </summary>
		private bool isDown;

		public Tutorial2(E_Tutorial id)
			: base(id)
		{
			this.isActiveTut3 = false;
		}

		/// <summary>
		/// Calls are ignored unless step equals CurStep, so repeated or out-of-order calls do
		/// nothing. Steps 0, 1, 8 and 10 advance CurStep here. The other steps leave it to
		/// OnUpdate, or to Step10, to advance after input.
		/// </summary>
		public override void Active(int step)
		{
			if (step == base.CurStep)
			{
				this.tutSystem.CurTutActive = this;
				switch (step)
				{
				case 0:
					this.Step0();
					base.CurStep = base.CurStep + 1;
					break;
				case 1:
					this.Step1();
					base.CurStep = base.CurStep + 1;
					break;
				case 2:
					this.Step2();
					break;
				case 3:
					this.Step3();
					break;
				case 4:
					this.Step4();
					break;
				case 5:
					this.Step5();
					break;
				case 6:
					this.Step6();
					break;
				case 7:
					this.Step7();
					break;
				case 8:
					this.Step8();
					base.CurStep = base.CurStep + 1;
					break;
				case 9:
					this.Step9();
					break;
				case 10:
					this.Step10();
					base.CurStep = base.CurStep + 1;
					break;
				}
			}
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			// Step 2: a press on the move joystick's first child clears the prompt and shows the
			// spawn trigger marker. It also releases CurTutActive, so play continues until the
			// next Active call.
			if (base.CurStep == 2)
			{
				if (Input.GetMouseButtonDown(0) && this.ingameWindow != null && this.IsClickTrf(this.ingameWindow.MoveJoystick.transform.GetChild(0)))
				{
					this.uiTutorial.HideTut(E_TutMask.Cirle_right);
					this.uiTutorial.ActiveCircleHightLight(false, default(Vector3), default(Vector2));
					this.uiTutorial.HideHand();
					this.uiTutorial.ActiveBigCircleVfx(false, default(Vector3));
					this.ShowVfxTriggerPos();
					base.CurStep++;
					this.tutSystem.CurTutActive = null;
				}
			}
			else if (base.CurStep == 3)
			{
				// Step 3 reads the ingameWindow set by Step2. A press on the shoot joystick
				// restarts every monster's behavior tree and unlocks its spells.
				if (Input.GetMouseButtonDown(0) && this.IsClickTrf(this.ingameWindow.ShootJoystick.transform))
				{
					this.uiTutorial.HideTut(E_TutMask.Cirle_left);
					this.uiTutorial.ActiveCircleHightLight(false, default(Vector3), default(Vector2));
					this.uiTutorial.HideHand();
					this.uiTutorial.ActiveBigCircleVfx(false, default(Vector3));
					IEnumerable<IGameObject> allEnemy = GameSpawnManager.Instance.FindAllGameObjects(TeamId.TeamMonster, 0f, 0f, 0f, 0f, true,null);
					this.EnableEnemiesBehavior(allEnemy, true);
					base.CurStep++;
					this.tutSystem.CurTutActive = null;
				}
			}
			else if (base.CurStep == 4)
			{
				// Press and release are handled on separate frames: the press only hides the
				// prompt, and the release advances the step.
				if (Input.GetMouseButtonDown(0))
				{
					if (this.IsClickTrf(this.ingameWindow.WeaponJoystick.transform))
					{
						this.uiTutorial.HideTut(E_TutMask.Cirle_left);
						this.uiTutorial.ActiveCircleHightLight(false, default(Vector3), default(Vector2));
						this.uiTutorial.HideHand();
						this.uiTutorial.ActiveSmallCircleVfx(false, default(Vector3));
						this.isDown = true;
					}
				}
				else if (Input.GetMouseButtonUp(0) && this.isDown)
				{
					IEnumerable<IGameObject> allEnemy2 = GameSpawnManager.Instance.FindAllGameObjects(TeamId.TeamMonster, 0f, 0f, 0f, 0f, true,null);
					this.EnableEnemiesBehavior(allEnemy2, true);
					base.CurStep++;
					this.tutSystem.CurTutActive = null;
				}
			}
			else if (base.CurStep == 5)
			{
				if (Input.GetMouseButtonDown(0))
				{
					if (this.IsClickTrf(this.ingameWindow.Skill1Joystick.transform))
					{
						this.uiTutorial.HideTut(E_TutMask.Cirle_left);
						this.uiTutorial.ActiveCircleHightLight(false, default(Vector3), default(Vector2));
						this.uiTutorial.HideHand();
						this.uiTutorial.ActiveSmallCircleVfx(false, default(Vector3));
						this.isDown = true;
					}
				}
				else if (Input.GetMouseButtonUp(0) && this.isDown)
				{
					IEnumerable<IGameObject> allEnemy3 = GameSpawnManager.Instance.FindAllGameObjects(TeamId.TeamMonster, 0f, 0f, 0f, 0f, true,null);
					this.EnableEnemiesBehavior(allEnemy3, true);
					base.CurStep++;
					this.tutSystem.CurTutActive = null;
					// isDown is cleared here, and StepSkill also clears it before each skill
					// prompt.
					this.isDown = false;
				}
			}
			else if (base.CurStep == 6)
			{
				if (Input.GetMouseButtonDown(0) && this.IsClickTrf(this.ingameWindow.UltimateSkillJoystic.transform))
				{
					this.uiTutorial.HideTut(E_TutMask.Cirle_left);
					this.uiTutorial.ActiveCircleHightLight(false, default(Vector3), default(Vector2));
					this.uiTutorial.HideHand();
					this.uiTutorial.ActiveSmallCircleVfx(false, default(Vector3));
					IEnumerable<IGameObject> allEnemy4 = GameSpawnManager.Instance.FindAllGameObjects(TeamId.TeamMonster, 0f, 0f, 0f, 0f, true,null);
					this.EnableEnemiesBehavior(allEnemy4, true);
					base.CurStep++;
					this.tutSystem.CurTutActive = null;
				}
			}
			else if (base.CurStep == 7)
			{
				// eventSystem.enabled stays false during Step7's camera pan, so presses are
				// ignored until the gate prompt is shown.
				if (Input.GetMouseButtonDown(0) && this.eventSystem.enabled)
				{
					// Restores the camera speed saved by Step7 and points the camera back at the
					// local player.
					AttackableUnit attackableUnit = (GameController.Instance as CampaignGameController).GameControllerStates.LocalPlayer as AttackableUnit;
					CameraController.Instance.SmoothSpeed = originCamSpeed;
					CameraController.Instance.SetTarget(attackableUnit.transform);
					this.uiTutorial.ResetAll();
					base.CurStep++;
				}
			}
			else if (base.CurStep == 9 && Input.GetMouseButtonDown(0) && this.eventSystem.enabled)
			{
				// This branch can fire only after Step9 turns the EventSystem back on. It then
				// restarts the monsters and finishes the tutorial through Step10.
				IEnumerable<IGameObject> allEnemy5 = GameSpawnManager.Instance.FindAllGameObjects(TeamId.TeamMonster, 0f, 0f, 0f, 0f, true,null);
				this.EnableEnemiesBehavior(allEnemy5, true);
				this.uiTutorial.ResetAll();
				Step10();
			}
		}

		private void Step0()
		{
			// Selects the fixed dungeon id and loads the campaign scene, leaving the loading
			// screen up because AutoHideLoadingScreen is false.
			int dungeonId = 999;
			IDungeonConfig dungeonConfigById = APIManager.Data.GameViewModel.GetDungeonConfigById(dungeonId);
			APIManager.Data.GameViewModel.SelectedDungeon = dungeonConfigById;
			GameSceneManager.Instance.LoadScene(new SceneLoadParameters
			{
				SceneType = SceneNameType.GamePlay_Campaign,
				ShowLoadingScreen = true,
				AutoHideLoadingScreen = false
			});
		}

		private void Step1()
		{
			CampaignGameController campaignGameController = GameController.Instance as CampaignGameController;
			if (campaignGameController != null)
			{
				// Runs only when the current controller is a campaign controller: it starts the
				// path VFX and sets the floor to 1.
				this.tutSystem.PathVfx.Play();
				campaignGameController.DungeonPlayerSession.SetCurrentDungeonFloor(1);
			}
		}

		private void Step2()
		{
			// Finds the in-game window lazily. If the UI is not loaded yet, the step returns
			// without showing anything and CurStep stays at 2, so a later Active(2) can try again.
			if (this.ingameWindow == null)
			{
				ActionPhaseUIManager actionPhaseUIManager = UnityEngine.Object.FindObjectOfType<ActionPhaseUIManager>();
				if (actionPhaseUIManager == null)
				{
					return;
				}
				this.ingameWindow = actionPhaseUIManager.GetInGameWindow();
			}
			if (this.ingameWindow == null)
			{
				return;
			}
			this.ingameWindow.ActiveShootButton(false);
			Vector3 position = this.ingameWindow.MoveJoystick.transform.GetChild(0).position;
			Vector2 uiSize = new Vector2(250f, 250f);
			string text = "Hold a direction button to move your hero";
			this.uiTutorial.ShowTut(E_TutMask.Cirle_right, position, text, uiSize, false, 0.8f, true);
			this.uiTutorial.MoveHand(position, 75f);
			this.uiTutorial.ActiveBigCircleVfx(true, position);
			CampaignGameController campaignGameController = GameController.Instance as CampaignGameController;
			// IsUndying is set here and is not cleared anywhere in this class.
			campaignGameController.GameControllerStates.LocalPlayer.IsUndying = true;
		}

		private async void Step3()
		{
			if (this.isActiveTut3)
			{
				return;
			}
			this.isActiveTut3 = true;
			this.tutSystem.TriggerPos.gameObject.SetActive(false);
			IEnumerable<IGameObject> allEnemy = GameSpawnManager.Instance.FindAllGameObjects(TeamId.TeamMonster, 0f, 0f, 0f, 0f, true,null);
			this.LockSkill(allEnemy, true);
			this.DisableInteraction();
			EventSystem eventSystem = this.GetEventSystem();
			eventSystem.enabled = false;
			// For 1400 ms input is off and monster spells are locked. The list is then queried
			// again, so monsters spawned during the delay are paused as well.
			await UniTask.Delay(1400);
			allEnemy = GameSpawnManager.Instance.FindAllGameObjects(TeamId.TeamMonster, 0f, 0f, 0f, 0f, true,null);
			eventSystem.enabled = true;
			// Pauses the behavior trees but unlocks the spells, so monsters stand still until the
			// shoot press in OnUpdate restarts them.
			this.EnableEnemiesBehavior(allEnemy, false);
			this.LockSkill(allEnemy, false);
			Vector3 position = this.ingameWindow.ShootJoystick.transform.position;
			Vector2 vector = new Vector2(250f, 250f);
			this.ingameWindow.ActiveShootButton(true);
			this.uiTutorial.ShowTut(E_TutMask.Cirle_left, position, "Tap to shoot enemies", vector, false, 0.8f, true);
			this.uiTutorial.ActiveHand(position);
			this.uiTutorial.ActiveBigCircleVfx(true, position);
		}

		private void Step4()
		{
			// The bomb prompt uses a moving hand, while steps 5 and 6 show a hand that stays
			// still.
			this.StepSkill(this.ingameWindow.WeaponJoystick.transform, "When activated, it throws a bomb that deals 200% damage to enemies caught in the explosion", true);
		}

		private void Step5()
		{
			this.StepSkill(this.ingameWindow.Skill1Joystick.transform, "Fury Dash: Dash moves in the target direction and creates a streak of fire", false);
		}

		private void Step6()
		{
			this.StepSkill(this.ingameWindow.UltimateSkillJoystic.transform, "Super Hero Landing: Creates an explosion that knocks out nearby enemies and increase in movement speed", false);
		}

		private async void Step7()
		{
			this.DisableInteraction();
			EventSystem eventSystem = this.GetEventSystem();
			eventSystem.enabled = false;
			// Waits 500 ms and then pans the camera to the exit gate at a tenth of its speed, for
			// example 5 becomes 0.5. The method returns early if the map has no exit gate.
			await UniTask.Delay(500);
			Transform exitPoint = MapController.Instance.ExitGate?.ExitPoint;
			if (exitPoint == null)
			{
				return;
			}
			CameraController instance = CameraController.Instance;
			this.originCamSpeed = instance.SmoothSpeed;
			instance.SmoothSpeed = this.originCamSpeed * 0.1f;
			instance.SetTarget(exitPoint);
			await UniTask.Delay(1500);
			Vector3 position = this.tutSystem.GatePos.position;
			Vector2 vector = new Vector2(540f, 540f);
			this.uiTutorial.ShowTut(E_TutMask.Rect_bottom, position, "Move to gate to go next level", vector, false, 0.8f, true);
			eventSystem.enabled = true;
			this.uiTutorial.ActiveVfxSquare(position, vector);
			// Resets the cooldowns of all the local player's spells once the gate prompt is shown.
			this.ResetCoolDownSkill();
		}

		private void Step8()
		{
			CampaignGameController campaignGameController = GameController.Instance as CampaignGameController;
			if (campaignGameController != null)
			{
				// Moves the campaign to floor 2. Active advances CurStep whether or not the
				// controller is a campaign controller.
				campaignGameController.GotoFloor(2);
			}
		}

		private async void Step9()
		{
			this.DisableInteraction();
			IEnumerable<IGameObject> allEnemy = GameSpawnManager.Instance.FindAllGameObjects(TeamId.TeamMonster, 0f, 0f, 0f, 0f, true, null);
			this.LockSkill(allEnemy, true);
			EventSystem eventSystem = this.GetEventSystem();
			eventSystem.enabled = false;
			// Unlike Step3, this reuses the monster list taken before the delay, so only monsters
			// present on entry are paused.
			await UniTask.Delay(1400);
			this.EnableEnemiesBehavior(allEnemy, false);
			this.LockSkill(allEnemy, false);
			Vector3 position = this.tutSystem.EnemyPos.position;
			Vector2 vector = new Vector2(1400f, 840f);
			this.uiTutorial.ShowTut(E_TutMask.Rect_bottom, position, "Defeat  all enemies to clear the campaign", vector, false, 0.8f, true);
			this.uiTutorial.ActiveVfxSquare(position, vector);
			// Input comes back 500 ms after the prompt appears, so the step 9 branch of OnUpdate
			// cannot respond before then.
			await UniTask.Delay(500);
			eventSystem.enabled = true;
		}

		private void Step10()
		{
			// Completes the tutorial through the base class and moves CurStep past 10. When
			// reached through Active(10), Active adds one more.
			base.Complete();
			base.CurStep = base.CurStep + 1;
		}

		private void ShowVfxTriggerPos()
		{
			// Places the tutorial trigger marker on the level's spawn trigger area. Nothing
			// happens if the level data or that area is missing.
			ILevelSceneData levelSceneData = (GameController.Instance as CampaignGameController).GameMapHandler.BuiltMapData.LevelSceneData;
			if (levelSceneData == null)
			{
				return;
			}
			if (levelSceneData.SpawnTriggerArea == null)
			{
				return;
			}
			this.tutSystem.TriggerPos.gameObject.SetActive(true);
			this.tutSystem.TriggerPos.position = levelSceneData.SpawnTriggerArea.transform.position;
		}

		private void EnableEnemiesBehavior(IEnumerable<IGameObject> allEnemy, bool isEnable)
		{
			// Every result is cast to IAttackableUnit. Disabling only stops the behavior tree;
			// spells are unlocked only when enabling, and locking is left to LockSkill.
			foreach (IGameObject item in allEnemy)
			{
				IAttackableUnit attackableUnit = item as IAttackableUnit;
				attackableUnit.ActiveBehaviorTree(isEnable);
				foreach (KeyValuePair<byte, ISpell> spell in attackableUnit.Spells)
				{
					if (isEnable)
					{
						spell.Value.Unlock();
					}
				}
			}
		}

		private void LockSkill(IEnumerable<IGameObject> allEnemy, bool isLock)
		{
			foreach (IGameObject item in allEnemy)
			{
				IAttackableUnit attackableUnit = item as IAttackableUnit;
				foreach (ISpell value in attackableUnit.Spells.Values)
				{
					if (isLock)
					{
						value.Lock();
					}
					else
					{
						value.Unlock();
					}
				}
			}
		}

		private void ResetCoolDownSkill()
		{
			ICampaignGameplayController s = GameController.Instance as CampaignGameController;
			foreach (var spell in s.GameControllerStates.LocalPlayer.Spells.Values)
			{
				spell.ResetSpell();
			}
		}

		private void DisableInteraction()
		{
			ICampaignGameplayController s = GameController.Instance as CampaignGameController;
			s.GameControllerStates.LocalPlayer.StopMovement();
			// Fires the joystick's pointer-up event and clears it, so a direction held when the
			// step starts does not keep steering the hero.
			this.ingameWindow.MoveJoystick.OnPointerUpEvent.Invoke(this.ingameWindow.MoveJoystick);
			this.ingameWindow.MoveJoystick.Clear();
		}

		/// <summary>
		/// Shared setup for the three skill prompts. It uses the same freeze sequence as Step3 but
		/// keeps the enemy list taken before the delay, then activates the skill joystick's
		/// GameObject and highlights it with a 150 by 150 mask. isMoveHand chooses between a moving
		/// hand, MoveHand with 35, and a hand that stays still.
		/// </summary>
		private async void StepSkill(Transform skill, string desc, bool isMoveHand = true)
		{
			this.isDown = false;
			IEnumerable<IGameObject> allEnemy = GameSpawnManager.Instance.FindAllGameObjects(TeamId.TeamMonster, 0f, 0f, 0f, 0f, true, null);
			this.LockSkill(allEnemy, true);
			this.DisableInteraction();
			EventSystem eventSystem = this.GetEventSystem();
			eventSystem.enabled = false;
			await UniTask.Delay(1400);
			eventSystem.enabled = true;
			skill.gameObject.SetActive(true);
			this.EnableEnemiesBehavior(allEnemy, false);
			this.LockSkill(allEnemy, false);
			Vector3 position = skill.position;
			Vector2 vector = new Vector2(150f, 150f);
			this.uiTutorial.ShowTut(E_TutMask.Cirle_left, position, desc, vector, false, 0.8f, true);
			if (isMoveHand)
			{
				this.uiTutorial.MoveHand(position, 35f);
			}
			else
			{
				this.uiTutorial.ActiveHand(position);
			}
			this.uiTutorial.ActiveSmallCircleVfx(true, position);
		}

		private bool IsClickTrf(Transform trf)
		{
			// Hands hit testing to the static TutorialSystem.IsClickTrf.
			return TutorialSystem.IsClickTrf(trf);
		}
	}
}
