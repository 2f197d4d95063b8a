/*
 * Campaign gameplay controller that also exposes the current adventure session and its state.
 */
namespace CombatSystem.Core
{
    public interface IAdventureGameplayController : ICampaignGameplayController
    {
        IAdventureSession AdventureSession { get; }
        IAdventureSessionState AdventureSessionState { get; }
    }
}
