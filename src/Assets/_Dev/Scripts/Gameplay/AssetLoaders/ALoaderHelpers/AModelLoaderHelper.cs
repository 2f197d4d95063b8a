/*
 * Abstract MonoBehaviour base that fulfils IModelLoaderHelper, leaving concrete subclasses to
 * implement blocking and awaitable model loading by path, plus unloading.
 */
using System.Threading.Tasks;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class AModelLoaderHelper : MonoBehaviour, IModelLoaderHelper
    {
        public abstract GameObject LoadModel(string path);
        public abstract Task<GameObject> LoadModelAsync(string path);
        public abstract void UnloadObject();
    }
}
