/*
 * Base for pooled spell-range indicators that count down a timer and return themselves to their
 * pool when it runs out or when their actor dies. SetData starts a cycle: it sets the timer to the
 * configured duration, lets the subclass size and colour itself, and shifts the object by the
 * configured offset. Update then lowers the timer each frame and passes it to UpdateTiming.
 * Disabling the object clears Data, which stops both the countdown and the death check.
 */
using CombatSystem.Content;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class SpellIndicatorVisualizer : MonoBehaviour, IPoolableObject
    {
        public TriggerSpellIndicatorEventData Data { get; protected set; }
        public IObjectPooler Pool { get; set; }

        private float currentTiming;

        public bool Released { get; protected set; }
        public bool Allocated { get; set; }

        public abstract void SetColor(Color color);

        public abstract void SetSize(TriggerSpellIndicatorEventData data);

        protected virtual void Awake()
        {
            // The listener is added in Awake and removed only in OnDestroy, so a pooled instance
            // keeps getting events while inactive. The Data null check in OnCharacterDie turns
            // those calls into no-ops.
            APIEventManager.Dispatcher.RegisterListener(EventID.CharacterDie, OnCharacterDie);
        }

        protected virtual void OnDestroy()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.CharacterDie, OnCharacterDie);
        }

        protected virtual void Update()
        {
            if (Data == null) return;

            // Clamping at zero lets the exact comparison below detect expiry.
            currentTiming = Mathf.Max(0, currentTiming - Time.deltaTime);

            UpdateTiming(currentTiming);

            if (currentTiming == 0)
            {
                Pool.ReleasePoolObject(this);
            }
        }

        protected virtual void UpdateTiming(float currentTiming)
        {
        }

        protected virtual void OnDisable()
        {
            Data = null;
        }

        public virtual void SetData(TriggerSpellIndicatorEventData data)
        {
            currentTiming = data.rangeIndicatorConfig.Duration;
            Data = data;
            SetSize(data);
            SetColor(data.rangeIndicatorConfig.Color);
            // The offset is added to the current position, so Init should place the object first.
            ApplyPositionOffset(data);
        }

        protected virtual void ApplyPositionOffset(TriggerSpellIndicatorEventData data)
        {
            // Crossing the cast direction with world up gives the sideways axis. X moves along
            // that axis, Z along the cast direction and Y straight up. Example: casting along +Z
            // with an X offset of 1 moves the indicator one unit toward -X.
            var cross = Vector3.Cross(data.castInfo.CastDirection, Vector3.up);
            var offsetDirection =
                data.rangeIndicatorConfig.PositionOffsetX * cross.normalized +
                data.rangeIndicatorConfig.PositionOffsetZ * data.castInfo.CastDirection.normalized +
                data.rangeIndicatorConfig.PositionOffsetY * Vector3.up;
            transform.position += offsetDirection;
        }

        public virtual void Init(Vector3 position, Quaternion rotation, object additionalData = null)
        {
            transform.position = position;
            transform.rotation = rotation;
            gameObject.SetActive(true);
            Released = false;
        }

        public virtual void SetRotate(Quaternion rotation)
        {
            transform.rotation = rotation;
        }

        public virtual void Release(bool shouldDestroy = false)
        {
            if (shouldDestroy)
            {
                // GameObject khi destroy vao pooler
                Destroy(gameObject);
                return;
            }

            // GameObject khi deactive vao pooler
            Released = true;
            Allocated = false;

            try
            {
                if (gameObject != null) 
                {
                    gameObject.SetActive(false);
                }
            }
            catch (System.Exception e)
            {
                Debug.Log(e);
            }
        }

        public virtual void RemoveFromPool()
        {
            // GameObject khi remove khoi pooler
            Destroy(gameObject);
        }

        /// <summary>
        /// Returns the indicator early through the same pool call that expiry uses.
        /// </summary>
        public void PoolRemove()
        {
            Pool.ReleasePoolObject(this);
        }

        protected virtual void OnCharacterDie(object e)
        {
            if (Data == null) return;

            var parameters = (CharacterDieParameters)e;
            // Only the indicator whose actor is the victim is returned.
            if (parameters.Victim != Data.actor) return;

            Pool.ReleasePoolObject(this);
        }
    }
}
