/*
 * Level drop holding a settable coin total, initialized with a mob count.
 */
namespace CombatSystem.Core
{
	public interface ICoinDropable : ILevelDropable,IDataWrapper<ICoinDropableData>
	{
		int TotalCoin { get; set; }
		void InitTotalMob(int totalMob);
	}
}
