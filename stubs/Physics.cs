// Stand-in for Unity's physics (Rigidbody, colliders, Physics queries, layers, collisions): Unity cannot be
// had here. Plain and for real: bodies move by gravity, forces and drag; a body's capsule is pushed out of boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float drag { get; set; }
        /// <summary>
        /// Only stored: no step here turns a body, whatever its value, while in Unity a body with
        /// it off can be rotated by contacts.
        /// </summary>
        public bool freezeRotation { get; set; }

        internal Vector3 acceleration, velocityChange;
        internal HashSet<BoxCollider> touching = new HashSet<BoxCollider>();

        // The mass is 1. Applied at the next physics step: Force and Acceleration over the step,
        // Impulse and VelocityChange at once.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) acceleration += force;
            else velocityChange += force;
        }
    }

    // Its height counts as at least twice its radius.
    public class CapsuleCollider : Component
    {
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
    }

    public class BoxCollider : Component
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }

    public class Collision
    {
        public Collision(GameObject gameObject) { this.gameObject = gameObject; }

        public GameObject gameObject { get; }
    }

    // A bit set of layer numbers.
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName) => Engine.layerNames.IndexOf(layerName);
    }

    public static class Physics
    {
        private const float ContactSkin = 0.01f;

        /// <summary>
        /// Fixed here; Unity lets a script set Physics.gravity.
        /// </summary>
        public static Vector3 gravity { get; } = new Vector3(0, -9.81f, 0);

        // The nearest box in the mask that the ray enters from outside within maxDistance.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = ~0)
        {
            hitInfo = default;
            float nearest = float.PositiveInfinity;
            Vector3 dir = direction.normalized;
            foreach (BoxCollider box in Boxes(layerMask))
            {
                if (Enter(box, origin, dir, out float distance, out Vector3 normal) && distance <= maxDistance && distance < nearest)
                {
                    nearest = distance;
                    hitInfo = new RaycastHit { point = origin + dir * distance, normal = normal };
                }
            }
            return nearest <= maxDistance;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = ~0) => Raycast(origin, direction, out _, maxDistance, layerMask);

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) => Boxes(layerMask).Any(box => Separation(box, position, out _) <= radius);

        internal static void Step(float dt)
        {
            List<BoxCollider> boxes = Engine.Live<BoxCollider>();
            foreach (Rigidbody body in Engine.Live<Rigidbody>())
            {
                // Gravity acts on every body each step, as Rigidbody here has no useGravity or
                // isKinematic to turn it off.
                body.velocity += (gravity + body.acceleration) * dt + body.velocityChange;
                body.acceleration = body.velocityChange = Vector3.zero;
                body.velocity *= Math.Max(0f, 1f - body.drag * dt);
                body.transform.position += body.velocity * dt;

                CapsuleCollider capsule = body.GetComponent<CapsuleCollider>();
                if (capsule != null) Collide(body, capsule, boxes);
            }
        }

        // The capsule as two spheres: each is pushed out of a box the shortest way, and the velocity
        // into that surface is dropped. Boxes that start or stop touching are reported to the body's scripts.
        private static void Collide(Rigidbody body, CapsuleCollider capsule, List<BoxCollider> boxes)
        {
            Transform t = body.transform;
            float radius = capsule.radius, half = Math.Max(capsule.height / 2f, radius) - radius;
            var touching = new HashSet<BoxCollider>();
            foreach (BoxCollider box in boxes.Where(b => b.gameObject != body.gameObject))
            {
                foreach (float side in new[] { -half, half })
                {
                    Vector3 centre = t.position + t.rotation * (capsule.center + Vector3.up * side);
                    float separation = Separation(box, centre, out Vector3 normal);
                    if (separation > radius + ContactSkin) continue;

                    touching.Add(box);
                    if (separation >= radius) continue;

                    t.position += normal * (radius - separation);
                    float into = Vector3.Dot(body.velocity, normal);
                    if (into < 0) body.velocity -= normal * into;
                }
            }

            // No OnCollisionStay is sent, unlike Unity, which sends it each step the contact
            // lasts.
            foreach (BoxCollider box in touching.Except(body.touching)) Report(body, "OnCollisionEnter", box);
            foreach (BoxCollider box in body.touching.Except(touching).Where(b => !b.destroyed)) Report(body, "OnCollisionExit", box);
            body.touching = touching;
        }

        private static void Report(Rigidbody body, string message, BoxCollider box)
        {
            // Only the body's own scripts hear of the contact; Unity sends the message to the
            // box's object too.
            foreach (MonoBehaviour behaviour in body.gameObject.components.OfType<MonoBehaviour>()) Engine.Send(behaviour, message, new Collision(box.gameObject));
        }

        private static IEnumerable<BoxCollider> Boxes(int layerMask) => Engine.Live<BoxCollider>().Where(box => (layerMask & (1 << box.gameObject.layer)) != 0);

        private static Vector3 Centre(BoxCollider box) => box.transform.position + box.transform.rotation * box.center;

        // Distance from the point to the box, negative inside; normal: the way out.
        private static float Separation(BoxCollider box, Vector3 point, out Vector3 normal)
        {
            Quaternion rotation = box.transform.rotation;
            float[] p = Axes(Quaternion.Inverse(rotation) * (point - Centre(box))), h = Axes(box.size / 2f), outside = new float[3];
            int nearestFace = 0;
            for (int i = 0; i < 3; i++)
            {
                outside[i] = p[i] - Math.Clamp(p[i], -h[i], h[i]);
                if (h[i] - Math.Abs(p[i]) < h[nearestFace] - Math.Abs(p[nearestFace])) nearestFace = i;
            }

            float distance = Vector(outside).magnitude;
            if (distance > 0f)
            {
                normal = rotation * (Vector(outside) / distance);
                return distance;
            }

            // Inside: out through the nearest face.
            float[] face = new float[3];
            face[nearestFace] = p[nearestFace] < 0 ? -1 : 1;
            normal = rotation * Vector(face);
            return Math.Abs(p[nearestFace]) - h[nearestFace];
        }

        // Where a ray from outside enters the box (slab method), with the normal of the face it enters.
        private static bool Enter(BoxCollider box, Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            Quaternion rotation = box.transform.rotation, inverse = Quaternion.Inverse(rotation);
            float[] o = Axes(inverse * (origin - Centre(box))), d = Axes(inverse * direction), h = Axes(box.size / 2f);
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int face = -1;
            distance = 0;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (Math.Abs(o[i]) > h[i]) return false;
                    continue;
                }
                float sign = Math.Sign(d[i]), near = (-sign * h[i] - o[i]) / d[i], far = (sign * h[i] - o[i]) / d[i];
                if (near > enter)
                {
                    enter = near;
                    face = i;
                }
                exit = Math.Min(exit, far);
            }
            if (face < 0 || enter < 0 || enter > exit) return false;

            float[] n = new float[3];
            n[face] = -Math.Sign(d[face]);
            distance = enter;
            normal = rotation * Vector(n);
            return true;
        }

        private static float[] Axes(Vector3 v) => new[] { v.x, v.y, v.z };

        private static Vector3 Vector(float[] a) => new Vector3(a[0], a[1], a[2]);
    }
}
