/*
 * An editor-created asset describing one character part: a mesh plus the colour, texture and
 * toon-shading values that the part component writes into its material. The backing fields are
 * serialized, so inspector values load with the asset. The public setters let fusion data
 * overwrite the skin colours when a part is read.
 */
using UnityEngine;

[CreateAssetMenu(fileName ="CharacterFusionPartData",menuName ="Fusion/Fusion Part")]
public class CharacterFusionPartData : ScriptableObject, ICharacterFusionPartData
{
    /// <summary>
    /// Applied only when the target renderer is a SkinnedMeshRenderer.
    /// </summary>
    [field:SerializeField] public Mesh Part { get; set; }
    [field:SerializeField] public Color SkinColor1 { get; set; }
    [field: SerializeField] public Color SkinColor2 { get; set; }
    [field: SerializeField] public Color Scute { get; set; }
    [field: SerializeField] public Color EyeWhiteColor { get; set; }
    [field: SerializeField] public Color TeethColor { get; set; }
    [field: SerializeField] public Color EyeBlackColor { get; set; }
    [field: SerializeField] public Texture MainTexture { get; set; }
    [field: SerializeField] public Texture EmissionTexture { get; set; }
    [field: SerializeField] public float ToonRampSmoothness { get; set; }
    [field: SerializeField] public Color ToonRampTint { get; set; }
    [field: SerializeField] public float ToonRampOffset { get; set; }
    [field: SerializeField] public float ToonRampOffsetPoint { get; set; }
    [field: SerializeField] public float RimPower { get; set; }
    [field: SerializeField] public float RimBrightness { get; set; }
    [field: SerializeField] public float Ambient { get; set; }
    [field: SerializeField] public Texture NormalMap { get; set; }
}
