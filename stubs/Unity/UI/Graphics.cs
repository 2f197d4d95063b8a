// Stand-in for Unity's UnityEngine.UI graphics (Graphic, Image, RawImage, Text, mesh effects, VertexHelper); the engine is not available here.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        private Color colorValue = Color.white;
        private Material materialValue;

        public virtual Color color { get { return colorValue; } set { if (colorValue.Equals(value)) return; colorValue = value; SetVerticesDirty(); } }
        public virtual Material material { get { return materialValue; } set { materialValue = value; } }
        /// <summary>
        /// No texture here; Unity's graphic returns the white texture by default.
        /// </summary>
        public virtual Texture mainTexture { get { return null; } }
        public RectTransform rectTransform { get { return transform as RectTransform ?? GetComponent<RectTransform>(); } }

        /// <summary>
        /// Only the vertices are rebuilt here; Unity also marks layout and material dirty.
        /// </summary>
        public virtual void SetAllDirty() { SetVerticesDirty(); }

        // Stands in for the canvas rebuild: builds the mesh and lets the mesh effects on the object modify it.
        public virtual void SetVerticesDirty()
        {
            if (!IsActive()) return;
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (var effect in GetComponents<BaseMeshEffect>())
                if (effect.enabled) effect.ModifyMesh(vh);
        }

        public virtual void SetNativeSize() { }

        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var rt = rectTransform;
            var r = rt != null ? rt.rect : new Rect(0, 0, 0, 0);
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector4(0, 0, 0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector4(0, 1, 0, 0));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector4(1, 1, 0, 0));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector4(1, 0, 0, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        private Sprite spriteValue;
        private float fillValue = 1f;

        public Sprite sprite { get { return spriteValue; } set { if (spriteValue == value) return; spriteValue = value; SetAllDirty(); } }
        public Type type { get; set; }
        /// <summary>
        /// Neither the fill amount nor the type changes the mesh here, which stays one full quad;
        /// Unity builds a partly filled mesh when the type is Filled.
        /// </summary>
        public float fillAmount { get { return fillValue; } set { var v = Mathf.Clamp01(value); if (v == fillValue) return; fillValue = v; SetVerticesDirty(); } }
        public override Texture mainTexture { get { return spriteValue != null ? spriteValue.texture : null; } }

        public override void SetNativeSize()
        {
            var rt = rectTransform;
            if (spriteValue == null || rt == null) return;
            // Sizes in raw sprite pixels; Unity divides by the image's pixels per unit.
            rt.sizeDelta = new Vector2(spriteValue.rect.width, spriteValue.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        private Texture textureValue;
        public Texture texture { get { return textureValue; } set { if (textureValue == value) return; textureValue = value; SetAllDirty(); } }
        public override Texture mainTexture { get { return textureValue; } }

        public override void SetNativeSize()
        {
            var rt = rectTransform;
            if (textureValue == null || rt == null) return;
            rt.sizeDelta = new Vector2(textureValue.width, textureValue.height);
        }
    }

    public class Text : MaskableGraphic
    {
        private string textValue = "";
        public virtual string text { get { return textValue; } set { var v = value ?? ""; if (v == textValue) return; textValue = v; SetVerticesDirty(); } }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector4 uv0;
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> verts = new List<UIVertex>();
        private readonly List<int> indices = new List<int>();

        public int currentVertCount { get { return verts.Count; } }

        public void Clear() { verts.Clear(); indices.Clear(); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = verts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { verts[i] = vertex; }
        public void AddVert(Vector3 position, Color32 color, Vector4 uv0) { verts.Add(new UIVertex { position = position, color = color, uv0 = uv0 }); }
        public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
        public abstract void ModifyMesh(VertexHelper vh);
        protected override void OnEnable() { base.OnEnable(); var g = graphic; if (g != null) g.SetVerticesDirty(); }
        protected override void OnDisable() { var g = graphic; if (g != null) g.SetVerticesDirty(); base.OnDisable(); }
    }
}
