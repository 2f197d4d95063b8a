/*
 * On each trigger, with a sRarityValue percent chance, calls FinishReload on the owner's normal
 * attack spell.
 */
using CombatSystem.GamePlay;
using UnityEngine;

public class FullAmmoWhenReload : BaseNFTPassive
{
    public FullAmmoWhenReload(INFTPassiveSpellData data, CombatSystem.Core.IAttackableUnit owner) : base(data, owner) { }

    public override void OnTrigger()
    {
        var chance = Data.sRarityValue * 0.01f;
        var random = Random.value;

        // NormalAttackSpell must be a Spell; otherwise the as-cast yields null and this call
        // throws.
        if (random <= chance)
        {
            (Owner.NormalAttackSpell as Spell).FinishReload();
        }
    }
}
