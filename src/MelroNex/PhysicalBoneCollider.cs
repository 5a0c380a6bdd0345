/*
 * Sorts a collider into one of four kinds once, when it is constructed. From then on it derives
 * world measurements from the collider's current transform: the centre, the radius, a capsule's
 * straight length, a box's half-size and an enclosing radius. Any collider that is not a sphere,
 * capsule or box counts as terrain, and its centre is read through terCollider.
 */
using UnityEngine;

namespace MelroNex
{
	/// <summary>
	/// Wraps one Unity collider for PhysicalBoneBase. Its shape is read in world space on each use,
	/// so it follows the collider when that moves. The box's local space has the box's centre as
	/// its origin, the collider's rotation and world units.
	/// </summary>
	public class PhysicalBoneCollider
	{
		public enum ColliderTypes
		{
			Sphere,
			Capsule,
			Box,
			Terrain
		}

		public ColliderTypes colliderType;
		public Collider collider;
		public TerrainCollider terCollider;

		public PhysicalBoneCollider (Collider collider)
		{
			this.collider = collider;
			terCollider = collider as TerrainCollider;
			if (collider is SphereCollider) {
				colliderType = ColliderTypes.Sphere;
			} else if (collider is CapsuleCollider) {
				colliderType = ColliderTypes.Capsule;
			} else if (collider is BoxCollider) {
				colliderType = ColliderTypes.Box;
			} else {
				colliderType = ColliderTypes.Terrain;
			}
		}

		public PhysicMaterial material {
			get { return collider.material; }
		}

		/// <summary>
		/// Absolute values, so a mirrored axis with a negative scale still gives positive sizes.
		/// </summary>
		private Vector3 scale {
			get {
				Vector3 s = collider.transform.lossyScale;
				return new Vector3 (Mathf.Abs (s.x), Mathf.Abs (s.y), Mathf.Abs (s.z));
			}
		}

		private Vector3 localCenter {
			get {
				if (collider is SphereCollider) {
					return ((SphereCollider)collider).center;
				} else if (collider is CapsuleCollider) {
					return ((CapsuleCollider)collider).center;
				} else if (collider is BoxCollider) {
					return ((BoxCollider)collider).center;
				}
				// The middle of the terrain's x and z extent at height 0, in the terrain's local
				// space; a size of 1000 x 600 x 1000 gives (500, 0, 500).
				return new Vector3 (terCollider.terrainData.size.x / 2, 0, terCollider.terrainData.size.z / 2);
			}
		}

		public Vector3 position {
			get { return collider.transform.TransformPoint (localCenter); }
		}

		public float radius {
			get {
				Vector3 s = scale;
				if (colliderType == ColliderTypes.Sphere) {
					// Scaled by the largest axis, so a radius of 0.5 with scale (1, 3, 2) gives
					// 1.5.
					return ((SphereCollider)collider).radius * System.Math.Max (s.x, System.Math.Max (s.y, s.z));
				} else if (colliderType == ColliderTypes.Capsule) {
					CapsuleCollider capsule = (CapsuleCollider)collider;
					float[] sides = { s.x, s.y, s.z };
					// The axis the capsule runs along is zeroed, so only the two cross axes scale
					// the radius; direction 1 with scale (2, 5, 1) leaves (2, 0, 1) and doubles
					// the radius.
					sides [capsule.direction] = 0;
					return capsule.radius * System.Math.Max (sides [0], System.Math.Max (sides [1], sides [2]));
				}
				return 0;
			}
		}

		public float length {
			get {
				if (colliderType != ColliderTypes.Capsule) {
					return 0;
				}
				CapsuleCollider capsule = (CapsuleCollider)collider;
				float[] sides = { scale.x, scale.y, scale.z };
				// The straight middle part is the scaled height minus both caps: height 2 scaled
				// by 3 with a radius of 0.5 gives 6 - 1 = 5. It is held at 0 when the caps
				// overlap.
				return System.Math.Max (0, capsule.height * sides [capsule.direction] - 2 * radius);
			}
		}

		public Vector3 halfSize {
			get { return colliderType == ColliderTypes.Box ? Vector3.Scale (((BoxCollider)collider).size, scale) / 2 : Vector3.zero; }
		}

		/// <summary>
		/// The radius of a sphere around position that holds the whole shape: for a box, half-size
		/// (1, 2, 2) gives 3. For terrain it is the unscaled distance from the terrain's origin to
		/// its centre.
		/// </summary>
		public float PERadius {
			get {
				switch (colliderType) {
				case ColliderTypes.Sphere:
					return radius;
				case ColliderTypes.Capsule:
					return length / 2 + radius;
				case ColliderTypes.Box:
					return halfSize.magnitude;
				default:
					return localCenter.magnitude;
				}
			}
		}

		public Quaternion GetCylinderAxisRotation ()
		{
			int direction = ((CapsuleCollider)collider).direction;
			Vector3 axis = direction == 0 ? new Vector3 (1, 0, 0) : direction == 1 ? Vector3.up : Vector3.forward;
			// Turns forward onto the capsule's axis and then applies the collider's rotation, so a
			// capsule with direction 1 has its z mapped to the collider's world up.
			return collider.transform.rotation * Quaternion.FromToRotation (Vector3.forward, axis);
		}

		public Vector3 transform (Vector3 local)
		{
			return position + collider.transform.rotation * local;
		}

		public Vector3 transformInverse (Vector3 world)
		{
			return Quaternion.Inverse (collider.transform.rotation) * (world - position);
		}
	}
}
