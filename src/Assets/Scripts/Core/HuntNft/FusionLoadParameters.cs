/*
 * Two matching four-slot shapes for a fused character: FusionLoadParameters holds the head-horn,
 * body, hand and leg parts as strings set by its constructor, and FusionLoadedData holds one
 * ICharacterFusionPartData for each of the same slots.
 */
using UnityEngine;

public class FusionLoadedData
{
    public ICharacterFusionPartData headHornPart;
    public ICharacterFusionPartData bodyPart;
    public ICharacterFusionPartData handPart;
    public ICharacterFusionPartData legPart;
}
public class FusionLoadParameters
{
    public string headHornPart;
    public string bodyPart;
    public string handPart;
    public string legPart;

    public FusionLoadParameters(string headHornPart,string bodyPart, string handPart,string legPart)
    {
        this.headHornPart = headHornPart;
        this.bodyPart = bodyPart;
        this.handPart = handPart;
        this.legPart = legPart;
    }
}
