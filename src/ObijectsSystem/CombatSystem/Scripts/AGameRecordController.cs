/*
 * Abstract base that records a run's damage dealt and finish time; Clear sets both to zero through
 * the subclass setters.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class AGameRecordController : MonoBehaviour, IGameRecordController
    {
        public abstract float CharacterDamageDeal { get; protected set; }
        public abstract float TimeFinish { get; protected set; }

        public void Clear()
        {
            CharacterDamageDeal = 0;
            TimeFinish = 0;
        }
    }
}
