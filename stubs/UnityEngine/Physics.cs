// Stand-in for the Unity engine, not Unity itself: every collider is a box (center, size) kept
// level with the world; bodies fall onto the ground at y = 0; trigger colliders report the start of
// an overlap; raycasts pass through triggers; a character controller's move stops at solid colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Every collider here is a box, a turned one widened to the world-aligned box around it; a
    /// step moves free bodies, then reports new trigger overlaps.
    /// </summary>
    public class Collider : Behaviour
    {
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal Vector3 Min => Middle - HalfSize;
        internal Vector3 Max => Middle + HalfSize;
        Vector3 Middle => transform.position + transform.rotation * center;

        // The half extents of the turned box, measured along the world axes.
        Vector3 HalfSize
        {
            get
            {
                Quaternion rotation = transform.rotation;
                return Abs(rotation * new Vector3(size.x / 2, 0, 0)) + Abs(rotation * new Vector3(0, size.y / 2, 0)) + Abs(rotation * new Vector3(0, 0, size.z / 2));
            }
        }

        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class BoxCollider : Collider { }

    public class CapsuleCollider : Collider
    {
        public float height { get => size.y; set => size.y = value; }
    }

    public class CharacterController : Collider
    {
        /// <summary>
        /// Grounded means a height under 0.01, whatever the last move touched; Unity sets it from
        /// that move's collisions.
        /// </summary>
        public bool isGrounded => transform.position.y < 0.01f;

        // The move is taken back if it enters a solid collider outside this object.
        public void Move(Vector3 motion)
        {
            // Unlike Unity, which slides the controller along what it hits and returns collision
            // flags, this stub undoes the whole move.
            List<Collider> before = Blocking();
            transform.position += motion;
            if (Blocking().Except(before).Any())
            {
                transform.position -= motion;
            }
        }

        List<Collider> Blocking() => Physics.Colliders().Where(c => !c.isTrigger && c.GetComponentInParent<CharacterController>() != this && Physics.Overlap(Min, Max, c.Min, c.Max)).ToList();
    }

    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints;
        public bool useGravity = true;
        public float mass = 1;
        public Vector3 velocity;

        /// <summary>
        /// The position changes at once, where Unity applies it in the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;

        // The default mode: the force acts for one physics step of 0.02 s.
        public void AddForce(Vector3 force) => velocity += force / mass * 0.02f;
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static bool Overlap(Vector3 aMin, Vector3 aMax, Vector3 bMin, Vector3 bMax) => Enumerable.Range(0, 3).All(k => aMin[k] <= bMax[k] && bMin[k] <= aMax[k]);

        internal static List<Collider> Colliders() => Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled).ToList();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);

        // The nearest collider the ray enters; one that holds the ray's origin is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            direction = direction.normalized;
            foreach (Collider c in Colliders().Where(c => !c.isTrigger))
            {
                Vector3 min = c.Min, max = c.Max;
                float near = 0, far = maxDistance;
                bool inside = true;
                for (int i = 0; i < 3; i++)
                {
                    inside &= origin[i] >= min[i] && origin[i] <= max[i];
                    float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (!inside && near <= far && (hitInfo.collider == null || near < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = c, distance = near, point = origin + direction * near };
                }
            }
            return hitInfo.collider != null;
        }

        internal static void Step()
        {
            foreach (Rigidbody body in Host.objects.SelectMany(o => o.components.OfType<Rigidbody>()).Where(b => b.constraints == RigidbodyConstraints.None).ToList())
            {
                if (body.useGravity)
                {
                    body.velocity.y -= 9.81f * Time.deltaTime;
                }
                Vector3 position = body.transform.position + body.velocity * Time.deltaTime;
                if (position.y < 0)
                {
                    position.y = 0;
                    body.velocity = Vector3.zero;
                }
                body.transform.position = position;
            }
            // Each box is measured once a step, not once for every pair it is in.
            var boxes = Colliders().Select(c => (collider: c, min: c.Min, max: c.Max)).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    var (a, aMin, aMax) = boxes[i];
                    var (b, bMin, bMax) = boxes[j];
                    // Any pair with a trigger reports here, with no Rigidbody needed as in Unity,
                    // and no exit or stay messages follow.
                    if ((a.isTrigger || b.isTrigger) && Overlap(aMin, aMax, bMin, bMax) && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        a.gameObject.SendMessage("OnTriggerEnter", b);
                        b.gameObject.SendMessage("OnTriggerEnter", a);
                    }
                }
            }
            touching = now;
        }
    }
}
