/*
 * Holds the current user's profile and keeps it in step with the server. FetchMyInfo cancels any
 * fetch in flight and any pending energy wait, loads the profile, stores it through SetField and
 * starts RefreshEnergy. It then reinitialises the inventory and fills in a missing referral code
 * and Airbridge ID or channel. RefreshEnergy waits for the next energy tick and calls FetchMyInfo
 * again, so while energy stays below 100 the two repeat as a loop. The Update methods post a
 * change and replace MyInfo with the response, carrying the old email across.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Game.Core;
using Game.Runtime;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class MyInfoViewModel : ViewModel
{
    /// <summary>
    /// RefreshEnergy adds this to last_update_energy to get the time of the next refetch.
    /// </summary>
    private const int GAME_STATUS_UPDATE_INTERVAL = 5 * 60 + 5; //5 phút 5s

    [SerializeField] private DataMyInfo _myInfo;

    public DataMyInfo MyInfo
    {
        get => _myInfo;
        set => SetField(ref _myInfo, value);
    }

    private CancellationTokenSource fetchInfoTokenSource;
    /// <summary>
    /// Set only when RefreshEnergy has a positive wait; FetchMyInfo cancels it so the pending wait
    /// does not trigger its own fetch.
    /// </summary>
    private CancellationTokenSource refreshEnergyTokenSource;

    public async UniTask<DataMyInfo> FetchMyInfo()
    {
        if (fetchInfoTokenSource != null)
        {
            // A TaskCanceledException from the older fetch lands in its catch and is returned
            // without logging.
            fetchInfoTokenSource.Cancel();
        }

        if (refreshEnergyTokenSource != null)
        {
            refreshEnergyTokenSource.Cancel();
        }

        try
        {
            fetchInfoTokenSource = new CancellationTokenSource();
            var info = await APIGame.GetMyInfo(fetchInfoTokenSource.Token);

            MyInfo = info;
            // Async void and not awaited: the wait and refetch run on their own while this method
            // continues.
            RefreshEnergy(MyInfo);

            UserInventoryManager.Instance.UserInventory.Init();

            // A missing ref_code is requested from SdkGuildHelper and posted; failures are logged
            // and the fetch still returns.
            if (string.IsNullOrEmpty(info.ref_code))
            {
                try
                {
                    var referralCode = await SdkGuildHelper.GetReferralCode();
                    await APIGame.InitMyReferralCode(referralCode.referralCode);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
            }
            
            //Check if user dont config airbridge id and airbridge channel
            if (string.IsNullOrEmpty(info.extra_data.air_bridge_id))
            {
                // Errors in this step and the channel step are swallowed so the profile is still
                // returned.
                try
                {
                    var airID = AirBridgeInstance.Instance.AirBridgeUUID;
                    Debug.LogError("ID AIR: " + airID);
                    await APIGame.PostUpdateAirbridgeId(airBridgeId:airID);
                }
                catch (Exception)
                {
                }
            }

            //Send user airbridge channel
            if (string.IsNullOrEmpty(info.extra_data.air_bridge_channel))
            {
                try
                {
                    var airbridgeChannelStorage = Factory<StorageType, IStorage>.Get<StorageAirBridge>().Get();

                    //Has config airbridge channel then send to server db store config
                    if (airbridgeChannelStorage.Channel != null && airbridgeChannelStorage.Channel != "")
                    {
                        Debug.LogError("Channel AIR: " + airbridgeChannelStorage.Channel);
                        await APIGame.PostUpdateAirbridgeChannel(airbridgeChannel: airbridgeChannelStorage.Channel);
                    }
                }
                catch (Exception)
                {
                }
            }

            return MyInfo;
        }
        catch (Exception e)
        {
            // Cancellation by a newer fetch is not logged; on any failure the previously stored
            // MyInfo is returned, which is null before the first success.
            if (!(e is TaskCanceledException))
                Debug.LogException(e);
            return MyInfo;
        }
    }

    private async void RefreshEnergy(DataMyInfo info)
    {
        // At 100 or more no wait is scheduled, which ends the refresh loop.
        if (info.energy >= 100) return;

        var lastUpdateEnergy = DateTimeOffset.FromUnixTimeSeconds(info.last_update_energy);
        var nextUpdate = lastUpdateEnergy.AddSeconds(GAME_STATUS_UPDATE_INTERVAL);
        var now = DateTimeOffset.UtcNow;

        // Milliseconds until the next tick, clamped at 0; for example last update 1000 s and now
        // 1200 s give 1305 s, so 105000 ms, while now at 1400 s gives 0 and only the 500 ms pause
        // remains.
        var duration =
            Math.Max(nextUpdate.ToUnixTimeMilliseconds() - now.ToUnixTimeMilliseconds(), 0);

        try
        {
            if (duration > 0)
            {
                refreshEnergyTokenSource = new CancellationTokenSource();
                await Task.Delay((int)duration, refreshEnergyTokenSource.Token);
            }

            // This pause takes no token, so cancelling refreshEnergyTokenSource cannot stop it.
            await Task.Delay(500);

            // Starts the cycle again with the new energy values.
            await FetchMyInfo();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Async void, so callers cannot await it, and any failure is swallowed.
    /// </summary>
    public async void OpenGame()
    {
        try
        {
            await APIGame.PostOpenGame();
        }
        catch
        {
        }
    }

    public async Task UpdateAge(int age)
    {
        try
        {
            GameSettingModel gameSettingModel = new GameSettingModel();
            // Without stored game_data a new setting is built with this age and an empty tutorial
            // step; otherwise the stored JSON is deserialized so its other fields are kept.
            if (string.IsNullOrEmpty(MyInfo.game_data))
            {
                gameSettingModel = new GameSettingModel
                {
                    userAge = age,
                    stepTutorial = ""
                };
            }
            else
            {
                gameSettingModel = JsonConvert.DeserializeObject<GameSettingModel>(MyInfo.game_data);
                gameSettingModel.userAge = age;
            }

            DataMyInfo dataMyInfo = await APIGame.PostUpdateGameData(gameSettingModel);
            string oldEmail = MyInfo.email;
            // The response replaces MyInfo, but its email is first overwritten with the one held
            // locally.
            dataMyInfo.email = oldEmail;
            MyInfo = dataMyInfo;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public async Task UpdateStepTutorial(string tutorialStep)
    {
        try
        {
            GameSettingModel gameSettingModel = new GameSettingModel();
            // Same merge as UpdateAge, with userAge 0 when there is no stored game_data.
            if (string.IsNullOrEmpty(MyInfo.game_data))
            {
                gameSettingModel = new GameSettingModel
                {
                    userAge = 0,
                    stepTutorial = tutorialStep
                };
            }
            else
            {
                gameSettingModel = JsonConvert.DeserializeObject<GameSettingModel>(MyInfo.game_data);
                gameSettingModel.stepTutorial = tutorialStep;
            }

            DataMyInfo dataMyInfo = await APIGame.PostUpdateGameData(gameSettingModel);
            string oldEmail = MyInfo.email;
            dataMyInfo.email = oldEmail;
            MyInfo = dataMyInfo;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public async Task UpdateAvatar(int heroId)
    {
        try
        {
            // The hero ID is sent as a string.
            DataMyInfo dataMyInfo = await APIGame.PostUpdateAvatar(heroId.ToString());
            string oldEmail = MyInfo.email;
            dataMyInfo.email = oldEmail;
            MyInfo = dataMyInfo;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public async Task UpdateNickName(string nickName)
    {
        try
        {
            DataMyInfo dataMyInfo = await APIGame.PostUpdateNickName(nickName);
            string oldEmail = MyInfo.email;
            dataMyInfo.email = oldEmail;
            MyInfo = dataMyInfo;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Refetches through the shared APIManager instance and returns true only when the guild
    /// profile exists and is marked banned; a null guild profile counts as not kicked.
    /// </summary>
    public async Task<bool> CheckIfGotGuildKicked()
    {
        try
        {
            var response = await APIManager.Data.VmMyInfo.FetchMyInfo();
            if (response.user_guild_profile != null && response.user_guild_profile.is_banned)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        catch (Exception e)
        {
            throw e;
        }
    }
}
