/*
 * Holds five fusion part slots assigned in the inspector and exposes them through the part
 * interface. Applying fusion data hands each slot its part data, and each slot pushes mesh and
 * material values to its own renderer.
 */
using UnityEngine;

public class CharacterFusionController : MonoBehaviour, IFusionController
{
    [SerializeField] private CharacterFusionPart headPart;
    [SerializeField] private CharacterFusionPart bodyPart;
    [SerializeField] private CharacterFusionPart handPart;
    [SerializeField] private CharacterFusionPart legPart;
    [SerializeField] private CharacterFusionPart hornPart;

    public ICharacterFusionPart HeadPart => headPart;
    public ICharacterFusionPart BodyPart => bodyPart;
    public ICharacterFusionPart HandPart => handPart;
    public ICharacterFusionPart LegPart => legPart;
    public ICharacterFusionPart HornPart => hornPart;
    
    public void ApplyFusionData(ICharacterFusionData data)
    {
        // The head and horn slots both receive HeadHornPart, so they get the same mesh and
        // material values from the base part logic.
        HeadPart.SetFusionPartData(data.HeadHornPart);
        BodyPart.SetFusionPartData(data.BodyPart);
        HandPart.SetFusionPartData(data.HandPart);
        LegPart.SetFusionPartData(data.LegPart);
        HornPart.SetFusionPartData(data.HeadHornPart);
    }
}
