/*
 * Static definition of one character: identity and skin, display text and icons, type, attack type
 * and class, spell and perk ID lists, animator naming, death effects, and two unlock configs.
 */
using CombatSystem.Content.Scriptable;
using CombatSystem.DesignPattern;
using CombatSystem.DesignPattern.Hash;
using UnityEngine;
namespace CombatSystem.Core
{
    /// <summary>
    /// Also serves as object data, additional unit data, a wrapper around ICharacterSaveData, and a
    /// hashable value.
    /// </summary>
    public interface ICharacterData : IObjectData, IUnitAdditionalData, ISavedDataWrapper<ICharacterSaveData>, IHashable
        
    {
        int CharID { get; set; }
        bool IsNft { get; set; }
        int SkinID { get; set; }
        int DefaultSkin { get; set; }
        string ModelCode { get; set; }
        bool ShowOnUI { get; set; }
        bool IsUseWeaponAnim { get; set; }
        Vector3 UIModelScale { get; set; }
        int RarityId { get; set; }
        string CharacterName { get; set; }
        string CharacterDescription { get; set; }
        CharacterType CharacterType { get; set; }
        AttackType AttackType { get; set; }
        CharacterClass CharacterClass { get; set; }
        /// <summary>
        /// Passive spells, active spells and perks are referenced by int ID arrays, while the
        /// normal attack is a single spell ID.
        /// </summary>
        int[] PassiveSpellsID { get; set; }
        int[] ActiveSpellsID { get; set; }
        int[] PerkIDs { get; set; }
        int NormalAttackSpellID { get; set; }
        string AnimatorName { get; set; }
        string AnimatorWeaponPrefix { get; set; }
        /// <summary>
        /// AnimatorByWeapon is the only property in this interface without a setter.
        /// </summary>
        string AnimatorByWeapon { get; }
        string IconPath { get; set; }
        string AvatarPath { get; set; }
        int DieSfxID { get; set; }
        int DieVfxID { get; set; }
        float DelayDeadTime { get; set; }
        bool IsDefaultUnlock { get; set; }
        string CharacterLogicName { get; set; }
        int DefaultWeaponId { get; set; }

        ScriptableBaseUnlockHero CoinUnlockConfig { get; set; }
        ScriptableBaseUnlockHero SpecialUnlockConfig { get; set; }
    }
}
