/*
 * Base stat table for one character keyed by CharID, including HP, attack and defend gain values,
 * and able to return its stats as an IStat array.
 */
using CombatSystem.Content.Scriptable;
using CombatSystem.DesignPattern.Hash;
namespace CombatSystem.Core
{
	public interface ICharacterStatsData : IHashable
	{
		int CharID { get; set; }

		float MaxHP { get; set; }

		float Attack { get; set; }

		float Defend { get; set; }
		float EvadeRate { get; set; }
		float CritRate { get; set; }
		float CritDamageRate { get; set; }
		float MoveSpeed { get; set; }
		float AttackSpeed { get; set; }
		float HpRegen { get; set; }
		float ReloadSpeed { get; set; }
		/// <summary>
		/// MaxBullet is a float, not an integer.
		/// </summary>
		float MaxBullet { get; set; }
		float HeroSkillCooldownReduction { get; set; }
		float WeaponSkillCooldownReduction { get; set; }
		float HpGain { get; set; }
		float AttackGain { get; set; }
		float DefendGain { get; set; }

		IStat[] GetBaseStats();
	}
}
