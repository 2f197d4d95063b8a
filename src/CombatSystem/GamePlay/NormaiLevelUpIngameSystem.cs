/*
 * Builds in-match level-up state for one unit. The constructor looks up level-up data from
 * ContentManager by the unit's character ID and wraps it in LeveUpIngame; GetChaStatModifier
 * passes that object's stat modifier through.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class NormaiLevelUpIngameSystem : ILevelUpIngameSystem
    {
        public IAttackableUnit Character { get; set; }

        public ILevelUpIngame LevelUpIngame { get; set; }

        public NormaiLevelUpIngameSystem(IAttackableUnit character)
        {
            Character = character;
            ILevelUpIngameData levelUpIngameData = ContentManager.Instance.GetLevelUpIngameData(Character.CharData.CharID);
            LevelUpIngame = new LeveUpIngame(levelUpIngameData);
        }

        public ICharacterStatModifier GetChaStatModifier()
        {
            // Returns null only when LevelUpIngame has been set to null through its public setter.
            if(LevelUpIngame != null)
                return LevelUpIngame.GetCharacterStatModifier();
            return null;
        }
    }
}
