/*
 * Pooled floating text. Init moves and shows it; SetData fills the text and starts the attached
 * animation. When the animation finishes, the floater asks its Pool to release it, and Release
 * deactivates it and marks it free. While active, it turns to match the main camera's rotation
 * each LateUpdate.
 */
using UnityEngine;
using TMPro;

namespace CombatSystem.GamePlay
{
    public class TextFloater : MonoBehaviour, IPoolableObject
    {
        [SerializeField]
        private TMP_Text text;

        [SerializeField]
        private TextFloaterAnimation floatAnimation;

        public bool Allocated
        {
            get; set;
        }

        public IObjectPooler Pool
        {
            get; set;
        }

        public bool Released
        {
            get; private set;
        }

        private Camera mainCamera;

        private void OnEnable()
        {
            // Looked up again on each enable, so a pooled instance that is reused picks up the
            // current camera.
            mainCamera = GetMainCamera();
        }

        private void LateUpdate()
        {
            if (mainCamera)
            {
                transform.rotation = mainCamera.transform.rotation;
            }
        }

        protected virtual Camera GetMainCamera()
        {
            return CameraController.Instance.MainCamera;
        }

        public void Init(Vector3 position, Quaternion rotation, object additionalData)
        {
            transform.position = position;
            // While a camera is found, LateUpdate replaces this rotation with the camera's.
            transform.rotation = rotation;
            Released = false;
            gameObject.SetActive(true);
        }

        public void Release(bool shouldDestroy = false)
        {
            // Destroying skips the flag and state resets because the object goes away.
            if (shouldDestroy)
            {
                Destroy(gameObject);
            }
            else
            {
                Released = true;
                Allocated = false;
                gameObject.SetActive(false);
            }
        }

        public void RemoveFromPool()
        {
            Destroy(gameObject);
        }

        public void SetData(string text, Color color)
        {
            this.text.color = color;
            this.text.text = text;

            // With no animation attached, the callback never runs and the floater stays active and
            // out of the pool.
            floatAnimation?.Animate(OnAnimateFinished);
        }

        public void SetData(string text)
        {
            this.text.text = text;

            floatAnimation?.Animate(OnAnimateFinished);
        }

        private void OnAnimateFinished()
        {
            // Pool must be set before the animation ends; the return happens here rather than on a
            // timer.
            Pool.ReleasePoolObject(this);
        }
    }
}
