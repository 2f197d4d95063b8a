/*
 * Graphic part IDs 0 to 7, matching the first eight ExternalBones entries by name and value;
 * ExternalBones also has Neck.
 */
namespace CombatSystem.Core
{
    //Same value as ExternalBodyParts
    public enum ExternalGraphicParts
    {
        WeaponHolder_L = 0,
        WeaponHolder_R = 1,
        Wrist_L = 2,
        Wrist_R = 3,
        Sword = 4,
        Shield = 5,
        Head = 6,
        Body = 7,
    }
}
