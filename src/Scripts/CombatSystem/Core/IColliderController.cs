/*
 * Sets collider radius and switches all colliders on or off at once.
 */
namespace CombatSystem.Core
{
	public interface IColliderController
	{
		void SetColliderRadius(float value);

		void SetAllColliderActive(bool value);
	}
}
