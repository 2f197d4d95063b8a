/*
 * Drives the in-game HUD: it turns touches on the movement and spell joysticks into dispatcher
 * events, and it reacts to game events by updating the boss HP bar, experience bar, coin counter,
 * hit effect, race timer and monster-kill trackers. AddListeners and RemoveListeners hook and
 * unhook the same event table and joystick callbacks as a matched pair. OnPropertiesSet runs on
 * each configuration: it rebuilds the spell slots for the local character and applies tutorial
 * gating that overrides that visibility. The isInit flag holds boss registrations back until the
 * game has started or unpaused. The isPauseGame flag decides whether hiding the window also wipes
 * boss tracking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using ScriptableObjectArchitecture;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InGameWindow : AWindowController<InGameWindowProperties>
{
    public ModifiedJoystick MoveJoystick => movementJoystick;
    public SpellJoyStick ShootJoystick => normalSpellJoysticks;
    /// <summary>
    /// Fixed indexes 0 to 2 of activeSpellJoysticks, so reading these throws if the inspector array
    /// has fewer than three entries. ApplyCharacterSpell fills slots in dictionary order, so which
    /// spell sits behind each accessor follows that order.
    /// </summary>
    public SpellJoyStick WeaponJoystick => activeSpellJoysticks[2];
    public SpellJoyStick Skill1Joystick => activeSpellJoysticks[1];
    public SpellJoyStick UltimateSkillJoystic => activeSpellJoysticks[0];

    /// <summary>
    /// Filled with currentLevel, so level 3 shows as "Level: 3".
    /// </summary>
    [SerializeField] string levelTextFormat = "Level: {0}"; 

    [SerializeField] private ModifiedJoystick movementJoystick;
    [SerializeField] private SpellJoyStick[] activeSpellJoysticks;
    [SerializeField] private SpellJoyStick normalSpellJoysticks;
    [SerializeField] private GameObject bossHpBarHolder;
    [SerializeField] private HeadUIBarFiller bossHpBarFiller;
    [SerializeField] private Button buttonMenu;
    [SerializeField] private CurrencyButton coinButton;
    [SerializeField] private GameObject expBarHolder;
    [SerializeField] private Slider expBarSlider;
    [SerializeField] private TMP_Text textCurrentLevel;
    [SerializeField] private TMP_Text textProcess;
    [SerializeField] private UITakeHitEffect hitScreenVfx;
    [SerializeField] float hitScreenVfxDuration;
    [SerializeField] GameObject timePlayed;
    [SerializeField] TMP_Text txtTimePlayed;
    [SerializeField] Transform posHolderMonster;
    [SerializeField] CurrentAdBuffHolder adBuffHolder;

    /// <summary>
    /// Bosses whose HP is summed into the single boss bar. Entries are added on registration,
    /// removed when they die, and dropped all at once by ClearBossUI.
    /// </summary>
    List<IAttackableUnit> registerBossCharacters = new List<IAttackableUnit>();
    /// <summary>
    /// Kill-tracker views built by CheckEventMonster. OnCharacterDie passes every non-local victim
    /// to each of them.
    /// </summary>
    List<ItemUIBarMonsterKilled> _listItemMonsterDefeat = new List<ItemUIBarMonsterKilled>();

    IAttackableUnit localCharacter;
    /// <summary>
    /// Set and cleared by the PauseGame and UnpauseGame events. While it is true, WhileHiding keeps
    /// the boss bar and its registered bosses, so opening the pause window does not lose them.
    /// </summary>
    bool isPauseGame;
    /// <summary>
    /// OnBossCharacterRegistered waits on this flag. It becomes true on the Start or UnPause game
    /// states, or when the window hides while the game is not paused.
    /// </summary>
    bool isInit;

    /// <summary>
    /// The level the experience bar currently shows. It is reset to 1 only when a new character
    /// arrives with clearInfo set.
    /// </summary>
    private int currentLevel = 1;
    /// <summary>
    /// Each OnExpEarned call takes the next value. A running level-up loop compares its own copy
    /// after every await and stops once a newer call has started.
    /// </summary>
    private int expEarnedVersion;
    /// <summary>
    /// The last coin total read from the loot system, used as the start value of the next count-up
    /// tween.
    /// </summary>
    private int currentCoinCollected = 0;
    private Tween tweenVfxDelay;

    /// <summary>
    /// Local positions of the active spell joysticks captured in Awake. OnPropertiesSet puts each
    /// joystick back at its position on every configuration.
    /// </summary>
    Vector3[] spellOriginPos;

    protected override void Awake()
    {
        base.Awake();
        if (spellOriginPos == null)
        {
            spellOriginPos = new Vector3[activeSpellJoysticks.Length];
            for (int i = 0; i < spellOriginPos.Length; i++)
            {
                spellOriginPos[i] = activeSpellJoysticks[i].transform.localPosition;
            }
        }
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        // Walks the cached event table, which RemoveListeners walks as well, so every dispatcher
        // subscription made here has a matching removal.
        foreach (var (id, listener) in Listeners()) APIEventManager.Dispatcher.RegisterListener(id, listener);
        buttonMenu.onClick.AddListener(OnMenuClicked);
        movementJoystick.OnDragEvent.AddListener(OnMovementDrag);
        movementJoystick.OnPointerUpEvent.AddListener(OnMovementStop);
        // Append adds the basic-attack joystick to the active ones, so all five spell handlers are
        // attached to every spell joystick.
        foreach (var joystick in activeSpellJoysticks.Append(normalSpellJoysticks))
        {
            joystick.OnPointerDownEvent.AddListener(OnSpellJoystickPointerDown);
            joystick.OnDragEvent.AddListener(OnSpellJoystickDrag);
            joystick.OnHoldEvent.AddListener(OnSpellJoystickPointHold);
            joystick.OnPointerUpEvent.AddListener(OnSpellJoystickPointerUp);
            joystick.OnClearEvent.AddListener(OnSpellJoystickClear);
        }
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        foreach (var (id, listener) in Listeners()) APIEventManager.Dispatcher.RemoveListener(id, listener);
        buttonMenu.onClick.RemoveListener(OnMenuClicked);
        movementJoystick.OnDragEvent.RemoveListener(OnMovementDrag);
        movementJoystick.OnPointerUpEvent.RemoveListener(OnMovementStop);
        foreach (var joystick in activeSpellJoysticks.Append(normalSpellJoysticks))
        {
            joystick.OnPointerDownEvent.RemoveListener(OnSpellJoystickPointerDown);
            joystick.OnDragEvent.RemoveListener(OnSpellJoystickDrag);
            joystick.OnHoldEvent.RemoveListener(OnSpellJoystickPointHold);
            joystick.OnPointerUpEvent.RemoveListener(OnSpellJoystickPointerUp);
            joystick.OnClearEvent.RemoveListener(OnSpellJoystickClear);
        }
    }

    private (EventID, Action<object>)[] listeners;

    /// <summary>
    /// Built on first use through ??= and reused afterwards. It pairs each dispatcher event id with
    /// its handler.
    /// </summary>
    private (EventID, Action<object>)[] Listeners() => listeners ??= new (EventID, Action<object>)[]
    {
        (EventID.SelectDungeonBuff, OnSelectDungeonBuff), (EventID.GameLevelCleared, OnGameLevelCleared),
        (EventID.GameStateChanged, OnGameStateChanged), (EventID.UpdateUICoinCollected, OnUpdateCoiCollected),
        (EventID.RegisterBossCharacter, OnBossCharacterRegistered), (EventID.CharacterHpChange, OnCharacterHpChanged),
        (EventID.TakeDamageEvent, OnCharacterTakeDamage), (EventID.CharacterDie, OnCharacterDie), (EventID.OnExpEarned, OnExpEarned),
        (EventID.GoToNextLevel, OnGoToNextLevel), (EventID.CharacterSpellsChange, OnCharacterSpellChange),
        (EventID.OnShowTimeIngame, OnRacingEventStart), (EventID.IngameTimeUpdate, OnRacingEventUpdate),
        (EventID.SpellLockByDebuff, OnSpellLockByDebuff), (EventID.PauseGame, OnPauseGame), (EventID.UnpauseGame, OnUnpauseGame),
    };

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        LoadAdBuffData();
        // The experience bar is only ever hidden here. OnExpEarned is what shows it.
        if (!Properties.showExpBar)
        {
            expBarHolder.SetActive(false);
        }

        coinButton.gameObject.SetActive(Properties.showCoinEarned);

        // Progress is reset only when the character changes and clearInfo is set. Coins drop to
        // zero only when the loot system reports no claimed coins, and a missing LootSystem also
        // counts as 0.
        if (localCharacter != Properties.localCharacter)
        {
            if (Properties.clearInfo)
            {
                currentLevel = 1;
                expBarSlider.value = 0;

                int claim = GameController.Instance.LootSystem?.GetTotalCoinClaim() ?? 0;
                if (claim == 0)
                {
                    currentCoinCollected = 0;
                    coinButton.SetAmount(currentCoinCollected, 0);
                }
            }
        }

        localCharacter = Properties.localCharacter;
        // Rebuilds slot visibility and assignments from the character's spell dictionary. The
        // tutorial gating below must come after this, or these calls would show the slots again.
        ApplyCharacterSpell(localCharacter.Spells);
        OnCharacterSpellChange(Properties.localCharacter);
        // Undoes any movement of the active joysticks since Awake by restoring the positions it
        // captured.
        if (spellOriginPos != null)
        {
            for (int i = 0; i < activeSpellJoysticks.Length; i++)
            {
                activeSpellJoysticks[i].transform.localPosition = spellOriginPos[i];
            }
        }

        // While Tutorial2 is incomplete, the active spell joysticks and the menu button stay
        // hidden. The shoot joystick is also hidden before step 3. From step 8 the active
        // joysticks are shown again.
        var manageTutorial = TutorialSystem.Instance;
        manageTutorial.ActiveTut(E_Tutorial.Tutorial2, 2);
        if (!manageTutorial.IsCompleteTut(E_Tutorial.Tutorial2))
        {
            ActiveJoystickFortut(false);
            buttonMenu.gameObject.SetActive(false);
            if (manageTutorial.CurStep() < 3)
            {
                ActiveShootButton(false);
            }

            if (manageTutorial.CurStep() >= 8)
            {
                ActiveJoystickFortut(true);
            }
        }
        else
        {
            buttonMenu.gameObject.SetActive(true);
        }
        
        manageTutorial.ActiveTut(E_Tutorial.Tutorial2, 9);

        CheckEventMonster();
    }

    
    
    /// <summary>
    /// Runs as async void, so OnPropertiesSet does not wait for it. Any failure while fetching the
    /// ad buffs is swallowed, leaving adBuffHolder as it was.
    /// </summary>
    async void LoadAdBuffData()
    {
        try
        {
            var affectIds = await APIManager.Data.DailyAdBuffViewModel.GetCurrentAffectedAdBuff();
            adBuffHolder.ApplyData(affectIds);
        }
        catch (Exception e)
        {
            // ignored
        }
    }

    protected override void WhileHiding()
    {
        base.WhileHiding();
        // Boss tracking survives a hide caused by pausing and is wiped on any other hide. isInit
        // is set so that bosses registered later are not held back.
        if (!isPauseGame)
        {
            ClearBossUI();
            isInit = true;
        }

        // Posts a movement-up event before clearing the joysticks, so the character stops instead
        // of keeping its last direction while the HUD is hidden.
        OnMovementStop(movementJoystick);
        movementJoystick.Clear();
        normalSpellJoysticks.Clear();
        foreach (var activeSpellJoystick in activeSpellJoysticks)
        {
            activeSpellJoystick.Clear();
        }
    }

    void OnSelectDungeonBuff(object obj)
    {
        buttonMenu.gameObject.SetActive(false);
    }

    void OnGameLevelCleared(object obj)
    {
        buttonMenu.gameObject.SetActive(false);
    }

    void OnGameStateChanged(object obj)
    {
        // The payload must be a GameStates value, or the cast throws. In every state not listed
        // here, the menu button reappears once Tutorial2 is complete.
        switch ((GameStates)obj)
        {
            case GameStates.LevelCleared:
            case GameStates.End:
            case GameStates.SelectStarterBuff:
            case GameStates.Adventure_SelectStarterBuff:
                buttonMenu.gameObject.SetActive(false);
                break;
            case GameStates.Start:
                isInit = true;
                break;
            case GameStates.UnPause:
                isInit = true;
                break;
            default:
                if (TutorialSystem.Instance.IsCompleteTut(E_Tutorial.Tutorial2))
                {
                    buttonMenu.gameObject.SetActive(true);
                }
                break;
        }
    }

    void CheckEventMonster()
    {
        // Only race and adventure modes show kill trackers, built from the defeated-monster
        // entries whose isEnd is false. If no entry qualifies, _listItemMonsterDefeat is left as
        // it was.
        switch (Properties.typeMode)
        {
            case TypeModeGame.PETO_RACE:
            case TypeModeGame.ADVENTURE:
                var items = new List<MonsterDefeatSendServer>();
                foreach (var item in MonsterDefeatViewModel.DictMonsterDefeated)
                {
                    if (!item.Value.isEnd)
                    {
                        items.Add(item.Value);
                    }
                }
            
                if (items.Count > 0)
                {
                    _listItemMonsterDefeat = new List<ItemUIBarMonsterKilled>();
                    // FillData binds one view per entry under posHolderMonster. Each view is kept
                    // so that later deaths can update its count.
                    posHolderMonster.FillData<MonsterDefeatSendServer, ItemUIBarMonsterKilled>(items, (data, view, index) =>
                    {
                        view.LoadData(data);
                        _listItemMonsterDefeat.Add(view);
                    });
                }
                break;
            case TypeModeGame.BOSS_RUSH:
                break;
        }
        
    }

    void OnMenuClicked()
    {
        // The PauseGame event also reaches OnPauseGame through this window's own listener, which
        // sets isPauseGame so the following hide keeps the boss bar.
        APIEventManager.Dispatcher.PostEvent(EventID.PauseGame);
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.PauseGameWindow));
    }

    void Start()
    {
        ClearBossUI();
    }

    void OnUpdateCoiCollected(object obj)
    {
        UpdateCoinCollected();
    }

    /// <summary>
    /// Reads the new loot total and tweens the displayed number from the old total over half a
    /// second. For example, going from 120 to 150 counts up through the values in between.
    /// </summary>
    void UpdateCoinCollected()
    {
        var currentCoin = currentCoinCollected;

        currentCoinCollected = GameController.Instance.LootSystem?.GetTotalCoinClaim() ?? 0;
        DOVirtual.Int(currentCoin, currentCoinCollected, 0.5f, value => { coinButton.SetAmount(value, 0, false); });
    }

    void ClearBossUI()
    {
        bossHpBarHolder.gameObject.SetActive(false);
        registerBossCharacters.Clear();
    }

    /// <summary>
    /// Async void, polling each frame until isInit is true. A unit already in the list is ignored,
    /// so a repeated registration does not count its HP twice.
    /// </summary>
    async void OnBossCharacterRegistered(object e)
    {
        await UniTask.WaitUntil(() => isInit);
        IAttackableUnit character = (IAttackableUnit)e;
        if (registerBossCharacters.Contains(character))
        {
            return;
        }

        registerBossCharacters.Add(character);
        SetUpBossHpBar();
        bossHpBarHolder.gameObject.SetActive(true);
    }

    /// <summary>
    /// Adds the total base HP stat of each boss. An empty sequence gives 0.
    /// </summary>
    float GetTotalBossesMaxHP(IEnumerable<IAttackableUnit> bossCharacters)
    {
        float hp = 0;
        foreach (var c in bossCharacters)
        {
            hp += c.Stats.GetBaseStat(BaseStatDefinitions.hp).Total;
        }

        return hp;
    }

    float GetTotalBossesCurrentHp(IEnumerable<IAttackableUnit> bossCharacters)
    {
        float hp = 0;
        foreach (var c in bossCharacters)
        {
            hp += c.Stats.CurrentHealthPoint;
        }

        return hp;
    }

    /// <summary>
    /// Same summation over each boss's virtual current HP, which is passed to the bar as its second
    /// value.
    /// </summary>
    float GetTotalBossCurrentHpVirtual(IEnumerable<IAttackableUnit> bossCharacters)
    {
        float hp = 0;
        foreach (var c in bossCharacters)
        {
            hp += c.Stats.CurrentHpVirtual;
        }

        return hp;
    }

    float GetTotalBossMaxHpVirtual(IEnumerable<IAttackableUnit> bossCharacters)
    {
        float hp = 0;
        foreach (var c in bossCharacters)
        {
            hp += c.Stats.MaxHpVirtual;
        }

        return hp;
    }

    /// <summary>
    /// The bar receives summed current HP, summed virtual HP and summed base max HP. For example,
    /// bosses at 600/1000 and 200/500 show as 800 of 1500.
    /// </summary>
    void SetUpBossHpBar()
    {
        var currentHp = GetTotalBossesCurrentHp(registerBossCharacters);
        var maxHp = GetTotalBossesMaxHP(registerBossCharacters);
        var currHpVir = GetTotalBossCurrentHpVirtual(registerBossCharacters);
        var maxHpVir = GetTotalBossMaxHpVirtual(registerBossCharacters);

        bossHpBarFiller.SetPercent(currentHp, currHpVir, maxHp);
    }

    void OnCharacterHpChanged(object e)
    {
        CharacterHpChangeEventData characterHpChangeEventData = (CharacterHpChangeEventData)e;
        // HP changes of units that are not registered bosses do not redraw the bar.
        if (!registerBossCharacters.Contains(characterHpChangeEventData.character))
        {
            return;
        }

        SetUpBossHpBar();
    }

    void OnCharacterTakeDamage(object e)
    {
        IDamageInfo dmgInfo = (IDamageInfo)e;
        // Only hits on the local character flash the screen. After the local character dies,
        // localCharacter is null.
        if (dmgInfo.TargetUnit != (localCharacter))
        {
            return;
        }

        ActiveHitVfx();
    }

    private void ActiveHitVfx()
    {
        hitScreenVfx.ActiveVfx();
    }

    void OnCharacterDie(object e)
    {
        ICharacterDieParameter die = (ICharacterDieParameter)e;
        if (registerBossCharacters.Contains(die.Victim))
        {
            registerBossCharacters.Remove(die.Victim);
        }

        // Runs for every death, so the bar is hidden whenever no boss is left registered, even if
        // the victim was not a boss.
        if (registerBossCharacters.Count == 0)
        {
            bossHpBarHolder.gameObject.SetActive(false);
        }

        if ((localCharacter) == die.Victim)
        {
            localCharacter = null;
        }
        else
        {
            // Only non-local deaths reach the trackers, each receiving the victim's character id.
            for (var i = 0; i < _listItemMonsterDefeat.Count; i++)
            {
                _listItemMonsterDefeat[i].UpdateKilledValue(die.Victim.CharData.CharID);
            }
        }
    }

    /// <summary>
    /// Shows the bar, plays one full-bar pass for each level gained, then animates to currentExp /
    /// maxLevelExp, waits one second and hides. For example, going from level 2 to 4 plays two
    /// passes, reading lastLevelMaxExp at index 2 and then 3.
    /// </summary>
    private async void OnExpEarned(object e)
    {
        expBarHolder.SetActive(true);

        var data = (ExpEarnedEventData)e;
        var version = ++expEarnedVersion;

        textCurrentLevel.text = string.Format(levelTextFormat, currentLevel);
        while (data.currentLevel > currentLevel)
        {
            await expBarSlider.DOValue(1, 0.5f).OnUpdate(() =>
            {
                textProcess.text = string.Format("{0}/{1}",
                    Mathf.FloorToInt(expBarSlider.value * data.lastLevelMaxExp[currentLevel]),
                    Mathf.FloorToInt(data.lastLevelMaxExp[currentLevel]));
            });
            // A newer call has bumped the version, so this one returns before incrementing
            // currentLevel. The newer call then continues from the same level.
            if (version != expEarnedVersion) return;
            currentLevel++;

            textCurrentLevel.text = string.Format(levelTextFormat, currentLevel);
            // Resets the bar to zero for the next level without firing the slider's value-changed
            // callbacks.
            expBarSlider.SetValueWithoutNotify(0);
        }

        await expBarSlider.DOValue(data.currentExp / data.maxLevelExp, 0.5f).OnUpdate(() =>
        {
            textProcess.text = string.Format("{0}/{1}",
                Mathf.FloorToInt(expBarSlider.value * data.maxLevelExp),
                Mathf.FloorToInt(data.maxLevelExp));
        });
        await UniTask.Delay(1000);
        expBarHolder.gameObject.SetActive(false);
    }

    private void OnGoToNextLevel(object e)
    {
        movementJoystick.Clear();
        normalSpellJoysticks.Clear();
        foreach (var activeSpellJoystick in activeSpellJoysticks)
        {
            activeSpellJoystick.Clear();
        }
    }

    void OnCharacterSpellChange(object e)
    {
        var iattackableUnit = (IAttackableUnit)e;
        // Ignores events that arrive before Properties is set, and spell changes of any unit other
        // than the configured local character.
        if (Properties == null || iattackableUnit != Properties.localCharacter)
        {
            return;
        }

        ApplyCharacterSpell(iattackableUnit.Spells);
    }

    void OnRacingEventStart(object obj)
    {
        timePlayed.SetActive(true);
    }
    
    void OnRacingEventUpdate(object obj)
    {
        if (txtTimePlayed == null) 
            return;
        
        // The payload is elapsed seconds as a float. It is scaled to milliseconds for
        // TimeUtil.ToDateTime, and the result is shown in HH:mm:ss form after a sprite tag.
        var currentTime = (float)obj;
        var time = TimeUtil.ToDateTime((long)(currentTime * 1000));
        var hour = time.ToString("HH:mm:ss");
        txtTimePlayed.text = "<sprite=6> " + hour;
    }

    void OnSpellLockByDebuff(object obj)
    {
        // The payload must be an (ISpell, bool) tuple. Only the active joysticks are matched by
        // spell reference, so the basic-attack joystick is never locked here.
        var objTuple = ((ISpell, bool))obj;
        var spell = (Spell)objTuple.Item1;
        var lockByDebuff = objTuple.Item2;
        if (spell != null)
        {
            foreach (var activeSpellJoystick in activeSpellJoysticks)
            {
                if (activeSpellJoystick.Spell == spell)
                {
                    activeSpellJoystick.LockSpellByDebuff(lockByDebuff);
                }
            }
        }
    }

    void ApplyCharacterSpell(Dictionary<byte, ISpell> spells)
    {
        // Every slot starts hidden, so a spell the character no longer has leaves its joystick
        // hidden.
        foreach (var activeSpell in activeSpellJoysticks)
        {
            activeSpell.gameObject.SetActive(false);
        }

        normalSpellJoysticks.gameObject.SetActive(false);

        int k = 0;
        foreach (var spell in spells)
        {
            if (spell.Value.SpellData.SpellSlotType == SpellSlotType.None)
            {
                continue; //if spell is None, it'll be ignored since it is not for players
            }

            if (spell.Value.SpellData.SpellSlotType == SpellSlotType.ActiveSlot)
            {
                // Active spells fill joysticks 0, 1 and 2 in dictionary order. Any beyond the
                // array length get no joystick.
                if (k < activeSpellJoysticks.Length)
                {
                    activeSpellJoysticks[k].gameObject.SetActive(true);
                    activeSpellJoysticks[k].SetSpell(spell.Key, spell.Value);
                    k++;
                }
            }
            else if (spell.Value.SpellData.SpellSlotType == SpellSlotType.NormalAttackSlot)
            {
                // There is one basic-attack joystick, so a later NormalAttackSlot spell replaces
                // an earlier one.
                normalSpellJoysticks.gameObject.SetActive(true);
                normalSpellJoysticks.SetSpell(spell.Key, spell.Value);
            }
        }
    }

    void OnMovementDrag(Joystick joystick)
    {
        // A drag inside the dead zone posts movement-up, so the character stops rather than moving
        // on a tiny direction.
        if (joystick.HandleInDeadZone)
        {
            APIEventManager.Dispatcher.PostEvent(EventID.OnMovementInputUp);
        }
        else
        {
            APIEventManager.Dispatcher.PostEvent(EventID.OnMovementInputHold, joystick.Direction);
        }
    }

    void OnMovementStart(Joystick joystick)
    {
    }

    void OnMovementStop(Joystick joystick)
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OnMovementInputUp);
    }

    void OnSpellJoystickDrag(Joystick joyStick)
    {
        // Each spell handler forwards the joystick itself, so receivers read its direction and
        // slot from it.
        APIEventManager.Dispatcher.PostEvent(EventID.OnSpellInputDrag, joyStick);
    }

    void OnSpellJoystickPointerDown(Joystick joyStick)
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OnSpellInputDown, joyStick);
    }

    void OnSpellJoystickPointerUp(Joystick joystick)
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OnSpellInputUp, joystick);
    }

    void OnSpellJoystickPointHold(Joystick joystick)
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OnSpellInputHold, joystick);
    }

    void OnSpellJoystickClear(Joystick joystick) { APIEventManager.Dispatcher.PostEvent(EventID.OnSpellInputClear, joystick); }

    public void ActiveJoystickFortut(bool isActive)
    {
        // Toggles every active spell joystick, including slots that ApplyCharacterSpell left
        // hidden because no spell filled them.
        foreach (var activeSpellJoystick in activeSpellJoysticks)
        {
            activeSpellJoystick.gameObject.SetActive(isActive);
        }
    }

    public void ActiveShootButton(bool isActive)
    {
        ShootJoystick.gameObject.SetActive(isActive);
    }

    void OnPauseGame(object obj) { isPauseGame = true; }

    void OnUnpauseGame(object obj) { isPauseGame = false; }
}
