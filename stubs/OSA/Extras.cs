// Stand-in for OSA's pull-to-refresh and expand/collapse animation helpers (Com.TheFallenGames.OSA.Util.*, .Core.Data.Animations).
using System;
using Com.TheFallenGames.OSA.Core.Data.Animations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Com.TheFallenGames.OSA.Core.Data.Animations
{
    public enum AnimationFunctionType { Linear, Cubic }
}

namespace Com.TheFallenGames.OSA.Util.Animations
{
    public class ExpandCollapseAnimationState
    {
        public int itemIndex;
        public float initialExpandedAmount;
        public float targetExpandedAmount = 1f;
        public float duration = 0.2f;
        readonly bool useUnscaledTime;
        readonly AnimationFunctionType function;
        readonly float startTime;

        public ExpandCollapseAnimationState(bool useUnscaledTime, AnimationFunctionType function = AnimationFunctionType.Linear)
        {
            this.useUnscaledTime = useUnscaledTime;
            this.function = function;
            startTime = Now;
        }

        float Now => useUnscaledTime ? Time.unscaledTime : Time.time;

        float Progress => duration <= 0f ? 1f : Mathf.Clamp01((Now - startTime) / duration);

        public bool IsDone => Progress >= 1f;

        public float CurrentExpandedAmount
        {
            get
            {
                float t = Progress;
                if (function == AnimationFunctionType.Cubic) t = t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
                return Mathf.Lerp(initialExpandedAmount, targetExpandedAmount, t);
            }
        }
    }
}

namespace Com.TheFallenGames.OSA.Util.PullToRefresh
{
    public class PullToRefreshBehaviour : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public float _PullAmountNormalized = .25f;
        public PullToRefreshGizmo _RefreshGizmo;
        public UnityEvent OnRefresh = new UnityEvent();
        public UnityEvent<float> OnRefreshWithSign = new UnityEvent<float>();
        Vector2 dragStart;
        double power;

        // Pulling down past the threshold refreshes (sign +1), pulling up past it asks for more (sign -1).
        float PullDistance
        {
            get
            {
                var rt = transform as RectTransform;
                float h = rt != null ? rt.rect.height * _PullAmountNormalized : 0f;
                return h > 0f ? h : 100f;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            dragStart = eventData.position;
            power = 0;
        }

        public void OnDrag(PointerEventData eventData)
        {
            power = (dragStart.y - eventData.position.y) / PullDistance;
            if (_RefreshGizmo != null) _RefreshGizmo.OnPull(power);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            double p = power;
            power = 0;
            if (_RefreshGizmo != null) _RefreshGizmo.IsShown = false;
            if (Math.Abs(p) < 1) return;
            OnRefresh.Invoke();
            OnRefreshWithSign.Invoke(Math.Sign(p));
        }
    }

    public class PullToRefreshGizmo : MonoBehaviour
    {
        protected bool _IsShown;

        public virtual bool IsShown
        {
            get => _IsShown;
            set => _IsShown = value;
        }

        public virtual void Awake() { }

        public virtual void OnPull(double power)
        {
            if (!IsShown) IsShown = true;
        }
    }
}
