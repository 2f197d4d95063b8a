/*
 * Writes the centre of the built map's level area into outputValue: half the width on x, half the
 * height on z, and y 0. For example, a 40 by 30 map gives (20, 0, 15).
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    /// <summary>
    /// Find the center position of the map
    /// </summary>
    public class FindCenterOfMap : BaseBotAction
    {
        public SharedVector3 outputValue;

        public override TaskStatus OnUpdate()
        {
            float w    = GameController.Instance.GameMapHandler.BuiltMapData.LevelSceneData.Width;
            float h    = GameController.Instance.GameMapHandler.BuiltMapData.LevelSceneData.Height;
            outputValue.Value = new Vector3(w / 2f, 0, h / 2f);
            return TaskStatus.Success;
        }
    }
}
