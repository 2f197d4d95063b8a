/*
 * Carries the settings the in-game window is opened with: the local player's unit, whether the
 * experience bar and earned coins are shown, whether earlier info is cleared, and the game mode.
 */
using System;
using CombatSystem.Core;
using deVoid.UIFramework;

[Serializable]
public class InGameWindowProperties : WindowProperties
{
    public IAttackableUnit localCharacter;
    public bool showExpBar;
    public bool showCoinEarned;
    public bool clearInfo;
    public TypeModeGame typeMode;

    public InGameWindowProperties(IAttackableUnit localCharacter, bool showExpBar, bool showCoinEarned, bool clearInfo, TypeModeGame typeMode)
    {
        this.localCharacter = localCharacter;
        this.showExpBar = showExpBar;
        this.showCoinEarned = showCoinEarned;
        this.clearInfo = clearInfo;
        this.typeMode = typeMode;
    }
}
