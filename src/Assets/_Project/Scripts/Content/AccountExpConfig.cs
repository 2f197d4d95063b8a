/*
 * Plain settings record pairing an account level with an experience value.
 */
using UnityEngine;
using CombatSystem.Core;

namespace CombatSystem.Content
{
    public class AccountExpConfig : IAccountExpConfig
    {
        public int Level { get ; set; }
        public int Exp { get ; set; }
    }
}
