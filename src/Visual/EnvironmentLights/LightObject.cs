/*
 * Pooled wrapper around one Unity Light whose settings come entirely from an ILightConfig. The
 * pool calls Init to reactivate it, and ApplyLightData then sets the transform and each light
 * property. Release either deactivates it for reuse or destroys it.
 */
using UnityEngine;
using UnityEngine.Rendering;
using CombatSystem.Core;
using UnityEngine.Rendering.RenderGraphModule;
using LevelEditor.Core;
namespace CombatSystem.GamePlay
{
public class LightObject : MonoBehaviour, IPoolableObject
{
    [SerializeField]
    private Light light;
    public IObjectPooler Pool { get; set; }
    public bool Released { get; private set; }
    /// <summary>
    /// Release clears this flag, but nothing in this class sets it.
    /// </summary>
    public bool Allocated { get; set; }

    public void Init(Vector3 position, Quaternion rotation, object additionalData)
    {
        // Position, rotation and additionalData are ignored; ApplyLightData must follow to place
        // the light.
        gameObject.SetActive(true);
        Released = false;
    }
    public void ApplyLightData(ILightConfig lightConfig)
    {
        transform.position = new Vector3(lightConfig.PositionX, lightConfig.PositionY, lightConfig.PositionZ);
        // Rotation values are Euler angles in degrees, applied in Unity's Z, X, Y order.
        transform.rotation = Quaternion.Euler(lightConfig.RotationX, lightConfig.RotationY, lightConfig.RotationZ);
        ///assignment
        light.type = (LightType)lightConfig.LightType;
        // Config integers are cast directly to Unity enums. Out-of-range values produce undefined
        // enum members rather than an error.
        light.renderMode = (LightRenderMode)lightConfig.RenderMode;
        light.shadows = (LightShadows)lightConfig.ShadowType;
        // Bitmask of layers this light affects.
        light.cullingMask = lightConfig.CullingMask;
        // Outer and inner cone angles only matter for spot lights.
        light.spotAngle = lightConfig.OuterSpotAngle;
        light.innerSpotAngle = lightConfig.InnerSpotAngle;
        light.range = lightConfig.Range;
        //light source config
        light.color = new Color(lightConfig.EmissionColorR, lightConfig.EmissionColorG, lightConfig.EmissionColorB, lightConfig.EmissionColorA);
        light.intensity = lightConfig.EmissionIntensity;
        light.bounceIntensity = lightConfig.EmissionIndirectMultiplier;
        /// using shadowmap
        light.shadows = (LightShadows)lightConfig.ShadowType;
        // Integer cast to LightShadowResolution, like the enum casts above.
        light.shadowResolution = (UnityEngine.Rendering.LightShadowResolution)lightConfig.RealtimeShadowResolution;
        light.shadowStrength = lightConfig.RealtimeShadowStrength;
        light.shadowNearPlane = lightConfig.RealTimeShadowNearPlane;
    }
    public void Release(bool shouldDestroy)
    {
        if (shouldDestroy)
        {
            // Destroying returns early, so Released and Allocated are left as they were.
            Destroy(gameObject);
            return;
        }
        // Deactivated rather than destroyed, so the pool can hand it out again after Init.
        gameObject.SetActive(false);
        Released = true;
        Allocated = false;
    }

    public void RemoveFromPool()
    {
        Destroy(gameObject);
    }
}
}
