/*
 * Base component for map helpers that return a level's scene data for a map configuration, either
 * directly or as a task.
 */
using System.Threading.Tasks;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
	public abstract class AGameMapHelper : MonoBehaviour, IGameMapHelper
	{
		public abstract LevelEditor.LevelSceneData GetLeveLScenePrefab(LevelEditor.Core.ILevelMapConfig mapConfig);
		public abstract Task<LevelEditor.LevelSceneData> GetLeveLScenePrefabAsync(LevelEditor.Core.ILevelMapConfig mapConfig);
	}
}
