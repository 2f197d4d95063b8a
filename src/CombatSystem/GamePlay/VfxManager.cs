using CombatSystem.Core;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using CombatSystem.GamePlay.AI;
using LevelEditor.Data;
using System.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    /// <summary>
    /// Scene-wide single instance that creates vfx from content data and attaches them to objects.
    /// </summary>
    public class VfxManager : MonoBehaviour, IVfxManager
    {
        public static VfxManager Instance { get; private set; }

        private ContentManager contentManager;
        private GameSpawnManager gameSpawnManager;

        private void Awake()
        {
            // Only the first instance is kept. A later one destroys its whole GameObject, along
            // with any other components on it.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                //IMPORTANT = this will make sure theres only one instance
                Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            // Only the registered instance clears Instance, so destroying a duplicate leaves the
            // live one in place.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Start()
        {
            // References are cached in Start, so calls made before Start run hit null fields.
            contentManager = ContentManager.Instance;
            gameSpawnManager = GameSpawnManager.Instance;
        }

        /// <summary>
        /// Fire-and-forget version with no handler returned. An unknown id logs a warning and
        /// spawns nothing.
        /// </summary>
        public async void VisualizeVfx(int vfxID, Vector3 position, Quaternion rotation, IGraphicObject actor = null, IGraphicObject projectile = null, IGraphicObject attachObject = null, float? overrideLifeTime = null)
        {
            if (!contentManager.HasVfxData(vfxID))
            {
                Debug.LogWarning(string.Format("vfx {0} not exist", vfxID));
                return;
            }

            IVfxData vfxData = contentManager.GetVfxData(vfxID);

            IVfxHandler vfxHandler = await gameSpawnManager.CreateVfxHandler(vfxData.Name, vfxData, position.x, position.y, position.z, rotation.eulerAngles.y);

            // Scale is 1 when the data ignores the attach model scale. Otherwise it is the attach
            // object's VfxScale, or 1 without an attach object. Data scale (1, 2, 1) with VfxScale
            // 1.5 gives (1.5, 3, 1.5).
            float modelScale = vfxData.IgnoreAttachModelScale ? 1 : attachObject?.VfxScale ?? 1;
            vfxHandler.SetModelScale(new Vector3(vfxData.ScaleX, vfxData.ScaleY, vfxData.ScaleZ) * modelScale);

            vfxHandler.LoadVfxData(vfxData, overrideLifeTime);

            AttachVfxToTarget(vfxHandler, vfxData, actor, projectile, attachObject);
        }

        public async Task<IVfxHandler> VisualizeAVfx(int vfxID, Vector3 position, Quaternion rotation, IGraphicObject actor = null, IGraphicObject projectile = null, IGraphicObject attachObject = null, float? overrideLifeTime = null)
        {
            if (!contentManager.HasVfxData(vfxID))
            {
                Debug.LogWarning(string.Format("vfx {0} not exist", vfxID));
                return null;
            }

            IVfxData vfxData = contentManager.GetVfxData(vfxID);

            IVfxHandler vfxHandler = await gameSpawnManager.CreateVfxHandler(vfxData.Name, vfxData, position.x, position.y, position.z, rotation.eulerAngles.y);

            // Unlike VisualizeVfx, no model scale is set here.
            vfxHandler.LoadVfxData(vfxData, overrideLifeTime);

            AttachVfxToTarget(vfxHandler, vfxData, actor, projectile, attachObject);
            return vfxHandler;
        }

        /// <summary>
        /// The caster is always passed first. The chosen object, when not null, also records the
        /// vfx. Any other attach target attaches to nothing.
        /// </summary>
        private void AttachVfxToTarget(IVfxHandler vfxHandler, IVfxData vfxData, IGraphicObject caster, IGraphicObject projectile, IGraphicObject target)
        {
            switch (vfxData.AttachTarget)
            {
                case VfxAttachTarget.AttachOnCaster:
                    vfxHandler.AttachToObject(caster, caster);
                    caster?.AddAttachingVfx(vfxHandler, vfxData);
                    break;
                case VfxAttachTarget.AttachOnTarget:
                    vfxHandler.AttachToObject(caster, target);
                    target?.AddAttachingVfx(vfxHandler, vfxData);
                    break;
                case VfxAttachTarget.AttachOnProjectile:
                    vfxHandler.AttachToObject(caster, projectile);
                    projectile?.AddAttachingVfx(vfxHandler, vfxData);
                    break;
                default:
                    vfxHandler.AttachToObject(null, null);
                    break;
            }
        }
    }
}
