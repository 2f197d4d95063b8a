/*
 * Contract for loading scenes: LoadScene starts a load, and three callbacks take the load
 * parameters at start, during progress and at finish.
 */
namespace CombatSystem.Core
{
    public interface IGameSceneManager
    {
        SceneNameType CurrentActiveScene { get; }
        void LoadScene(ISceneLoadParameters parameters);
        void OnSceneStartLoad(ISceneLoadParameters parameters);
        void OnSceneLoading(float percent, ISceneLoadParameters parameters);
        void OnSceneLoadFinished(ISceneLoadParameters parameters);
    }
}
