using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Helper.Singleton;
using UnityEngine;

public enum AdType
{
    Rewarded
}

/// Payload of EventID.ShowAds: which ad to play, for which placement, and who hears how it ended.
public class ShowAdEventData
{
    public AdType adType;
    public string customData;
    public bool isRewarded;
    public Action<ShowAdEventData> onClosed;
    public Action<string> onError;

    public ShowAdEventData(AdType adType, string customData, Action<ShowAdEventData> reward = null, Action<string> error = null)
    {
        this.adType = adType;
        this.customData = customData;
        onClosed = reward;
        onError = error;
    }
}

/// Plays the ads asked for with EventID.ShowAds. An ad can be shown only once the ad network has loaded one
/// (OnAdLoaded); no ad network is reachable here, so none is loaded unless a test reports one.
public class GoogleAdService : Singleton<GoogleAdService>
{
    private readonly HashSet<AdType> loadedAds = new HashSet<AdType>();
    private bool isShowing;

    /// <summary>
    /// Created at startup so the ShowAds listener exists before any request is posted.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    private static void CreateOnLoad()
    {
        _ = Instance;
    }

    protected override void Awake()
    {
        base.Awake();
        // A duplicate instance stops here, so only one listener is ever registered.
        if (Instance != this) return;
        DontDestroyOnLoad(gameObject);
        APIEventManager.Dispatcher.RegisterListener(EventID.ShowAds, OnShowAds);
    }

    private void OnDestroy()
    {
        APIEventManager.Dispatcher.RemoveListener(EventID.ShowAds, OnShowAds);
    }

    public void OnAdLoaded(AdType adType)
    {
        loadedAds.Add(adType);
    }

    /// <summary>
    /// Only one ad plays at a time, and placement does not affect the answer.
    /// </summary>
    public bool CanShowAd(AdType adType, string placement)
    {
        return !isShowing && loadedAds.Contains(adType);
    }

    private void OnShowAds(object obj)
    {
        var data = (ShowAdEventData)obj;
        if (!CanShowAd(data.adType, data.customData))
        {
            data.onError?.Invoke($"No {data.adType} ad is ready for {data.customData}");
            return;
        }

        // The loaded ad is consumed before playing, so each OnAdLoaded allows exactly one show.
        loadedAds.Remove(data.adType);
        isShowing = true;
        APIEventManager.Dispatcher.PostEvent(EventID.BeginWatchingAds, data);
        PlayAd(data).Forget();
    }

    private async UniTaskVoid PlayAd(ShowAdEventData data)
    {
        // The yield makes EndWatchingAds arrive a frame after BeginWatchingAds, never inside the
        // same PostEvent call.
        await UniTask.Yield();
        isShowing = false;
        // Only Rewarded ads report isRewarded as true.
        data.isRewarded = data.adType == AdType.Rewarded;
        APIEventManager.Dispatcher.PostEvent(EventID.EndWatchingAds, data);
        data.onClosed?.Invoke(data);
    }
}
