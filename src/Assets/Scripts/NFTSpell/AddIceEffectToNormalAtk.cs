/*
 * Rolls a percent chance from sRarityValue and, on success, applies a fixed buff to the owner,
 * with the owner as both source and target.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.Services;

public class AddIceEffectToNormalAtk : BaseNFTPassive
{
    public AddIceEffectToNormalAtk(INFTPassiveSpellData data, IAttackableUnit owner) : base(data, owner) { }

    public override void OnTrigger()
    {
        var chance = Data.sRarityValue * 0.01f;
        var random = UnityEngine.Random.value;
        // Example: sRarityValue 25 gives 0.25, so the buff lands when Random.value is at most
        // 0.25.
        if (random <= chance)
        {
            int buffId = 3100143;
            Helper.GameplayHelper.TriggerTakeBuffAction(new TakeBuffParameters(buffId, Owner, Owner, null));
        }
    }
}
