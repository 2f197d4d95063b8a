/*
 * Shows ground indicators for spells while they are aimed and turns those indicators as their
 * caster faces a new way. Each shape (arrow, rectangle, circle and cone) has its own ObjectPooler
 * whose factory copies the matching prefab, and all four pools are built in Awake and released in
 * OnDestroy. A show event takes a pooled indicator by shape, records it against the spell's data,
 * and places it according to the spell's casting type. A rotate event looks up that record to turn
 * the indicator. The dictionary keeps only the latest indicator for each spell data.
 */
using System.Collections.Generic;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class SpellIndicatorManager : MonoBehaviour
    {
        [SerializeField] private SpellIndicatorVisualizer arrowIndicator;
        [SerializeField] private SpellIndicatorVisualizer rectangleIndicator;
        [SerializeField] private SpellIndicatorVisualizer circleIndicator;
        [SerializeField] private SpellIndicatorVisualizer coneIndicator;

        private ObjectPooler arrowObjectPooler;
        private ObjectPooler rectangleObjectPooler;
        private ObjectPooler circleObjectPooler;
        private ObjectPooler coneObjectPooler;
        /// <summary>
        /// Filled by ShowSpellIndicator and read by the rotate handler.
        /// </summary>
        private Dictionary<ISpellData, SpellIndicatorVisualizer> dicSpellIndicator = new Dictionary<ISpellData, SpellIndicatorVisualizer>();

        public static SpellIndicatorManager Instance { get; private set; }
        /// <summary>
        /// Instance is set only when it is empty, but every instance still registers the listeners
        /// and builds its own pools. OnDestroy clears Instance on any instance.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }

            APIEventManager.Dispatcher.RegisterListener(EventID.TriggerShowSpellIndicator, OnTriggerShowSpellIndicator);
            APIEventManager.Dispatcher.RegisterListener(EventID.TriggerRotateSpellIndicator, OnTriggerRotateSpellIndicator);
            InitializePools();
        }

        void OnDestroy()
        {
            Instance = null;
            APIEventManager.Dispatcher.RemoveListener(EventID.TriggerShowSpellIndicator, OnTriggerShowSpellIndicator);
            APIEventManager.Dispatcher.RemoveListener(EventID.TriggerRotateSpellIndicator, OnTriggerRotateSpellIndicator);
            ReleasePools();
        }

        private void InitializePools()
        {
            // Each pool is given its prefab together with the factory method for that same prefab.
            arrowObjectPooler = new ObjectPooler(
                arrowIndicator,
                CreateArrowIndicator);

            rectangleObjectPooler = new ObjectPooler(
                rectangleIndicator,
                CreateRectangleIndicator);

            circleObjectPooler = new ObjectPooler(
                circleIndicator,
                CreateCircleIndicator);

            coneObjectPooler = new ObjectPooler(
                coneIndicator,
                CreateConeIndicator);
        }

        private IPoolableObject CreateConeIndicator()
        {
            // Each factory copies its prefab and calls Release(false) on the copy before returning
            // it. The four factories differ only in the prefab they copy.
            var obj = Instantiate(this.coneIndicator);
            obj.Release(false);
            return obj;
        }

        private IPoolableObject CreateCircleIndicator()
        {
            var obj = Instantiate(this.circleIndicator);
            obj.Release(false);
            return obj;
        }

        private IPoolableObject CreateRectangleIndicator()
        {
            var obj = Instantiate(this.rectangleIndicator);
            obj.Release(false);
            return obj;
        }

        private IPoolableObject CreateArrowIndicator()
        {
            var obj = Instantiate(this.arrowIndicator);
            obj.Release(false);
            return obj;
        }

        private void ReleasePools()
        {
            arrowObjectPooler.ReleaseAll();
            rectangleObjectPooler.ReleaseAll();
            circleObjectPooler.ReleaseAll();
            coneObjectPooler.ReleaseAll();
        }

        public SpellIndicatorVisualizer ShowSpellIndicator(TriggerSpellIndicatorEventData data)
        {
            // Maps the configured shape to its pool. A shape other than the four known ones yields
            // null, and the method returns null without recording anything.
            SpellIndicatorVisualizer indicator = data.rangeIndicatorConfig.ShapeType switch
            {
                SpellRangeIndicatorShapeType.Rectangle => rectangleObjectPooler.GetObject() as SpellIndicatorVisualizer,
                SpellRangeIndicatorShapeType.Circle => circleObjectPooler.GetObject() as SpellIndicatorVisualizer,
                SpellRangeIndicatorShapeType.Cone => coneObjectPooler.GetObject() as SpellIndicatorVisualizer,
                SpellRangeIndicatorShapeType.Arrow => arrowObjectPooler.GetObject() as SpellIndicatorVisualizer,
                _ => null
            };

            if (indicator == null)
            {
                return indicator;
            }
            // Removing and then adding replaces an earlier indicator for the same spell data, so
            // rotate events go to the newest indicator.
            if (!(dicSpellIndicator.ContainsKey(data.spellData)))
            {
                dicSpellIndicator.Add(data.spellData, indicator);
            }
            else
            {
                dicSpellIndicator.Remove(data.spellData);
                dicSpellIndicator.Add(data.spellData, indicator);
            }
            Vector3 position;
            // Yaw only, taken from the cast direction through GameHelper.Angle.
            var rotation = Quaternion.Euler(0, GameHelper.Angle(data.castInfo.CastDirection), 0);

            // The cases match exact flag combinations, not single flags, so a combination not
            // listed here matches no case and gets no Init or SetData.
            switch (data.spellData.CastingTypeFlags)
            {
                // Self-direction casts are centred under the actor with height flattened to 0. A
                // forcePosition replaces that point entirely, including its height.
                case CastingType.SelfDirection:
                    position = data.actor.Position;
                    position.y = 0;

                    if (data.forcePosition.HasValue)
                    {
                        position = data.forcePosition.Value;
                    }

                    indicator.Init(position, rotation);
                    indicator.SetData(data);
                    break;

                case CastingType.SelfDirection | CastingType.AOE:
                    position = data.actor.Position;
                    position.y = 0;

                    if (data.forcePosition.HasValue)
                    {
                        position = data.forcePosition.Value;
                    }

                    indicator.Init(position, rotation);
                    indicator.SetData(data);
                    break;

                case CastingType.Self | CastingType.Location | CastingType.AOE:
                    position = data.actor.Position;
                    position.y = 0;

                    if (data.forcePosition.HasValue)
                    {
                        position = data.forcePosition.Value;
                    }

                    indicator.Init(position, rotation);
                    indicator.SetData(data);
                    break;

                // Targeted and location AOE casts are centred on the cast's target position rather
                // than on the actor.
                case CastingType.Target | CastingType.AOE:
                case CastingType.Location | CastingType.AOE:
                    position = data.castInfo.TargetPosition;
                    position.y = 0;

                    if (data.forcePosition.HasValue)
                    {
                        position = data.forcePosition.Value;
                    }

                    indicator.Init(position, rotation);
                    indicator.SetData(data);
                    break;

                // These combinations are only logged; the indicator is still returned and stays in
                // the dictionary without Init or SetData.
                case CastingType.Self:
                    Logger.LogWarning("[SpellIndicatorManager] not support Self cast type");
                    break;

                case CastingType.Self | CastingType.Target | CastingType.AOE:
                    Logger.LogWarning("[SpellIndicatorManager] not support SelfDirection & AOE cast type");
                    break;

                case CastingType.Target | CastingType.Location | CastingType.AOE:
                    Logger.LogWarning("[SpellIndicatorManager] not support Location & AOE cast type");
                    break;

                case CastingType.Self | CastingType.Target | CastingType.Location | CastingType.AOE:
                    Logger.LogWarning("[SpellIndicatorManager] not support Self & Target & Location & AOE cast type");
                    break;
            }
            return indicator;
        }
        void OnTriggerShowSpellIndicator(object e)
        {
            TriggerSpellIndicatorEventData data = (TriggerSpellIndicatorEventData)e;

            ShowSpellIndicator(data);
        }

        void OnTriggerRotateSpellIndicator(object e)
        {
            // A null payload casts to null, which the next check logs and ignores; a payload of
            // another type makes the cast throw.
            Spell spell = (Spell)e;

            if (spell == null)
            {
                Logger.Log($"Can't find Spell");
                return;
            }
            // Only spells that went through ShowSpellIndicator are found. The new yaw comes from
            // the owner's facing direction, not from the cast direction.
            if (dicSpellIndicator.ContainsKey(spell.SpellData))
            {
                var indicator = dicSpellIndicator[spell.SpellData];
                var rotation = Quaternion.Euler(0, GameHelper.Angle(spell.Owner.FaceDirection), 0);
                indicator.SetRotate(rotation);
            }
        }

    }
}
