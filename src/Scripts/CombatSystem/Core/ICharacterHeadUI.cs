/*
 * Overhead display contract for a unit: ally and enemy colors, colors for physical damage, magic
 * damage and healing, HP and bullet bars, config loading, and Show/Hide.
 */
using CombatSystem.Entities;
using UnityEngine;
namespace CombatSystem.Core
{
	public interface ICharacterHeadUI
	{
	    IAttackableUnit Actor { get; }

		Color AllyColor { get; }

		Color EnemyColor { get; }

		Color TakePhysicDamageColor { get; }

		Color TakeMagicDamageColor { get; }

		Color TakeHealColor { get; }

		void SetTeamTag(TeamId team);

		void ShowBulletBar(bool active);
		/// <summary>
		/// HP updates carry real and virtual current and maximum values together.
		/// </summary>
		void OnHPChange(float currentHp, float curVirtualHp, float maxHp, float maxHpVirtual);
		void OnBulletChange(float currentBullet, float maxBullet, bool isReloading);
		void LoadConfig(IHudConfig config);

		void Show();
		void Hide();
	}
}
