// Stands in for Unity's immediate-mode GUI (GUI, GUIStyle, GUIStyleState) and Gizmos: values are kept, nothing is drawn.
namespace UnityEngine
{
    public static class GUI
    {
        // Stand-in only: the texts labelled during this frame's OnGUI pass.
        public static readonly System.Collections.Generic.List<string> drawnLabels = new System.Collections.Generic.List<string>();

        public static void Label(Rect position, string text, GUIStyle style) { drawnLabels.Add(text); }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
