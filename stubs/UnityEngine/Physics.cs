// Stand-in for Unity's physics, plain: colliders, a flat terrain, and rigidbodies of mass 1 that
// fall under gravity, take AddForce, stop on top of a solid collider they move down into, and send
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
        public Vector3 size;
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
            velocity += (new Vector3(0, -9.81f, 0) + force) * Time.deltaTime;
            force = Vector3.zero;
            transform.position += velocity * Time.deltaTime;
            if (velocity.y >= 0) return;
            foreach (Collider own in gameObject.GetComponents<Collider>().Where(c => !c.isTrigger))
                foreach (Collider other in Physics.Active().Where(c => !c.isTrigger && c.attachedRigidbody != this))
                    if (Physics.Overlap(own, other))
                    {
                        transform.position += new Vector3(0, Physics.Side(other, 1) - Physics.Side(own, -1), 0);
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
            // Only the enter message goes out, and pairs that stop overlapping are dropped without
            // a message. Unity also sends OnTriggerStay and OnTriggerExit.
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

        /// <summary>World centre and half extents, axis-aligned; a sphere's half extents are its radius.
        /// Null for a collider that takes no part.</summary>
        static (Vector3 centre, Vector3 half, bool sphere)? Shape(Collider c)
        {
            Vector3 s = c.transform.lossyScale;
            s = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            if (c is SphereCollider sphere)
                return (c.transform.TransformPoint(sphere.center), Vector3.one * sphere.radius * System.MathF.Max(s.x, System.MathF.Max(s.y, s.z)), true);
            if (c is BoxCollider box)
                return (c.transform.TransformPoint(box.center), Vector3.Scale(box.size, s) / 2, false);
            return null;
        }

        /// <summary>The height of its top (side 1) or bottom (side -1).</summary>
        internal static float Side(Collider c, int side) => Shape(c) is var (centre, half, _) ? centre.y + side * half.y : 0;

        internal static bool Overlap(Collider a, Collider b)
        {
            if (!(Shape(a) is var (ca, ha, sa)) || !(Shape(b) is var (cb, hb, sb))) return false;
            if (sa && sb) return Vector3.Distance(ca, cb) <= ha.x + hb.x;
            if (sa || sb)
            {
                var (c, r, box, half) = sa ? (ca, ha.x, cb, hb) : (cb, hb.x, ca, ha);
                var nearest = new Vector3(System.Math.Clamp(c.x, box.x - half.x, box.x + half.x), System.Math.Clamp(c.y, box.y - half.y, box.y + half.y), System.Math.Clamp(c.z, box.z - half.z, box.z + half.z));
                return Vector3.Distance(nearest, c) <= r;
            }
            return Mathf.Abs(ca.x - cb.x) <= ha.x + hb.x && Mathf.Abs(ca.y - cb.y) <= ha.y + hb.y && Mathf.Abs(ca.z - cb.z) <= ha.z + hb.z;
        }
    }
}
