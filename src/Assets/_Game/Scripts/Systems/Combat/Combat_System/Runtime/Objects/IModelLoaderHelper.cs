/*
 * Loads a model GameObject by path, directly or as a Task, and unloads objects.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IModelLoaderHelper
    {
        Task<GameObject> LoadModelAsync(string path);

        GameObject LoadModel(string path);

        void UnloadObject();
    }
}
