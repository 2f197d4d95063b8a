using System;
using UnityEngine;

namespace CombatSystem.Core
{
    [Serializable, Flags]
    public enum TargetFilter
    {
        AffectSelfOnly = 1 << 0,

        AffectTeammate = 1 << 1,

        OppositeTeam = 1 << 2,

        /// <summary>
        /// Normal monster is monster team and not elite 
        /// </summary>
        AffectNormalMonster = 1 << 3,

        /// <summary>
        /// Elite monster is monster team and has CombatSystem.Monster  
        /// </summary>
        AffectEliteMonster = 1 << 4,

        AffectNeutral = 1 << 5,

        AffectDead = 1 << 6,

        Monster = AffectNormalMonster | AffectEliteMonster,
        Enemy = Monster | OppositeTeam
    }
}
