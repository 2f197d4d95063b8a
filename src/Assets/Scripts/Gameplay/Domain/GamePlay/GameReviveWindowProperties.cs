using System;
using System.Collections.Generic;
using deVoid.UIFramework;
using LevelEditor.Core;

/// What the revive window offers: a countdown, reviving with items or an ad, or giving up.
[Serializable]
public class GameReviveWindowProperties : WindowProperties
{
    public float waitTime;
    public Action onCancelRevive;
    public Action<Dictionary<int, uint>> onUseItemRevive;
    public Action onWatchAdRevive;
    public DungeonReviveItemConfig[] reviveItemConfigs;
}
