/// The tutorials, in the order the player meets them; the id is what UserTutorialSavedData stores once one is done.
public enum E_Tutorial
{
    Tutorial1 = 1, // intro video
    Tutorial2 = 2, // first campaign run (dungeon 999)
    Tutorial3 = 3, // main menu: campaign
    Tutorial4 = 4, // main menu: hero upgrade and equipment
    Tutorial5 = 5, // main menu: adventure
}

/// Shape and place of the highlight mask UITutorial shows around a target.
public enum E_TutMask
{
    Cirle_left,
    Cirle_right,
    Rect_bottom,
    Rect_top_left,
    Rect_top_right,
}

namespace CombatSystem.GamePlay
{
    /// What a wave of the tutorial campaign can teach: shooting enemies, moving, or using an ability.
    public enum E_TutorialTarget
    {
        Character_Enemies,
        Controller,
        Ability,
    }
}
