/*
 * Shows the pause menu for a dungeon run. The continue and exit buttons hand control back through
 * callbacks in the window properties, and a scroller lists the collected buffs in rows. When
 * properties arrive, a scroller delegate is built once and kept. The buff array is passed to it
 * after a frame yield, and the scroller reloads after a second yield. Picking a buff in a row
 * comes up through the delegate's onSelect to OnSelectBuff, which asks for a buff info window
 * through the event dispatcher.
 */
using System;
using Cysharp.Threading.Tasks;
using DarkTonic.MasterAudio;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using deVoid.UIFramework;
using LevelEditor.Core;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using CombatSystem.Core;
using EnhancedUI.EnhancedScroller;
using Helper.Singleton;

using static CombatSystem.Databases.SceneManagerDatabase;

public class GamePauseWindow : AWindowController<GamePauseWindowProperties>
{
    [SerializeField]
    private float skillItemCellSize = 200;
    [SerializeField]
    private int skillPerRow = 7;

    [SerializeField]
    private Button buttonContinue;
    [SerializeField]
    private Button buttonExit;
    
    [Header("Skills")]
    [SerializeField]
    private EnhancedScroller skillAvailableScrollRect;
    [SerializeField]
    private SkillAcquiredRow skillAcquiredRowPrefab;

    /// <summary>
    /// Created on the first OnPropertiesSet and reused on later openings, so its onSelect listener
    /// is added only once.
    /// </summary>
    private PauseWindowSkillAvailableScrollViewDelegate skillDelegate;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        buttonContinue.onClick.AddListener(OnContinueClicked);
        buttonExit.onClick.AddListener(OnExitClicked);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();

        buttonContinue.onClick.RemoveListener(OnContinueClicked);
        buttonExit.onClick.RemoveListener(OnExitClicked);
        skillDelegate?.onSelect.RemoveListener(OnSelectBuff);
    }

    protected override async void OnPropertiesSet()
    {
        base.OnPropertiesSet();

        if (skillDelegate == null)
        {
            skillAvailableScrollRect.Delegate = skillDelegate = new(
                this,
                this.skillAcquiredRowPrefab,
                skillItemCellSize,
                skillPerRow
            );

            skillDelegate.onSelect.AddListener(OnSelectBuff);            
        }
      
        // Both yields wait for the last post-late-update point of the player loop, so the scroller
        // reloads only after the data is set. It then scrolls back to position 0.
        await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        skillDelegate.SetData(Properties.collectedBuffs);
        await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        skillAvailableScrollRect.ReloadData(0);
    }

    private void OnContinueClicked()
    {
        // The callback runs before the window closes.
        Properties.continueCallback?.Invoke();
        UI_Close();
    }

    private void OnExitClicked()
    {
        Properties.exitCallback?.Invoke();
        UI_Close();
    }

    private void OnSelectBuff(IDungeonBuffConfig buffInfo)
    {
        Debug.Log($"show buff info: {buffInfo.BuffID}");
        var properties = new BuffInfoWindowProperties() { buff = buffInfo };
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.BuffInfoWindow, properties, false, false));
    }
}
