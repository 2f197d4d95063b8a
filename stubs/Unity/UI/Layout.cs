// Stand-in for Unity's UnityEngine.UI layout components (layout groups, ContentSizeFitter, LayoutRebuilder); the engine is not available here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutGroup : UIBehaviour
    {
        private RectOffset paddingValue = new RectOffset();
        public RectOffset padding { get { return paddingValue; } set { paddingValue = value ?? new RectOffset(); } }
        public TextAnchor childAlignment { get; set; }
    }

    public class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        private int count = 2;
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
        public int constraintCount { get { return count; } set { count = Mathf.Max(1, value); } }
    }

    public class ContentSizeFitter : UIBehaviour { }

    public static class LayoutRebuilder
    {
        // No layout pass runs here; positions stay where the code put them.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
