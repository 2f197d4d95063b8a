/*
 * A second horn asset type, with its own Create menu entry, holding the same offsets and mesh
 * through the horn interface.
 */
using UnityEngine;

[CreateAssetMenu(fileName ="CharacterHornFusionPartData",menuName ="Fusion/Fusion Horn Part Data")]
public class CharacterHornFusionPartData : CharacterFusionPartData, ICharacterHornFusionPartData
{
    /// <summary>
    /// The values are serialized through backing fields.
    /// </summary>
    [field:SerializeField] public Vector3 PositionOffset { get; set; }
    [field:SerializeField] public Vector3 RotationOffset { get; set; }
    [field:SerializeField] public Mesh HornMesh { get; set; }
}
