/*
 * Simulates one bone of a swinging chain: it keeps the position of the bone's tip, moves it with
 * Verlet-style integration, and turns the bone's Transform to point at it. DoUpdate runs the
 * physics in several substeps. Each substep adds stiffness, drag, gravity and an external force,
 * and keeps the tip at the bone's fixed length. It then applies an optional angle limit, friction,
 * and collision with sphere, capsule, box and terrain colliders and with other bones.
 * smoothUpdate, preSmoothUpdate and simpleUpdate only re-aim the Transform, using tip positions
 * that DoUpdate stored. The tip lives in a space where globalPosition's motion is scaled by
 * globalVelocityScale, and it is converted to world space for collider tests.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace MelroNex
{
	/// <summary>
	/// Holds the per-bone simulation state. bonePos and tmpBPos are the current and previous
	/// substep tip positions, and their difference is the carried velocity.
	/// </summary>
	public class PhysicalBoneBase
	{
		public GameObject gameObject;
		public Transform transform;
		/// <summary>
		/// Distance from the Transform to the tip, measured once at construction; every constraint
		/// projects the tip back onto a sphere of this radius.
		/// </summary>
		protected float bLength;
		public Vector3 prevPosition;
		protected Quaternion prevRotation;
		protected Quaternion tRot;
		protected Vector3 tmpBPos;
		/// <summary>
		/// prevBPos is bonePos at the start of the last DoUpdate; prevBPos2 is the start point that
		/// preSmoothUpdate derives from it for smoothUpdate's interpolation.
		/// </summary>
		public Vector3 prevBPos, prevBPos2;
		public Vector3 bonePos;
		public readonly Vector3 oriPos;
		/// <summary>
		/// Rest offset from the Transform to the tip in world space at construction; the maxAngle
		/// cone in DoUpdate is measured around this vector.
		/// </summary>
		public readonly Vector3 oriVec;
		/// <summary>
		/// Cached energeDecay raised to the power deep, so deeper bones keep less velocity;
		/// recomputed only when energeDecay changes.
		/// </summary>
		protected float energeValue;
		protected float prevEnergeDecay;

		public readonly int deep;
		public readonly int id;
		protected Quaternion oriRotation;
		protected Vector3 oriPosition;

		/// <summary>
		/// Working tip position built up during each substep before it is committed to bonePos.
		/// </summary>
		protected Vector3 pBPos = Vector3.zero;

		//collider
		private PhysicalBoneCollider contactCollider;
		public BoneAttribute attribute;
		public int contactColliderCount;

		/// <summary>
		/// Seeds every tip history field with the same bonePos, so the first substep starts with
		/// zero velocity.
		/// </summary>
		public PhysicalBoneBase (Transform transform, BoneAttribute attribute, Vector3 bonePos, int boneDeep, int boneID)
		{
			this.transform = transform;
			gameObject = transform.gameObject;
			this.attribute = attribute;
			this.bonePos = bonePos;
			tmpBPos = bonePos;
			prevBPos = bonePos;
			prevBPos2 = bonePos;
			pBPos = bonePos;
			oriPos = bonePos;
			oriVec = bonePos - transform.position;

			prevPosition = transform.position;
			bLength = Vector3.Distance (transform.position, bonePos);
			oriRotation = transform.localRotation;
			oriPosition = transform.localPosition;

			deep = boneDeep;
			id = boneID;
		}

		/// <summary>
		/// Re-aims the bone at a point interpolated between prevBPos2 and bonePos, with dt used as
		/// the interpolation fraction (Vector3.Lerp clamps it to 0..1). fixMotion is scaled per
		/// axis like globalPosition before it is added.
		/// </summary>
		public void smoothUpdate (Vector3 rotAxis, float maxAngle, Vector3 boneAxis, Vector3 globalPosition, Vector3 globalVelocityScale, Vector3 fixMotion, float dt)
		{
			Vector3 scaledGlobalPosition = globalPosition;
			scaledGlobalPosition.x *= globalVelocityScale.x;
			scaledGlobalPosition.y *= globalVelocityScale.y;
			scaledGlobalPosition.z *= globalVelocityScale.z;
			fixMotion.x *= globalVelocityScale.x;
			fixMotion.y *= globalVelocityScale.y;
			fixMotion.z *= globalVelocityScale.z;
			// With globalVelocityScale (1,1,1) tPos equals the world position. With globalPosition
			// (10,0,0) and scale (0.5,1,1), tPos is the world position minus (5,0,0), so only half
			// of globalPosition's motion reaches the simulation.
			Vector3 tPos = transform.position - globalPosition + scaledGlobalPosition;

			// Restores the rest local rotation first, so the aiming rotation below is applied
			// fresh each call and does not accumulate over frames.
			transform.localRotation = Quaternion.identity * oriRotation;
			pBPos = Vector3.Lerp (prevBPos2, bonePos, dt) + fixMotion;
			// Pulls the interpolated tip back to exactly bLength from the bone's origin.
			pBPos = (pBPos - tPos).normalized * bLength + tPos;

			// A non-zero rotAxis confines the tip to the plane through the origin with that
			// normal, so the bone swings in one plane.
			if (rotAxis != Vector3.zero) {
				Plane plane = new Plane (rotAxis, tPos);
				pBPos -= plane.normal * plane.GetDistanceToPoint (pBPos);
			}

			Quaternion q = Quaternion.FromToRotation (transform.TransformDirection (boneAxis), pBPos - tPos);
			// Limits the aiming rotation by shrinking it toward identity. For a 60 degree rotation
			// with maxAngle 30, t is 0.5, which gives roughly half the turn.
			if (maxAngle < 180) {
				float angle = Quaternion.Angle (Quaternion.identity, q);
				if (angle > maxAngle) {
					q = Quaternion.Lerp (Quaternion.identity, q, maxAngle / angle);
				}
			}
			transform.rotation = q * transform.rotation;
		}

		/// <summary>
		/// Aims the bone at the stored bonePos without integrating; the plane projection here
		/// writes back into bonePos itself.
		/// </summary>
		public void simpleUpdate (Vector3 rotAxis, float maxAngle, Vector3 boneAxis, Vector3 globalPosition, Vector3 globalVelocityScale)
		{
			Vector3 scaledGlobalPosition = globalPosition;
			scaledGlobalPosition.x *= globalVelocityScale.x;
			scaledGlobalPosition.y *= globalVelocityScale.y;
			scaledGlobalPosition.z *= globalVelocityScale.z;
			Vector3 tPos = transform.position - globalPosition + scaledGlobalPosition;

			transform.localRotation = Quaternion.identity * oriRotation;

			if (rotAxis != Vector3.zero) {
				Plane plane = new Plane (rotAxis, tPos);
				bonePos -= plane.normal * plane.GetDistanceToPoint (bonePos);
			}

			Quaternion q = Quaternion.FromToRotation (transform.TransformDirection (boneAxis), bonePos - tPos);
			if (maxAngle < 180) {
				float angle = Quaternion.Angle (Quaternion.identity, q);
				if (angle > maxAngle) {
					q = Quaternion.Lerp (Quaternion.identity, q, maxAngle / angle);
				}
			}
			transform.rotation = q * transform.rotation;
		}

		/// <summary>
		/// Advances the tip by loop substeps and then aims the Transform at it. localColliders must
		/// not be null, whereas globalColliders is skipped when null. The per-bone attribute can
		/// override mass, stiffness, airFriction and radius.
		/// </summary>
		public void DoUpdate (float gravity, float energeDecay, float mass, float stiffness, float airFriction, float gRadius, float radiusScale, Vector3 rotAxis, float maxAngle, Vector3 boneAxis, Vector3 force, Vector3 globalVelocityScale, bool selfCollision, PhysicalBoneBase[] bone, bool useFriction, List<PhysicalBoneCollider> globalColliders, List<PhysicalBoneCollider> localColliders, float loop, Vector3 globalPosition, Vector3 rootPosition, float dt)
		{
			float radius = gRadius;

			Vector3 scaledGlobalPosition = globalPosition;
			scaledGlobalPosition.x *= globalVelocityScale.x;
			scaledGlobalPosition.y *= globalVelocityScale.y;
			scaledGlobalPosition.z *= globalVelocityScale.z;
			Vector3 tPos = transform.position - globalPosition + scaledGlobalPosition;

			// Records the tip at the start of this update; preSmoothUpdate reads it later to build
			// prevBPos2.
			prevBPos = bonePos;

			if (attribute.useIndividualAttribute) {
				mass = attribute.mass;
				stiffness = attribute.stiffness;
				airFriction = attribute.airFriction;
			}

			if (attribute.useIndividualRadius) {
				radius = attribute.radius;
			}
			radius *= radiusScale;

			// Each substep moves the bone's origin from last update's tPos toward the current one.
			// With loop 4, lPBPos is at 0.25, 0.5, 0.75 and then 1 of the way.
			for (int i = 0; i < loop; i++) {
				transform.localRotation = Quaternion.identity * oriRotation;
				Vector3 lPBPos = Vector3.Lerp (prevPosition, tPos, (i + 1) / loop);
				Quaternion rot = transform.rotation;

				float sqrDt = dt * dt;

				// The displacement over the previous substep acts as velocity, so no separate
				// velocity field is stored.
				Vector3 bVel = bonePos - tmpBPos;
				Vector3 velocity = bVel / dt;

				// Stiffness pulls along the bone axis in the current orientation; the drag term
				// opposes the velocity derived from the last displacement.
				Vector3 stiffnessForce = rot * (boneAxis * stiffness);
				Vector3 dragForce = -velocity * airFriction;
				stiffnessForce += dragForce;

				if (energeDecay != prevEnergeDecay) {
					energeValue = Mathf.Pow (energeDecay, deep);
					prevEnergeDecay = energeDecay;
				}
				// For example, energeDecay 0.9 at deep 2 keeps 0.81 of the carried displacement in
				// each substep.
				bVel *= energeValue;

				stiffnessForce += new Vector3 (0, -gravity, 0);
				stiffnessForce += force;

				pBPos = bonePos;
				// Verlet step: the old position plus the damped displacement plus acceleration
				// times dt squared, followed by the length constraint.
				pBPos += bVel + (stiffnessForce) * sqrDt;
				pBPos = (pBPos - lPBPos).normalized * bLength + lPBPos;

				// Friction only applies while a contact from an earlier substep is remembered;
				// collider math runs in world space, so positions get globalPosition added back
				// and the scaled position removed.
				if (useFriction) {
					if (contactCollider != null) {
						Vector3 friction = getColliderFriction (
							bonePos + globalPosition - scaledGlobalPosition, mass, stiffnessForce, bVel.magnitude, contactCollider);
						if (friction != Vector3.zero) {
							Vector3 colliderNormal = getColliderNormal (
								                        bonePos + globalPosition - scaledGlobalPosition, contactCollider);
							// Splits the acceleration into the part along the contact normal and
							// the part along the surface.
							Vector3 colliderParallelAccel = 
								stiffnessForce - 
								Vector3.Dot (stiffnessForce, colliderNormal) /
								colliderNormal.magnitude *
								colliderNormal.magnitude *
								colliderNormal;
							Vector3 colliderParallelVel = pBPos - bonePos;
							Vector3 projectedColliderParallelVel = 
								Vector3.Dot (colliderParallelVel, colliderNormal) /
								(colliderNormal.magnitude * colliderNormal.magnitude) *
								colliderNormal;
							// Keeps the normal part of this step's move and scales the tangential
							// part by 1 minus friction over tangential acceleration. Equal
							// magnitudes remove all sliding; half keeps half; Lerp clamps the
							// factor at 0 when friction is larger.
							pBPos = bonePos +
							Vector3.Lerp (
								Vector3.zero, colliderParallelVel - projectedColliderParallelVel, 
								1 - friction.magnitude / colliderParallelAccel.magnitude
							) + projectedColliderParallelVel;
							pBPos = (pBPos - lPBPos).normalized * bLength + lPBPos;
						}
					}
				}

				// Cone limit around oriVec. Example: oriVec (0,-1,0), offset (1,-1,0), maxAngle
				// 30. The projection is (0,-1,0), the side part becomes (tan 30,0,0) ≈
				// (0.577,0,0), and after rescaling to bLength the tip sits 30 degrees off.
				if (maxAngle < 180) {
					Vector3 clampingPBPos = pBPos - lPBPos;
					float angle = Quaternion.Angle (Quaternion.identity, Quaternion.FromToRotation (oriVec, clampingPBPos));
					if (angle > maxAngle) {
						Vector3 projectedOriVec = 
							Vector3.Dot (pBPos - lPBPos, oriVec) /
							Vector3.Dot (oriVec, oriVec) *
							oriVec;
						Vector3 projectedClampingBPos = (pBPos - (projectedOriVec + lPBPos)).normalized * 
							(projectedOriVec.magnitude * Mathf.Tan (Mathf.Deg2Rad * maxAngle));
						pBPos = projectedClampingBPos + (projectedOriVec + lPBPos);
						// Past 90 degrees the projection onto oriVec or the tangent changes sign,
						// so these terms mirror the affected part so that the result lands on the
						// cone's side.
						if (angle > 90) {
							if (maxAngle < 90) {
								pBPos += -2 * projectedOriVec;
							} else {
								pBPos += -2 * projectedClampingBPos;
							}
						} else if (maxAngle > 90) {
							pBPos += -2 * projectedClampingBPos;
							pBPos += -2 * projectedOriVec;
						}
						pBPos = (pBPos - lPBPos).normalized * bLength + lPBPos;
					}
				}

				// Counts contacts made in this substep only; every successful collision call
				// increments it.
				contactColliderCount = 0;

				if (globalColliders != null) {
					for (int j = 0; j < globalColliders.Count; j++) {
						pBPos = DoCollision (
							pBPos + globalPosition - scaledGlobalPosition, 
							bonePos + globalPosition - scaledGlobalPosition, 
							lPBPos + globalPosition - scaledGlobalPosition, 
							rootPosition, radius, globalColliders [j]) - globalPosition + scaledGlobalPosition;
					}
				}
				for (int j = 0; j < localColliders.Count; j++) {
					pBPos = DoCollision (pBPos + globalPosition - scaledGlobalPosition, bonePos + globalPosition - scaledGlobalPosition, lPBPos + globalPosition - scaledGlobalPosition, rootPosition, radius, localColliders [j]) - globalPosition + scaledGlobalPosition;	
				}

				if (selfCollision) {
					for (int j = 0; j < bone.Length; j++) {
						if (bone [j] != null && bone [j].id < id) {
							float radius2 = (bone [j].attribute.useIndividualRadius ? bone [j].attribute.radius : gRadius) * radiusScale;
							// A pair of bones is tested only when they did not already overlap at
							// rest; only bones with a lower id are checked, so each pair is
							// handled from one side.
							if (!(Vector3.Distance (oriPos, bone [j].oriPos) < radius + radius2)) {
								pBPos = DoSelfSphereCollision (pBPos, lPBPos, radius, bone [j].bonePos, radius2);
							}
						}
					}
				}

				// Probes the remembered collider with a radius 10% larger. An unchanged position
				// means it is no longer near, so it is forgotten. The count is restored because
				// the probe itself may increment it.
				if (useFriction) {
					int contacts = contactColliderCount;
					if (pBPos == DoCollision (
						    pBPos + globalPosition - scaledGlobalPosition, 
						    bonePos + globalPosition - scaledGlobalPosition, 
						    lPBPos + globalPosition - scaledGlobalPosition,
						    rootPosition, radius * 1.1f, contactCollider) - globalPosition + scaledGlobalPosition) {
						contactCollider = null;
					}						
					contactColliderCount = contacts;
				}

				// Shifts the history so the next substep's displacement is this substep's move.
				tmpBPos = bonePos;
				bonePos = pBPos;
			}
			if (rotAxis != Vector3.zero) {
				Plane plane = new Plane (rotAxis, tPos);
				bonePos -= plane.normal * plane.GetDistanceToPoint (bonePos);
			}

			Quaternion q = Quaternion.FromToRotation (transform.TransformDirection (boneAxis), bonePos - tPos);
			transform.rotation = q * transform.rotation;
			// Stored tPos becomes the starting point of next update's per-substep origin
			// interpolation.
			prevPosition = tPos;
			prevRotation = transform.rotation;

		}

		/// <summary>
		/// Prepares the smoothing start point from prevBPos plus scaled fixMotion, applies the
		/// plane constraint, restores the rest local position, and aims the bone there.
		/// smoothUpdate later interpolates from this prevBPos2.
		/// </summary>
		public void preSmoothUpdate (Vector3 rotAxis, float maxAngle, Vector3 boneAxis, Vector3 globalVelocityScale, Vector3 globalPosition, Vector3 fixMotion)
		{
			Vector3 scaledGlobalPosition = globalPosition;
			scaledGlobalPosition.x *= globalVelocityScale.x;
			scaledGlobalPosition.y *= globalVelocityScale.y;
			scaledGlobalPosition.z *= globalVelocityScale.z;
			fixMotion.x *= globalVelocityScale.x;
			fixMotion.y *= globalVelocityScale.y;
			fixMotion.z *= globalVelocityScale.z;
			Vector3 tPos = transform.position - globalPosition + scaledGlobalPosition;

			prevBPos2 = prevBPos + fixMotion;

			if (rotAxis != Vector3.zero) {
				Plane plane = new Plane (rotAxis, tPos);
				prevBPos2 -= plane.normal * plane.GetDistanceToPoint (prevBPos2);
			}

			transform.localPosition = oriPosition;
			Quaternion q = Quaternion.FromToRotation (transform.TransformDirection (boneAxis), prevBPos2 - tPos);
			transform.rotation = q * transform.rotation;
		}

		/// <summary>
		/// Returns the outward surface normal at a world position for each collider type, or zero
		/// for a null collider.
		/// </summary>
		private Vector3 getColliderNormal (Vector3 position, PhysicalBoneCollider collider)
		{
			Vector3 normal = Vector3.zero;
			if (collider == null) {
				return normal;
			}

			if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Sphere) {
				normal = (position - collider.position).normalized;
			} else if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Capsule) {
				Vector3 cylinderDirection = 
					(collider.GetCylinderAxisRotation () * Vector3.forward).normalized
				* collider.length;
				Vector3 p1 = position - (collider.position - cylinderDirection / 2);
				Vector3 p2 = position - (collider.position + cylinderDirection / 2);
				if (Vector3.Dot (p1, cylinderDirection) < 0) {
					normal = (position - (collider.position - cylinderDirection / 2)).normalized;
				} else if (Vector3.Dot (p2, -cylinderDirection) < 0) {
					normal = (position - (collider.position + cylinderDirection / 2)).normalized;			
				} else {
					// The double cross product leaves the part of p1 perpendicular to the capsule
					// axis, pointing away from it; beyond either end the normal is radial from
					// that end's center instead.
					normal = Vector3.Cross (Vector3.Cross (cylinderDirection, p1), cylinderDirection).normalized;
				}
			} else if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Terrain) {
				// Terrain normal sampled at coordinates normalized to the terrain size. A terrain
				// at x 100 with size 500 maps x 350 to 0.5.
				normal = collider.terCollider.terrainData.GetInterpolatedNormal ((position.x - collider.terCollider.transform.position.x) / collider.terCollider.terrainData.size.x, (position.z - collider.terCollider.transform.position.z) / collider.terCollider.terrainData.size.z);
			} else if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Box) {
				Vector3 localCoord = collider.transformInverse (position);
				Vector3 nearestLocalCoord = Vector3.zero;
				float value = localCoord.x;
				if (value > collider.halfSize.x) {
					value = collider.halfSize.x;
				}
				if (value < -collider.halfSize.x) {
					value = -collider.halfSize.x;
				}
				nearestLocalCoord.x = value;

				value = localCoord.y;
				if (value > collider.halfSize.y) {
					value = collider.halfSize.y;
				}
				if (value < -collider.halfSize.y) {
					value = -collider.halfSize.y;
				}
				nearestLocalCoord.y = value;

				value = localCoord.z;
				if (value > collider.halfSize.z) {
					value = collider.halfSize.z;
				}
				if (value < -collider.halfSize.z) {
					value = -collider.halfSize.z;
				}
				nearestLocalCoord.z = value;
				// Direction from the box's nearest clamped point to the position; for a position
				// inside the box both points are equal and normalized yields zero.
				normal = (collider.transform (localCoord) - collider.transform (nearestLocalCoord)).normalized;
			}
			return normal;
		}

		/// <summary>
		/// Friction force from the collider's PhysicMaterial, computed from mass times
		/// acceleration. It returns zero when there is no material or the force does not press into
		/// the surface.
		/// </summary>
		private Vector3 getColliderFriction (Vector3 position, float mass, Vector3 accel, float velocity, PhysicalBoneCollider collider)
		{
			Vector3 friction = Vector3.zero;
			Vector3 normal = new Vector3 (0, 1, 0);
			PhysicMaterial material = collider.material;
			if (collider == null) {
				return friction;
			}
			Vector3 f = mass * accel;

			if (material == null) {
				return friction;
			}

			if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Sphere) {
				normal = (position - collider.position).normalized;
			} else if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Capsule) {
				Vector3 cylinderDirection = 
					(collider.GetCylinderAxisRotation () * Vector3.forward).normalized
				* collider.length;
				Vector3 p1 = position - (collider.position - cylinderDirection / 2);
				Vector3 p2 = position - (collider.position + cylinderDirection / 2);
				if (Vector3.Dot (p1, cylinderDirection) < 0) {
					normal = (position - (collider.position - cylinderDirection / 2)).normalized;
				} else if (Vector3.Dot (p2, -cylinderDirection) < 0) {
					normal = (position - (collider.position + cylinderDirection / 2)).normalized;			
				} else {
					normal = Vector3.Cross (Vector3.Cross (cylinderDirection, p1), cylinderDirection).normalized;
				}
			} else if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Terrain) {
				normal = collider.terCollider.terrainData.GetInterpolatedNormal ((position.x - collider.terCollider.transform.position.x) / collider.terCollider.terrainData.size.x, (position.z - collider.terCollider.transform.position.z) / collider.terCollider.terrainData.size.z);
			} else if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Box) {
				Vector3 localCoord = collider.transformInverse (position);
				Vector3 nearestLocalCoord = Vector3.zero;
				float value = localCoord.x;
				if (value > collider.halfSize.x) {
					value = collider.halfSize.x;
				}
				if (value < -collider.halfSize.x) {
					value = -collider.halfSize.x;
				}
				nearestLocalCoord.x = value;

				value = localCoord.y;
				if (value > collider.halfSize.y) {
					value = collider.halfSize.y;
				}
				if (value < -collider.halfSize.y) {
					value = -collider.halfSize.y;
				}
				nearestLocalCoord.y = value;

				value = localCoord.z;
				if (value > collider.halfSize.z) {
					value = collider.halfSize.z;
				}
				if (value < -collider.halfSize.z) {
					value = -collider.halfSize.z;
				}
				nearestLocalCoord.z = value;
				normal = (collider.transform (localCoord) - collider.transform (nearestLocalCoord)).normalized;
			}

			if (Vector3.Dot (-normal, f) <= 0) {
				return friction;
			}

			Vector3 projectedF = Vector3.Dot (f, -normal) /
			                     (normal.magnitude * normal.magnitude) *
			                     -normal;
			// The force splits into a normal part pressing into the surface and a parallel part
			// along it.
			Vector3 parallelF = f - projectedF;

			// Below 0.001 the contact counts as resting: static friction cancels the parallel
			// force exactly unless it exceeds staticFriction times the normal force. Otherwise
			// dynamic friction opposes the parallel direction with a fixed magnitude.
			if (velocity < 0.001) {
				Vector3 mag = material.staticFriction * projectedF.magnitude * (-parallelF).normalized;
				friction = mag.magnitude > parallelF.magnitude ? -parallelF : mag;
			} else {
				friction = material.dynamicFriction * projectedF.magnitude * (-parallelF).normalized;
			}

			return friction;
		}

		/// <summary>
		/// Dispatches by collider type after a bounding-sphere test against PERadius plus the tip
		/// radius. Positions are in world space; prevPosition is only used to give terrain a motion
		/// direction.
		/// </summary>
		private Vector3 DoCollision (
			Vector3 position, Vector3 prevPosition, Vector3 tPosition, Vector3 rootPosition, float radius, PhysicalBoneCollider collider
		)
		{
			if (collider == null || collider.collider == null) {
				return position;
			}

			if (Vector3.Distance (position, collider.position) > collider.PERadius + radius) {
				return position;
			}

			if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Sphere) {
				return DoSphereCollision (position, tPosition, radius, collider);
			} else if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Capsule) {
				return DoCapsuleCollision (position, tPosition, radius, collider);
			} else if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Box) {
				return DoBoxCollision (position, radius, collider);
			} else if (collider.colliderType == PhysicalBoneCollider.ColliderTypes.Terrain) {
				return DoTerrainCollision (
					position, tPosition, radius, position - prevPosition, collider
				);
			}
			return position;
		}

		/// <summary>
		/// Collides a sphere of the given radius with an oriented box in the collider's local
		/// space. Unlike the sphere and capsule cases, it does not re-project the result onto bone
		/// length.
		/// </summary>
		protected Vector3 DoBoxCollision (
			Vector3 pos, float radius, PhysicalBoneCollider collider
		)
		{
			Vector3 localCoord = collider.transformInverse (pos);
			Vector3 nearestLocalCoord = Vector3.zero;
			float value = localCoord.x;
			if (value > collider.halfSize.x) {
				value = collider.halfSize.x;
			}
			if (value < -collider.halfSize.x) {
				value = -collider.halfSize.x;
			}
			nearestLocalCoord.x = value;

			value = localCoord.y;
			if (value > collider.halfSize.y) {
				value = collider.halfSize.y;
			}
			if (value < -collider.halfSize.y) {
				value = -collider.halfSize.y;
			}
			nearestLocalCoord.y = value;

			value = localCoord.z;
			if (value > collider.halfSize.z) {
				value = collider.halfSize.z;
			}
			if (value < -collider.halfSize.z) {
				value = -collider.halfSize.z;
			}
			nearestLocalCoord.z = value;

			// Squared distance from the tip to the nearest point on the box; beyond radius squared
			// there is no contact.
			value = (nearestLocalCoord - localCoord).sqrMagnitude;
			if (value > radius * radius) {
				return pos;
			}

			Vector3 normal = (localCoord - nearestLocalCoord).normalized;

			// A center inside the box is pushed out through the nearest face. With halfSize
			// (1,1,1), local (0.8,0,0) and radius 0.1, face +x is 0.2 away, and the tip moves to
			// (1.1,0,0).
			if (nearestLocalCoord == localCoord) {
				float[] dirs = {
					collider.halfSize.x - localCoord.x,
					collider.halfSize.x + localCoord.x,
					collider.halfSize.y - localCoord.y,
					collider.halfSize.y + localCoord.y,
					collider.halfSize.z - localCoord.z,
					collider.halfSize.z + localCoord.z
				};
				float min = dirs [0];
				int id = 0;
				for (int i = 1; i < 6; i++) {
					if (dirs [i] < min) {
						min = dirs [i];
						id = i;
					}
				}
				switch (id) {
				case 0:
					nearestLocalCoord.x = collider.halfSize.x;
					break;
				case 1:
					nearestLocalCoord.x = -collider.halfSize.x;
					break;
				case 2:
					nearestLocalCoord.y = collider.halfSize.y;
					break;
				case 3:
					nearestLocalCoord.y = -collider.halfSize.y;
					break;
				case 4:	
					nearestLocalCoord.z = collider.halfSize.z;
					break;
				case 5:	
					nearestLocalCoord.z = -collider.halfSize.z;
					break;
				}
				normal = -(localCoord - nearestLocalCoord).normalized;
				localCoord += normal * (min + radius);
			} else {
				// Outside the box: at local (1.05,0,0) with radius 0.1 the gap is 0.05, so the tip
				// is moved out by 0.05 to (1.1,0,0).
				localCoord += normal * (radius - Mathf.Sqrt (value));
			}

			contactCollider = collider;
			contactColliderCount++;
			return collider.transform (localCoord);
		}

		/// <summary>
		/// Pushes the tip to radius above the terrain using raycasts along and against the sampled
		/// normal, both limited to 1 plus radius. If the bone points into the surface, it then
		/// rebuilds the tip at bLength from tPos.
		/// </summary>
		protected Vector3 DoTerrainCollision (
			Vector3 pos, Vector3 tPos, float radius, Vector3 motion, PhysicalBoneCollider collider
		)
		{
			TerrainCollider terrainCollider = collider.terCollider;
			bool isFindNormal = false;
			RaycastHit hit;
			Vector3 normal = collider.terCollider.terrainData.GetInterpolatedNormal ((pos.x - collider.terCollider.transform.position.x) / collider.terCollider.terrainData.size.x, (pos.z - collider.terCollider.transform.position.z) / collider.terCollider.terrainData.size.z);
			if (terrainCollider.Raycast (new Ray (pos, normal), out hit, 1 + radius)) {
				pos = hit.point + normal * radius;
				contactCollider = collider;
				contactColliderCount++;
				isFindNormal = true;
			} else if (terrainCollider.Raycast (new Ray (pos, -normal), out hit, 1 + radius)) {
				if (Vector3.Distance (hit.point, pos) < radius) {
					pos = hit.point + normal * radius;
					contactCollider = collider;
					contactColliderCount++;
					isFindNormal = true;
				}
			}
			if (isFindNormal) {
				// Only an offset from the origin that points into the surface is corrected; a
				// normal component longer than bLength is left as is.
				Vector3 normalForce = pos - tPos;
				if (Vector3.Dot (-normal, normalForce) <= 0) {
					return pos;
				}

				Vector3 projectedNormalForce = Vector3.Dot (normalForce, -normal) /
				                               (normal.magnitude * normal.magnitude) *
				                               -normal;
				if (projectedNormalForce.magnitude > bLength) {
					return pos;
				}

				Vector3 parallelForce = normalForce - projectedNormalForce;
				if (parallelForce.magnitude != 0) {
					// The parallel length keeps the total at bLength: with bLength 1 and a normal
					// part of 0.6 it is 0.8.
					float parallelLength = Mathf.Sqrt (bLength * bLength - Mathf.Pow (projectedNormalForce.magnitude, 2));
					parallelForce = parallelForce.normalized * parallelLength;
					pos = tPos + projectedNormalForce + parallelForce;
				} else {
					// With no parallel offset, the tangential part of this substep's motion
					// supplies a direction; if that is also zero, a random direction with its
					// normal part removed is used.
					float parallelLength = Mathf.Sqrt (bLength * bLength - Mathf.Pow (projectedNormalForce.magnitude, 2));
					Vector3 parallelV = 
						Vector3.Dot (motion, -normal) /
						(normal.magnitude * normal.magnitude) *
						-normal;
					parallelForce = motion - parallelV;
					if (parallelForce.magnitude != 0) {
						parallelForce = parallelForce.normalized * parallelLength;
						pos = tPos + projectedNormalForce + parallelForce;
					} else {
						parallelForce = Vector3.zero;
						parallelForce.x = UnityEngine.Random.Range (0.1f, 1);
						parallelForce.y = UnityEngine.Random.Range (0.1f, 1);
						parallelForce.z = UnityEngine.Random.Range (0.1f, 1);
						parallelV = 
							Vector3.Dot (parallelForce, -normal) /
							(normal.magnitude * normal.magnitude) *
							-normal;
						parallelForce -= parallelV;
						parallelForce = parallelForce.normalized * parallelLength;
						pos = tPos + projectedNormalForce + parallelForce;
					}
				}
			}
			return pos;
		}

		/// <summary>
		/// Pushes the tip out of another bone's sphere to the summed radius along the line between
		/// centers, then restores bone length. It records no contact.
		/// </summary>
		protected Vector3 DoSelfSphereCollision (
			Vector3 pos, Vector3 tPos, float radius, Vector3 pos2, float radius2
		)
		{
			float distance = Vector3.Distance (pos, pos2);
			if (distance <= radius + radius2) {
				Vector3 normal = (pos - pos2).normalized;
				pos = pos2 + normal * (radius + radius2);
				pos = (pos - tPos).normalized * bLength + tPos;
			}
			return pos;
		}

		protected Vector3 DoSphereCollision (
			Vector3 pos, Vector3 tPos, float radius, PhysicalBoneCollider collider
		)
		{
			return DoSphereCollision (pos, tPos, collider.position, radius, collider);
		}

		/// <summary>
		/// Sphere push-out around an arbitrary center using the collider's radius. Capsule ends
		/// reuse it with their end centers. It records the contact for friction.
		/// </summary>
		protected Vector3 DoSphereCollision (
			Vector3 pos, Vector3 tPos, Vector3 center, float radius, PhysicalBoneCollider collider
		)
		{
			float distance = Vector3.Distance (pos, center);
			if (distance <= radius + collider.radius) {
				Vector3 normal = (pos - center).normalized;
				pos = center + normal * (radius + collider.radius);
				pos = (pos - tPos).normalized * bLength + tPos;
				contactCollider = collider;
				contactColliderCount++;
			}
			return pos;
		}

		protected Vector3 DoCapsuleCollision (
			Vector3 pos, Vector3 tPos, float radius, PhysicalBoneCollider collider
		)
		{
			Vector3 cylinderDirection = 
				(collider.GetCylinderAxisRotation () * Vector3.forward).normalized
			* collider.length;
			Vector3 p1 = pos - (collider.position - cylinderDirection / 2);
			Vector3 p2 = pos - (collider.position + cylinderDirection / 2);
			// Beyond either end of the segment, the nearest part is that end's hemisphere, so the
			// sphere test is used there.
			if (Vector3.Dot (p1, cylinderDirection) < 0) {
				return DoSphereCollision (pos, tPos, collider.position - cylinderDirection / 2, radius, collider);
			} else if (Vector3.Dot (p2, -cylinderDirection) < 0) {
				return DoSphereCollision (pos, tPos, collider.position + cylinderDirection / 2, radius, collider);
			}

			Vector3 normal = Vector3.Cross (Vector3.Cross (cylinderDirection, p1), cylinderDirection).normalized;
			// Perpendicular distance from the capsule axis; the tip is moved outward by the
			// overlap and then set back to bone length.
			float distance = Mathf.Abs (Vector3.Dot (normal, p1));
			if (distance <= collider.radius + radius) {
				pos += normal * (collider.radius + radius - distance);
				pos = (pos - tPos).normalized * bLength + tPos;
				contactCollider = collider;
				contactColliderCount++;
			}
			return pos;
		}
	}
}
