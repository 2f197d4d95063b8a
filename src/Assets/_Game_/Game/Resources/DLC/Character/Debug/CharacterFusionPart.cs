/*
 * Applies one part's fusion data to a single renderer. It swaps the mesh when the renderer is
 * skinned, then copies colours, textures and toon-shading floats into named material properties.
 */
using UnityEngine;

public class CharacterFusionPart : MonoBehaviour, ICharacterFusionPart
{
    [SerializeField] protected Renderer partRenderer;

    public virtual void SetFusionPartData(ICharacterFusionPartData data)
    {
        // The mesh is swapped only for a SkinnedMeshRenderer; any other renderer keeps its mesh
        // and gets material values only.
        if (partRenderer as SkinnedMeshRenderer)
        {
            (partRenderer as SkinnedMeshRenderer).sharedMesh = data.Part;
        }
  

        // Renderer.material returns a per-renderer instance, created on first access, so these
        // changes do not touch the shared material or other objects using it.
        Material changeMaterial = partRenderer.material;
        changeMaterial.SetColor("_Skincolor1", data.SkinColor1);
        changeMaterial.SetColor("_Skincolor2", data.SkinColor2);
        changeMaterial.SetColor("_Scute", data.Scute);
        changeMaterial.SetColor("_Eyeglobal", data.EyeWhiteColor);
        changeMaterial.SetColor("_Eye", data.EyeBlackColor);
        changeMaterial.SetColor("_Teeth", data.TeethColor);
        // Names must match the shader's property names exactly, because setting a property the
        // shader lacks has no visible effect.
        changeMaterial.SetTexture("MainTex", data.MainTexture);
        changeMaterial.SetTexture("Mask_R_Emission", data.EmissionTexture);
        changeMaterial.SetFloat("Toon_Ramp_Smoothness", data.ToonRampSmoothness);
        changeMaterial.SetColor("Toon_Ramp_Tint", data.ToonRampTint);
        changeMaterial.SetFloat("Toon_Ramp_Offset", data.ToonRampOffset);
        changeMaterial.SetFloat("_Toon_Ramp_Offset_Point", data.ToonRampOffsetPoint);
        changeMaterial.SetFloat("Rim_Power", data.RimPower);
        changeMaterial.SetFloat("Brightness_Rim", data.RimBrightness);
        changeMaterial.SetFloat("_Ambient", data.Ambient);
        changeMaterial.SetTexture("_Normalmap", data.NormalMap);
    }
}
