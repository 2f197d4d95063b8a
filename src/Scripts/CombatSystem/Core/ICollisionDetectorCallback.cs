/*
 * Trigger-only callbacks taking the detector: enter, stay and exit.
 */
namespace CombatSystem.Core
{
	public interface ICollisionDetectorCallback
	{
		void TriggerEnterWith(ICollisionDetector detector);

		void TriggerStayWith(ICollisionDetector detector);

		void TriggerExitWith(ICollisionDetector detector);
	}
}
