/*
 * Counts play time: OnStart and OnEnd only flip IsRunning, and each OnUpdate adds one fixed time
 * step.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
public class TimeSpendGame : ITimeSpendGame
{
    public bool IsRunning { get; set; }
    public float TimeSpend { get; set; }
    public void OnEnd()
    {
        IsRunning = false;
    }
    public void OnStart()
    {
        IsRunning = true;
    }
    public void OnUpdate()
    {
        // IsRunning is not checked here, so the caller must stop calling this after OnEnd.
        TimeSpend += Time.fixedDeltaTime;
    }
}
}
