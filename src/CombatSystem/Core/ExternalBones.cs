/*
 * Attachment bone IDs 0 to 8; the first eight match ExternalGraphicParts by name and value, and
 * Neck (8) exists only here.
 */
namespace CombatSystem.Core
{
    public enum ExternalBones
    {
        WeaponHolder_L = 0,
        WeaponHolder_R = 1,
        Wrist_L = 2,
        Wrist_R = 3,
        Sword = 4,
        Shield = 5,
        Head = 6,
        Body = 7,
        Neck = 8
    }
}
