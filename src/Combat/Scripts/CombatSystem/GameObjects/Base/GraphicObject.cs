/*
 * Hosts a swappable character model under a graphic holder and links the model's Animator and its
 * optional bone, body-part and graphic-part managers into this object. ChangeModel destroys the
 * current model and then loads a new one asynchronously before passing it to SetModel.
 * LoadAnimations loads clips one by one and gives them to the animation controller in one batch.
 * Init and Release form a pooling cycle: Init places and activates the object, and Release either
 * destroys it or parks it inactive under the pool holder without a model. The empty virtual
 * methods are hooks for subclasses to override.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CombatSystem.Core;
using Helper;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;

namespace CombatSystem.GamePlay
{
    public class GraphicObject : CollisionDetectorCallback, IGraphicObject
    {
        [SerializeField] protected Transform graphicHolder;
        [SerializeField] protected Transform vfxHolder;

        [SerializeField] private AVisualEffectFeedBack visualEffectFeedBack;
        [SerializeField] private BaseAnimationController animationController;
        [SerializeField] private BaseVfxAttachingController vfxAttachingController;

        protected IVfxHandler vfxMoveHandler;
        public IVfxHandler VfxMoveHandler => vfxMoveHandler;

        public Animator Animator { get; protected set; }
        public GameObject GameObject => gameObject;
        protected GameObject currentModel;
        public GameObject CurrentModel => currentModel;
        public IAnimationController AnimationController => animationController;
        public Vector3 Position { get => transform.position; set => transform.position = value; }
        public virtual Quaternion Rotation { get => graphicHolder.rotation; set => graphicHolder.rotation = value; }
        public virtual Vector3 FaceDirection => graphicHolder.forward;
        public Transform GraphicHolder => graphicHolder;
        public Transform VfxHolder => vfxHolder;
        public float VfxScale { get; set; } = 1;
        public IBoneManager BoneManager { get; private set; }
        public IBodyPartManager BodyPartManager { get; private set; }
        public IGraphicPartManager GraphicPartManager { get; private set; }
        public IObjectPooler Pool { get; set; }
        public bool Released { get; protected set; }
        public bool Allocated { get; set; }
        public IVisualEffectFeedback VisualEffectFeedback => visualEffectFeedBack;
        public IVfxAttachController VfxAttachController => vfxAttachingController;

        public virtual void Awake()
        {
        }

        public virtual void Start()
        {
        }

        public virtual void OnDestroy()
        {
        }

        /// <summary>
        /// The method is async void, so callers cannot await it. The old model is removed before
        /// loading starts, which leaves the object with no model while the load runs, and also if
        /// the load throws.
        /// </summary>
        public virtual async void ChangeModel(string newModelName)
        {
            if (currentModel != null)
            {
                // Unity's Destroy takes effect at the end of the frame, so currentModel still
                // points at the old object until SetModel replaces it.
                UnLoadModel();
            }

            try
            {
                // Only exceptions from the loader or SetModel reach this catch; they are logged
                // and not rethrown.
                SetModel(await GraphicLoader.Instance.LoadCharacterModelAsync(newModelName));
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex);
            }
        }

        public virtual void SetModel(GameObject model)
        {
            // The loaded asset is instantiated as a child of GraphicHolder, and its local
            // transform is then zeroed so it lines up with the holder whatever transform the asset
            // stored.
            currentModel = Instantiate(model, GraphicHolder);
            currentModel.transform.localPosition = Vector3.zero;
            currentModel.transform.localRotation = Quaternion.identity;

            Animator = currentModel.GetComponent<Animator>();
            // Any Animator found, or null, goes to the controller each time a model is set, so the
            // controller always drives the current model.
            AnimationController?.SetAnimator(Animator);

            BoneManager = currentModel.GetComponent<IBoneManager>();
            // These components are optional on the model; the ?. skips initialisation when a
            // component is missing.
            BoneManager?.InitBones();

            BodyPartManager = currentModel.GetComponent<IBodyPartManager>();
            BodyPartManager?.InitParts();

            GraphicPartManager = currentModel.GetComponent<IGraphicPartManager>();
            GraphicPartManager?.InitParts();
        }

        public virtual void PlayAnimation(string animName, float speed = 1)
        {
            // A null or empty name does nothing, so no trigger is fired.
            if (string.IsNullOrEmpty(animName))
            {
                return;
            }

            AnimationController?.PlayTriggerAnimation(animName, speed);
           
        }

        public virtual void PauseAnimation(string animName)
        {
        }

        public virtual void UnPauseAnimation(string animName)
        {
        }

        public async void LoadAnimations(KeyValuePair<string, string>[] infos)
        {
            // Clips are passed on only after every entry has been tried, as one array.
            var clips = await LoadAnimationClips(infos);
            AnimationController?.LoadAnimations(clips);
        }

        private async Task<KeyValuePair<string, AnimationClip>[]> LoadAnimationClips(
            KeyValuePair<string, string>[] infos)
        {
            List<KeyValuePair<string, AnimationClip>> animationClips = new();
            foreach (var pair in infos)
            {
                // Entries with an empty clip path are skipped. Each load is awaited in turn, and a
                // failed load is logged and left out, so entry order is kept but the result can be
                // shorter. Example: ("Attack","a"), ("Idle",""), and ("Run","b") where "b" fails,
                // gives only ("Attack", clip).
                if (!string.IsNullOrEmpty(pair.Value))
                {
                    try
                    {
                        var clip = await GraphicLoader.Instance.LoadAnimationAsync(pair.Value);
                        animationClips.Add(new KeyValuePair<string, AnimationClip>(pair.Key, clip));
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning(e);
                    }
                }
            }

            return animationClips.ToArray();
        }

        public virtual void OnUpdate(float deltaTime)
        {
        }

        public virtual void OnFixedUpdate(float deltaTime)
        {
        }

        public virtual Transform FindBone(string boneName)
        {
            // Returns null when the model had no bone manager.
            if (BoneManager != null) return BoneManager.GetBone(boneName);
            return null;
        }

        public void UnLoadModel()
        {
            GameObject.Destroy(currentModel);
        }

        /// <summary>
        /// Clearing Released and Allocated lets a pooled instance be reused.
        /// </summary>
        public virtual void Init(Vector3 position, Quaternion rotation, object additionalData)
        {
            transform.position = position;
            transform.rotation = rotation;
            gameObject.SetActive(true);
            Released = false;
            Allocated = false;
        }

        public virtual void Release(bool shouldDestroy)
        {
            // Destroying skips the pooling steps and leaves Released unchanged.
            if (shouldDestroy)
            {
                Destroy(gameObject);
                return;
            }

            // Pooling order: mark the object released, hide it, drop attached VFX, move it under
            // the pool holder, then destroy its model so the next ChangeModel or SetModel starts
            // empty.
            Released = true;
            if (gameObject != null)
                gameObject.SetActive(false);
            VfxAttachController?.ClearAttachingVfx();
            transform.SetParent(GameSpawnManager.ObjectPoolHolder);
            UnLoadModel();
        }

        public void RemoveFromPool()
        {
            Destroy(gameObject);
        }

        public void SetModelScale(float value = 1)
        {
            // Unity's bool check on objects also treats a destroyed model as absent.
            if (!currentModel) return;
            currentModel.transform.localScale = Vector3.one * value;
        }

        public void SetIndicatorScale(float value = 1)
        {
            // This has an effect only when a TargetSelector is on this same GameObject.
            if (TryGetComponent(out TargetSelector targetSelector))
                targetSelector.SetIndicatorScale(value);
        }
        
        /// <summary>
        /// This overload allows non-uniform scale; the float overload scales all three axes
        /// equally.
        /// </summary>
        public void SetModelScale(Vector3 scale)
        {
            if (!currentModel) return;
            currentModel.transform.localScale = scale;
        }
        public virtual void AddAttachingVfx(IVfxHandler vfxHandler, IVfxData vfxData)
        {
            VfxAttachController?.AddAttachingVfx(vfxHandler, vfxData);
        }
    }
}
