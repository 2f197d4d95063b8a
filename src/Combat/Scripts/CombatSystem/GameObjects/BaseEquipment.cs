/*
 * Represents an equipment item built from content data. LoadData stores the data, looks up its
 * graphic entries and builds the optional spell. It must run before Equip, UnEquip or
 * GetBonusStat, because they read EquipmentData. Equip creates one graphic per graphic entry
 * through CreateGraphic, which records it in Graphics, and then adds the bonus stats to the
 * holder; UnEquip walks the same list to detach and destroy each graphic. Bonus stats combine the
 * item's own configured stats with level, rarity and unlock-rarity stats from the equip service.
 */
using System;
using CombatSystem.Content;
using CombatSystem.Core;
using Helper;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class BaseEquipment : IEquipment
    {
        public IEquipmentData EquipmentData { get; protected set; }

        public ISpell PrimarySpell { get; protected set; }
        public ISpell OptionalSpell { get; protected set; }
        public IEquipmentStatus Status { get; protected set; }
        public EquipmentRarity Rarity { get; protected set; }


        /// <summary>
        /// Filled by CreateGraphic during Equip and emptied by UnEquip, which depends on it to find
        /// every spawned object it must destroy.
        /// </summary>
        public System.Collections.Generic.List<IEquipmentGraphic> Graphics { get; protected set; } = new();

        /// <summary>
        /// Appended to by each LoadData call rather than replaced, so loading data twice on one
        /// instance keeps the earlier entries as well.
        /// </summary>
        public System.Collections.Generic.List<IEquipmentGraphicData> GraphicDatas { get; protected set; } =
            new();

        public BaseEquipment()
        {
            Status = new EquipmentStatus();
        }

        public virtual void Equip(IEquipmentHolderUnit unit)
        {
            foreach (var data in GraphicDatas)
            {
                var graphic = CreateGraphic(data, EquipmentData.EquipmentSize, Rarity);
                graphic.AssignOnHolder(unit);
            }

            unit.HolderUnit.AddStatModifier(GetBonusStat());
        }

        public virtual void UnEquip(IEquipmentHolderUnit unit)
        {
            foreach (var graphic in Graphics)
            {
                graphic.UnAssignOnHolder(unit);
                UnityEngine.Object.Destroy(graphic.GameObject);
            }

            // Cleared after the loop rather than inside it, because the list cannot be changed
            // while foreach is enumerating it.
            Graphics.Clear();
            unit.HolderUnit.RemoveStatModifier(GetBonusStat());
        }

        public virtual void ExecuteOptionalSpell(IAttackableUnit unit, Vector3 direct)
        {
            OptionalSpell?.Execute(unit, direct);
        }

        public virtual void ExecutePrimarySpell(IAttackableUnit unit, Vector3 direct)
        {
            PrimarySpell?.Execute(unit, direct);
        }

        public void ExecuteSpell(ISpell spell, IAttackableUnit unit, Vector3 direct)
        {
            // Spells are matched by reference, and the optional slot is checked first; a spell
            // that matches neither slot does nothing.
            if (spell == OptionalSpell)
            {
                ExecuteOptionalSpell(unit, direct);
                return;
            }

            if (spell == PrimarySpell)
            {
                ExecutePrimarySpell(unit, direct);
            }
        }

        public virtual ICharacterStatModifier GetBonusStat()
        {
            var resultStatModifier = new CharacterStatsModifier();
            // IDs and values are paired by index. For example, three IDs with two values give at
            // most two modifiers, and an ID with no stat config adds nothing.
            if (EquipmentData.BonusStatIDs != null)
                for (int i = 0; i < EquipmentData.BonusStatIDs.Length; ++i)
                {
                    if (i < EquipmentData.BonusStatValues.Length)
                    {
                        var value = EquipmentData.BonusStatValues[i];
                        var config = ContentManager.Instance.GetStatAddedConfig(EquipmentData.BonusStatIDs[i]);
                        if (config != null)
                        {
                            resultStatModifier.Modifiers.Add(
                                CharacterDataHelper.CreateStatModifier(config,
                                    value));
                        }
                    }
                }
            var equipService = ServiceManager.Instance.GetService<IEquipService>();
            var hero = APIManager.Data.VmListHero.SelectedHero.HeroData;

            // Until the second tutorial is complete, stats come from the hero with this fixed id
            // if that hero exists; otherwise the selected hero is used.
            if (!TutorialSystem.Instance.IsCompleteTut(E_Tutorial.Tutorial2))
            {
                var bearTutHero = APIManager.Data.VmListHero.GetHero(101001);
                    hero = bearTutHero ?? hero;
            }
            // The hero's model of this item supplies the level and rarity for the three lookups
            // below, and each lookup's modifiers are appended to the same result.
            var vmEquip = EquipmentDataHelper.GetEquipModelByData(EquipmentData, hero);
            var levelUpStatConfig = equipService.GetELevelUp(EquipmentData.ID, vmEquip.level);
            var levelupStat = equipService.GetStat(levelUpStatConfig);
            resultStatModifier.Modifiers.AddRange(levelupStat.Modifiers);

            var rarityStat = equipService.GetStat(levelUpStatConfig, vmEquip.rarity, EquipmentData.ID);
            resultStatModifier.Modifiers.AddRange(rarityStat.Modifiers);

            var unlockRarityStat = equipService.GetUnlockRarityStat(vmEquip.rarity, EquipmentData.ID);
            resultStatModifier.Modifiers.AddRange(unlockRarityStat.Modifiers);
            
            return resultStatModifier;
        }

        /// <summary>
        /// Leaves Rarity as it was, unlike the overload below.
        /// </summary>
        public virtual void LoadData(IEquipmentData data)
        {
            EquipmentData = data;
            
            foreach (int graphicDataId in data.GraphicsID)
            {
                var graphicData = ContentManager.Instance.GetEquipmentGraphicData(graphicDataId);
                GraphicDatas.Add(graphicData);
            }

            OptionalSpell = SpellCreator.CreateSpell(null, ContentManager.Instance.GetSpellData(data.OptionalSpellID),
                this);
        }

        public virtual void LoadData(IEquipmentData data, EquipmentRarity rarity)
        {
            Rarity = rarity;
            EquipmentData = data;
            
            foreach (int graphicDataId in data.GraphicsID)
            {
                var graphicData = ContentManager.Instance.GetEquipmentGraphicData(graphicDataId);
                GraphicDatas.Add(graphicData);
            }

            OptionalSpell = SpellCreator.CreateSpell(null, ContentManager.Instance.GetSpellData(data.OptionalSpellID),
                this);
        }

        protected virtual IEquipmentGraphic CreateGraphic(IEquipmentGraphicData graphicData, EquipmentSize equipmentSize, EquipmentRarity equipmentRarity)
        {
            var model = GameSpawnManager.Instance.CreateWeapon(0, 0, 0, 0);
            // The spawned model is loaded with the graphic data, size and rarity, then registered
            // in Graphics so that UnEquip can remove it.
            model.LoadData(graphicData, equipmentSize, equipmentRarity);
            Graphics.Add(model);
            return model;
        }

        public virtual void OnUpdate(float deltaTime)
        {
        }
    }
}
