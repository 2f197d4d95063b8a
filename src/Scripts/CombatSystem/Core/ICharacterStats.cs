/*
 * Runtime stats of a unit: stats keyed by int, current and virtual HP, level with HP, attack and
 * defend gain values, perks, and modifier groups that can be added or removed.
 */
using System.Collections.Generic;

namespace CombatSystem.Core
{
	public interface ICharacterStats : IUpdate
	{
		IAttackableUnit Owner { get; }
		Dictionary<int, IStat> Stats { get; }
		float HpGain { get; }
		float AttackGain { get; }
		float DefendGain { get; }
		float CurrentHealthPoint { get; set; }
		float CurrentHpVirtual { get; set; }
		float MaxHpVirtual { get; set; }
		/// <summary>
		/// These four overrides are nullable, so an unset value can be told apart from false or
		/// zero.
		/// </summary>
		bool? overrideBounce { get; set; }
        bool? overridePierce { get; set; }
        int? overrideBounceLimit { get; set; }
        int? overridePierceLimit { get; set; }
        IPerk[] Perks { get; }
        int Level { get; }
        
		IStat GetBaseStat(BaseStatDefinitions statDefinition);

		IStat GetBaseStatByID(int id);

		IStat GetAdditionalStat(AdditionalStatDefinitions statDefinition);

		float GetCurrentHealthPointPercent();

		void InitCharacterStats(IAttackableUnit owner, ICharacterStatsData statData);

		void LevelUp();

		void SetLevel(int level);

		void AddStat(IStat stat);

		void AddModifier(ICharacterStatModifier statModifier);

		void RemoveModifier(ICharacterStatModifier statModifier);

		void RefreshStats();

		void SetCurrentPercentHP(float percent);

		void AddHpVirtualByValue(float value);

		/// <summary>
		/// Unlike AddHpVirtualByValue, this returns a float.
		/// </summary>
		float AddHpVirtualByPercent(float vercent);
	}

}
