namespace CombatSystem.Core
{
    /// <summary>
    /// This buff has the cooldown
    /// </summary>
    public interface IGroupCooldownBuff : IUpdate
    {
        int GroupCooldownID { get; }

        float CooldownTime { get; }

        float TimeRemaining { get; }

        bool IsAlreadyCooldown();

        /// <summary>
        /// Restart current cooldown time
        /// </summary>
        void Restart();
    }

    /// <summary>
    /// This buff has the stack
    /// </summary>
    public interface IGroupStackBuff
    {
        /// <summary>
        /// Increse stack with group stack id
        /// </summary>
        void IncreaseGroupsStack();

        /// <summary>
        /// Decrease stacks with group stack id
        /// </summary>
        /// <param name="amount"> amount to decrease</param>
        void DecreaseGroupStack(int amount);

        int GroupStackID { get; }

        int GroupStackCount { get; }

        /// <summary>
        /// Max stack to increase
        /// </summary>
        int MaxGroupStack { get; }

        bool IsMaxStack();

    }


}
