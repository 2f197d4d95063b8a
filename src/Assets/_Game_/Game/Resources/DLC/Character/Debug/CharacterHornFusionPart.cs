/*
 * The horn variant of the part component: after the base renderer update, it sets the horn mesh
 * and the holder's local position and rotation.
 */
using UnityEngine;

public class CharacterHornFusionPart : CharacterFusionPart
{
    [SerializeField] private Transform graphicHolder;
    [SerializeField] private MeshFilter meshFilter;

    public override void SetFusionPartData(ICharacterFusionPartData data)
    {
        base.SetFusionPartData(data);
        // The data must implement ICharacterHornFusionPartData; otherwise hornData is null and the
        // next line throws.
        ICharacterHornFusionPartData hornData = data as ICharacterHornFusionPartData;
        meshFilter.mesh = hornData.HornMesh;
        graphicHolder.localPosition = hornData.PositionOffset;
       
        graphicHolder.localRotation = Quaternion.Euler(hornData.RotationOffset.x, hornData.RotationOffset.y, hornData.RotationOffset.z);
        
    }
}
