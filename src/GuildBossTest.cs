/*
 * Button handler that starts a guild boss game. It selects dungeon config 1002, requests a new
 * game from the API, stores the returned game data and posts PlayGame for the guild boss scene.
 * Start hides the button, so something else must activate it before it can be clicked.
 */
using CombatSystem.Content;
using UnityEngine;
using UnityEngine.UI;

public class GuildBossTest : MonoBehaviour
{
    [SerializeField] Button btn;

    private void Start()
    {
        btn.gameObject.SetActive(false);
    }

    private void Awake()
    {
        // The listener is attached in Awake, which runs before Start hides the button.
        btn.onClick.AddListener(ClickedAsync);
    }

    private void OnDestroy()
    {
        btn.onClick.RemoveAllListeners();
    }

    private async void ClickedAsync()
    {
        var storage = ContentManager.Instance.Storage;
        APIManager.Data.GameViewModel.SelectedDungeon = storage.DungeonConfigs[1002];
        var dungeonID = storage.DungeonConfigs[1002].ID;

        try
        {
            this.ShowApiLoadingScreen();
            var dungeonGameModel = await APIManager.Data.GameViewModel.PostNewGame(dungeonID);
            APIManager.Data.GameViewModel.SelectedDungeonGameData = dungeonGameModel;

            this.HideApiLoadingScreen();

            // PlayGame is posted before FetchMyInfo is awaited.
            APIEventManager.Dispatcher.PostEvent(
                EventID.PlayGame, new PlayGameEventData(GameplayModes.GuildBoss, SceneNameType.Gameplay_GuildBoss));

            await APIManager.Data.VmMyInfo.FetchMyInfo();
        }
        catch (System.Exception e)
        {
            // Posts the same PlayGame event as the success path. If PostNewGame threw,
            // SelectedDungeonGameData keeps whatever value it held before.
            this.HideApiLoadingScreen();
            APIEventManager.Dispatcher.PostEvent(
                EventID.PlayGame, new PlayGameEventData(GameplayModes.GuildBoss, SceneNameType.Gameplay_GuildBoss));

            Debug.LogError("API New game error " + e.Message);
        }
    }
}
