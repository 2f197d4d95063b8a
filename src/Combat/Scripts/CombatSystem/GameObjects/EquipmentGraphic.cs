/*
 * Shows one equipment item's model. LoadData stores the graphic data, creates a setup script,
 * awaits the model and sets it. The rarity overload also loads a rarity VFX and attaches it to the
 * model. AssignOnHolder and UnAssignOnHolder record the holder and let the setup script attach or
 * detach this graphic.
 */
using Ez.Pooly;
using CombatSystem.Core;
using Helper;
using CombatSystem.Content;
using CombatSystem.EntityDefinitions.Models;
using CombatSystem.Scripts;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class EquipmentGraphic : InGameObject, IEquipmentGraphic
    {
        public IEquipmentGraphicData GraphicData { get; set; }
        public IEquipmentSetupScript SetupScript { get; set; }
        public IEquipmentHolderUnit Holder { get; set; }

        /// <summary>
        /// The model load is not inside the try, so a failure there is not caught here. Only a
        /// failure in the rarity VFX load is logged and ignored. SetModel must run first because
        /// SetVfx reads currentModel.
        /// </summary>
        public async void LoadData(IEquipmentGraphicData data, EquipmentSize equipmentSize, EquipmentRarity rarity)
        {
            GraphicData = data;
            LoadScript(data.SetupScript);
            var model = await GraphicLoader.Instance.LoadEquipmentModelAsync(data.GetModelName());
            Debug.Log($"model for equipment <{data.ID}> - <{data.GraphicID}> loaded");
            SetModel(model);
            try
            {
                var vfx = await GraphicLoader.Instance.VfxLoaderHelper.LoadVfxAsync(EquipmentDataHelper.GetEquipmentRarityVfx(equipmentSize, rarity));
                SetVfx(vfx);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
                
            }
        }

        public async void LoadData(IEquipmentGraphicData data)
        {
            GraphicData = data;
            LoadScript(data.SetupScript);
            SetModel(await GraphicLoader.Instance.LoadEquipmentModelAsync(data.GetModelName()));
        }

        protected virtual void SetVfx(GameObject vfx)
        {
            // A null VFX leaves the model undecorated.
            if (vfx == null)
                return;
            var boneHolder = currentModel.transform;
            // If the model has a bone manager, the VFX goes under its "RarityHolder" bone;
            // otherwise it goes under the model root.
            if (currentModel.TryGetComponent<IBoneManager>(out var boneManager))
            {
                boneHolder = boneManager.GetBone("RarityHolder");
            }

            var createdVfx = Instantiate(vfx, boneHolder);
            createdVfx.transform.localPosition = Vector3.zero;
            createdVfx.transform.localRotation = Quaternion.identity;
        }

        public void AssignOnHolder(IEquipmentHolderUnit holder)
        {
            Holder = holder;
            if (SetupScript != null) SetupScript.AttachGraphic(holder, this);
        }

        public void UnAssignOnHolder(IEquipmentHolderUnit holder)
        {
            Holder = null;
            // The holder passed in, not the cleared Holder property, is what the script detaches
            // from.
            if (SetupScript != null)
            {
                SetupScript.DetachGraphic(holder, this);
            }
        }

        public void LoadScript(string scriptName)
        {
            // Each call creates a new DefaultWeaponSetupScript, whatever name is passed, and
            // replaces any earlier script.
            SetupScript = new DefaultWeaponSetupScript();
        }
    }
}
