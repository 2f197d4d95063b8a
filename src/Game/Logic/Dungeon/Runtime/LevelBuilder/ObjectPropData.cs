/*
 * Describes a placed level prop, with its type, group, transform and scene object, and lists the
 * prop types a level can contain.
 */
using UnityEngine;

namespace LevelEditor.Core
{
    public interface IObjectPropData
    {
        ObjectPropType PropType { get; }
        int GroupID { get; }
        Vector3 Position { get; }
        Quaternion Rotation { get; }
        Vector3 Scale { get; }
        GameObject GameObject { get; }
    }

    public enum ObjectPropType
    {
        /// <summary>
        /// Undefined is the first member, so it is the value an unset ObjectPropType holds.
        /// </summary>
        Undefined,
        Wall, 
        Hole, 
        Spike, 
        Sand,
        Entrance, 
        Exit,
        Monster,
        InvincibleWall,
        Decor,
        RoadOption1,
        RoadOption2,
        WattleConnection,
        WaterPool
    }
}
