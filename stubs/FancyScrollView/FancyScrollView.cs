// Stand-in for FancyScrollView (setchi): keeps a cell per item, fills each through the game's UpdateContent and places it along the scroll axis.
using System;
using System.Collections.Generic;
using EasingCore;
using UnityEngine;

namespace FancyScrollView.Example01
{
    public enum Alignment { Upper, Middle, Lower }
}

namespace FancyScrollView
{
    public enum ScrollDirection { Vertical, Horizontal }

    public interface IFancyScrollRectContext
    {
        ScrollDirection ScrollDirection { get; set; }
        Func<float, float> LocalPosition { get; set; }
    }

    public class FancyScrollRectContext : IFancyScrollRectContext
    {
        public ScrollDirection ScrollDirection { get; set; }
        public Func<float, float> LocalPosition { get; set; }
    }

    public abstract class FancyCell<TItemData, TContext> : MonoBehaviour where TContext : class, new()
    {
        public int Index { get; set; } = -1;
        public virtual bool IsVisible => gameObject.activeSelf;
        protected TContext Context { get; private set; }

        public virtual void SetContext(TContext context) => Context = context;
        public virtual void Initialize() { }
        public virtual void SetVisible(bool visible) => gameObject.SetActive(visible);
        public abstract void UpdateContent(TItemData itemData);
        public abstract void UpdatePosition(float position);
    }

    public abstract class FancyScrollRectCell<TItemData, TContext> : FancyCell<TItemData, TContext>
        where TContext : class, IFancyScrollRectContext, new()
    {
        public override void UpdatePosition(float position) => CellPlacement.AlongScroll(transform, Context, position);
    }

    static class CellPlacement
    {
        // position: the item's offset, in items, from the scroller's position.
        public static void AlongScroll(Transform t, IFancyScrollRectContext context, float position)
        {
            if (context == null || context.LocalPosition == null) return;
            float local = context.LocalPosition(position);
            t.localPosition = context.ScrollDirection == ScrollDirection.Horizontal ? new Vector3(local, 0f, 0f) : new Vector3(0f, -local, 0f);
        }

        public static FancyCell<TItemData, TContext> Create<TItemData, TContext>(GameObject prefab, Transform parent, Type owner) where TContext : class, new()
        {
            GameObject go;
            if (prefab != null) go = UnityEngine.Object.Instantiate(prefab, parent, false);
            else
            {
                go = new GameObject("Cell", typeof(RectTransform));
                go.transform.SetParent(parent, false);
            }
            var cell = go.GetComponent<FancyCell<TItemData, TContext>>();
            if (cell == null)
            {
                var type = FindCellType(typeof(FancyCell<TItemData, TContext>), owner);
                if (type == null)
                {
                    UnityEngine.Object.Destroy(go);
                    return null;
                }
                cell = (FancyCell<TItemData, TContext>)go.AddComponent(type);
            }
            return cell;
        }

        // A blank placeholder prefab carries no cell: use the game's one concrete cell class for these item and context types.
        static Type FindCellType(Type cellBase, Type owner)
        {
            foreach (var t in owner.Assembly.GetTypes())
                if (!t.IsAbstract && !t.ContainsGenericParameters && cellBase.IsAssignableFrom(t)) return t;
            return null;
        }
    }

    public abstract class FancyScrollView<TItemData, TContext> : MonoBehaviour where TContext : class, new()
    {
        [SerializeField] protected Transform cellContainer;

        /// <summary>
        /// FancyScrollView keeps only as many cells as the viewport and its margin need and rebinds
        /// them to other items while scrolling; here the pool grows to one cell per item, never
        /// shrinks, and cells beyond the item count are only hidden.
        /// </summary>
        readonly List<FancyCell<TItemData, TContext>> pool = new List<FancyCell<TItemData, TContext>>();
        bool initialized;
        float currentPosition;

        protected abstract GameObject CellPrefab { get; }
        protected IList<TItemData> ItemsSource { get; set; } = new List<TItemData>();
        protected TContext Context { get; } = new TContext();
        protected Transform Container => cellContainer != null ? cellContainer : transform;

        protected virtual void Initialize() { }

        protected virtual void UpdateContents(IList<TItemData> itemsSource)
        {
            ItemsSource = itemsSource ?? new List<TItemData>();
            Refresh();
        }

        protected virtual void Relayout() => UpdatePosition(currentPosition, false);

        protected virtual void Refresh() => UpdatePosition(currentPosition, true);

        protected virtual void UpdatePosition(float position) => UpdatePosition(position, false);

        void UpdatePosition(float position, bool forceRefresh)
        {
            if (!initialized)
            {
                initialized = true;
                Initialize();
                var template = CellPrefab;
                if (template != null) template.SetActive(false);
            }
            currentPosition = position;
            while (pool.Count < ItemsSource.Count)
            {
                var cell = CellPlacement.Create<TItemData, TContext>(CellPrefab, Container, GetType());
                if (cell == null) break;
                cell.SetContext(Context);
                cell.Initialize();
                cell.SetVisible(false);
                pool.Add(cell);
            }
            for (int i = 0; i < pool.Count; i++)
            {
                var cell = pool[i];
                if (i >= ItemsSource.Count)
                {
                    if (cell.IsVisible) cell.SetVisible(false);
                    continue;
                }
                bool update = forceRefresh || cell.Index != i || !cell.IsVisible;
                cell.Index = i;
                if (!cell.IsVisible) cell.SetVisible(true);
                if (update) cell.UpdateContent(ItemsSource[i]);
                // The cell gets its offset in items from the scroll position (item 3 at position
                // 1.5 gets 1.5), not the normalized 0-to-1 place in the viewport that
                // FancyScrollView passes to its cells.
                cell.UpdatePosition(i - position);
            }
        }
    }

    public abstract class FancyScrollRect<TItemData, TContext> : FancyScrollView<TItemData, TContext>
        where TContext : class, IFancyScrollRectContext, new()
    {
        [SerializeField] protected float reuseCellMarginCount;
        [SerializeField] protected float paddingHead;
        [SerializeField] protected float paddingTail;
        [SerializeField] protected float spacing;

        Scroller cachedScroller;
        float alignment;

        protected abstract float CellSize { get; }

        protected Scroller Scroller
        {
            get
            {
                if (cachedScroller == null) cachedScroller = GetComponent<Scroller>() ?? gameObject.AddComponent<Scroller>();
                return cachedScroller;
            }
        }

        float ViewportLength
        {
            get
            {
                var rt = transform as RectTransform;
                if (rt == null) return 0f;
                return Scroller.ScrollDirection == ScrollDirection.Horizontal ? rt.rect.width : rt.rect.height;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            Context.ScrollDirection = Scroller.ScrollDirection;
            Context.LocalPosition = offset => paddingHead + alignment * Mathf.Max(0f, ViewportLength - CellSize) + offset * (CellSize + spacing);
            Scroller.OnValueChanged(UpdatePosition);
        }

        protected override void UpdateContents(IList<TItemData> items)
        {
            base.UpdateContents(items);
            Scroller.SetTotalCount(ItemsSource.Count);
        }

        protected virtual void ScrollTo(int index, float duration, float alignment = 0.5f, Action onComplete = null)
        {
            ScrollTo(index, duration, Ease.OutCubic, alignment, onComplete);
        }

        protected virtual void ScrollTo(int index, float duration, Ease easing, float alignment = 0.5f, Action onComplete = null)
        {
            this.alignment = alignment;
            Scroller.ScrollTo(index, duration, easing, onComplete);
        }

        protected virtual void JumpTo(int itemIndex, float alignment = 0.5f)
        {
            this.alignment = alignment;
            Scroller.JumpTo(itemIndex);
        }
    }

    /// <summary>
    /// This Scroller moves only through Position, ScrollTo and JumpTo: it takes no drag or
    /// scroll-wheel input and SnapEnabled changes nothing, while FancyScrollView's Scroller handles
    /// dragging, inertia and snapping.
    /// </summary>
    public class Scroller : MonoBehaviour
    {
        [SerializeField] ScrollDirection scrollDirection = ScrollDirection.Vertical;

        Action<float> onValueChanged;
        Action<int> onSelectionChanged;
        int totalCount;
        float currentPosition;
        bool scrolling;
        float startPosition, endPosition, duration, elapsed;
        EasingFunction easing;
        Action onComplete;

        public ScrollDirection ScrollDirection => scrollDirection;
        public bool SnapEnabled { get; set; }

        public float Position
        {
            get => currentPosition;
            set
            {
                scrolling = false;
                UpdatePosition(value);
            }
        }

        public void OnValueChanged(Action<float> callback) => onValueChanged += callback;

        public void OnSelectionChanged(Action<int> callback) => onSelectionChanged += callback;

        public void SetTotalCount(int totalCount) => this.totalCount = totalCount;

        public void ScrollTo(float position, float duration, Ease easing, Action onComplete = null)
        {
            startPosition = currentPosition;
            endPosition = position;
            this.duration = duration;
            this.easing = Easing.Get(easing);
            this.onComplete = onComplete;
            elapsed = 0f;
            scrolling = true;
            if (duration <= 0f) Advance(0f);
        }

        public void JumpTo(int index)
        {
            UpdateSelection(index);
            Position = index;
        }

        void Update()
        {
            if (scrolling) Advance(Time.unscaledDeltaTime);
        }

        void Advance(float dt)
        {
            elapsed += dt;
            float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
            UpdatePosition(startPosition + (endPosition - startPosition) * easing(t));
            if (t < 1f) return;
            scrolling = false;
            UpdateSelection(Mathf.RoundToInt(endPosition));
            var done = onComplete;
            onComplete = null;
            done?.Invoke();
        }

        void UpdatePosition(float position)
        {
            currentPosition = position;
            onValueChanged?.Invoke(position);
        }

        void UpdateSelection(int index)
        {
            if (totalCount > 0) index = Mathf.Clamp(index, 0, totalCount - 1);
            onSelectionChanged?.Invoke(index);
        }
    }
}
