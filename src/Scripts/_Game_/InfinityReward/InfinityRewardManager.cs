/*
 * Subscribes to the level-cleared event when the component wakes and unsubscribes when it is
 * destroyed, passing each event to OnLevelCleared.
 */
using CombatSystem.Content;
using CombatSystem.GamePlay;
using UnityEngine;

public class InfinityRewardManager : MonoBehaviour
{
    [SerializeField] AAdventureSession adventureSession;
    [SerializeField] ADungeonPlayerSession dungeonPlayerSession;
    [SerializeField] ScriptableAdventurePlayHistory adventurePlayHistory;

    void Awake()
    {
        APIEventManager.Dispatcher.RegisterListener(EventID.GameLevelCleared, OnLevelCleared);
    }

    void OnDestroy()
    {
        // This removes the same method registered in Awake, so the dispatcher holds no callback to
        // this destroyed component.
        APIEventManager.Dispatcher.RemoveListener(EventID.GameLevelCleared, OnLevelCleared);
    }

    private void OnLevelCleared(object obj)
    {

    }
}
