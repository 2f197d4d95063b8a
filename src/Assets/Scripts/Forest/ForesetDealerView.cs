/*
 * Shows a trigger zone that opens the loot system's forest dealer spin wheel when a champion
 * enters, then hides itself when the spin-finished event fires. The opening flag latches, so one
 * visit opens the wheel once until Active clears it.
 */
using UnityEngine;
using CombatSystem.Core;
using CombatSystem.Content;
using CombatSystem.GamePlay;

public class ForesetDealerView : CollisionDetectorCallback
{
    private bool opening;
    private void Awake()
    {
        APIEventManager.Dispatcher.RegisterListener(EventID.OnSpinFinished, OnSpinFinish);
    }

    private void OnDestroy()
    {
        APIEventManager.Dispatcher.RemoveListener(EventID.OnSpinFinished, OnSpinFinish);
    }

    private void OnSpinFinish(object obj)
    {
        Active(false);
    }
    /// <summary>
    /// Active(true) also re-arms the zone, because opening is cleared either way.
    /// </summary>
    public void Active(bool isActive)
    {
        gameObject.SetActive(isActive);
        opening = false;
    }

    public override void TriggerEnterWith(ICollisionDetector detector)
    {
        var actor = detector.ColliderCallback?.GetGameObject();
        if (actor != null)
        {
            if (actor is IChampion)
            {
                var lootSystem = GameController.Instance.LootSystem;
                if (lootSystem != null && !opening)
                {
                    lootSystem.OpenForestDealerSpinWheel();
                    opening = true;
                }
            }
        }
    }
}
