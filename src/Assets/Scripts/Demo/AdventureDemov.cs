/*
 * Wires a play button so that a click takes the dungeon config stored under key 2001 in content
 * storage, sets it as the selected dungeon, and posts a play-game event for racing mode in the
 * survival gameplay scene.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using LevelEditor.Content.Scriptable;
using UnityEngine;
using UnityEngine.UI;

public class AdventureDemov : MonoBehaviour
{
    [SerializeField] Button btnPlayGame;
    [SerializeField] ScriptableDungeonConfig dungeonConfig;

    private void Awake()
    {
        btnPlayGame.onClick.AddListener(() =>
        {
            IContentDataStorage storage = ContentManager.Instance.Storage;
            APIManager.Data.GameViewModel.SelectedDungeon = storage.DungeonConfigs[2001];
            APIEventManager.Dispatcher.PostEvent(EventID.PlayGame, new PlayGameEventData(GameplayModes.RacingEvent, SceneNameType.Gameplay_Survival));
        });
    }

    void OnDestroy()
    {
        btnPlayGame.onClick.RemoveAllListeners();
    }

    // Start is called before the first frame update
    void Start()
    {
        // The listener is added in Awake, so it is already registered when this object hides
        // itself on its first frame.
        gameObject.SetActive(false);
    }
}
