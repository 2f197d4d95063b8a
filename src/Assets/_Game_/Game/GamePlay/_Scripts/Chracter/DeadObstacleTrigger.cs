/*
 * Turns an obstacle into a hazard. After a delay it reshapes its own box collider into a trigger
 * based on a reference collider. It then remembers an attackable unit that enters and damages that
 * unit every frame while it stays inside. The single unit reference is its only state, and it is
 * cleared when the unit dies or when any collider leaves.
 */
using Helper;
using CombatSystem.Content;
using CombatSystem.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;

public class DeadObstacleTrigger : MonoBehaviour
{
    private IAttackableUnit attackableUnit;
    [SerializeField]
    BoxCollider originCollider;
    BoxCollider targetCollider;
    

   private async void Awake()
    {
        // The five yields put off the resize until five last-post-late-update points have passed.
        // Until then the collider keeps its authored shape and trigger setting.
        await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);
        targetCollider = GetComponent<BoxCollider>();
        
        // The footprint is 90% of the reference in x and z, with a fixed height of 1 centred at y
        // 0.5, so it spans 0 to 1 locally. A 2 by 4 reference gives 1.8 by 3.6.
        targetCollider.size = new Vector3(originCollider.size.x * 0.9f,1,originCollider.size.z * 0.9f);
        targetCollider.center = new Vector3(originCollider.center.x,0.5f,originCollider.center.z);
        targetCollider.isTrigger = true;
    }

    // Update is called once per frame
    void Update()
    {
        if(attackableUnit == null)
        {
            return;
        }
        if(attackableUnit.IsDead)
        {
            attackableUnit = null;
            return;
        }

        // Each frame deals 80% of the unit's total hp stat with no source unit. At 100 hp that is
        // 80 per frame.
        float damage = attackableUnit.Stats.GetBaseStat(BaseStatDefinitions.hp).Total * 0.8f;

        DamageEventParameters damageEventParameters = new DamageEventParameters()
        {
            From = null,
            Targets = new List<IAttackableUnit>() { attackableUnit },
            Damage = damage
        };

        GameplayHelper.TriggerTakeDamageAction(damageEventParameters);
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only the first unit is tracked, and later entrants are ignored until the reference is
        // cleared.
        if(attackableUnit == null && other.TryGetComponent(out CollisionDetector collisionDetector))
        {
            if(collisionDetector.ColliderCallback.GetGameObject() is AttackableUnit unit)
            {
                attackableUnit = unit;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Clears the target on any exit, even for a collider other than the tracked unit's.
        attackableUnit = null;
    }
}
