/*
 * Light settings held as plain numbers: position and rotation split per axis, emission colour
 * split into RGBA channels, and light type, render mode and shadow type stored as ints.
 */
namespace CombatSystem.Core
{
    public interface ILightConfig
    {
        float PositionX { get; set; }

        float PositionY { get; set; }

        float PositionZ { get; set; }

        float RotationX { get; set; }

        float RotationY { get; set; }

        float RotationZ { get; set; }

        /// <summary>
        /// An int rather than an enum, so any conversion to a light type is done by whoever reads
        /// it.
        /// </summary>
        int LightType { get; set; }

        float InnerSpotAngle { get; set; }

        float OuterSpotAngle { get; set; }

        float Range { get; set; }

        /// <summary>
        /// These four channel floats together make one RGBA emission colour.
        /// </summary>
        float EmissionColorR { get; set; }

        float EmissionColorG { get; set; }

        float EmissionColorB { get; set; }

        float EmissionColorA { get; set; }

        float EmissionIntensity { get; set; }

        float EmissionIndirectMultiplier { get; set; }

        int RenderMode { get; set; }

        int ShadowType { get; set; }

        int RealtimeShadowResolution { get; set; }

        float RealtimeShadowStrength { get; set; }

        float RealTimeShadowNearPlane { get; set; }

        int CullingMask { get; set; }
    }
}
