/*
 * Holds the layer settings for characters, collision detection and wall-ignoring as an
 * editor-created asset. The two properties expose the collision-detector layer both as a bitmask
 * and as an index.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ScriptableObjectLayerConfig.asset", menuName = "Collections/Configs/ObjectLayerConfig", order = 123)]
public class ScriptableObjectLayerConfig : SingletonScriptableObject<ScriptableObjectLayerConfig>
{
    public SingleUnityLayer defaultCharacterLayer;
    public SingleUnityLayer collisionDetectorLayer;
    public SingleUnityLayer ignoreSoftWallLayer;
    public SingleUnityLayer ignoreWallsLayer;

    public int CollisionDetectorLayerMask     { get { return collisionDetectorLayer.Mask; } }
    public int CollisionDetectorLayer { get { return collisionDetectorLayer.LayerIndex; } }
}
