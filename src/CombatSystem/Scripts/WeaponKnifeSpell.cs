/*
 * Alternates between two cast animations read from the spell's additional data. Execute counts
 * each attack after the base execute runs. GetCastAnimation returns cast_anim_1 on even counts and
 * cast_anim_2 on odd ones. Subclasses can override the choice.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;

namespace CombatSystem.Scripts
{
    public class WeaponKnifeSpell : Spell
    {
        public string castAnim1;
        public string castAnim2;
        /// <summary>
        /// Number of executes so far; only its parity is used.
        /// </summary>
        private int    countAtk;

        public WeaponKnifeSpell(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner,
            data, equipment)
        {
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            base.LoadAdditionalData(data);
            castAnim1 = GameHelper.GetDataValueByName("cast_anim_1", data.AdditionalDatas);
            castAnim2 = GameHelper.GetDataValueByName("cast_anim_2", data.AdditionalDatas);
        }

        public override void Execute()
        {
            base.Execute();
            countAtk++;
        }

        protected override string GetCastAnimation()
        {
            // Count 0 gives cast_anim_1, 1 gives cast_anim_2, 2 gives cast_anim_1 again.
            if (countAtk % 2 == 0)
            {
                return castAnim1;
            }
            else
            {
                return castAnim2;
            }
        }
    }
}
