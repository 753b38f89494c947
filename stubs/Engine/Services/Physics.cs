// Stands in for Unity's physics, plainly: every collider is an axis-aligned box (trigger or solid, on its object's
// layer); CharacterController.Move stops at solid boxes and reports triggers entered; Physics.Raycast hits the boxes.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Every collider's bounds are treated as an axis-aligned box, so a CharacterController
    /// collides as a box rather than as Unity's capsule.
    /// </summary>
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // Active, enabled colliders of the scene.
        internal static Collider[] All() { return FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray(); }

        // Boxes that only touch (within Eps, float rounding) do not overlap.
        internal const float Eps = 1e-4f;
        internal static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x < b.max.x - Eps && a.max.x > b.min.x + Eps && a.min.y < b.max.y - Eps && a.max.y > b.min.y + Eps && a.min.z < b.max.z - Eps && a.max.z > b.min.z + Eps;
        }

        internal static float[] F(Vector3 v) { return new[] { v.x, v.y, v.z }; }
        internal static Vector3 Axis(int i, float s) { return new Vector3(i == 0 ? s : 0, i == 1 ? s : 0, i == 2 ? s : 0); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Rotation is ignored here. Unity's bounds enclose the rotated box.
        /// </summary>
        public override Bounds bounds
        {
            get { Vector3 s = transform.lossyScale; return new Bounds(transform.position + Vector3.Scale(center, s), Vector3.Scale(size, s)); }
        }
    }

    public class ControllerColliderHit
    {
        public GameObject gameObject;
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public Vector3 velocity;

        public override Bounds bounds { get { return new Bounds(transform.position + center, new Vector3(2 * radius, height, 2 * radius)); } }

        /// <summary>Moves by motion; at a solid box (swept boxes) it stops at contact, reports the hit and slides on
        /// with what is left along the surface; then reports the triggers it entered.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Bounds from = bounds;
            Vector3 start = transform.position, left = motion;
            CollisionFlags flags = CollisionFlags.None;
            Collider[] others = All().Where(c => c.gameObject != gameObject).ToArray();
            for (int pass = 0; pass < 3 && left != Vector3.zero; pass++)
            {
                float[] m = F(left), a0 = F(bounds.min), a1 = F(bounds.max);
                float first = 1f;
                int hitAxis = -1;
                Collider hit = null;
                foreach (Collider c in others.Where(c => !c.isTrigger && !Overlap(bounds, c.bounds)))
                {
                    float[] b0 = F(c.bounds.min), b1 = F(c.bounds.max);
                    float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                    int axis = -1;
                    for (int i = 0; i < 3; i++)
                    {
                        if (m[i] == 0)
                        {
                            if (a1[i] <= b0[i] + Eps || a0[i] >= b1[i] - Eps) exit = -1;
                            continue;
                        }
                        float e = (m[i] > 0 ? b0[i] - a1[i] : b1[i] - a0[i]) / m[i], x = (m[i] > 0 ? b1[i] - a0[i] : b0[i] - a1[i]) / m[i];
                        if (e > enter) { enter = e; axis = i; }
                        exit = Math.Min(exit, x);
                    }
                    if (axis >= 0 && enter * Math.Abs(m[axis]) > -Eps && enter < exit && enter <= first)
                    {
                        first = Math.Max(enter, 0); hit = c; hitAxis = axis;
                    }
                }
                transform.position += left * first;
                if (hit == null)
                    break;
                Vector3 normal = Axis(hitAxis, m[hitAxis] > 0 ? -1 : 1);
                flags |= normal.y > 0 ? CollisionFlags.Below : normal.y < 0 ? CollisionFlags.Above : CollisionFlags.Sides;
                gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit { gameObject = hit.gameObject }, SendMessageOptions.DontRequireReceiver);
                left = left * (1 - first);
                left -= normal * Vector3.Dot(left, normal);
            }
            velocity = Time.deltaTime > 0 ? (transform.position - start) / Time.deltaTime : Vector3.zero;

            Bounds swept = from;
            swept.Encapsulate(bounds);
            // Trigger messages are sent right away from inside Move. Unity sends OnTriggerEnter
            // during its physics step instead.
            foreach (Collider c in others.Where(c => c.isTrigger && !Overlap(from, c.bounds) && Overlap(swept, c.bounds)))
            {
                Debug.Log("[Physics] " + name + " entered trigger " + c.name);
                c.gameObject.SendMessage("OnTriggerEnter", this, SendMessageOptions.DontRequireReceiver);
                gameObject.SendMessage("OnTriggerEnter", c, SendMessageOptions.DontRequireReceiver);
            }
            return flags;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>Nearest solid box on a masked layer that the ray enters within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = maxDistance };
            float[] o = Collider.F(origin), d = Collider.F(direction.normalized);
            // Triggers are never hit here. Unity's Raycast hits triggers by default, because
            // Physics.queriesHitTriggers starts true.
            foreach (Collider c in Collider.All().Where(c => !c.isTrigger && (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                float[] b0 = Collider.F(c.bounds.min), b1 = Collider.F(c.bounds.max);
                float enter = 0, exit = maxDistance;
                int axis = -1;
                for (int i = 0; i < 3 && enter <= exit; i++)
                {
                    if (d[i] == 0)
                    {
                        if (o[i] < b0[i] || o[i] > b1[i]) exit = -1;
                        continue;
                    }
                    float t0 = (b0[i] - o[i]) / d[i], t1 = (b1[i] - o[i]) / d[i];
                    if (t0 > t1) { float t = t0; t0 = t1; t1 = t; }
                    if (t0 > enter) { enter = t0; axis = i; }
                    exit = Math.Min(exit, t1);
                }
                if (axis >= 0 && enter <= exit && enter < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { collider = c, distance = enter, point = origin + direction.normalized * enter };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public struct LayerMask
    {
        static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Buildings", "Collectibles", "Player" };

        /// <summary>
        /// Layers come from this fixed table here, not from the project's layer settings as in
        /// Unity. An unknown name gives -1 in both.
        /// </summary>
        public static int NameToLayer(string layerName) { return Array.IndexOf(Names, layerName); }
    }

    // Editor drawing aids: nothing is drawn.
    public static class Gizmos
    {
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}
