/*
 * Fetches and caches online-gift state, and sends roll and force-enable requests to APIGame. A new
 * GetOnlineGiftData call cancels the token of the previous one before starting with a fresh token
 * source, and stores the response in onlineGiftData. Roll and ForceEnableRoll keep no state and
 * hand back results or exceptions unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using Game.Context;
using UnityEngine;

[Serializable]
public class OnlineGiftViewModel : ViewModel
{
    /// <summary>
    /// Token source for the latest fetch; replaced on each call after the old one is cancelled.
    /// </summary>
    private CancellationTokenSource onlineGiftTokenSource;

    public async Task<OnlineGiftData> GetOnlineGiftData()
    {
        if (onlineGiftTokenSource != null)
        {
            onlineGiftTokenSource.Cancel();
        }

        try
        {
            onlineGiftTokenSource = new CancellationTokenSource();
            OnlineGiftData data = await APIGame.GetOnlineGiftData(onlineGiftTokenSource.Token);
            onlineGiftData = data;
            return onlineGiftData;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public OnlineGiftData onlineGiftData;

    public async Task<OnlineGiftRollResultData> Roll()
    {
        try
        {
            OnlineGiftRollResultData data = await APIGame.PostOnlineGiftRoll();


            return data;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<bool> ForceEnableRoll()
    {
        try
        {
            return await APIGame.PostEnableRoll();
        }
        catch (Exception e)
        {
            throw e;
        }
    }
}
