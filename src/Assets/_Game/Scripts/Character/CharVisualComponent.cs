/*
 * Shows a character model for display: it loads the model by character id, spawns it from a pool
 * under a holder transform, and sets its animator to the lobby idle state. It then attaches
 * equipment graphics and rarity effects to named bones. Both show methods follow the same path:
 * load the model, call HideCharacter, spawn, set up the animator, call InitBones, then call
 * SetupEquipmentGraphic once per equipment entry. SetupEquipmentGraphic is async void and is not
 * awaited, so equipment finishes loading after the show method returns. The spawned character, the
 * weapon list and the per-type dictionary are shared state, and HideCharacter clears all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Helper;
using Lean.Pool;
using UnityEngine;

public class CharVisualComponent : MonoBehaviour
{
    [Header("Components")]
    [SerializeField] private Transform characterHolder;
    [SerializeField] private Camera renderCamera;
    /// <summary>
    /// Weapon objects spawned for the current character are tracked here, apart from the other
    /// equipment types.
    /// </summary>
    private readonly List<GameObject> currentWeaponObjects = new List<GameObject>();
    /// <summary>
    /// Lists for non-weapon equipment types, keyed by type. GetGraphicObjects creates each list the
    /// first time its type is asked for.
    /// </summary>
    private readonly Dictionary<EquipmentType, List<GameObject>> currentOtherObjects =
        new Dictionary<EquipmentType, List<GameObject>>();
    private GameObject currentCharacter;

    /// <summary>
    /// Disabling the component destroys the equipment objects and returns the character model to
    /// the pool.
    /// </summary>
    private void OnDisable()
    {
        HideCharacter();
    }

    /// <summary>
    /// Pairs an equipment id with a rarity value; ShowCharacterMinimal takes a collection of these.
    /// </summary>
    public class ShowHeroEquipmentData
    {
        public int ingame_id;
        public int rarity;
    }

    /// <summary>
    /// Fire-and-forget variant. Id 0 returns at once and leaves any current character in place. Any
    /// exception is logged and the character is hidden.
    /// </summary>
    public async void ShowCharacterMinimal(int id, IEnumerable<ShowHeroEquipmentData> equipments = null)
    {
        if (id == 0)
        {
            return;
        }

        try
        {
            ICharacterData characterData = ContentManager.Instance.GetCharacterData(id);
            var loadModelTask =
                GraphicLoader.Instance.LoadCharacterModelAsync(characterData.GetCharacterDataModelName());

            GameObject model = await loadModelTask;
            // The old character is hidden only after the new model has loaded, so it stays visible
            // while the load runs.
            HideCharacter();
            currentCharacter = LeanPool.Spawn(model, characterHolder);
            currentCharacter.transform.localScale = characterData.UIModelScale;
            if (currentCharacter.TryGetComponent(out Animator animator))
            {
                var task = GraphicLoader.Instance.LoadAnimatorAsync(characterData.AnimatorByWeapon);
                animator.runtimeAnimatorController = await task;
                // The animator parameter is looked up by the enum member's name.
                animator.SetBool(AnimationStates.idle_lobby.ToString(), true);
            }

            if (currentCharacter.TryGetComponent(out IBoneManager boneManager))
            {
                // Bones are set up before equipment so that GetBone can find attach points.
                boneManager.InitBones();
            }

            if (equipments != null)
            {
                foreach (var equipmentData in equipments)
                {
                    if (equipmentData == null)
                    {
                        continue;
                    }

                    IEquipmentData equipment = ContentManager.Instance.GetEquipmentData(equipmentData.ingame_id);
                    SetupEquipmentGraphic(currentCharacter, equipment, equipmentData.rarity);
                }
            }
        }
        catch (Exception ex)
        {
            HideCharacter();
            Debug.LogError(ex);
        }
    }
    
    /// <summary>
    /// Awaitable variant that also hides the holder during the swap and resets the model's local
    /// position.
    /// </summary>
    public async UniTask ShowCharacter(int id, List<HeroEquipmentDataModel> equipments = null, CancellationToken cancellationToken = default)
    {
        
        try
        {
            if (id == 0)
            {
                return;
            }
            // A zero-length scale tween shrinks the holder to nothing at once, so the swap is not
            // visible.
            characterHolder.DOScale(0, 0);
            
            ICharacterData characterData = ContentManager.Instance.GetCharacterData(id);
            var loadModelTask =
                GraphicLoader.Instance.LoadCharacterModelAsync(characterData.GetCharacterDataModelName());

            GameObject model = await loadModelTask;
            HideCharacter();
            currentCharacter = LeanPool.Spawn(model, characterHolder);
            currentCharacter.transform.localScale = characterData.UIModelScale;
            currentCharacter.transform.localPosition = Vector3.zero;
            if (currentCharacter.TryGetComponent(out Animator animator))
            {
                var task = GraphicLoader.Instance.LoadAnimatorAsync(characterData.AnimatorByWeapon);
                animator.runtimeAnimatorController = await task;
                animator.SetBool(AnimationStates.idle_lobby.ToString(), true);
            }

            if (currentCharacter.TryGetComponent(out IBoneManager boneManager))
            {
                boneManager.InitBones();
            }

            if (equipments != null)
            {
                foreach (var skin in equipments)
                {
                    var equipmentDataModel = skin?.equipment;
                    // An entry is skipped if it is null or has no equipment model.
                    if (skin == null || equipmentDataModel == null)
                    {
                        continue;
                    }

                    IEquipmentData equipment = ContentManager.Instance.GetEquipmentData(equipmentDataModel.ingame_id);
                    SetupEquipmentGraphic(currentCharacter, equipment, equipmentDataModel.rarity);
                }
            }

            // The holder grows back to full size over 0.1 seconds. Equipment loads it started may
            // still be in progress at that point.
            characterHolder.DOScale(1, 0.1f);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
            HideCharacter();
        }
    }

    /// <summary>
    /// Returns the live tracked list, so any change a caller makes updates the component's state.
    /// For example, the first call for a non-weapon type stores and returns an empty list.
    /// </summary>
    private List<GameObject> GetGraphicObjects(EquipmentType equipmentType)
    {
        if (equipmentType == EquipmentType.Weapon)
        {
            return currentWeaponObjects;
        }

        if (!currentOtherObjects.TryGetValue(equipmentType, out List<GameObject> list))
        {
            list = new List<GameObject>();
            currentOtherObjects[equipmentType] = list;
        }

        return list;
    }

    /// <summary>
    /// Points the render camera at the texture for the given slot, then shows the character with no
    /// equipment and does not wait for it.
    /// </summary>
    public async void ShowMonster(int charId, int renderSlotIndex = 0)
    {
        if (charId == 0)
        {
            return;
        }

        renderCamera.targetTexture = GraphicLoader.Instance.GetRenderTexture(renderSlotIndex);
        ShowCharacter(charId);
    }

    /// <summary>
    /// Clears the objects already shown for this equipment type before loading, so a second item of
    /// the same type replaces the first.
    /// </summary>
    private async void SetupEquipmentGraphic(GameObject characterModel, IEquipmentData equipmentData, int rarityId)
    {
        if (equipmentData == null)
        {
            return;
        }

        List<GameObject> currentGraphics = GetGraphicObjects(equipmentData.EquipmentType);
        ClearCurrentGraphic(currentGraphics);
        try
        {
            if (!currentCharacter.TryGetComponent(out IBoneManager characterBoneManager))
            {
                Debug.LogError("Character has no bone manager, cannot apply equipment graphic");
                return;
            }

            // Graphic ids are resolved lazily. Each graphic loads and attaches in turn, and the
            // next one starts only after the previous await completes.
            var graphics = equipmentData.GraphicsID.Select(id => ContentManager.Instance.GetEquipmentGraphicData(id));
            foreach (var graphic in graphics)
            {
                currentGraphics.Add(await ApplyEquipmentGraphicData(characterBoneManager, graphic,
                    equipmentData.EquipmentSize, (EquipmentRarity)rarityId));
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    /// <summary>
    /// Equipment objects are destroyed, not despawned, because they were made with Instantiate. The
    /// list is then cleared so it can be reused.
    /// </summary>
    private void ClearCurrentGraphic(List<GameObject> currentGraphics)
    {
        if (currentGraphics != null)
        {
            for (var i = 0; i < currentGraphics.Count; i++)
            {
                Destroy(currentGraphics[i]);
            }

            currentGraphics.Clear();
        }
    }

    /// <summary>
    /// Loads the equipment model and places it on its attach bone. It then loads the effect chosen
    /// from the equipment size and rarity and attaches it to the placed model, which it returns for
    /// tracking.
    /// </summary>
    private async Task<GameObject> ApplyEquipmentGraphicData(IBoneManager boneManager, IEquipmentGraphicData data,
        EquipmentSize equipmentSize, EquipmentRarity rarity)
    {
        try
        {
            var equipmentModel = await GraphicLoader.Instance.LoadEquipmentModelAsync(data.GetModelName());
            GameObject graphicModel = SetModel(equipmentModel, boneManager.GetBone(data.AttachBoneName), data);
            var vfxPrefab = await GraphicLoader.Instance.VfxLoaderHelper.LoadVfxAsync(equipmentSize.GetEquipmentRarityVfx(rarity));
            SetVfx(vfxPrefab, graphicModel);
            return graphicModel;
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    /// <summary>
    /// The effect is parented to the model's "RarityHolder" bone if the model has its own bone
    /// manager, and otherwise to the model root. In both cases its local pose is reset.
    /// </summary>
    private void SetVfx(GameObject vfx, GameObject currentModel)
    {
        if (vfx == null)
        {
            return;
        }

        Transform parent = currentModel.transform;
        if (currentModel.TryGetComponent(out IBoneManager boneManager))
        {
            parent = boneManager.GetBone("RarityHolder");
        }

        var obj = Instantiate(vfx, parent);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Returns null when the bone is missing. The offsets are local to the bone, and the rotation
    /// is in Euler degrees; for example, (0, 90, 0) turns the item a quarter turn about the bone's
    /// up axis.
    /// </summary>
    private GameObject SetModel(GameObject model, Transform bone, IEquipmentGraphicData graphicData)
    {
        if (!bone)
        {
            return null;
        }

        GameObject graphicModel = Instantiate(model, bone);
        graphicModel.transform.localPosition =
            new Vector3(graphicData.PositionOffsetX, graphicData.PositionOffsetY, graphicData.PositionOffsetZ);
        graphicModel.transform.localRotation = Quaternion.Euler(graphicData.RotationOffsetX,
            graphicData.RotationOffsetY, graphicData.RotationOffsetZ);
        return graphicModel;
    }

    /// <summary>
    /// Equipment objects sit under the character's bones, so they are destroyed before the
    /// character goes back to the pool. Otherwise the pooled model would carry them into its next
    /// use.
    /// </summary>
    private void HideCharacter()
    {
        ClearCurrentGraphic(currentWeaponObjects);
        foreach (var list in currentOtherObjects.Values)
        {
            ClearCurrentGraphic(list);
        }

        if (currentCharacter != null)
        {
            LeanPool.Despawn(currentCharacter, 0);
            currentCharacter = null;
        }
    }
}
