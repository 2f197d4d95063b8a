/*
 * Visual side of a pooled world object, updated through both IUpdate and IFixedUpdate. It exposes
 * pose and facing, graphic and effect holders, animation, effect, bone, body-part and graphic-part
 * managers, and calls for swapping, scaling and unloading models, playing animations and attaching
 * effects.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IGraphicObject : IUpdate, IFixedUpdate, IPoolableObject
    {
        GameObject GameObject { get; }
        Vector3 Position { get; set; }
        Quaternion Rotation { get; set; }
        /// <summary>
        /// Read-only, while Position and Rotation are settable.
        /// </summary>
        Vector3 FaceDirection { get;  }
        Transform GraphicHolder { get; } 
        Transform VfxHolder { get; } 
        float VfxScale { get; set; }

        #region Animation

        Animator Animator { get; }
        IAnimationController AnimationController { get; }
        
        #endregion

        #region Vfx

        IVfxAttachController VfxAttachController { get; }

        #endregion
        
        IBoneManager BoneManager { get; }
        IBodyPartManager BodyPartManager { get; }
        IGraphicPartManager GraphicPartManager { get; }
        GameObject CurrentModel { get; }
        IVisualEffectFeedback VisualEffectFeedback { get; }
        
        /// <summary>
        /// A model can be changed by name here or set as a GameObject through SetModel.
        /// </summary>
        void ChangeModel(string newModelName);
        
        // Animation
        void LoadAnimations(System.Collections.Generic.KeyValuePair<string, string>[] infos);
        /// <summary>
        /// timeScale defaults to 1.0; pausing and resuming also go by animation name.
        /// </summary>
        void PlayAnimation(string animName, float timeScale = 1.0f);
        void PauseAnimation(string animName);
        void UnPauseAnimation(string animName);
        
        Transform FindBone(string boneName);
        void SetModel(GameObject model);
        /// <summary>
        /// The float overload scales uniformly and defaults to 1.0, the Vector3 overload scales per
        /// axis; indicator scale is set on its own.
        /// </summary>
        void SetModelScale(float value = 1.0f);
        void SetModelScale(Vector3 scale);
        void SetIndicatorScale(float value = 1.0f);
        
        void UnLoadModel();
        /// <summary>
        /// Takes the effect handler together with its data.
        /// </summary>
        void AddAttachingVfx(IVfxHandler vfxHandler, IVfxData vfxData);
    }
}
