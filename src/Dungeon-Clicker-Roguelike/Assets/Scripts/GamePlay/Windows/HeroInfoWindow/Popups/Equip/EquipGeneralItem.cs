/*
 * Shows one equipment slot of a hero in an info window. Init finds the hero's item for this slot's
 * type, loads its content data, and fills the slot view, or hides it when nothing is found. While
 * the component is enabled, it listens for inventory updates and hero level-ups to refresh the
 * notify marker. Clicks are passed to OnSeeEquipment. Callers trigger the equip and level-up
 * effects.
 */
using CombatSystem.Content.Scriptable;
using CombatSystem.Core;
using Coffee.UIExtensions;
using DG.Tweening;
using System;
using CombatSystem.Content;
using Lean.Gui;
using UnityEngine;
using UnityEngine.Events;


public class EquipGeneralItem : MonoBehaviour
{
    [SerializeField] HeroEquipmentItem heroEquipItem;
    [SerializeField] private LeanButton bntChoose;
    [SerializeField] GameObject goNotify;
    [SerializeField] CombatSystem.Core.EquipmentType equipType;
    [SerializeField] ParticleSystem selectedEffect;
    [SerializeField] ParticleSystem upgradeEffect;
    [SerializeField] ShinyEffectForUGUI shinyEffect;
    public EquipmentDataModel SavedData ;

    private HandleEquipNotify _handleEquipNotify;
    private IEquipmentData _equipData;

    private bool IsEquiped => equipInventory.IsEquipedCurChar(SavedData);

    private ScriptableUserEquipInventory equipInventory => UserInventoryManager.Instance.EquipInventoryData;
    private ContentManager content => ContentManager.Instance;

    public CombatSystem.Core.EquipmentType EquipType => equipType;
    private HeroDataModel _data;

    public Action<EquipmentDataModel> OnSeeEquipment;

    private void OnEnable()
    {
        APIEventManager.Dispatcher.RegisterListener(EventID.UserInventoryItemUpdate, OnUpdateItem);
        APIEventManager.Dispatcher.RegisterListener(EventID.LevelUpHero, OnLevelUpHero);
        bntChoose.OnClick.AddListener(OnClickSeeInfo);
    }

    private void OnDisable()
    {
        // Disables the notifier last built by Init or an inventory update, if there is one.
        _handleEquipNotify?.OnDisable();
        APIEventManager.Dispatcher.RemoveListener(EventID.UserInventoryItemUpdate, OnUpdateItem);
        APIEventManager.Dispatcher.RemoveListener(EventID.LevelUpHero, OnLevelUpHero);
        bntChoose.OnClick.RemoveListener(OnClickSeeInfo);
    }

    private void OnUpdateItem(object obj)
    {
        // Re-reads the hero's item for this slot after an inventory change. If the slot is now
        // empty, the existing notifier and view stay as they were.
        SavedData = Helper.EquipmentDataHelper.GetItemEquip(_data, equipType);
        if (SavedData == null)
            return;
        _handleEquipNotify = new HandleEquipNotify(SavedData, goNotify, true,EquipType);
        _handleEquipNotify?.OnEnable();
    }

    void OnClickSeeInfo()
    {
        // Clicks do nothing until the equipment feature is unlocked, or while the slot is empty.
        if(!UserInventoryManager.Instance.UserData.IsUnlockFeature(UnlockableFeature.Equipment)) return;
        if (SavedData == null) return;
        OnSeeEquipment?.Invoke(SavedData);
    }
    
    public async void Init(HeroDataModel heroData, bool isMyAccount, bool isViewProfile = false)
    {
        // The hero must be stored before the private overload runs, because that overload reads
        // _data. View-profile mode then hides the marker that Init may have just set up.
        _data = heroData;
        Init(equipType,isMyAccount);
        if (isViewProfile)
        {
            TurnOffNotify();
        }
    }

    void Init(EquipmentType equipType, bool isMyAccount)
    {
        if (_data == null)
        {
            Debug.LogError("hero shown null");
            return;
        }

        SavedData = Helper.EquipmentDataHelper.GetItemEquip(_data, equipType);
        // An empty slot hides the item view and returns before any notifier is built.
        if (SavedData == null)
        {
            if (heroEquipItem != null)
            {
                heroEquipItem.gameObject.SetActive(false);
            }

            return;
        }

        if (SavedData != null)
        {
            _equipData = content.GetEquipmentData(SavedData.ingame_id);
        }

        _handleEquipNotify = new HandleEquipNotify(SavedData,goNotify,true,EquipType);
        _handleEquipNotify.OnEnable();
        
        // If content data is missing for the ingame_id, the view is also hidden, even though the
        // notifier is already enabled.
        if (SavedData == null || _equipData == null)
        {
            heroEquipItem.gameObject.SetActive(false);
            return;
        }

        if (heroEquipItem != null)
        {
            heroEquipItem.gameObject.SetActive(true);
            heroEquipItem.InitInEquipmentSlot(SavedData,_equipData);
        }
    }


    public void PlayEquipedVfx()
    {
        selectedEffect.Play(true);
    }
    
    public void PlayLevelUpVfx()
    {
        // A burst that is still running stops emitting, which keeps its live particles, before
        // Play starts a new one.
        if (upgradeEffect.isPlaying)
        {
            upgradeEffect.Stop(true,ParticleSystemStopBehavior.StopEmitting);
        }
        upgradeEffect.Play(true);

        shinyEffect.location = 0;
        // Killing the tweens that target this component ends any earlier shine sweep, so only one
        // tween writes location. The new sweep moves it from 0 to 1 over 1.1 seconds.
        DOTween.Kill(this);
        DOVirtual.Float(0, 1, 1.1f, (v) => { shinyEffect.location = v; }).SetTarget(this);
    }

    private void OnLevelUpHero(object obj)
    {
        // Calls OnEnable again on the current notifier, if any, after a hero level-up.
        _handleEquipNotify?.OnEnable();
    }

    public void SetLevel()
    {
        // Does nothing for an empty slot. Otherwise it pushes the saved level into the slot view.
        if(SavedData == null) return;
        heroEquipItem.SetLevel(SavedData.level);
    }

    public void TurnOffNotify()
    {
        goNotify.SetActive(false);
    }
}
