// Stand-in for OSA (Optimized ScrollView Adapter, Com.TheFallenGames.OSA): builds a views holder per item through the adapter's overrides (no virtualization).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Com.TheFallenGames.OSA.Data { }
namespace Com.TheFallenGames.OSA.DataHelpers { }
namespace Com.TheFallenGames.OSA.Util { }

namespace Com.TheFallenGames.OSA.Core
{
    [Serializable]
    public class BaseParams
    {
        public RectTransform Content;
        public RectTransform Viewport;
        public float DefaultItemSize = 100f;
        public bool UseUnscaledTime = true;
        public AnimationParams Animation = new AnimationParams();

        internal virtual RectTransform Template => null;

        [Serializable]
        public class AnimationParams
        {
            public CancelParams Cancel = new CancelParams();
        }

        [Serializable]
        public class CancelParams
        {
            public UserAnimationsParams UserAnimations = new UserAnimationsParams();
        }

        [Serializable]
        public class UserAnimationsParams
        {
            public bool OnSizeChanges = true;
        }
    }

    public abstract class AbstractViewsHolder
    {
        public RectTransform root;
        public virtual int ItemIndex { get; set; }
        internal bool markedForRebuild;

        public virtual void Init(GameObject rootPrefabGO, RectTransform parent, int itemIndex, bool activateRootGameObject = true, bool callCollectViews = true)
        {
            GameObject go = rootPrefabGO != null ? UnityEngine.Object.Instantiate(rootPrefabGO, parent, false) : BlankItem(parent);
            root = go.GetComponent<RectTransform>() ?? go.AddComponent<RectTransform>();
            go.name = (rootPrefabGO != null ? rootPrefabGO.name : "Item") + " " + itemIndex;
            ItemIndex = itemIndex;
            if (activateRootGameObject) go.SetActive(true);
            if (callCollectViews)
            {
                AddMissingViews();
                CollectViews();
            }
        }

        public void Init(RectTransform rootPrefab, RectTransform parent, int itemIndex, bool activateRootGameObject = true, bool callCollectViews = true)
        {
            Init(rootPrefab != null ? rootPrefab.gameObject : null, parent, itemIndex, activateRootGameObject, callCollectViews);
        }

        public virtual void CollectViews() { }

        public virtual void MarkForRebuild() { markedForRebuild = true; }

        public virtual void UnmarkForRebuild() { markedForRebuild = false; }

        static GameObject BlankItem(RectTransform parent)
        {
            var go = new GameObject("Item", typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        // A blank placeholder prefab carries none of the holder's views: give the root the components the holder declares, so CollectViews finds them.
        void AddMissingViews()
        {
            if (root.GetComponent<MonoBehaviour>() != null) return;
            for (var t = GetType(); t != null && t != typeof(AbstractViewsHolder); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && root.GetComponent(f.FieldType) == null)
                        root.gameObject.AddComponent(f.FieldType);
        }
    }

    public abstract class BaseItemViewsHolder : AbstractViewsHolder { }

    public abstract class OSA<TParams, TItemViewsHolder> : MonoBehaviour
        where TParams : BaseParams
        where TItemViewsHolder : BaseItemViewsHolder
    {
        [SerializeField] protected TParams _Params;
        public TParams Parameters => _Params;

        protected readonly List<TItemViewsHolder> _VisibleItems = new List<TItemViewsHolder>();
        readonly List<TItemViewsHolder> _Recycled = new List<TItemViewsHolder>();
        readonly List<float> _ItemSizes = new List<float>();
        bool _TwinPassScheduled;

        public bool IsInitialized { get; private set; }
        public virtual bool InsertAtIndexSupported => true;
        public int VisibleItemsCount => _VisibleItems.Count;

        protected virtual void Start()
        {
            if (!IsInitialized) Init();
        }

        /// <summary>
        /// Empty here, while OSA's own Update drives scrolling and visibility each frame.
        /// </summary>
        protected virtual void Update() { }

        public void Init()
        {
            if (IsInitialized) return;
            if (_Params == null) _Params = (TParams)Activator.CreateInstance(typeof(TParams));
            if (_Params.Viewport == null) _Params.Viewport = transform as RectTransform;
            if (_Params.Content == null)
            {
                var content = new GameObject("Content", typeof(RectTransform));
                content.transform.SetParent(_Params.Viewport != null ? (Transform)_Params.Viewport : transform, false);
                _Params.Content = content.GetComponent<RectTransform>();
            }
            if (_Params.Template != null) _Params.Template.gameObject.SetActive(false);
            IsInitialized = true;
        }

        public virtual int GetItemsCount() => _ItemSizes.Count;

        public TItemViewsHolder GetItemViewsHolder(int vhIndex)
        {
            return vhIndex >= 0 && vhIndex < _VisibleItems.Count ? _VisibleItems[vhIndex] : null;
        }

        public TItemViewsHolder GetItemViewsHolderIfVisible(int withItemIndex)
        {
            foreach (var vh in _VisibleItems)
                if (vh.ItemIndex == withItemIndex) return vh;
            return null;
        }

        /// <summary>
        /// Both flags are ignored and every item gets a views holder, since this stub neither
        /// scrolls nor virtualizes.
        /// </summary>
        public virtual void ResetItems(int itemsCount, bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
        {
            SetItems(itemsCount);
        }

        public virtual void Refresh(bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
        {
            SetItems(GetItemsCount());
        }

        public virtual void InsertItems(int index, int itemsCount, bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
        {
            if (!IsInitialized) Init();
            index = Mathf.Clamp(index, 0, _ItemSizes.Count);
            for (int i = 0; i < itemsCount; i++) _ItemSizes.Insert(index, _Params.DefaultItemSize);
            foreach (var vh in _VisibleItems.ToArray())
            {
                if (vh.ItemIndex < index) continue;
                int old = vh.ItemIndex;
                vh.ItemIndex = old + itemsCount;
                OnItemIndexChangedDueInsertOrRemove(vh, old, true, index);
            }
            for (int i = index; i < index + itemsCount; i++) ShowItem(i);
            SortAndRunTwinPass();
        }

        /// <summary>
        /// Only reports whether the index is in range and nothing scrolls, whereas OSA animates the
        /// content to the item over the duration.
        /// </summary>
        public virtual bool SmoothScrollTo(int itemIndex, float duration)
        {
            return itemIndex >= 0 && itemIndex < GetItemsCount();
        }

        /// <summary>
        /// Only raises a flag, which the next SetItems or InsertItems consumes by calling
        /// OnItemHeightChangedPreTwinPass for holders marked for rebuild; the argument is ignored.
        /// </summary>
        public void ScheduleComputeVisibilityTwinPass(bool preferContentEndEdgeStationaryIfMarkedForRebuild = false)
        {
            _TwinPassScheduled = true;
        }

        /// <summary>
        /// Sets the visible root's height directly and returns the requested size; the positioning
        /// and velocity flags are ignored and no layout pass is run as in OSA.
        /// </summary>
        public float RequestChangeItemSizeAndUpdateLayout(int itemIndex, float requestedSize, bool itemEndEdgeStationary = false, bool computeVisibility = true, bool correctItemPosition = true, bool keepVelocity = false)
        {
            if (itemIndex < 0 || itemIndex >= _ItemSizes.Count) return 0f;
            _ItemSizes[itemIndex] = requestedSize;
            var vh = GetItemViewsHolderIfVisible(itemIndex);
            if (vh != null && vh.root != null) vh.root.sizeDelta = new Vector2(vh.root.sizeDelta.x, requestedSize);
            return requestedSize;
        }

        protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);

        protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);

        protected virtual void OnItemIndexChangedDueInsertOrRemove(TItemViewsHolder shiftedViewsHolder, int oldIndex, bool wasInsert, int removeOrInsertIndex) { }

        protected virtual void OnItemHeightChangedPreTwinPass(TItemViewsHolder viewsHolder) { }

        protected virtual void RebuildLayoutDueToScrollViewSizeChange()
        {
            foreach (var vh in _VisibleItems) vh.MarkForRebuild();
            Refresh();
        }

        internal void SetItems(int count)
        {
            if (!IsInitialized) Init();
            while (_VisibleItems.Count > count)
            {
                var extra = _VisibleItems[_VisibleItems.Count - 1];
                _VisibleItems.RemoveAt(_VisibleItems.Count - 1);
                if (extra.root != null) extra.root.gameObject.SetActive(false);
                _Recycled.Add(extra);
            }
            _ItemSizes.Clear();
            for (int i = 0; i < count; i++) _ItemSizes.Add(_Params.DefaultItemSize);
            var kept = _VisibleItems.ToArray();
            _VisibleItems.Clear();
            for (int i = 0; i < count; i++) ShowItem(i, i < kept.Length ? kept[i] : null);
            SortAndRunTwinPass();
        }

        void ShowItem(int itemIndex, TItemViewsHolder vh = null)
        {
            if (vh == null && _Recycled.Count > 0)
            {
                vh = _Recycled[_Recycled.Count - 1];
                _Recycled.RemoveAt(_Recycled.Count - 1);
            }
            if (vh == null) vh = CreateViewsHolder(itemIndex);
            if (vh == null) return;
            vh.ItemIndex = itemIndex;
            if (vh.root != null)
            {
                if (!vh.root.gameObject.activeSelf) vh.root.gameObject.SetActive(true);
                vh.root.sizeDelta = new Vector2(vh.root.sizeDelta.x, _ItemSizes[itemIndex]);
            }
            _VisibleItems.Add(vh);
            UpdateViewsHolder(vh);
        }

        void SortAndRunTwinPass()
        {
            _VisibleItems.Sort((a, b) => a.ItemIndex.CompareTo(b.ItemIndex));
            for (int i = 0; i < _VisibleItems.Count; i++)
                if (_VisibleItems[i].root != null) _VisibleItems[i].root.SetSiblingIndex(i);
            if (!_TwinPassScheduled) return;
            _TwinPassScheduled = false;
            foreach (var vh in _VisibleItems.ToArray())
            {
                if (!vh.markedForRebuild) continue;
                OnItemHeightChangedPreTwinPass(vh);
                vh.UnmarkForRebuild();
            }
        }
    }
}

namespace Com.TheFallenGames.OSA.CustomParams
{
    [Serializable]
    public class BaseParamsWithPrefab : Com.TheFallenGames.OSA.Core.BaseParams
    {
        public RectTransform ItemPrefab;

        internal override RectTransform Template => ItemPrefab;
    }
}
