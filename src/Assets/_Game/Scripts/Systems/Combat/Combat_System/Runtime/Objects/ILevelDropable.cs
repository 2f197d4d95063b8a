/*
 * A level reward with Drop, Claim and CanDrop plus OnDrop and OnClaim callbacks; its data adds a
 * dungeon id.
 */
using System;

namespace CombatSystem.Core
{
    public interface ILevelDropable
    {
        Action<int, object> OnDrop { get; set; }

        Action OnClaim { get; set; }

        void Drop();

        void Claim();

        bool CanDrop();
    }

    public interface ILevelDropableData : IData
    {
        int DungeonId { get; }
    }
}
