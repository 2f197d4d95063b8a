/*
 * Shows the selected hero's 3D model under a holder transform, with its equipped weapon graphics
 * and rarity effects, and reloads it when game events, dispatcher events or the hero list view
 * model change. Awake subscribes to every source and OnDestroy removes the same set.
 * ReloadHeroSelected snapshots the selected hero into VmHero, awaits the model load, then attaches
 * each equipped weapon. LoadEquip and OnChangeEquip read VmHero and currentCharacter, so they need
 * a reload to have run first. characterLoadVersion lets a newer model load override an older one
 * still waiting, and weapon instances live in currentWeaponObjects until the next weapon replaces
 * them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CombatSystem;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using CombatSystem.UI;
using CombatSystem.UI.Core;
using Lean.Pool;
using ScriptableObjectArchitecture;
using UnityEngine;

public class Character3dRenderer : MonoBehaviour
{
    /// <summary>
    /// Parent transform for the instantiated character model.
    /// </summary>
    [Header("Components")] [SerializeField]
    private Transform characterHolder;

    [SerializeField] private Camera renderCamera;

    /// <summary>
    /// Receives the selected hero's ingame id, or -1 when the hero has no data.
    /// </summary>
    [Header("Variables")] [SerializeField] private IntVariable characterIdVariable;
    [SerializeField] private List<StringVariable> equipVarIds;

    [Header("Events")] [SerializeField] private IntGameEvent characterIdChangeEvent;
    [SerializeField] private BoolGameEvent activeCharacterRenderGameEvent;

    /// <summary>
    /// Played again from the start on each LevelUpHero event.
    /// </summary>
    [SerializeField] private ParticleSystem vfxHeroLevelUp;

    private ContentManager content => ContentManager.Instance;
    private GameObject currentCharacter;
    /// <summary>
    /// Incremented at the start of every SetUpCharacterGraphic call. Example: load A takes 1 and
    /// awaits, load B takes 2; when A resumes, 1 != 2, so A returns without instantiating.
    /// </summary>
    private int characterLoadVersion;

    /// <summary>
    /// Weapon graphic instances on the current model; GetGraphicObjects returns this list only for
    /// weapons.
    /// </summary>
    private List<GameObject> currentWeaponObjects = new List<GameObject>();

    ListHeroViewModel VmListHero => APIManager.Data.VmListHero;

    /// <summary>
    /// Snapshot of the selected hero, refreshed on each ReloadHeroSelected call.
    /// </summary>
    HeroInfoViewModel VmHero;

    /// <summary>
    /// Decides in Start whether the object stays active and whether the first load runs.
    /// </summary>
    public bool initializeWhenStart = true;

    private void Awake()
    {
        activeCharacterRenderGameEvent.AddListener(OnActiveRenderer);
        APIEventManager.Dispatcher.RegisterListener(EventID.ShowCharacterRenderer, OnShowCharacterRenderer);
        APIEventManager.Dispatcher.RegisterListener(EventID.ChangeEquip, OnChangeEquip);
        APIEventManager.Dispatcher.RegisterListener(EventID.LevelUpHero, OnLevelUpHero);
        VmListHero.PropertyChanged += OnHeroInfoPropertyChanged;
    }

    private void OnDestroy()
    {
        activeCharacterRenderGameEvent.RemoveListener(OnActiveRenderer);
        APIEventManager.Dispatcher.RemoveListener(EventID.ShowCharacterRenderer, OnShowCharacterRenderer);
        APIEventManager.Dispatcher.RemoveListener(EventID.ChangeEquip, OnChangeEquip);
        APIEventManager.Dispatcher.RemoveListener(EventID.LevelUpHero, OnLevelUpHero);
        VmListHero.PropertyChanged -= OnHeroInfoPropertyChanged;
    }

    private void Start()
    {
        // Falls back to -1 when the selected hero has no HeroData.
        int id = VmListHero.SelectedHero.HeroData?.ingame_id ?? -1;

        // Until this tutorial step is complete, a fixed id is written instead; only
        // characterIdVariable changes, and the model still follows the selected hero.
        if (!TutorialSystem.Instance.IsCompleteTut(E_Tutorial.Tutorial2))
        {
            id = 101001;
        }
        characterIdVariable.Value = id;

        // When false, the object stays inactive until OnActiveRenderer activates it.
        gameObject.SetActive(initializeWhenStart);

        if (initializeWhenStart)
        {
            ReloadHeroSelected();
        }
    }

    /// <summary>
    /// Every property change triggers an id update and a full reload, whatever the property name.
    /// </summary>
    void OnHeroInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        Debug.LogError("Property change : " + e.PropertyName);
        characterIdVariable.Value = VmListHero.SelectedHero.HeroData?.ingame_id ?? -1;
        ReloadHeroSelected();
    }

    /// <summary>
    /// Callers never wait for this async void. It returns early when CharacterData is null, which
    /// leaves the previous model in place. Weapons load only after the model await, so they attach
    /// to the new currentCharacter, and only Weapon-type equipped items are loaded.
    /// </summary>
    private async void ReloadHeroSelected()
    {
        VmHero = VmListHero.SelectedHero;
        if (VmHero.CharacterData == null) return;
        await SetUpCharacterGraphic(VmHero.CharacterData);

        foreach (var item in VmHero.HeroData.equipped)
        {
            if (item == null || item.equipment == null)
            {
                Debug.LogError("item = null or item.equipment = null");
                continue;
            }

            if (item.equipment_type == EquipmentType.Weapon) LoadEquip(item.equipment);
        }
    }

    public async Task SetUpCharacterGraphic(ICharacterData characterData)
    {
        try
        {
            // Captured before any await so later completions can be recognised as stale.
            int loadVersion = ++characterLoadVersion;
            if (currentCharacter)
            {
                // The old model is removed before loading, so nothing is shown while the new
                // prefab loads.
                Destroy(currentCharacter);
            }

            GameObject modelPrefab =
                await GraphicLoader.Instance.LoadCharacterModelAsync(Helper.CharacterDataHelper.GetCharacterDataModelName(characterData));
            // A newer call has started since this one began; dropping out avoids a second model.
            if (loadVersion != characterLoadVersion) return;

            currentCharacter = Instantiate(modelPrefab, characterHolder);

            currentCharacter.transform.localScale = characterData.UIModelScale;

            //current animator
            if (currentCharacter.TryGetComponent(out Animator animator))
            {
                RuntimeAnimatorController animatorController = await GraphicLoader.Instance.LoadAnimatorAsync(characterData.AnimatorByWeapon);
                animator.runtimeAnimatorController = animatorController;
                // The bool is set after the controller is assigned so it applies to the new
                // controller.
                animator.SetBool(AnimationStates.idle_lobby.ToString(), true);
            }

            if (currentCharacter.TryGetComponent(out IBoneManager characterBoneManager))
            {
                // Bones are initialised here because equipment attachment looks them up later
                // through GetBone.
                characterBoneManager.InitBones();
            }
        }
        catch (System.Exception e)
        {
            // Errors are logged and not rethrown, so ReloadHeroSelected continues with the
            // weapons.
            Debug.LogError(e);
        }
    }

    void OnLevelUpHero(object obj)
    {
        if (vfxHeroLevelUp.isPlaying)
        {
            // Stops emission but lets live particles finish; Play(true) then restarts the effect
            // and its children.
            vfxHeroLevelUp.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        vfxHeroLevelUp.Play(true);
    }

    /// <summary>
    /// Looks the item up by ingame_id and ignores non-weapons. After the graphics are attached, the
    /// animator is loaded again from AnimatorByWeapon so the weapon's animation overrides take
    /// effect.
    /// </summary>
    async void LoadEquip(EquipmentDataModel data)
    {
        var equipData = content.GetEquipmentData(data.ingame_id);
        if (equipData.EquipmentType != EquipmentType.Weapon)
        {
            return;
        }

        await SetupEquipmentGraphic(currentCharacter, equipData, data.rarity);

        // reload animator for animation override
        if (equipData.EquipmentType == EquipmentType.Weapon && VmHero.CharacterData != null)
            if (currentCharacter != null && currentCharacter.TryGetComponent(out Animator animator))
            {
                RuntimeAnimatorController animatorController =
                    await GraphicLoader.Instance.LoadAnimatorAsync(VmHero.CharacterData.AnimatorByWeapon);
                animator.runtimeAnimatorController = animatorController;
                animator.SetBool(AnimationStates.idle_lobby.ToString(), true);
            }
    }

    async void OnChangeEquip(object obj)
    {
        // obj must be a ChangeEquipEventData, otherwise the cast throws; an unknown equipmentId
        // throws from the dictionary lookup.
        ChangeEquipEventData changeData = (ChangeEquipEventData)obj;
        var equipDataModel = APIManager.Data.EquipmentViewModel.DicEquipById[changeData.equipmentId];
        if (equipDataModel.equipment_type != EquipmentType.Weapon)
        {
            return;
        }

        // Changes to items not equipped on the hero shown now are ignored.
        var isItemEquiped = VmHero.HeroData.equipped.Exists(x => x.id == equipDataModel.id);
        if (!isItemEquiped)
        {
            return;
        }

        IEquipmentData equipmentData = content.GetEquipmentData(equipDataModel.ingame_id);
        await SetupEquipmentGraphic(currentCharacter, equipmentData, equipDataModel.rarity);

        // reload animator for animation override
        if (equipmentData.EquipmentType == EquipmentType.Weapon && VmHero.CharacterData != null)
            if (currentCharacter != null && currentCharacter.TryGetComponent(out Animator animator))
            {
                RuntimeAnimatorController animatorController =
                    await GraphicLoader.Instance.LoadAnimatorAsync(VmHero.CharacterData.AnimatorByWeapon);
                animator.runtimeAnimatorController = animatorController;
                animator.SetBool(AnimationStates.idle_lobby.ToString(), true);
            }
    }

    private List<GameObject> GetGraphicObjects(EquipmentType equipmentType)
    {
        // Only weapons have a tracked list; every other type gets null.
        if (equipmentType == EquipmentType.Weapon)
        {
            return currentWeaponObjects;
        }

        return null;
    }

    private void ClearCurrentGraphic(List<GameObject> currentGraphics)
    {
        // Accepts null so callers can pass GetGraphicObjects' result directly.
        if (currentGraphics != null)
        {
            for (int i = 0; i < currentGraphics.Count; i++)
            {
                Destroy(currentGraphics[i]);
            }

            currentGraphics.Clear();
        }
    }

    /// <summary>
    /// Removes this equipment type's old graphics first, then adds one instance per GraphicsID,
    /// awaiting each in order. Graphics are placed through currentCharacter's bone manager.
    /// </summary>
    private async Task SetupEquipmentGraphic(GameObject characterModel, IEquipmentData equipmentData, int rarityid)
    {
        var currentGraphics = GetGraphicObjects(equipmentData.EquipmentType);

        ClearCurrentGraphic(currentGraphics);

        try
        {
            if (!currentCharacter.TryGetComponent(out IBoneManager characterBoneManager))
            {
                Debug.LogError($"Character has no bone manager, cannot apply equipment graphic");
                return;
            }

            // Select is lazy, so each graphic data lookup happens as the loop reaches it.
            var graphicDataGroups =
                equipmentData.GraphicsID.Select(id => content.GetEquipmentGraphicData(id));


            foreach (var graphicData in graphicDataGroups)
            {
                currentGraphics.Add(await ApplyEquipmentGraphicData(characterBoneManager, graphicData, equipmentData.EquipmentSize,
                    (EquipmentRarity)rarityid));
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    private async Task<GameObject> ApplyEquipmentGraphicData(IBoneManager boneManager, IEquipmentGraphicData data, EquipmentSize equipmentSize,
        EquipmentRarity rarity)
    {
        try
        {
            // Loads the prefab, parents it to the bone named AttachBoneName, then adds the rarity
            // effect chosen from size and rarity.
            var equipmentModelPrefab = await GraphicLoader.Instance.LoadEquipmentModelAsync(data.GetModelName());

            GameObject graphicModel = SetModel(equipmentModelPrefab, boneManager.GetBone(data.AttachBoneName), data);

            var vfxPrefab = await GraphicLoader.Instance.VfxLoaderHelper.LoadVfxAsync(Helper.EquipmentDataHelper.GetEquipmentRarityVfx(equipmentSize, rarity));
            SetVfx(vfxPrefab, graphicModel);
            return graphicModel;
        }
        catch (System.Exception e)
        {
            // Rethrown so SetupEquipmentGraphic's catch logs it, which ends the remaining graphics
            // of that item.
            throw e;
        }
    }

    /// <summary>
    /// The effect goes under the model's RarityHolder bone when the model has a bone manager,
    /// otherwise under the model root, with zeroed local position and rotation.
    /// </summary>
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
            Parent = boneManager.GetBone("RarityHolder");
        }

        var vfxObject = Instantiate(vfx, Parent);

        vfxObject.transform.localPosition = Vector3.zero;
        vfxObject.transform.localRotation = Quaternion.identity;
    }

    GameObject SetModel(GameObject model, Transform bone, IEquipmentGraphicData graphicData)
    {
        // With no bone to attach to, nothing is instantiated and null is returned.
        if (!bone)
        {
            return null;
        }

        GameObject graphicObject = Instantiate(model, bone);

        graphicObject.transform.localPosition = new Vector3(graphicData.PositionOffsetX, graphicData.PositionOffsetY,
            graphicData.PositionOffsetZ);
        // Offsets are local to the bone; rotation values are Euler angles in degrees.
        graphicObject.transform.localRotation = Quaternion.Euler(graphicData.RotationOffsetX, graphicData.RotationOffsetY,
            graphicData.RotationOffsetZ);

        return graphicObject;
    }

    void OnActiveRenderer(bool active)
    {
        // The model is reloaded on both show and hide, before the active state changes.
        ReloadHeroSelected();
        gameObject.SetActive(active);
    }

    void OnShowCharacterRenderer(object obj)
    {
        // obj must be a boxed bool.
        var isShow = (bool)obj;
        OnActiveRenderer(isShow);
    }
}
