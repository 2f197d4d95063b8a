/*
 * Shows a direction marker for the local player's unit while movement input is held. On game start
 * it records whether its actor is the local character, and only then do hold events turn the
 * marker toward the input angle and show it. Releasing input, the actor's death or enabling the
 * component hides the marker.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using DG.Tweening;
using ScriptableObjectArchitecture;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class LocalMoveDirectIndicator : MonoBehaviour
    {
        [SerializeField] FloatVariable vfxDirectionPositionOffset;
        [SerializeField] FloatVariable vfxDirectionPositionLerpSpeed;
        [SerializeField] AttackableUnit actor;
        [SerializeField] Transform vfxDirection;
        [SerializeField] AttackableUnitVariable localCharacterVariable;
        bool isLocalPlayer;

        Vector2 inputDirection;

        public IAttackableUnit Actor => actor;

        void Awake()
        {
            APIEventManager.Dispatcher.RegisterListener(EventID.OnMovementInputHold, OnMovementInputHold);
            APIEventManager.Dispatcher.RegisterListener(EventID.OnMovementInputUp, OnMovementInputUp);
            APIEventManager.Dispatcher.RegisterListener(EventID.CharacterDie, OnCharacterDie);
            APIEventManager.Dispatcher.RegisterListener(EventID.GameStateChanged, OnGameStateChanged);
        }

        void OnDestroy()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.OnMovementInputHold, OnMovementInputHold);
            APIEventManager.Dispatcher.RemoveListener(EventID.OnMovementInputUp, OnMovementInputUp);
            APIEventManager.Dispatcher.RemoveListener(EventID.CharacterDie, OnCharacterDie);
            APIEventManager.Dispatcher.RemoveListener(EventID.GameStateChanged, OnGameStateChanged);
        }

        void OnEnable()
        {
            vfxDirection.gameObject.SetActive(false);
        }

        void OnGameStateChanged(object  e)
        {
            // isLocalPlayer is evaluated only when the state becomes Start; until then, hold input
            // is ignored.
            if ((GameStates)e != GameStates.Start) return;

            isLocalPlayer = localCharacterVariable.Value == Actor;
        }

        void OnCharacterDie(object e)
        {
            // Deaths of other units leave the marker alone.
            if (((ICharacterDieParameter)e).Victim != Actor) return;

            vfxDirection.gameObject.SetActive(false);
        }

        void OnMovementInputHold(object e)
        {
            if (!isLocalPlayer) return;

            inputDirection = ((Vector2)e);

            // Each event turns the marker a fraction of speed × deltaTime toward the input yaw.
            // For example, a speed of 10 at 60 fps covers a sixth of the remaining turn per event.
            vfxDirection.transform.rotation = Quaternion.Lerp(vfxDirection.transform.rotation, Quaternion.Euler(0, inputDirection.Angle2D(), 0), vfxDirectionPositionLerpSpeed.Value * Time.deltaTime);

            if(!vfxDirection.gameObject.activeSelf)
                   vfxDirection.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides on release for any unit, without checking isLocalPlayer.
        /// </summary>
        void OnMovementInputUp(object e)
        {
            vfxDirection.gameObject.SetActive(false);
        }       
    }
}
