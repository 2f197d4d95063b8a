/*
 * Exit gate that can be opened and exposes its exit point.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IExitGate
    {
        bool IsOpen { get;  }
        Transform ExitPoint { get; }
        void Open();
    }
}
