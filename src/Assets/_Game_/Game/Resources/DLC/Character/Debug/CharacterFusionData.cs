/*
 * An editor-created asset that holds two base skin colours and serialized part assets for body,
 * hand, leg and a combined head-horn part. Each part getter writes the base colours into that part
 * asset before returning it. As a result, every consumer sees the fusion-level colours, and the
 * part asset's own colours are overwritten on each read.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CharacterFusionData", menuName = "Fusion/Character Fusion Data")]
public class CharacterFusionData : ScriptableObject, ICharacterFusionData
{
    [field:SerializeField] public Color BaseSkinColor1 { get; set; }
    [field: SerializeField] public Color BaseSkinColor2 { get; set; }


    [SerializeField] CharacterFusionPartData bodyPart;
    public ICharacterFusionPartData BodyPart {
        get { 
            // The part is a shared asset, so this write also changes what any other holder of the
            // same part asset sees.
            bodyPart.SkinColor1 = BaseSkinColor1;
            bodyPart.SkinColor2 = BaseSkinColor2;
            return bodyPart;
        }
    }
   [SerializeField] CharacterFusionPartData handPart;
    public ICharacterFusionPartData HandPart
    {
        get
        {
            handPart.SkinColor1 = BaseSkinColor1;
            handPart.SkinColor2 = BaseSkinColor2;
            return handPart;
        }
    }

    [SerializeField] CharacterFusionPartData legPart;
    public ICharacterFusionPartData LegPart
    {
        get
        {
            legPart.SkinColor1 = BaseSkinColor1;
            legPart.SkinColor2 = BaseSkinColor2;
            return legPart;
        }
    }

    [SerializeField] CharacterFusionPartData headHornPart;

    public ICharacterFusionPartData HeadHornPart
    {
        get
        {
            headHornPart.SkinColor1 = BaseSkinColor1;
            headHornPart.SkinColor2 = BaseSkinColor2;
            return headHornPart;
        }
    }

    [SerializeField] CharacterFusionPartData hornPart;

}
