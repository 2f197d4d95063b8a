/*
 * A joystick button bound to one spell slot that mirrors that spell on screen: the cooldown fill
 * and countdown text, lock overlays, and a buff-duration bar. SetSpell assigns the spell, Update
 * refreshes the cooldown each frame, and the dispatcher listeners registered in Start and removed
 * in OnDestroy react to spell state and status changes, buff events, game state, revives and
 * window openings. A buff bar is driven either by a DOTween fill started from OnBuffDuration or by
 * progress callbacks from a buff found on the target after a buff is taken. Pointer input reaches
 * the base joystick only while the spell allows interaction, except that a drag or release already
 * holding is passed on.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.Entities;
using CombatSystem.GamePlay;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Scripting;

public class SpellJoyStick : ModifiedJoystick
{
    /// <summary>
    /// When false, LoadSpellImage returns at once and the handle keeps whatever sprite it already
    /// has.
    /// </summary>
    [SerializeField] private bool overrideHandleIcon = true;
    [SerializeField] private Image imageSpellIcon;
    [SerializeField] private Image imageSpellCooldown;
    [SerializeField] private Image imageLocked;
    [SerializeField] private TMP_Text textCooldown;
    [SerializeField] private bool showTextCooldown = true;
    [SerializeField] private bool showImageCooldown = true;
    [SerializeField] private GameObject goBuffDuration;
    [SerializeField] private GameObject goLockByDebuff;
    [SerializeField] private Image imageBuffFill;
    /// <summary>
    /// Read in the Locked status case: when its value is true, locking shows the lock image but
    /// leaves the cooldown display as it is.
    /// </summary>
    [SerializeField] protected BoolVariable useNormalAttackHoldingLogic;

    public byte SpellSlot { get; private set; }

    private ISpell spell;
    public ISpell Spell => this.spell;

    private Texture spellIconTexture;

    /// <summary>
    /// True while a DOTween buff bar started by BuffDuration is running; while it is set,
    /// OnAfterTakeBuffevent does nothing.
    /// </summary>
    private bool isBuffDuraion;
    /// <summary>
    /// Status saved by LockSpellByDebuff(true) so that unlocking can put it back.
    /// </summary>
    private SpellStatus previosStatus;

    /// <summary>
    /// Assigned only when a matching buff is found on the target, and it keeps its value between
    /// events.
    /// </summary>
    private IBuff buff;
    private Tweener buffTweener;

    protected override void OnEnable()
    {
        // Only reloads the icon when a spell has already been assigned.
        if (this.spell != null)
        {
            LoadSpellImage(this.spell.SpellData.Icon);
        }
    }

    protected override void Start()
    {
        base.Start();

        // Each listener added here is removed in OnDestroy with the same handler.
        APIEventManager.Dispatcher.RegisterListener(EventID.SpellStateChanged, OnSpellStateChanged);
        APIEventManager.Dispatcher.RegisterListener(EventID.SpellStatusChanged, OnSpellStatusChanged);
        APIEventManager.Dispatcher.RegisterListener(EventID.GameLevelCleared, GameLevelCleared);

        APIEventManager.Dispatcher.RegisterListener(EventID.OnBuffDuration, OnBuffDuration);
        APIEventManager.Dispatcher.RegisterListener(EventID.AfterTakeBuffEvent, OnAfterTakeBuffevent);
        APIEventManager.Dispatcher.RegisterListener(EventID.GameStateChanged, OnGameStateChanged);
        APIEventManager.Dispatcher.RegisterListener(EventID.HeroRevived, OnHeroRevive);
        APIEventManager.Dispatcher.RegisterListener(EventID.OpenWindow, OpenWindown);
    }

    void OnDestroy()
    {
        APIEventManager.Dispatcher.RemoveListener(EventID.SpellStateChanged, OnSpellStateChanged);
        APIEventManager.Dispatcher.RemoveListener(EventID.SpellStatusChanged, OnSpellStatusChanged);
        APIEventManager.Dispatcher.RemoveListener(EventID.GameLevelCleared, GameLevelCleared);
        
        APIEventManager.Dispatcher.RemoveListener(EventID.OnBuffDuration, OnBuffDuration);
        APIEventManager.Dispatcher.RemoveListener(EventID.AfterTakeBuffEvent, OnAfterTakeBuffevent);
        APIEventManager.Dispatcher.RemoveListener(EventID.GameStateChanged, OnGameStateChanged);
        APIEventManager.Dispatcher.RemoveListener(EventID.HeroRevived, OnHeroRevive);
        APIEventManager.Dispatcher.RemoveListener(EventID.OpenWindow, OpenWindown);
        
        // Destroys the sprite that LoadSpellImage built with Sprite.Create.
        if (imageSpellIcon != null && imageSpellIcon.sprite != null)
            Destroy(imageSpellIcon.sprite);
    }

    public void SetSpell(byte spellSlot, ISpell spell)
    {
        this.SpellSlot = spellSlot;
        this.spell = spell;

        // Fill is remaining over total cooldown, clamped to 0..1; for example 2.5 of 10 seconds
        // gives 0.25.
        imageSpellCooldown.fillAmount = Mathf.Clamp01(spell.CurrentCooldown / spell.GetCoolDown());
        // Above one second the text rounds to whole seconds (3.6 shows "4"); at one second or less
        // it keeps one decimal (0.43 shows "0.4").
        textCooldown.text = spell.CurrentCooldown.ToString(spell.CurrentCooldown > 1 ? "0" : "0.0");
    }

    /// <summary>
    /// The null checks after the await cover the image having been destroyed or the texture failing
    /// to load.
    /// </summary>
    private async void LoadSpellImage(string icon)
    {
        if (overrideHandleIcon == false) return;

        spellIconTexture = await GraphicLoader.Instance.LoadTextureAsync(icon);
        if (imageSpellIcon != null && spellIconTexture != null)
        {
            // The sprite spans the whole texture with its pivot at the centre.
            imageSpellIcon.sprite = Sprite.Create((Texture2D)spellIconTexture,
                new Rect(0, 0, spellIconTexture.width, spellIconTexture.height), Vector2.one / 2);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (spell == null) 
            return;

        // Numbers refresh only in the Cooldown state, but the hide check below runs in any state.
        if (spell.State == SpellState.Cooldown)
        {
            imageSpellCooldown.fillAmount = Mathf.Clamp01(spell.CurrentCooldown / spell.GetCoolDown());
            textCooldown.text = spell.CurrentCooldown.ToString(spell.CurrentCooldown > 1 ? "0" : "0.0");
        }

        // Once the cooldown reaches zero the overlays are hidden; OnSpellStateChanged shows them
        // again on the next Cooldown state.
        if (spell.CurrentCooldown <= 0)
        {
            imageSpellCooldown.gameObject.SetActive(false);
            textCooldown.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Resets the cooldown fill and text after the base reset; used when the spell is disabled, or
    /// locked without the holding logic.
    /// </summary>
    public override void Clear()
    {
        base.Clear();

        imageSpellCooldown.fillAmount = 0;
        this.textCooldown.text = "";
    }
    
    private void OnHeroRevive(object obj)
    {
        // Reverts the buff bar to hidden and full.
        isBuffDuraion = false;
        if (goBuffDuration != null)
        {
            goBuffDuration.SetActive(false);
        }

        if (imageBuffFill != null)
        {
            imageBuffFill.fillAmount = 1;
        }
    }

    private void OnGameStateChanged(object obj) 
    {
        // The payload must be a GameStates value; states other than Start and LevelCleared leave
        // the tweener untouched.
        GameStates gameState = (GameStates)obj;
        switch (gameState)
        {
            case GameStates.Start:
                buffTweener.Play();
                break;
            case GameStates.LevelCleared:
                buffTweener.Pause();
                break;
        }
    }

    private void OpenWindown(object e)
    {
        OpenWindowEventData eventData = (OpenWindowEventData) e;
        // Only the result and revive windows end a buff display; every other window type is
        // ignored.
        if (eventData.windowType == UINameType.GameResultWindow || eventData.windowType == UINameType.ReviveHeroWindow)
        {
            isBuffDuraion = false;
            if (goBuffDuration != null)
            {
                goBuffDuration.SetActive(false);
            }

            if (imageBuffFill != null)
            {
                imageBuffFill.fillAmount = 1;
            }
        }
    }

    private void OnSpellStateChanged(object e)
    {
        ISpellStateChangesParameter data = (ISpellStateChangesParameter)e;
        // Events for any other spell are ignored by reference comparison.
        if (spell == null || data.Spell != spell)
            return;

        // While locked, state changes leave the overlays alone so the locked look stays.
        if (spell.Status == SpellStatus.Locked || spell.Status == SpellStatus.LockedByDebuff)
            return;

        switch (data.NewState)
        {
            case SpellState.Ready:
            case SpellState.WaitForCast:
            {
                imageSpellCooldown.gameObject.SetActive(false);
                textCooldown.gameObject.SetActive(false);
                break;
            }
            case SpellState.Cooldown:
            {
                imageSpellCooldown.gameObject.SetActive(showImageCooldown);
                textCooldown.gameObject.SetActive(showTextCooldown);
                break;
            }
            // Reload hides the fill image and sets it to full but leaves the text visibility
            // unchanged.
            case SpellState.Reload:
            {
                imageSpellCooldown.gameObject.SetActive(false);
                imageSpellCooldown.fillAmount = 1;
                break;
            }
        }
    }

    private void OnSpellStatusChanged(object e)
    {
        ISpellStatusChangesParameter data = (ISpellStatusChangesParameter)e;
        if (spell == null || data.Spell != spell)
            return;

        // While locked by a debuff, status events are ignored; LockSpellByDebuff manages that
        // status itself.
        if (spell.Status == SpellStatus.LockedByDebuff)
            return;

        switch (data.NewStatus)
        {
            case SpellStatus.Activated:
            {
                imageLocked.gameObject.SetActive(false);
                // Reactivation shows the overlays only if the spell is still cooling down, and
                // without checking showImageCooldown or showTextCooldown.
                if (spell.State == SpellState.Cooldown)
                {
                    imageSpellCooldown.gameObject.SetActive(true);
                    textCooldown.gameObject.SetActive(true);
                }
                break;
            }
            case SpellStatus.Disabled:
            {
                Clear();
                break;
            }
            case SpellStatus.Locked:
            {
                imageLocked.gameObject.SetActive(true);

                if (!useNormalAttackHoldingLogic.Value)
                    Clear();
                break;
            }
        }
    }

    private void OnAfterTakeBuffevent(object obj)
    {
        if (isBuffDuraion)
        {
            return;
        }
        
        IBuffInfo buffInfo = (IBuffInfo) obj;
        
        // Only buffs whose source spell has this spell's ID count.
        if (buffInfo.SpellSource == null || buffInfo.SpellSource.SpellData.SpellID != spell.SpellData.SpellID)
        {
            return;
        }

        if (spell.CastBuffIds.Count <= 0)
        {
            return;
        }
        
        List<IBuff> buffs = buffInfo.Target.CharacterBuff.Buffs;
        ICollection<int> buffIds = spell.CastBuffIds;
        // Only the first cast buff ID is looked up.
        IBuffAddData buffAddData = ContentManager.Instance.GetSpellBuffAddData(buffIds.FirstOrDefault());
        if (buffAddData == null)
        {
            return;
        }

        // Buffs added with the Target add type get no bar here.
        if (buffAddData.BuffAddType == SpellBuffAddType.Target)
        {
            return;
        }
        
        IBuffData buffData = ContentManager.Instance.GetBuffData(buffAddData.BuffID);
        if (buffData == null)
        {
            return;
        }

        // A buff definition with no effects gets no bar.
        if (buffData.EffectsID.Count() <= 0)
        {
            return;
        }
        
        if (buffs.Count > 0)
        {
            // Picks the first buff on the target whose ID matches.
            foreach (IBuff buff in buffs)
            {
                if (buff.GetBuffID() == buffAddData.BuffID)
                {
                    this.buff = buff;
                    break;
                }
            }
        }

        if (this.buff != null)
        {
            goBuffDuration.gameObject.SetActive(true);
            imageBuffFill.fillAmount = 1;
            // From here the fill follows BuffProgressListener rather than a tween.
            this.buff?.OnBuffProgress.AddListener(BuffProgressListener);
        }
    }

    private void BuffProgressListener(float progress, float duration)
    {
        // Fill shows the remaining share: progress 3 of duration 12 is 0.25 elapsed, so fill 0.75;
        // once progress reaches duration the bar hides and the listener is removed.
        float percent = progress / duration;
        imageBuffFill.fillAmount = 1 - percent;
        if (percent >= 1)
        {    
            isBuffDuraion = false;
            goBuffDuration.gameObject.SetActive(false);
            buff?.OnBuffProgress.RemoveListener(BuffProgressListener);
        }
    }

    private void OnBuffDuration(object obj)
    {
        // An active event starts a bar only for this spell's ID; an inactive event from any spell
        // ends a running bar.
        BuffDurationParam param = (BuffDurationParam) obj;

        if (param.isActive)
        {
            if (param.spell.SpellData.SpellID != spell.SpellData.SpellID)
            {
                return;
            }
            BuffDuration(param.duration);
        }
        else
        {
            if (!isBuffDuraion)
            {
                return;
            }

            isBuffDuraion = false;
            goBuffDuration.gameObject.SetActive(false);
            // Kills tweens targeted at this object, set by SetTarget in BuffDuration; a killed
            // tween skips OnComplete, so the flag and bar are reset by hand above.
            DOTween.Kill(this);
        }
    }

    private void GameLevelCleared(object obj)
    {
        if (!isBuffDuraion)
        {
            return;
        }

        isBuffDuraion = false;
        goBuffDuration.gameObject.SetActive(false);
        DOTween.Kill(this);
    }

    /// <summary>
    /// Fills linearly from 1 to 0 over the given seconds; with time 5 the fill is 0.5 after 2.5
    /// seconds.
    /// </summary>
    private void BuffDuration(float time)
    {
        isBuffDuraion = true;
        goBuffDuration.gameObject.SetActive(true);
        imageBuffFill.fillAmount = 1f;
        
            imageBuffFill.DOFillAmount(0, time).OnComplete(() =>
            {
                this.isBuffDuraion = false;
                goBuffDuration.gameObject.SetActive(false);
            }).SetTarget(this).SetEase(Ease.Linear);
    }

    public void LockSpellByDebuff(bool isLock)
    {
        // The status is saved only when not already locked by debuff, so locking twice still
        // restores the status from before the first lock.
        if (isLock && Spell.Status != SpellStatus.LockedByDebuff)
            previosStatus = Spell.Status;
        goLockByDebuff.SetActive(isLock);
        if (isLock)
        {
            Spell.SetStatus(SpellStatus.LockedByDebuff);
        }
        else
        {
            Spell.SetStatus(previosStatus);
        }
    }

    #region EventSystem

    public override void OnPointerDown(PointerEventData eventData)
    {
        // A press starts only when the spell can be interacted with.
        if (CanInteract() == false) return;

        base.OnPointerDown(eventData);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        // A drag already holding passes through even if the spell has since become
        // non-interactive; spells with NonTargetingIndicate never drag.
        if (CanInteract() == false && isHolding == false) return;
        if (spell.SpellData.NonTargetingIndicate) return;
        
        base.OnDrag(eventData);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (CanInteract() == false && isHolding == false) return;

        base.OnPointerUp(eventData);
    }

    #endregion

    private bool CanInteract()
    {
        // The spell alone decides interaction, so a spell must be set before any pointer event
        // arrives.
        return spell.CanBeInteracted();
    }
}
