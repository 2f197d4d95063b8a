/*
 * Grants the target unit an extra spell for the buff's lifetime. The spell is built once at
 * construction from the spell data whose ID is stored in Cookie1, added to the target in OnAdd and
 * removed by that same ID in OnEnd.
 */
using CombatSystem.Core;
using Helper;

namespace CombatSystem.Scripts
{
    public class AddSpellEffect : ABuffEffect
    {
        public ISpell SpellShouldAdd { get; private set; }
        public AddSpellEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            // Cookie1 is cast to int here and again in OnEnd, so adding and removing use the same
            // ID.
            ISpellData spellData = CombatSystem.Content.ContentManager.Instance.GetSpellData((int) BuffEffectData.Cookie1);
            SpellShouldAdd = GamePlay.SpellCreator.CreateSpell(targetUnit, spellData);
        }

        public override BuffEffectType GetType()
        {
            return BuffEffectType.AddNewSpell;
        }

        public override void OnAdd()
        {
         
            base.OnAdd();
            TargetUnit.AddSpell(SpellShouldAdd, false);
         
        }

        public override void OnEnd()
        {
          
            base.OnEnd();
            TargetUnit.RemoveSpell((int)BuffEffectData.Cookie1);
        }
        
    }
}
