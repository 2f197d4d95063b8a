/*
 * Groups stat modifiers so ICharacterStats can add or remove them as one unit.
 */
using System.Collections.Generic;
namespace CombatSystem.Core
{
	public interface ICharacterStatModifier
	{
		List<IStatModifier> Modifiers { get; }
	}
}
