/*
 * Buff add policy, implicitly numbered 0 (ReplaceExisting) to 4 (StackAndOverlaps).
 */
namespace CombatSystem.Core
{
    public enum BuffAddType
    {
        ReplaceExisting,
        RenewExisting,
        StackAndRenew,
        StackAndContinue,
        StackAndOverlaps
    }
}
