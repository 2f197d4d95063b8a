/*
 * Renders one character by id, with optional weapon graphics, through renderCamera into a
 * RenderTexture that other code can read from OutputTexture. ShowCharacter creates the texture
 * once, hides the previous model, spawns the new one from LeanPool, assigns its animator and
 * initialises bones, then starts each equipment setup without awaiting it. Weapon instances are
 * tracked in currentWeaponObjects and destroyed before replacement or on HideCharacter.
 * HideCharacter returns the model to the pool, and OnDestroy destroys the texture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Lean.Pool;
using UnityEngine;

public class Character3dVisualComponent : MonoBehaviour
{
    /// <summary>
    /// One item to show: a content id and a rarity number cast to EquipmentRarity.
    /// </summary>
    public class ShowHeroEquipmentData
    {
        public int ingame_id;
        public int rarity;
    }

    [SerializeField] private Transform characterHolder;
    [SerializeField] private Camera renderCamera;

    private GameObject currentCharacter;
    private List<GameObject> currentWeaponObjects = new List<GameObject>();

    /// <summary>
    /// Created on first ShowCharacter, reused afterwards, destroyed in OnDestroy.
    /// </summary>
    public RenderTexture OutputTexture { get; protected set; }

    private Vector2Int renderTextureSize = new Vector2Int(500, 500);

    private void OnDestroy()
    {
        Destroy(OutputTexture);
    }

    public async void ShowCharacter(int charId, IEnumerable<ShowHeroEquipmentData> equipments = null)
    {
        // An id of 0 is ignored and the current model stays visible.
        if(charId == 0)
            return;

        if (OutputTexture == null)
        {
            // 500x500 ARGB32 texture with a 32-bit depth buffer.
            OutputTexture = new RenderTexture(renderTextureSize.x, renderTextureSize.y, 32, RenderTextureFormat.ARGB32);
        }

        renderCamera.targetTexture = this.OutputTexture;

        // Clears the old model and weapons before the new load starts.
        HideCharacter();

        var characterData = ContentManager.Instance.GetCharacterData(charId);

        GameObject modelPrefab =
            await GraphicLoader.Instance.LoadCharacterModelAsync(Helper.CharacterDataHelper
                .GetCharacterDataModelName(characterData));

        // Pooled spawn; HideCharacter returns it with Despawn rather than destroying it.
        currentCharacter = LeanPool.Spawn(modelPrefab, characterHolder);

        currentCharacter.transform.localScale = characterData.UIModelScale;

        //current animator
        if (currentCharacter.TryGetComponent(out Animator animator))
        {
            RuntimeAnimatorController animatorController =
                await GraphicLoader.Instance.LoadAnimatorAsync(characterData.AnimatorByWeapon);
            animator.runtimeAnimatorController = animatorController;
            animator.SetBool(AnimationStates.idle_lobby.ToString(), true);
        }

        if (currentCharacter.TryGetComponent(out IBoneManager characterBoneManager))
        {
            // Bones must be ready before equipment is attached to them.
            characterBoneManager.InitBones();
        }

        if (equipments != null)
        {
            foreach (var item in equipments)
            {
                // Null entries are skipped; an unknown id yields null equipData, which
                // SetupEquipmentGraphic ignores.
                if (item == null)
                    continue;
                var equipData = ContentManager.Instance.GetEquipmentData(item.ingame_id);
                // Not awaited, so ShowCharacter finishes while these graphics are still loading.
                SetupEquipmentGraphic(currentCharacter, equipData, item.rarity);
            }
        }
    }

    /// <summary>
    /// Returns without change for null data or types without a tracked list; otherwise it replaces
    /// old graphics, adding one instance per GraphicsID in order and logging any failure.
    /// </summary>
    private async void SetupEquipmentGraphic(GameObject characterModel, IEquipmentData equipmentData, int rarityId)
    {
        if (equipmentData == null)
        {
            return;
        }

        var currentGraphics = GetGraphicObjects(equipmentData.EquipmentType);

        if (currentGraphics == null)
        {
            return;
        }

        ClearCurrentGraphic(currentGraphics);

        try
        {
            if (!currentCharacter.TryGetComponent(out IBoneManager characterBoneManager))
            {
                Debug.LogError($"Character has no bone manager, cannot apply equipment graphic");
                return;
            }


            var graphicDataGroups = equipmentData.GraphicsID.Select(id => ContentManager.Instance.GetEquipmentGraphicData(id));

            foreach (var graphicData in graphicDataGroups)
            {
                currentGraphics.Add(await ApplyEquipmentGraphicData(characterBoneManager, graphicData, equipmentData.EquipmentSize,
                    (EquipmentRarity)rarityId));
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    private void ClearCurrentGraphic(List<GameObject> currentGraphics)
    {
        if (currentGraphics != null)
        {
            for (int i = 0; i < currentGraphics.Count; i++)
            {
                Destroy(currentGraphics[i]);
            }

            currentGraphics.Clear();
        }
    }

    private List<GameObject> GetGraphicObjects(EquipmentType equipmentType)
    {
        if (equipmentType == EquipmentType.Weapon)
        {
            return currentWeaponObjects;
        }

        return null;
    }

    private async Task<GameObject> ApplyEquipmentGraphicData(IBoneManager boneManager, IEquipmentGraphicData data, EquipmentSize equipmentSize,
        EquipmentRarity rarity)
    {
        try
        {
            var equipmentModelPrefab = await GraphicLoader.Instance.LoadEquipmentModelAsync(data.GetModelName());

            GameObject graphicModel = SetModel(equipmentModelPrefab, boneManager.GetBone(data.AttachBoneName), data);

            // Rarity effect is chosen from the equipment's size and rarity.
            var vfxPrefab = await GraphicLoader.Instance.VfxLoaderHelper.LoadVfxAsync(Helper.EquipmentDataHelper.GetEquipmentRarityVfx(equipmentSize, rarity));
            SetVfx(vfxPrefab, graphicModel);
            return graphicModel;
        }
        catch (System.Exception e)
        {
            // Rethrown so the caller's catch logs it and stops adding further graphics.
            throw e;
        }
    }

    void SetVfx(GameObject vfx, GameObject currentModel)
    {
        if (vfx == null)
        {
            return;
        }

        Transform Parent = currentModel.transform;

        IBoneManager boneManager;
        if (currentModel.TryGetComponent(out boneManager))
        {
            // Effects sit under the RarityHolder bone when the model has a bone manager, otherwise
            // under its root.
            Parent = boneManager.GetBone("RarityHolder");
        }

        var vfxObject = Instantiate(vfx, Parent);

        vfxObject.transform.localPosition = Vector3.zero;
        vfxObject.transform.localRotation = Quaternion.identity;
    }

    GameObject SetModel(GameObject model, Transform bone, IEquipmentGraphicData graphicData)
    {
        // No bone means nothing is instantiated and null is returned.
        if (!bone)
        {
            return null;
        }

        GameObject graphicObject = Instantiate(model, bone);

        graphicObject.transform.localPosition = new Vector3(graphicData.PositionOffsetX, graphicData.PositionOffsetY, graphicData.PositionOffsetZ);
        graphicObject.transform.localRotation =
            Quaternion.Euler(graphicData.RotationOffsetX, graphicData.RotationOffsetY, graphicData.RotationOffsetZ);

        return graphicObject;
    }

    public void HideCharacter()
    {
        ClearCurrentGraphic(currentWeaponObjects);

        // ReferenceEquals skips Unity's overloaded null check, so a destroyed but still assigned
        // model is still passed to Despawn.
        if (!ReferenceEquals(currentCharacter, null))
        {
            LeanPool.Despawn(currentCharacter);
            currentCharacter = null;
        }
    }
}
