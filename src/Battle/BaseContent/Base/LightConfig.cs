/*
 * Serializable Unity light settings. The values live in private serialized fields of Unity types,
 * and public properties expose them as plain floats and ints: vectors and colors are split into
 * components, and the enums and the layer mask are cast to int. Setting one component property
 * writes straight into the stored Vector3 or Color field and leaves the other components
 * unchanged. The float properties marked field: SerializeField serialize their compiler-generated
 * backing fields, so they persist alongside the private fields.
 */
using System;
using UnityEngine;
using CombatSystem.Core;

namespace CombatSystem.Content {
    [Serializable]
    public class LightConfig : ILightConfig{
        [SerializeField] private Vector3 position;

        [SerializeField] private Vector3 rotation;
        
        [SerializeField] private LightType lightType;
        [SerializeField] private Color emissionColor;
        [SerializeField] private LightRenderMode renderMode;
        [SerializeField] private LightShadows shadowType;
        [SerializeField] private UnityEngine.Rendering.LightShadowResolution realtimeShadowResolution;
        [SerializeField] private LayerMask cullingMask;

        public float PositionX
        {
            get => position.x;
            // This works because position is a field: a Vector3 struct held in a field can be
            // changed in place, but a struct returned from a property could not.
            set => position.x = value;
        }

        public float PositionY
        {
            get => position.y;
            set => position.y = value;
        }

        public float PositionZ
        {
            get => position.z;
            set => position.z = value;
        }

        public float RotationX
        {
            get => rotation.x;
            set => rotation.x = value;
        }

        public float RotationY
        {
            get => rotation.y;
            set => rotation.y = value;
        }

        public float RotationZ
        {
            get => rotation.z;
            set => rotation.z = value;
        }

        /// <summary>
        /// The setter names UnityEngine.LightType in full because inside this class the bare name
        /// LightType is this property. The cast does no range check, so callers must pass a defined
        /// enum value.
        /// </summary>
        public int LightType
        {
            get => (int)lightType;
            set => lightType = (UnityEngine.LightType)value;
        }

        [field: SerializeField] public float InnerSpotAngle { get; set; }
        [field: SerializeField] public float OuterSpotAngle { get; set; }
        [field: SerializeField] public float Range { get; set; }
        public float EmissionColorR
        {
            get => emissionColor.r;
            set => emissionColor.r = value;
        }

        public float EmissionColorG
        {
            get => emissionColor.g;
            set => emissionColor.g = value;
        }

        public float EmissionColorB
        {
            get => emissionColor.b;
            set => emissionColor.b = value;
        }

        public float EmissionColorA
        {
            get => emissionColor.a;
            set => emissionColor.a = value;
        }

        [field: SerializeField] public float EmissionIntensity { get; set; }
        [field: SerializeField] public float EmissionIndirectMultiplier { get; set; }

        public int RenderMode
        {
            get => (int)renderMode;
            set => renderMode = (UnityEngine.LightRenderMode)value;
        }

        /// <summary>
        /// LayerMask converts to and from its int bitmask, with one bit per layer: 1 selects only
        /// layer 0, 5 selects layers 0 and 2, and -1 selects every layer.
        /// </summary>
        public int CullingMask
        {
            get => (int)cullingMask;
            set => cullingMask = (UnityEngine.LayerMask)value;
        }

        
        public int ShadowType
        {
            get => (int)shadowType;
            set => shadowType = (LightShadows)value;
        }

        public int RealtimeShadowResolution
        {
            get => (int)realtimeShadowResolution;
            set => realtimeShadowResolution = (UnityEngine.Rendering.LightShadowResolution)value;
        }

        [field: SerializeField] public float RealtimeShadowStrength { get; set; }
        [field: SerializeField] public float RealTimeShadowNearPlane { get; set; }
        
    }
}
