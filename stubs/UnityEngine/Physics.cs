// Stand-in for Unity's physics, plain: colliders, a flat terrain, and rigidbodies that fall under
// gravity, take AddForce, stop on top of a solid collider they move down into, and send
// OnTriggerEnter when they begin to overlap a trigger. Boxes are taken as axis-aligned; capsules
// and terrains take no part in the bodies' steps.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public float staticFriction = 0.6f, dynamicFriction = 0.6f;
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public PhysicMaterial material;

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody rb) return rb;
                return null;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2;
        /// <summary>0, 1, 2: the X, Y or Z axis.</summary>
        public int direction = 1;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    /// <summary>Flat: its ground lies at the terrain object's height.</summary>
    public class TerrainData : Object
    {
        public Vector3 size = new Vector3(100, 0, 100);
        public Vector3 GetInterpolatedNormal(float x, float y) => Vector3.up;
    }

    public class TerrainCollider : Collider
    {
        public TerrainData terrainData;

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Vector3 corner = transform.position;
            float t = (corner.y - ray.origin.y) / ray.direction.y;
            if (ray.direction.y == 0 || t < 0 || t > maxDistance) return false;
            hitInfo.point = ray.origin + ray.direction * t;
            Vector3 p = hitInfo.point - corner;
            return p.x >= 0 && p.z >= 0 && p.x <= terrainData.size.x && p.z <= terrainData.size.z;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool useGravity = true;
        public Vector3 velocity;
        Vector3 force;
        bool kinematic;

        /// <summary>Turning it on stops the body.</summary>
        public bool isKinematic
        {
            get => kinematic;
            set { kinematic = value; if (value) velocity = force = Vector3.zero; }
        }

        public void AddForce(Vector3 f) { if (!kinematic) force += f; }

        internal void Move()
        {
            velocity += ((useGravity ? new Vector3(0, -9.81f, 0) : Vector3.zero) + force / mass) * Time.deltaTime;
            force = Vector3.zero;
            transform.position += velocity * Time.deltaTime;
            if (velocity.y >= 0) return;
            foreach (Collider own in gameObject.GetComponents<Collider>().Where(c => !c.isTrigger))
                foreach (Collider other in Physics.Active().Where(c => !c.isTrigger && c.attachedRigidbody != this))
                    if (Physics.Overlap(own, other))
                    {
                        transform.position += new Vector3(0, Physics.Bounds(other).max.y - Physics.Bounds(own).min.y, 0);
                        velocity = Vector3.zero;
                    }
        }
    }

    static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static List<Collider> Active() => Object.FindObjectsOfType<Collider>().ToList();

        internal static void Step()
        {
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>().Where(rb => !rb.isKinematic)) rb.Move();
            List<Collider> all = Active();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if ((a.isTrigger || b.isTrigger) && a.attachedRigidbody != b.attachedRigidbody && Overlap(a, b)) now.Add((a, b));
                }
            foreach (var (a, b) in now.Where(pair => !touching.Contains(pair)).ToList())
            {
                Send(a.gameObject, b);
                Send(b.gameObject, a);
            }
            touching = now;
        }

        static void Send(GameObject go, Collider other)
        {
            foreach (MonoBehaviour m in go.GetComponents<MonoBehaviour>()) Engine.Call(m, "OnTriggerEnter", other);
        }

        /// <summary>World centre and half extents; a sphere as its centre and radius.</summary>
        internal static (Vector3 min, Vector3 max, Vector3 centre, float radius) Bounds(Collider c)
        {
            Vector3 s = c.transform.lossyScale;
            s = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            if (c is SphereCollider sphere)
            {
                Vector3 centre = c.transform.TransformPoint(sphere.center);
                float r = sphere.radius * System.MathF.Max(s.x, System.MathF.Max(s.y, s.z));
                return (centre - Vector3.one * r, centre + Vector3.one * r, centre, r);
            }
            if (c is BoxCollider box)
            {
                Vector3 centre = c.transform.TransformPoint(box.center), half = Vector3.Scale(box.size, s) / 2;
                return (centre - half, centre + half, centre, -1);
            }
            return (Vector3.zero, Vector3.zero, Vector3.zero, -2);
        }

        internal static bool Overlap(Collider a, Collider b)
        {
            var A = Bounds(a);
            var B = Bounds(b);
            if (A.radius == -2 || B.radius == -2) return false;
            if (A.radius >= 0 && B.radius >= 0) return Vector3.Distance(A.centre, B.centre) <= A.radius + B.radius;
            if (A.radius >= 0 || B.radius >= 0)
            {
                var (sphere, box) = A.radius >= 0 ? (A, B) : (B, A);
                Vector3 c = sphere.centre;
                var nearest = new Vector3(System.Math.Clamp(c.x, box.min.x, box.max.x), System.Math.Clamp(c.y, box.min.y, box.max.y), System.Math.Clamp(c.z, box.min.z, box.max.z));
                return Vector3.Distance(nearest, c) <= sphere.radius;
            }
            return A.min.x <= B.max.x && B.min.x <= A.max.x && A.min.y <= B.max.y && B.min.y <= A.max.y && A.min.z <= B.max.z && B.min.z <= A.max.z;
        }
    }
}
