/*
 * Holds the config data and MonoBehaviour views that draw spell targeting indicators on the
 * ground. BaseIndicatorConfig carries the sizes: range radius, cone angle, area radius and
 * rectangle size. BaseSpellIndicator provides empty setters plus Show, Hide and Visualize, which
 * toggle the GameObject, so each subclass overrides only what its shape uses. Subclasses size
 * meshes and materials in SetIndicatorConfig, which must come first where Visualize reads the
 * stored state (range, arrows). On each stick input, Visualize turns the 2D stick vector into an
 * x/z direction, passes it through GameHelper.ModifyDirectByCurrentView, rotates or places a
 * transform, and finally calls base.Visualize to activate the object.
 */
using System.Collections.Generic;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{

    /// <summary>
    /// Plain settable holder: the constructor copies each argument into the property of the same
    /// name, and nothing is validated.
    /// </summary>
    public class BaseIndicatorConfig : ISpellIndicatorConfig
    {
        public string IndicatorConfigName { get; set; }
        public float RangeRadius { get; set; }
        public float ConeAngle { get; set; }
        public float LocationAoeRadius { get; set; }
        public Vector3 RectAoeSize { get; set; }

        public BaseIndicatorConfig(string indicatorConfigName, float rangeRadius, float coneAngle, float locationAoeRadius, Vector3 rectAoeSize)
        {
            IndicatorConfigName = indicatorConfigName;
            RangeRadius = rangeRadius;
            ConeAngle = coneAngle;
            LocationAoeRadius = locationAoeRadius;
            RectAoeSize = rectAoeSize;
        }
    }

    public class BuckSkill3IndicatorConfig : BaseIndicatorConfig
    {
        public int NumberOfKnives { get; set; }
        public float AngleBetweenKnife { get; set; }

        /// <summary>
        /// rectAoeSize arrives as a Vector2 and converts implicitly to the base's Vector3 with z
        /// set to 0. The first two arguments drive the knife fan layout.
        /// </summary>
        public BuckSkill3IndicatorConfig(int numberOfKnives, float angleBetweenKnife, string indicatorConfigName, float rangeRadius, float coneAngle, float locationAoeRadius, Vector2 rectAoeSize) : base(indicatorConfigName, rangeRadius, coneAngle, locationAoeRadius, rectAoeSize)
        {
            NumberOfKnives = numberOfKnives;
            AngleBetweenKnife = angleBetweenKnife;
        }
    }

    /// <summary>
    /// One arrow in a fan. Its rotation is local, so it acts as an offset from the parent transform
    /// that BuckSkill3Indicator turns toward the aim.
    /// </summary>
    public class ArrowIndicatorHolder : MonoBehaviour
    {
        public MeshRenderer meshRenderer;

        public void SetRotation(float yRotation)
        {
            transform.localRotation = Quaternion.Euler(0, yRotation, 0);
        }
    }

    /// <summary>
    /// All sizing setters here are no-ops, so callers can invoke any ISpellIndicator method on any
    /// shape. Subclasses call base.Visualize last, so the object becomes active only after its pose
    /// is set.
    /// </summary>
    public class BaseSpellIndicator : MonoBehaviour, ISpellIndicator
    {
        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        public virtual void SetAngleOfCone(float angleInDegree)
        {
        }

        public virtual void SetIndicatorConfig(ISpellIndicatorConfig indicatorConfig)
        {
        }

        public virtual void SetPosition(Vector3 position)
        {
        }

        public virtual void SetRadius(float radius)
        {
        }

        public virtual void SetRotation(float yRotation)
        {
        }

        public virtual void SetSizeRect(float width = -1, float height = -1)
        {
        }


        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Visualize(Vector3 actorPosition, Vector2 direction)
        {
            gameObject.SetActive(true);
        }
    }

    public class BuckSkill3Indicator : BaseSpellIndicator
    {
        [SerializeField] private Transform indicatorTransform;

        [SerializeField] private ArrowIndicatorHolder holderPrefab;

        /// <summary>
        /// Expects a BuckSkill3IndicatorConfig. Any other config type makes the as-cast null, and
        /// the next line throws.
        /// </summary>
        public override void SetIndicatorConfig(ISpellIndicatorConfig indicatorConfig)
        {
            var config = indicatorConfig as BuckSkill3IndicatorConfig;

            var numberOfKnives = config.NumberOfKnives;

            var angelBetweenKnife = config.AngleBetweenKnife;

            // The fan starts at minus half of the knife count times the spacing. For example, 3
            // knives 20 degrees apart give -30, and the arrows sit at -30, -10 and 10 degrees.
            float initAngleRotation = -numberOfKnives * angelBetweenKnife / 2f;

            for (int i = 0; i < numberOfKnives; i++)
            {
                // Arrow instances are created only when the list is shorter than the knife count
                // and are reused on later calls; the list never shrinks.
                if (arrows.Count <= i)
                {
                    arrows.Add(Instantiate(holderPrefab, indicatorTransform));
                }

                SetArrowSize(arrows[i].meshRenderer, 0.5f, indicatorConfig.RangeRadius);

                arrows[i].SetRotation(initAngleRotation + angelBetweenKnife * i);
            }
        }

        /// <summary>
        /// Arrows built so far, parented under indicatorTransform. SetIndicatorConfig fills the
        /// list, Visualize shows the arrows and Hide hides them.
        /// </summary>
        private List<ArrowIndicatorHolder> arrows = new List<ArrowIndicatorHolder>();

        private float visualizeAngle;

        private Vector3 currentSelectDirect;

        public override void Visualize(Vector3 actorPosition, Vector2 direction)
        {
            foreach (var arrow in arrows)
            {
                arrow.gameObject.SetActive(true);
            }

            currentSelectDirect.x = direction.x;
            currentSelectDirect.z = direction.y;

            // Stick Y becomes world z. The view-corrected direction becomes a yaw angle for
            // indicatorTransform, which carries the whole fan.
            visualizeAngle = GameHelper.Angle(GameHelper.ModifyDirectByCurrentView(currentSelectDirect));

            SetRotation(visualizeAngle);

            base.Visualize(actorPosition, direction);
        }

        public override void Hide()
        {
            // Deactivating the GameObject hides the fan. The arrows are also switched off one by
            // one, and the next Visualize turns them back on explicitly.
            base.Hide();
            foreach (var arrow in arrows)
            {
                arrow.gameObject.SetActive(false);
            }
        }


        public override void SetRotation(float yRotation)
        {
            indicatorTransform.rotation = Quaternion.Euler(0, yRotation, 0);
        }

        /// <summary>
        /// Stretches an arrow quad to the given height along local Y and retiles its texture to
        /// match. For height 5, the default texture scale is 2.5 and the offset is -1.5; a width of
        /// 0.5 shifts them to 3.0 and -2.0.
        /// </summary>
        private void SetArrowSize(MeshRenderer meshRenderer, float width, float height)
        {
            meshRenderer.transform.localScale = new Vector3(0.5f, height, 1);
            // Renderer.material returns a per-renderer material instance, so each arrow's tiling
            // changes leave the shared asset untouched.
            Material indicatorMat = meshRenderer.material;
            var defaultMainTextureScaleY = 2.5f * height / 5f;

            // The second term is zero at height 5. At height 10 the offset becomes -3 - 1 = -4.
            var defaultMainTextureOffsetY = -1.5f * height / 5f - (height -5f) * 0.2f;

            
            var mainTextureScaleY = defaultMainTextureScaleY - (width - 1f);
            var mainTextureOffsetY = defaultMainTextureOffsetY + (width - 1f);
            indicatorMat.mainTextureScale = new Vector2(1f, mainTextureScaleY);
            indicatorMat.mainTextureOffset = new Vector2(0f, mainTextureOffsetY);
        }
    }

    public class CircleLocationIndicator : BaseSpellIndicator
    {
        [SerializeField] protected MeshRenderer rangeMeshRenderer;

        [SerializeField] protected MeshRenderer locationMeshRenderer;

        [SerializeField] protected Transform locationTransform;

        /// <summary>
        /// Protected so that ConeLocationIndicator can rotate the same location marker that this
        /// class positions.
        /// </summary>
        protected Vector3 visualizeDirection;

        protected Vector3 visualizePosition;

        /// <summary>
        /// Cached from RangeRadius in SetIndicatorConfig and read by Visualize. It is 0 until a
        /// config is set, and the marker then stays on the indicator.
        /// </summary>
        protected float range;

        private Vector3 currentSelectDirect;

        public override void SetIndicatorConfig(ISpellIndicatorConfig indicatorConfig)
        {
            base.SetIndicatorConfig(indicatorConfig);
            range = indicatorConfig.RangeRadius;
            // Each radius is doubled to a diameter before scaling, so a RangeRadius of 4 gives a
            // uniform scale of 8.
            rangeMeshRenderer.transform.localScale = Vector3.one * indicatorConfig.RangeRadius * 2;
            locationMeshRenderer.transform.localScale = Vector3.one * indicatorConfig.LocationAoeRadius * 2;
        }

        public override void Visualize(Vector3 actorPosition, Vector2 direction)
        {
            currentSelectDirect.x = direction.x;
            currentSelectDirect.z = direction.y;

            visualizeDirection = GameHelper.ModifyDirectByCurrentView(currentSelectDirect);

            // The marker's offset is the view-corrected direction times the stick magnitude times
            // range. A centred stick keeps the marker on the indicator, and a longer stick pushes
            // it further out.
            visualizePosition = transform.position + visualizeDirection * direction.magnitude * range;

            // Height is forced to 0.01, whatever this transform's own height is.
            visualizePosition.y = 0.01f;

            locationTransform.position = visualizePosition;

            base.Visualize(actorPosition, direction);
        }
    }

    public class ConeLocationIndicator : CircleLocationIndicator
    {
        private float visualizeAngle;

        public override void SetIndicatorConfig(ISpellIndicatorConfig indicatorConfig)
        {
            base.SetIndicatorConfig(indicatorConfig);
            // Passes ConeAngle to the location material's _Angle property after the base class has
            // scaled both meshes.
            locationMeshRenderer.material.SetFloat("_Angle", indicatorConfig.ConeAngle);
        }

        public override void Visualize(Vector3 actorPosition, Vector2 direction)
        {
            // The rotation is set before base.Visualize moves locationTransform, so the cone both
            // faces along the stick direction and sits along it.
            visualizeAngle = GameHelper.Angle(GameHelper.ModifyDirectByCurrentView(new Vector3(direction.x, 0f, direction.y)));
            SetRotation(visualizeAngle);
            base.Visualize(actorPosition, direction);
        }

        public override void SetRotation(float yRotation)
        {
            locationTransform.rotation = Quaternion.Euler(0, yRotation, 0);
        }
    }

    public class ConeSpellIndicator : BaseSpellIndicator
    {
        [SerializeField] private Indicator coneIndicator;

        /// <summary>
        /// Multiplier from radius to local scale. Radius 3 with the default of 2 gives an x and z
        /// scale of 6, while Y keeps its current value.
        /// </summary>
        [SerializeField] private float minRangeSizeUnit = 2f;

        public override void SetAngleOfCone(float angleInDegree)
        {
            coneIndicator.SetAngle(angleInDegree);
        }

        public override void SetRotation(float yRotation)
        {
            coneIndicator.transform.rotation = Quaternion.Euler(0, yRotation, 0);
        }

        public override void SetRadius(float radius)
        {
            var indicatorScale = coneIndicator.transform.localScale;

            indicatorScale.x = radius * minRangeSizeUnit;
            indicatorScale.z = radius * minRangeSizeUnit;

            coneIndicator.transform.localScale = indicatorScale;
        }
    }

    public class PlaneConeIndicator : BaseSpellIndicator
    {
        [SerializeField] private MeshRenderer meshRenderer;

        [SerializeField] private Transform indicatorTransform;

        public override void SetAngleOfCone(float angleInDegree)
        {
            meshRenderer.material.SetFloat("_Angle", angleInDegree);
        }

        public override void SetRotation(float yRotation)
        {
            indicatorTransform.rotation = Quaternion.Euler(0, yRotation, 0);
        }

        public override void SetRadius(float radius)
        {
            // Scales the plane on all three axes by the diameter: radius 2.5 gives 5.
            meshRenderer.transform.localScale = Vector3.one * radius * 2;
        }
    }

    public class PlaneRangeIndicator : BaseSpellIndicator
    {
        [SerializeField] private MeshRenderer meshRenderer;

        [SerializeField] private Transform indicatorTransform;

        public override void SetRadius(float radius)
        {
            // Scales the plane by the diameter, as in PlaneConeIndicator. SetPosition moves
            // indicatorTransform, not the mesh itself.
            meshRenderer.transform.localScale = Vector3.one * radius * 2;
        }

        public override void SetPosition(Vector3 position)
        {
            indicatorTransform.position = position;
        }

        public override void SetRotation(float yRotation)
        {
            indicatorTransform.rotation = Quaternion.Euler(0, yRotation, 0);
        }
    }

    public class PlaneSpellShotIndicator : BaseSpellIndicator
    {
        [SerializeField] private MeshRenderer meshRenderer;

        [SerializeField] private Transform indicatorTransform;

        /// <summary>
        /// Called through a BaseSpellIndicator reference, omitted arguments take -1 from the base
        /// declaration, not the 1 here, because C# binds default values to the declared type. Width
        /// 1 and height 5 give scale (1, 5, 1), texture scale 2.5 and offset -1.5.
        /// </summary>
        public override void SetSizeRect(float width = 1, float height = 1)
        {
            meshRenderer.transform.localScale = new Vector3(width, height, 1);

            Material indicatorMat = meshRenderer.material;

            var defaultMainTextureScaleY = 2.5f * height / 5f;

            var defaultMainTextureOffsetY = -1.5f * height / 5f - (height -5f) * 0.2f;

            
            var mainTextureScaleY = defaultMainTextureScaleY - (width - 1f);
            var mainTextureOffsetY = defaultMainTextureOffsetY + (width - 1f);
            indicatorMat.mainTextureScale = new Vector2(1f, mainTextureScaleY);
            indicatorMat.mainTextureOffset = new Vector2(0f, mainTextureOffsetY);
        }

        public override void SetRotation(float yRotation)
        {
            indicatorTransform.rotation = Quaternion.Euler(0, yRotation, 0);
        }
    }

    public class RangeSpellIndicator : BaseSpellIndicator
    {
        [SerializeField] private UnityEngine.UI.Image imageRange;

        /// <summary>
        /// Converts radius to UI size: radius 3 with the default 200 gives a 600 by 600 sizeDelta.
        /// </summary>
        [SerializeField] private float minRangeSizeUnit = 200;

        [SerializeField] private float xRotation = 90f;

        public override void SetRadius(float radius)
        {
            var sizeDelta = imageRange.rectTransform.sizeDelta;

            sizeDelta.x = sizeDelta.y = radius * minRangeSizeUnit;

            imageRange.rectTransform.sizeDelta = sizeDelta;
        }

        public override void SetPosition(Vector3 position)
        {
            imageRange.transform.position = position;
        }

        public override void SetRotation(float yRotation)
        {
            // xRotation tilts the image about X before the yaw. At the default of 90, the flat UI
            // image lies in the ground plane.
            imageRange.transform.rotation = Quaternion.Euler(xRotation, yRotation, 0);
        }
    }

    public class SelfCircleAoeIndicator : BaseSpellIndicator
    {
        [SerializeField] private MeshRenderer meshRenderer;

        [SerializeField] private Transform indicatorTransform;

        public override void SetIndicatorConfig(ISpellIndicatorConfig indicatorConfig)
        {
            base.SetIndicatorConfig(indicatorConfig);
            // Only the area radius matters here: the circle is centred on the indicator and is
            // never rotated.
            meshRenderer.transform.localScale = Vector3.one * indicatorConfig.LocationAoeRadius * 2;
        }

        public override void Visualize(Vector3 actorPosition, Vector2 direction)
        {
            base.Visualize(actorPosition, direction);
        }
    }

    public class SelfDirectionConeIndicator : BaseSpellIndicator
    {
        [SerializeField] private MeshRenderer meshRenderer;

        [SerializeField] private Transform indicatorTransform;

        private float visualizeAngle;

        private Vector3 currentSelectDirect;

        public override void SetIndicatorConfig(ISpellIndicatorConfig indicatorConfig)
        {
            base.SetIndicatorConfig(indicatorConfig);
            // The cone's reach comes from LocationAoeRadius, not RangeRadius, and ConeAngle feeds
            // the material's _Angle property.
            meshRenderer.transform.localScale = Vector3.one * indicatorConfig.LocationAoeRadius * 2;
            meshRenderer.material.SetFloat("_Angle", indicatorConfig.ConeAngle);
        }

        public override void Visualize(Vector3 actorPosition, Vector2 direction)
        {
            currentSelectDirect.x = direction.x;
            currentSelectDirect.z = direction.y;

            visualizeAngle = GameHelper.Angle(GameHelper.ModifyDirectByCurrentView(currentSelectDirect));
            SetRotation(visualizeAngle);
            base.Visualize(actorPosition, direction);
        }

        public override void SetRotation(float yRotation)
        {
            indicatorTransform.rotation = Quaternion.Euler(0, yRotation, 0);
        }
    }

    public class SelfDirectionIndicator : BaseSpellIndicator
    {
        [SerializeField] private MeshRenderer meshRenderer;

        [SerializeField] private Transform indicatorTransform;

        private float visualizeAngle;

        private Vector3 currentSelectDirect;

        public override void SetIndicatorConfig(ISpellIndicatorConfig indicatorConfig)
        {
            // Builds the arrow the same way as BuckSkill3Indicator.SetArrowSize, with the width
            // fixed at 0.5. A RangeRadius of 10 gives a texture scale of 5.5 and an offset of
            // -4.5.
            var height = indicatorConfig.RangeRadius;
            var width = 0.5f;

            meshRenderer.transform.localScale = new Vector3(0.5f, height, 1);
            Material indicatorMat = meshRenderer.material;
            var defaultMainTextureScaleY = 2.5f * height / 5f;

            var defaultMainTextureOffsetY = -1.5f * height / 5f - (height -5f) * 0.2f;

            
            var mainTextureScaleY = defaultMainTextureScaleY - (width - 1f);
            var mainTextureOffsetY = defaultMainTextureOffsetY + (width - 1f);
            indicatorMat.mainTextureScale = new Vector2(1f, mainTextureScaleY);
            indicatorMat.mainTextureOffset = new Vector2(0f, mainTextureOffsetY);
        }

        public override void Visualize(Vector3 actorPosition, Vector2 direction)
        {
            currentSelectDirect.x = direction.x;
            currentSelectDirect.z = direction.y;

            visualizeAngle = GameHelper.Angle(GameHelper.ModifyDirectByCurrentView(currentSelectDirect));
            SetRotation(visualizeAngle);
            base.Visualize(actorPosition, direction);
        }


        public override void SetRotation(float yRotation)
        {
            indicatorTransform.rotation = Quaternion.Euler(0, yRotation, 0);
        }
    }

    public class SelfDirectRectIndicator : BaseSpellIndicator
    {
        [SerializeField] private MeshRenderer meshRenderer;

        [SerializeField] private Transform indicatorTransform;

        private float visualizeAngle;

        private Vector3 currentSelectDirect;

        public override void SetIndicatorConfig(ISpellIndicatorConfig indicatorConfig)
        {
            base.SetIndicatorConfig(indicatorConfig);
            // The x and z of RectAoeSize become the quad's X and Y scale; the two-argument Vector3
            // constructor sets the Z scale to 0.
            meshRenderer.transform.localScale = new Vector3(indicatorConfig.RectAoeSize.x, indicatorConfig.RectAoeSize.z);
        }

        public override void Visualize(Vector3 actorPosition, Vector2 direction)
        {
            currentSelectDirect.x = direction.x;
            currentSelectDirect.z = direction.y;

            // Uses the same direction path as SelfDirectionIndicator; only the mesh sizing
            // differs.
            visualizeAngle = GameHelper.Angle(GameHelper.ModifyDirectByCurrentView(currentSelectDirect));
            
            SetRotation(visualizeAngle);
            base.Visualize(actorPosition, direction);
        }

        public override void SetRotation(float yRotation)
        {
            indicatorTransform.rotation = Quaternion.Euler(0, yRotation, 0);
        }
    }
}
