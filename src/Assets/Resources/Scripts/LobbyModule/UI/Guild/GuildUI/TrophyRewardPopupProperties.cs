using System;
using deVoid.UIFramework;

/// The trophies a donation earned, out of today's limit.
[Serializable]
public class TrophyRewardPopupProperties : WindowProperties
{
    public int trophy;
    public int limit;
    public Action OnClose;

    public TrophyRewardPopupProperties()
    {
        isPopup = true;
    }
}
