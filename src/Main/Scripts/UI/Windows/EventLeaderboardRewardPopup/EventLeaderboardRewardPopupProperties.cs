using System;
using deVoid.UIFramework;

/// An event's ranking-reward popup: the controller that fills and claims it, its texts, and what to do once claimed.
[Serializable]
public class EventLeaderboardRewardPopupProperties : WindowProperties
{
    public IEventLeaderboardRewardPopupController controller;
    public IEventLeaderboardRewardPopupPropertyData properties;
    public Action onRewardClaimed;
}
