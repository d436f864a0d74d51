// Stands in for Unity's 2D physics (Rigidbody2D, colliders, effectors, Physics2D, RaycastHit2D, Collision2D): bodies and colliders hold their values, nothing is simulated; a Linecast hits box colliders only, other casts hit nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    /// <summary>
    /// Unity's third body type, Static (2), is absent.
    /// </summary>
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1 }

    [System.Flags]
    public enum RigidbodyConstraints2D { FreezeRotation = 4 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public float angularDrag { get; set; } = 0.05f;
        public bool simulated { get; set; } = true;
        public RigidbodyType2D bodyType { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; }
            set { constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation; }
        }

        // With no physics step, a force changes the velocity at once: as over one fixed step, or all of it for an impulse.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic || !simulated) return;
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic || !simulated) return;
            angularVelocity += torque / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
        }

        /// <summary>
        /// Empty, because no body sleeps here and there is nothing to wake.
        /// </summary>
        public void WakeUp() { }
    }

    public class PhysicsMaterial2D : Object
    {
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public bool usedByEffector { get; set; }
        public Vector2 offset { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class EdgeCollider2D : Collider2D
    {
        private Vector2[] pointList = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        // A copy each way, as in Unity.
        public Vector2[] points
        {
            get { return (Vector2[])pointList.Clone(); }
            set { pointList = (Vector2[])value.Clone(); }
        }
    }

    public class PolygonCollider2D : Collider2D
    {
    }

    public class Effector2D : Behaviour
    {
        public bool useColliderMask { get; set; } = true;
    }

    public class AreaEffector2D : Effector2D
    {
        public float forceMagnitude { get; set; }
    }

    public class PlatformEffector2D : Effector2D
    {
        public bool useOneWay { get; set; } = true;
        public float surfaceArc { get; set; } = 180f;
        public float sideArc { get; set; } = 1f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; private set; }
        public Vector2 point { get; set; }

        internal RaycastHit2D(Collider2D collider) : this() { this.collider = collider; }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    // What a test hands to OnCollision*2D, as the engine would.
    public class Collision2D
    {
        public Collider2D collider { get; private set; }

        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        // The nearest enabled BoxCollider2D (on a layer of the mask) the segment crosses, as an axis-aligned box.
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D best = new RaycastHit2D();
            float bestT = float.MaxValue;
            Vector2 d = end - start;
            foreach (GameObject go in GameObject.AllLive())
            {
                if ((layerMask & (1 << go.layer)) == 0) continue;
                foreach (BoxCollider2D box in go.GetComponents<BoxCollider2D>())
                {
                    if (!box.enabled) continue;
                    Vector3 scale = go.transform.lossyScale;
                    Vector2 half = new Vector2(Mathf.Abs(box.size.x * scale.x), Mathf.Abs(box.size.y * scale.y)) / 2f;
                    Vector2 center = (Vector2)go.transform.position + new Vector2(box.offset.x * scale.x, box.offset.y * scale.y);
                    float t0 = 0f, t1 = 1f;
                    for (int axis = 0; axis < 2 && t0 <= t1; axis++)
                    {
                        float p = axis == 0 ? start.x : start.y, v = axis == 0 ? d.x : d.y;
                        float lo = (axis == 0 ? center.x - half.x : center.y - half.y), hi = (axis == 0 ? center.x + half.x : center.y + half.y);
                        if (v == 0f) { if (p < lo || p > hi) t0 = 2f; continue; }
                        float a = (lo - p) / v, b = (hi - p) / v;
                        t0 = Mathf.Max(t0, Mathf.Min(a, b));
                        t1 = Mathf.Min(t1, Mathf.Max(a, b));
                    }
                    if (t0 <= t1 && t0 < bestT)
                    {
                        bestT = t0;
                        // Only the collider and the point are filled, while Unity's hit also gives
                        // a normal, a distance and a fraction.
                        best = new RaycastHit2D(box) { point = start + d * t0 };
                    }
                }
            }
            return best;
        }

        /// <summary>
        /// Does nothing, unlike Unity, which stops colliders on the two layers from colliding.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { }
    }
}
