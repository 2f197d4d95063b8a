/*
 * Measures time spent in a game session, with start, update and end hooks and a running flag.
 */
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public interface ITimeSpendGame
    {
        bool IsRunning { get; set; }
        float TimeSpend { get; set; }    

        void OnStart();
        void OnUpdate();
        void OnEnd();   
    }

}
