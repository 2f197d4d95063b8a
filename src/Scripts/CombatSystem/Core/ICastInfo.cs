/*
 * Mutable description of one cast: source and target units, aim position and direction, damage, a
 * flag, and an integer buff list.
 */
using System.Collections.Generic;
using UnityEngine;
namespace CombatSystem.Core
{
	public interface ICastInfo
	{
		Vector3 TargetPosition { get; set; }
		Vector3 CastDirection { get; set; }
		IAttackableUnit Target { get; set; }
		IAttackableUnit From { get; set; }
		bool DontApplyElectroEffect { get; set; }		
		float Damage {get;set;}
		IEnumerable<int> AffectBuffs { get; set;}
	}
}
