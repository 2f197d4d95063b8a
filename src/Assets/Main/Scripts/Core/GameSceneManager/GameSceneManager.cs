/*
 * Keeps one scene loader alive across scene changes. It runs Unity's asynchronous scene loads and
 * posts start, progress and finish events through APIEventManager, so listeners can follow each
 * load. The shared loading field is what orders requests that overlap. Progress reaches listeners
 * as a 0–100 Percent written onto the same parameters object that every event carries.
 */
using System;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using Helper.Singleton;
using UnityEngine;
using UnityEngine.SceneManagement;

/// Loads the game's scenes (behind the loading screen when asked) and announces start, progress and end of each load.
public class GameSceneManager : Singleton<GameSceneManager>, IGameSceneManager
{
    private ISceneLoadParameters loading;

    public SceneNameType CurrentActiveScene { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        // When another object already holds Instance, this one skips the setup below.
        if (Instance != this) return;
        DontDestroyOnLoad(gameObject);
        // The starting scene is recorded only when its name matches a SceneNameType member;
        // otherwise CurrentActiveScene keeps its default.
        if (Enum.TryParse(SceneManager.GetActiveScene().name, out SceneNameType scene)) CurrentActiveScene = scene;
    }

    public void LoadScene(ISceneLoadParameters parameters)
    {
        // Callers get no task to await and learn that the load is complete only through the
        // SceneFinishLoading event.
        LoadSceneAsync(parameters).Forget();
    }

    // A load that cannot be interrupted finishes before the next one starts; one that can is cut short by it.
    private async UniTaskVoid LoadSceneAsync(ISceneLoadParameters parameters)
    {
        while (loading != null && !loading.CanBeInterrupted) await UniTask.Yield();
        // Taking the slot here lets a later request see this one, and lets an earlier load notice
        // at its end that the slot has changed.
        loading = parameters;
        OnSceneStartLoad(parameters);
        var operation = SceneManager.LoadSceneAsync(parameters.SceneType.ToString());
        // When Unity cannot start the load it returns null; the slot is freed so waiting requests
        // can proceed, and no finish event is posted.
        if (operation == null)
        {
            loading = null;
            return;
        }
        while (!operation.isDone)
        {
            OnSceneLoading(operation.progress, parameters);
            await UniTask.Yield();
        }
        // A newer request replaced this one while it loaded, so the newer request sets
        // CurrentActiveScene, frees the slot and posts the finish.
        if (loading != parameters) return;
        CurrentActiveScene = parameters.SceneType;
        loading = null;
        // The loop may last report a value below 1, so a final 100 is posted before the finish
        // event.
        OnSceneLoading(1f, parameters);
        OnSceneLoadFinished(parameters);
    }

    public void OnSceneStartLoad(ISceneLoadParameters parameters)
    {
        APIEventManager.Dispatcher.PostEvent(EventID.SceneStartLoading, parameters);
    }

    public void OnSceneLoading(float percent, ISceneLoadParameters parameters)
    {
        // Unity's 0..1 progress becomes a percentage; for example, 0.9 gives 90.
        parameters.Percent = percent * 100f;
        APIEventManager.Dispatcher.PostEvent(EventID.SceneBeingLoading, parameters);
    }

    public void OnSceneLoadFinished(ISceneLoadParameters parameters)
    {
        APIEventManager.Dispatcher.PostEvent(EventID.SceneFinishLoading, parameters);
    }
}
