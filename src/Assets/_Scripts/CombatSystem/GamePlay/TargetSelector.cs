/*
 * Shows or hides a selection ring under one unit in response to global events. Awake subscribes to
 * auto-aim selection, character death and game-state changes, and OnDestroy removes the same three
 * listeners. On game start, the ring is tinted and shown for the local character and tinted and
 * hidden for other units. Auto-aim selection keeps the local character's ring visible and shows
 * another unit's ring only while that unit is the selected one, and the unit's own death hides its
 * ring.
 */
using UnityEngine;
using CombatSystem;
using CombatSystem.Core;
using ScriptableObjectArchitecture;

namespace CombatSystem.GamePlay
{
    public class TargetSelector : MonoBehaviour
    {
        [SerializeField]
        private AttackableUnit actor;
        [SerializeField]
        private GameObject vfxHolder;
        [SerializeField]
        private MeshRenderer vfxSelector;
        [SerializeField]
        private Transform vfxSelectorHolder;
        [SerializeField]
        private Material vfxSelectorMaterial;
        [SerializeField]
        private ColorVariable localCharacterColor;
        [SerializeField]
        private ColorVariable targetedColor;
        [SerializeField]
        private AttackableUnitVariable localCharacterVariable;

        public IAttackableUnit Actor => actor;

        private void Awake()
        {
            APIEventManager.Dispatcher.RegisterListener(EventID.AutoAimSelected, OnAutoAimSelected);
            APIEventManager.Dispatcher.RegisterListener(EventID.CharacterDie, OnCharacterDie);
            APIEventManager.Dispatcher.RegisterListener(EventID.GameStateChanged, OnGameStateChanged);
            // Reading `.material` gives this renderer its own material instance, so later color
            // changes affect only this ring and not the shared asset.
            vfxSelectorMaterial = vfxSelector.material;
        }

        private void OnDestroy()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.AutoAimSelected, OnAutoAimSelected);
            APIEventManager.Dispatcher.RemoveListener(EventID.CharacterDie, OnCharacterDie);
            APIEventManager.Dispatcher.RemoveListener(EventID.GameStateChanged, OnGameStateChanged);
        }

        public void SetIndicatorScale(float value = 1)
        {
            vfxSelectorHolder.localScale = Vector3.one * value;
        }

        private void OnGameStateChanged(object e)
        {
            var state = (GameStates)e;
            if (state == GameStates.Start)
            {
                if (Actor == localCharacterVariable.Value)
                {
                    vfxSelectorMaterial.color = localCharacterColor.Value;
                    vfxHolder.SetActive(true);
                }
                else
                {
                    vfxSelectorMaterial.color = targetedColor.Value;
                    vfxHolder.SetActive(false);
                }
            }
        }

        private void OnCharacterDie(object e)
        {
            var param = (ICharacterDieParameter)e;
            if (param.Victim != Actor)
                return;
            vfxHolder.SetActive(false);
        }

        private void OnAutoAimSelected(object e)
        {
            var param = (IAttackableUnit)e;
            if (Actor == localCharacterVariable.Value)
            {
                vfxHolder.SetActive(true);
                return;
            }
            // Every non-local selector receives each selection event, so the previous target hides
            // its ring and the new target shows its ring.
            vfxHolder.SetActive(param == Actor);
        }
    }
}
