// Stands in for Unity's Camera and Screen: plain values, with the viewport-to-world conversion worked out from the camera's position, size and aspect (no rotation).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private float aspectValue = -1f;

        // A 2D project makes its cameras orthographic.
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public int cullingMask { get; set; } = -1;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
        }

        // Width over height of the camera's part of the screen, unless set.
        public float aspect
        {
            get { return aspectValue > 0f ? aspectValue : pixelRect.width / pixelRect.height; }
            set { aspectValue = value; }
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 origin = transform.position;
            return new Vector3(origin.x + (position.x - 0.5f) * 2f * orthographicSize * aspect,
                origin.y + (position.y - 0.5f) * 2f * orthographicSize,
                origin.z + position.z);
        }
    }

    public static class Screen
    {
        public static int width { get; } = 1920;
        public static int height { get; } = 1080;
    }
}
