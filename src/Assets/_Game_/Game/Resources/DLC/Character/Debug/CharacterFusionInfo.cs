/*
 * A runtime counterpart of the fusion data asset, built from two skin colours and four part
 * objects. As in the asset, each part getter stamps the current base colours onto its part before
 * returning it. Changing BaseSkinColor1 or BaseSkinColor2 after construction therefore changes
 * what the next read writes.
 */
using UnityEngine;

public class CharacterFusionInfo : ICharacterFusionData
{
    private ICharacterFusionPartData bodyPart;
    private ICharacterFusionPartData handPart;
    private ICharacterFusionPartData headHornPart;
    private ICharacterFusionPartData legPart;
    private ICharacterFusionPartData hornPart;

    public Color BaseSkinColor1 { get; set; }
    public Color BaseSkinColor2 { get; set; }

    /// <summary>
    /// The write goes to the caller's part object. If two infos share one part, they overwrite each
    /// other's colours, and the last read wins.
    /// </summary>
    public ICharacterFusionPartData BodyPart {
        get {
            bodyPart.SkinColor1 = BaseSkinColor1;
            bodyPart.SkinColor2 = BaseSkinColor2;
            return bodyPart;
        }
    }
    public ICharacterFusionPartData HandPart
    {
        get
        {
            handPart.SkinColor1 = BaseSkinColor1;
            handPart.SkinColor2 = BaseSkinColor2;
            return handPart;
        }
    }

    public ICharacterFusionPartData LegPart
    {
        get
        {
            legPart.SkinColor1 = BaseSkinColor1;
            legPart.SkinColor2 = BaseSkinColor2;
            return legPart;
        }
    }

    

    public ICharacterFusionPartData HeadHornPart
    {
        get
        {
            headHornPart.SkinColor1 = BaseSkinColor1;
            headHornPart.SkinColor2 = BaseSkinColor2;
            return headHornPart;
        }
    }


    

    /// <summary>
    /// Parts are kept as the given references. A null part makes its getter throw a
    /// NullReferenceException on first read.
    /// </summary>
    public CharacterFusionInfo(Color skinColor1,Color skinColor2, ICharacterFusionPartData bodyPart, ICharacterFusionPartData handPart, ICharacterFusionPartData headHornPart, ICharacterFusionPartData legPart)
    {
        this.BaseSkinColor1 = skinColor1;
        this.BaseSkinColor2 = skinColor2;
        this.bodyPart = bodyPart;
        this.handPart = handPart;
        this.headHornPart = headHornPart;
        this.legPart = legPart;
    }
}
