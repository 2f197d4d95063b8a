/*
 * Drives the local player's champion from input events sent through APIEventManager. Handlers
 * registered in Awake store movement state or forward spell input to the unit's SpellCaster and
 * SpellVisualizer. LateUpdate turns the stored movement into move and rotate calls each frame
 * while the game state is Running or LevelCleared. Every unit call is null-conditional, so input
 * that arrives before a champion is set does nothing. OnDestroy clears Instance and unregisters
 * the handlers.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class LocalInputHandler : MonoBehaviour
    {
        [SerializeField] private IAttackableUnit controllingUnit;
        /// <summary>
        /// Stick x maps to world x and stick y to world z, while y stays 0, so movement stays on
        /// the ground plane.
        /// </summary>
        private Vector3 input;
        private Vector3 rotateAngles;
        /// <summary>
        /// Set on each drag and cleared on stick-up, so the unit keeps moving in the last direction
        /// between drag events.
        /// </summary>
        private bool isMovementPressing;
        private GameStates currentGameState;
        public static LocalInputHandler Instance { get; private set; }

        void Awake()
        {
            // Only the first instance becomes Instance, but every instance registers its handlers.
            if (Instance == null)
            {
                Instance = this;
            }

            RegisterListener();
        }

        private void OnDestroy()
        {
            Instance = null;
            RemoveListener();
        }

        void LateUpdate()
        {
            // In other states a held stick is ignored, yet isMovementPressing stays set, so
            // movement resumes when the state returns.
            if (currentGameState != GameStates.Running && currentGameState != GameStates.LevelCleared)
                return;
            UpdateInput();
        }

        /// <summary>
        /// update input for controlling unit
        /// </summary>
        void UpdateInput()
        {
            if (isMovementPressing)
            {
                // Normalizing drops how far the stick is pushed: stick (0.3, 0.4) gives input
                // (0.3, 0, 0.4), normalized (0.6, 0, 0.8), and at a deltaTime of 0.02 the step is
                // (0.012, 0, 0.016).
                controllingUnit?.MoveDirection(input.normalized * Time.deltaTime, false);
                controllingUnit?.RotateTo(rotateAngles, false);
            }
        }

        /// <summary>
        /// OnCreateChampion also sets this, and a null unit makes every handler do nothing.
        /// </summary>
        public void SetControllingUnit(IAttackableUnit unit)
        {
            controllingUnit = unit;
        }

        #region Event Register
        void RegisterListener()
        {
            APIEventManager.Dispatcher.RegisterListener(EventID.CreateChampion, OnCreateChampion);
            APIEventManager.Dispatcher.RegisterListener(EventID.GameStateChanged, OnGameStateChanged);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnSpellInputDown, OnSpellJoystickPressDown);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnSpellInputDrag, OnSpellJoyStickDrag);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnSpellInputUp, OnSpellJoyStickPressUp);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnSpellInputHold, OnSpellJoyStickHold);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnSpellInputClear, OnSpellJoystickClear);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnKeyboardSpellInputDown, OnSpellKeyboardDown);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnKeyboardSpellInputUp, OnSpellKeyboardUp);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnMovementInputHold, OnMovementJoystickDrag);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnMovementInputUp, OnMovementStickUp);
            APIEventManager.Dispatcher.RegisterListener(EventID.GoToNextLevel, OnGoToNextLevel);
        }

        void RemoveListener()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.CreateChampion, OnCreateChampion);
            APIEventManager.Dispatcher.RemoveListener(EventID.GameStateChanged, OnGameStateChanged);
            APIEventManager.Dispatcher.RemoveListener(EventID.OnSpellInputDown, OnSpellJoystickPressDown);
            APIEventManager.Dispatcher.RemoveListener(EventID.OnSpellInputDrag, OnSpellJoyStickDrag);
            APIEventManager.Dispatcher.RemoveListener(EventID.OnSpellInputUp, OnSpellJoyStickPressUp);
            APIEventManager.Dispatcher.RemoveListener(EventID.OnSpellInputHold, OnSpellJoyStickHold);
            APIEventManager.Dispatcher.RemoveListener(EventID.OnSpellInputClear, OnSpellJoystickClear);
            APIEventManager.Dispatcher.RemoveListener(EventID.OnKeyboardSpellInputDown, OnSpellKeyboardDown);
            APIEventManager.Dispatcher.RemoveListener(EventID.OnKeyboardSpellInputUp, OnSpellKeyboardUp);
            APIEventManager.Dispatcher.RemoveListener(EventID.OnMovementInputUp, OnMovementStickUp);
            APIEventManager.Dispatcher.RemoveListener(EventID.OnMovementInputHold, OnMovementJoystickDrag);
            APIEventManager.Dispatcher.RemoveListener(EventID.GoToNextLevel, OnGoToNextLevel);

        }

        void OnCreateChampion(object e)
        {
            CreateChampionEventData data = (CreateChampionEventData)e;

            // Champions of other players leave the current unit unchanged.
            if (!data.isLocalPlayer)
                return;

            SetControllingUnit(data.champion);
        }

        /// <summary>
        /// receive game state changed event
        /// </summary>
        /// <param name="e">received gamestate</param>
        void OnGameStateChanged(object e)
        {
            currentGameState = (GameStates)e;
        }


        void OnMovementJoystickDrag(object e)
        {
            Vector2 direction = (Vector2)e;
            input.x = direction.x;
            input.z = direction.y;

            // The rotation target follows the latest drag and is applied each frame in
            // UpdateInput.
            rotateAngles.y = GameHelper.Angle(input);

            isMovementPressing = true;
        }

        void OnMovementStickUp(object e)
        {
            // Stops the unit at once, and clearing the flag stops UpdateInput from issuing further
            // moves.
            controllingUnit?.StopMovement();
            isMovementPressing = false;
        }

        void OnGoToNextLevel(object e)
        {
            // Reuses the stick-up path so a held direction does not carry the unit into the next
            // level, and the null argument is never read.
            OnMovementStickUp(null);
        }

        void OnSpellKeyboardDown(object e)
        {
            InputCastSpellData data = (InputCastSpellData)e;
            // Keyboard presses reach the caster like a joystick press-down but never activate the
            // visualizer.
            controllingUnit?.SpellCaster?.OnSpellJoyStickPressDown(data.slot);
        }
        void OnSpellKeyboardUp(object e)
        {
            InputCastSpellData data = (InputCastSpellData)e;
            // Passes false where the joystick release passes HandleInDeadZone.
            controllingUnit?.SpellCaster?.OnSpellJoyStickPressUp(false);
        }

        void OnSpellJoyStickHold(object e)
        {
            SpellJoyStick spellJoyStick = (SpellJoyStick)e;
            controllingUnit?.SpellCaster?.OnSpellJoyStickHold();
        }

        void OnSpellJoystickClear(object obj)
        {
            controllingUnit?.SpellVisualizer?.DisableVisualizer();
        }


        void OnSpellJoyStickDrag(object e)
        {
            SpellJoyStick spellJoyStick = (SpellJoyStick)e;

            // The caster gets every drag direction, including those in the dead zone, and only the
            // preview depends on the check below.
            controllingUnit?.SpellCaster?.OnSpellJoyStickDrag(spellJoyStick.Direction);

            if (spellJoyStick.HandleInDeadZone)
            {
                controllingUnit?.SpellVisualizer?.DisableVisualizer();
                Debug.Log("hide spell visualizer OnSpellJoyStickDrag");
                return;
            }

            controllingUnit?.SpellVisualizer?.VisualizeSpell(spellJoyStick.SpellSlot, spellJoyStick.Direction);
        }

        void OnSpellJoyStickPressUp(object e)
        {
            SpellJoyStick spellJoyStick = (SpellJoyStick)e;
            // The caster learns whether the release was inside the dead zone, and then the preview
            // is hidden in every case.
            controllingUnit?.SpellCaster?.OnSpellJoyStickPressUp(spellJoyStick.HandleInDeadZone);
            controllingUnit?.SpellVisualizer?.DisableVisualizer();
        }

        void OnSpellJoystickPressDown(object e)
        {
            SpellJoyStick spellJoyStick = (SpellJoyStick)e;
            // The caster is started for the slot before that slot's visualizer is turned on.
            controllingUnit?.SpellCaster?.OnSpellJoyStickPressDown(spellJoyStick.SpellSlot);
            controllingUnit?.SpellVisualizer?.ActiveVisualizer(spellJoyStick.SpellSlot);
        }


        #endregion

    }

}
