/*
 * Adds the per-frame update order, cast routing and dungeon buff handling to AttackableUnit.
 * Equipment, buffs, stats and the NFT spell set tick only while the game is Running, while event
 * buffs and spells tick in every state. Init subscribes to AddDungeonBuff, and Release and
 * OnDestroy unsubscribe, so a dungeon buff event applies its effect to this champion while it is
 * live. Fusion data is passed to the serialized fusion controller.
 */
using System;
using System.Collections;
using CombatSystem.Content;
using CombatSystem.Core;
using Helper;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class ChampionCharacter : AttackableUnit, IChampion, IFusionableCharacter
    {
        [SerializeField] private CharacterFusionController characterFusionController;
        
        public IFusionController FusionController => characterFusionController;
        
        /// <summary>
        /// Event buffs and spells update even in states other than Running.
        /// </summary>
        protected override void UpdateComponents(float deltaTime)
        {
            if (CurrentGameState == GameStates.Running)
            {
                UpdateEquipments(deltaTime);
                CharacterBuff?.OnUpdate(deltaTime);
                Stats?.OnUpdate(deltaTime);
                CharacterNFTSpell.SpellsUpdate(deltaTime);
            }

            CharacterBuff?.UpdateEventBuffs(deltaTime);
            UpdateSpells(deltaTime);
        }
        
        public override void Init(Vector3 position, Quaternion rotation, object additionalData)
        {
            base.Init(position, rotation, additionalData);

            APIEventManager.Dispatcher.RegisterListener(EventID.AddDungeonBuff, OnAddDungeonBuff);
        }

        public override void Release(bool shouldDestroy)
        {
            base.Release(shouldDestroy);
            APIEventManager.Dispatcher.RemoveListener(EventID.AddDungeonBuff, OnAddDungeonBuff);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            APIEventManager.Dispatcher.RemoveListener(EventID.AddDungeonBuff, OnAddDungeonBuff);
        }

        /// <summary>
        /// Any payload that is not an IDungeonBuffConfig throws InvalidCastException. This champion
        /// is passed as both units of the buff parameters.
        /// </summary>
        private void OnAddDungeonBuff(object e)
        {
            IDungeonBuffConfig config = (IDungeonBuffConfig)e;
            GameplayHelper.TriggerTakeBuffAction(new TakeBuffParameters(config.EffectID, this, this));
        }


        /// <summary>
        /// Casting is possible only in Running and WaitForStart, where the base rules then decide.
        /// </summary>
        public override bool CanCast(ISpell spell)
        {
            if (CurrentGameState != GameStates.Running && CurrentGameState != GameStates.WaitForStart)
            {
                return false;
            }

            return base.CanCast(spell);
        }

        /// <summary>
        /// The two follow-up steps are independent. A spell outside the normal attack slot that
        /// uses normal attack damage logic gets the spell-ID buff check but no CastSkill event.
        /// </summary>
        public override void Cast(ISpell spell, IAttackableUnit unit, Vector3 direct)
        {
            if (spell.Equipment != null)
            {
                spell.Equipment.ExecuteSpell(spell, unit, direct);
            }
            else
            {
                spell.Execute(unit, direct);
            }

            if (!spell.UseNormalAttackDamageLogic)
            {
                GameplayHelper.TriggerBuffEventProcess(new ProcessBuffEventInfo(this, BuffEventType.CastSkill));
            }

            if (spell.SpellData.SpellSlotType != SpellSlotType.NormalAttackSlot)
            {
                this.CheckBuffOnCastSpellEvent(spell.SpellData.SpellID);
            }
        }

        public void ApplyFusionData(ICharacterFusionData data)
        {
            characterFusionController.ApplyFusionData(data);
        }

        /// <summary>
        /// Loads the four parts one after another, waiting for each request before the next, then
        /// calls back. An asset that is not an ICharacterFusionPartData throws
        /// InvalidCastException.
        /// </summary>
        IEnumerator LoadFusionData(FusionLoadParameters data, Action<FusionLoadedData> callback)
        {
            FusionLoadedData loadedData = new FusionLoadedData();

            var op = Resources.LoadAsync<ScriptableObject>(data.headHornPart);
            yield return op;
            loadedData.headHornPart = (ICharacterFusionPartData)op.asset;

            op = Resources.LoadAsync<ScriptableObject>(data.bodyPart);
            yield return op;
            loadedData.bodyPart = (ICharacterFusionPartData)op.asset;

            op = Resources.LoadAsync<ScriptableObject>(data.handPart);
            yield return op;
            loadedData.handPart = (ICharacterFusionPartData)op.asset;

            op = Resources.LoadAsync<ScriptableObject>(data.legPart);
            yield return op;
            loadedData.legPart = (ICharacterFusionPartData)op.asset;
            
            callback?.Invoke(loadedData);
        }
    }
}
