/*
 * Keeps a single persistent instance that owns the five tutorial objects, the saved list of
 * completed tutorial ids and two skip buttons. Callers start tutorials through ActiveTut, which
 * does nothing once an id is saved as complete. Whatever tutorial is assigned to CurTutActive is
 * ticked every frame from Update. CompleteTut records an id and writes the save at once. The skip
 * buttons either mark tutorial 2 skipped and load the main menu, or complete the intro tutorial
 * while it is running.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.VisualFx;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

public class TutorialSystem : MonoBehaviour,ITutorialSystem,ISavedDataWrapper<UserTutorialSavedData>
{
    [SerializeField] private ScriptableDungeonGameData dungeonGameData;
    [SerializeField] private UITutorial uiTutorial;
    [SerializeField] private Transform triggerPos;
    [SerializeField] private Transform gatePos;
    [SerializeField] private Transform enemyPos;
    [SerializeField] PathVfx pathVfx;
    [SerializeField] Button btnSkip;
    [SerializeField] Button btnSkipIntro;
    [SerializeField] VideoPlayer videoIntro;
    [Header("Ignore Tut")]
    [Space(10)]
    [SerializeField] bool ignoreTut;
    /// <summary>
    /// Filled in Init; ActiveTut ignores any id that has no entry here.
    /// </summary>
    Dictionary<E_Tutorial, ITutorial> tutorials;
    /// <summary>
    /// Set by the first instance to wake. Later copies destroy their own GameObject in Awake.
    /// </summary>
    public static TutorialSystem Instance { get; private set; }
    public UserTutorialSavedData SavedData { get; private set; }

    public ITutorial CurTutActive { get; set; }
    public UITutorial UITutorial => uiTutorial;
    public Transform TriggerPos => triggerPos;
    public Transform GatePos => gatePos;
    public Transform EnemyPos => enemyPos;
    public PathVfx PathVfx => pathVfx;
    public VideoPlayer VideoIntro => videoIntro;
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // Survives scene loads, so progress and the active tutorial carry across scene changes
            // such as the main menu load in Skip2.
            DontDestroyOnLoad(gameObject);
            Init();
        }
        else
        {
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// step defaults to 0. The skip button is shown only for Tutorial2 and the intro skip only for
    /// Tutorial1. Both are toggled before the map lookup, so an unmapped id still changes the
    /// buttons.
    /// </summary>
    public void ActiveTut(E_Tutorial tutId, int step = 0)
    {
        if (IsCompleteTut(tutId))
        {
            return;
        }
        else
        {
            btnSkip.gameObject.SetActive(tutId == E_Tutorial.Tutorial2);
            btnSkipIntro.gameObject.SetActive(tutId == E_Tutorial.Tutorial1);
            if (tutorials.ContainsKey(tutId))
            {
                tutorials[tutId].Active(step);
            }
        }
    }
    // A wave of the tutorial campaign spawned: run the step that teaches this target when it is the one due
    // (Controller: move, Character_Enemies: shoot, Ability: the next of the three skills once the last one was used).
    public void ActiveTut(E_Tutorial tutId, CombatSystem.GamePlay.E_TutorialTarget target)
    {
        // Unlike the step overload, an unmapped id returns here before any button is touched.
        if (!tutorials.TryGetValue(tutId, out var tut)) return;
        switch (target)
        {
            case CombatSystem.GamePlay.E_TutorialTarget.Controller:
                ActiveTut(tutId, 2);
                break;
            case CombatSystem.GamePlay.E_TutorialTarget.Character_Enemies:
                ActiveTut(tutId, 3);
                break;
            case CombatSystem.GamePlay.E_TutorialTarget.Ability:
                // Steps 4 to 6 are re-run only when no tutorial is active. For example, with
                // CurStep 5 and nothing active, step 5 runs; with CurStep 7 or an active tutorial,
                // nothing happens.
                if (CurTutActive == null && tut.CurStep >= 4 && tut.CurStep <= 6) ActiveTut(tutId, tut.CurStep);
                break;
        }
    }
    void Update()
    {
        if (CurTutActive != null)
        {
            CurTutActive.OnUpdate();
        }
        // The path effect is refreshed every frame, whether or not a tutorial is active.
        this.pathVfx.NewPath();
    }
    public void Init()
    {
        // Progress is loaded before anything else, so IsCompleteTut has data for any later
        // ActiveTut call.
        this.InitData("user_tutorial_key");
        tutorials = new(){
            {E_Tutorial.Tutorial1, new Tutorial1(E_Tutorial.Tutorial1)},
            {E_Tutorial.Tutorial2, new Tutorial2(E_Tutorial.Tutorial2)},
            {E_Tutorial.Tutorial3, new Tutorial3(E_Tutorial.Tutorial3)},
            {E_Tutorial.Tutorial4, new Tutorial4(E_Tutorial.Tutorial4)},
            {E_Tutorial.Tutorial5, new Tutorial5(E_Tutorial.Tutorial5)}
        };
        this.pathVfx.Init();
        // With ignoreTut set, SaveAllTut(15) is saved and then every tutorial object runs Init.
        if (ignoreTut)
        {
            SavedData.SaveAllTut(15);
            SaveData();
            foreach(KeyValuePair<E_Tutorial, ITutorial> i in tutorials)
            {
                i.Value.Init();
            }
        }
        // Listeners are added once here and removed in OnDestroy.
        this.btnSkip.onClick.AddListener(Skip2);
        this.btnSkipIntro.onClick.AddListener(SkipIntro);
    }

    void OnDestroy()
    {
        this.btnSkip.onClick.RemoveAllListeners();
        this.btnSkipIntro.onClick.RemoveAllListeners();
    }
    /// <summary>
    /// Progress is saved and every tutorial reset before the main menu load is requested. Then the
    /// UI, path effect and trigger are cleared, and CurTutActive is dropped so Update stops ticking
    /// it. Finally two tracking events report completion with value 0.
    /// </summary>
    void Skip2()
    {
        this.btnSkip.gameObject.SetActive(false);
        SavedData.SkipTut2();
        SaveData();
        foreach (KeyValuePair<E_Tutorial, ITutorial> i in tutorials)
        {
            i.Value.Init();
        }
        GameSceneManager.Instance.LoadScene(new SceneLoadParameters { SceneType = SceneNameType.MainMenu, ShowLoadingScreen = true, AutoHideLoadingScreen = false });
        this.UITutorial.ResetAll();
        this.PathVfx.OnReset();
        this.TriggerPos.gameObject.SetActive(false);
        this.PathVfx.gameObject.SetActive(false);
        CurTutActive = null;
        APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, 
        new BaseAirBridgeEventData("first_complete_tutorial", 0));
        APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, 
        new BaseAirBridgeEventData("complete_tutorial", 0));
    }
    void SkipIntro()
    {
        this.btnSkipIntro.gameObject.SetActive(false);
        // The intro is completed only while it is the active tutorial; otherwise the press just
        // hides the button.
        if (this.CurTutActive == this.tutorials[E_Tutorial.Tutorial1])
        {
            this.CurTutActive.Complete();
        }
    }
    /// <summary>
    /// With nothing stored, a fresh UserTutorialSavedData is used and written back at once, so a
    /// record exists before any tutorial completes.
    /// </summary>
    public void InitData(string id)
    {
        this.SavedData = LocalSaveManager.GetInstance().LoadData<UserTutorialSavedData>(id);
        if(this.SavedData == null)
        {
            this.SavedData = new();
        }
        this.SaveData();
    }
    public void SaveData()
    {
        LocalSaveManager.GetInstance().Save(this.SavedData);
    }
    /// <summary>
    /// A tutorial is complete when its enum's integer value is in tutIds.
    /// </summary>
    public bool IsCompleteTut(E_Tutorial tutId)
    {
        var tutIdToInt = (int)tutId;
        return this.SavedData.tutIds.Contains(tutIdToInt);
    }

    /// <summary>
    /// Returns -1 when no tutorial is active.
    /// </summary>
    public int CurStep()
    {
        if (this.CurTutActive == null)
        {
            return -1;
        }
        return CurTutActive.CurStep;
    }
    /// <summary>
    /// Duplicate ids are ignored, so the save is written only when a new id is added.
    /// </summary>
    public void CompleteTut(E_Tutorial tutId)
    {
        int id = (int)tutId;
        if (!this.SavedData.tutIds.Contains(id))
        {
            this.SavedData.tutIds.Add(id);
            SaveData();
        }
    }
    /// <summary>
    /// Raycasts all UI at the current mouse position and reports whether any hit object is exactly
    /// trf, so children of trf don't count. Returns false when there is no EventSystem.
    /// </summary>
    public static bool IsClickTrf(Transform trf)
    {
        EventSystem eventSystem = EventSystem.current;
        if (eventSystem == null) return false;

        PointerEventData pointerEventData = new PointerEventData(eventSystem);
        pointerEventData.position = Input.mousePosition;

        List<RaycastResult> raycastResults = new List<RaycastResult>();
        eventSystem.RaycastAll(pointerEventData, raycastResults);

        if (raycastResults.Count > 0)
        {
            foreach (RaycastResult result in raycastResults)
            {
                if (result.gameObject.transform == trf)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
