/*
 * An editor-creatable asset stores a horn mesh with position and rotation offsets for the horn
 * fusion part interface.
 */
using UnityEngine;

    [CreateAssetMenu(fileName ="CharacterHeadHornPartData",menuName ="Fusion/Fusion Head Horn Part Data")]
public class CharacterHeadHornPartData : CharacterFusionPartData, ICharacterHornFusionPartData
{

    /// <summary>
    /// The field target serializes each auto-property's backing field, so Unity saves these values.
    /// </summary>
    [field:SerializeField] public Mesh HornMesh { get; set; }
    [field:SerializeField] public Vector3 PositionOffset { get; set; }
    [field:SerializeField] public Vector3 RotationOffset { get; set; }
}
