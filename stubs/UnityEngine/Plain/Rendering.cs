// Stands in for Unity's renderers and art assets (Renderer, SpriteRenderer, MeshRenderer, MeshFilter, Mesh, Material, Sprite, TextMesh): plain state, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private int layerID;
        private string layerName = "Default";
        private Material sharedMat;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        public string sortingLayerName
        {
            get { return layerName; }
            set { layerName = value; layerID = SortingLayer.NameToID(value); }
        }

        public int sortingLayerID
        {
            get { return layerID; }
            set { layerID = value; layerName = SortingLayer.IDToName(value); }
        }

        /// <summary>
        /// Unity gives each renderer its own copy of the shared material on first read, while this
        /// hands back the one material held, or a new blank one.
        /// </summary>
        public Material material
        {
            get { return sharedMat ?? (sharedMat = new Material()); }
            set { sharedMat = value; }
        }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        // The sprite's size scaled by the transform, centred on the transform (pivot ignored).
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Vector3 size = sprite.bounds.size;
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z)));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        private Mesh meshValue;

        public Mesh mesh { get { return meshValue ?? (meshValue = new Mesh()); } set { meshValue = value; } }
    }

    public class Mesh : Object
    {
    }

    public class Material : Object
    {
        public Material() { }
    }

    public class Sprite : Object
    {
        // A blank placeholder: 100x100 pixels at 100 pixels per unit, i.e. one unit square, centred pivot.
        public Rect rect { get; private set; } = new Rect(0, 0, 100, 100);
        public Vector2 pivot { get; private set; } = new Vector2(50, 50);
        public float pixelsPerUnit { get; private set; } = 100f;

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public enum TextAlignment { Left, Center, Right }

    /// <summary>
    /// Only three of Unity's nine anchors are here, numbered 0 to 2, while in Unity MiddleCenter is
    /// 4 and LowerRight is 8.
    /// </summary>
    public enum TextAnchor { UpperLeft, MiddleCenter, LowerRight }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = "Hello World";
        public Color color { get; set; } = Color.white;
        public TextAlignment alignment { get; set; }
        public TextAnchor anchor { get; set; }
    }
}

// No script uses ShadowCastingMode; it keeps AbstractSpineController.cs's `using UnityEngine.Rendering;` valid.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
