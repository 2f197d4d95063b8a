using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using Game.Core;
using UnityEngine;

/// Loads the player's local saves (choices, settings, campaign history, stored ids) before the login window opens.
public class UserDataLoadManager : MonoBehaviour
{
    [SerializeField] private ScriptableGameSettings gameSettings;
    [SerializeField] private ScriptableCampaignPlayHistory campaignPlayHistory;

    public async UniTask LoadSavedData()
    {
        UserInventoryManager.Instance.UserData.LoadData();
        if (gameSettings != null) gameSettings.LoadData();
        if (campaignPlayHistory != null) campaignPlayHistory.LoadData();
        Factory<StorageType, IStorage>.Get<StorageUserInfo>()?.Load();
        Factory<StorageType, IStorage>.Get<StorageAirBridge>()?.Load();
        await UniTask.Yield();
    }
}
