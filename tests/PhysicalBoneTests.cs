/*
 * Checks PhysicalBoneBase on a one-unit bone: Bone puts a joint Transform at the given point, with
 * the bone's end one unit along +x. Swing calls DoUpdate 150 times with fixed arguments, changing
 * only the angle limit, the colliders, the other bones and a push. The tests then read the end
 * position bonePos, the joint's rotation and the contact count, and the last test drives the
 * simpler update methods directly.
 */
using System.Collections.Generic;
using MelroNex;
using UnityEngine;
using Xunit;

/// <summary>A bone from a joint at the origin to its end at (1, 0, 0), as the README's example builds it.</summary>
public class PhysicalBoneTests : World
{
    static readonly Vector3 Axis = new Vector3(1, 0, 0);

    static PhysicalBoneBase Bone(Vector3 joint, int id = 0, float radius = 0.1f)
    {
        Transform t = new GameObject("Joint").transform;
        t.position = joint;
        var attribute = new BoneAttribute { useIndividualRadius = true, radius = radius };
        return new PhysicalBoneBase(t, attribute, joint + Axis, 1, id);
    }

    /// <summary>
    /// The flags beside others and force are true only when those are given, and the joint's
    /// current position is passed on every call.
    /// </summary>
    static void Swing(PhysicalBoneBase bone, float maxAngle = 180, List<PhysicalBoneCollider> colliders = null, PhysicalBoneBase[] others = null, Vector3 force = default)
    {
        for (int i = 0; i < 150; i++)
            bone.DoUpdate(9.81f, 1, 1, 0, 0.5f, 0.1f, 1, Vector3.zero, maxAngle, Axis, force, Vector3.one, others != null, others ?? new PhysicalBoneBase[0],
                force != Vector3.zero, null, colliders ?? new List<PhysicalBoneCollider>(), 1, Vector3.zero, bone.transform.position, 0.02f);
    }

    [Fact]
    public void DoUpdate_SwingsDownUnderGravityKeepingItsLengthWithinMaxAngle()
    {
        PhysicalBoneBase free = Bone(Vector3.zero), held = Bone(Vector3.zero);
        Swing(free);
        Swing(held, 30);
        // Hanging free, the end drops below y = -0.9 yet stays one unit from the joint, and the
        // joint turns so that its x axis points at the end. With a 30-degree limit the bone stops
        // within 25 to 30.5 degrees of +x.
        Assert.True(free.bonePos.y < -0.9f);
        Assert.Equal(1, free.bonePos.magnitude, 3);
        Assert.True(free.transform.TransformDirection(Axis) == free.bonePos.normalized);
        Assert.InRange(Vector3.Angle(Axis, held.bonePos), 25, 30.5f);
    }

    [Theory]
    [InlineData(PhysicalBoneCollider.ColliderTypes.Sphere)]
    [InlineData(PhysicalBoneCollider.ColliderTypes.Capsule)]
    [InlineData(PhysicalBoneCollider.ColliderTypes.Box)]
    [InlineData(PhysicalBoneCollider.ColliderTypes.Terrain)]
    public void DoUpdate_RestsOnEachKindOfCollider(PhysicalBoneCollider.ColliderTypes kind)
    {
        // Each collider's top lies at y = -0.5 under the bone's swing, which hangs free to y = -1.
        var go = new GameObject("Collider");
        Collider collider;
        // Each top sits at -0.5. The sphere's centre is at -2.5 with radius 2. The capsule lies
        // along z at -1 with Unity's default radius of 0.5. The box's centre is at -1 with half of
        // its height of 1 above that. The flat terrain is placed at -0.5 and spans -5 to 5 in x
        // and z.
        switch (kind)
        {
            case PhysicalBoneCollider.ColliderTypes.Sphere:
                go.transform.position = new Vector3(0.6f, -2.5f, 0);
                collider = go.AddComponent<SphereCollider>();
                ((SphereCollider)collider).radius = 2;
                break;
            case PhysicalBoneCollider.ColliderTypes.Capsule:
                go.transform.position = new Vector3(0.6f, -1, 0);
                collider = go.AddComponent<CapsuleCollider>();
                ((CapsuleCollider)collider).direction = 2;
                break;
            case PhysicalBoneCollider.ColliderTypes.Box:
                go.transform.position = new Vector3(0, -1, 0);
                collider = go.AddComponent<BoxCollider>();
                ((BoxCollider)collider).size = new Vector3(4, 1, 4);
                break;
            default:
                go.transform.position = new Vector3(-5, -0.5f, -5);
                collider = go.AddComponent<TerrainCollider>();
                ((TerrainCollider)collider).terrainData = new TerrainData { size = new Vector3(10, 0, 10) };
                break;
        }
        var wrapped = new PhysicalBoneCollider(collider);
        Assert.Equal(kind, wrapped.colliderType);
        PhysicalBoneBase bone = Bone(Vector3.zero);
        Swing(bone, colliders: new List<PhysicalBoneCollider> { wrapped });
        // The end settles near that surface instead of hanging to -1, and at least one contact is
        // counted.
        Assert.InRange(bone.bonePos.y, -0.6f, -0.35f);
        Assert.True(bone.contactColliderCount > 0);
    }

    [Fact]
    public void DoUpdate_FrictionHoldsTheBoneAgainstASidewaysPush()
    {
        float Slide(PhysicMaterial material)
        {
            BoxCollider box = new GameObject("Floor").AddComponent<BoxCollider>();
            box.transform.position = new Vector3(0, -1, 0);
            box.size = new Vector3(4, 1, 4);
            box.material = material;
            PhysicalBoneBase bone = Bone(Vector3.zero);
            Swing(bone, colliders: new List<PhysicalBoneCollider> { new PhysicalBoneCollider(box) }, force: new Vector3(0, 0, 3));
            return bone.bonePos.z;
        }
        // The floor's top is at -0.5 and the push is 3 along +z. Without a material the end slides
        // past z = 0.3, and with friction of 1 it stays under a third of that.
        float held = Slide(new PhysicMaterial { staticFriction = 1, dynamicFriction = 1 }), slid = Slide(null);
        Assert.True(slid > 0.3f);
        Assert.True(held < slid / 3);
    }

    [Fact]
    public void DoUpdate_KeepsTheBoneOffAnEarlierBone()
    {
        // The later bone hangs from (1, 1, 0) toward the earlier bone's end at (1, 0, 0).
        PhysicalBoneBase first = Bone(Vector3.zero, 0, 0.3f), second = Bone(new Vector3(1, 1, 0), 1, 0.3f);
        Swing(second, others: new[] { first, second });
        // first is never updated, so its end stays at (1, 0, 0). A distance of 0.59 to 0.7 keeps
        // the two ends about 0.3 + 0.3 apart.
        Assert.InRange(Vector3.Distance(second.bonePos, first.bonePos), 0.59f, 0.7f);
    }

    [Fact]
    public void SimpleAndSmoothUpdates_TurnTheBoneTowardItsPoints()
    {
        PhysicalBoneBase bone = Bone(Vector3.zero);
        bone.bonePos = new Vector3(0, 1, 0);
        bone.simpleUpdate(Vector3.zero, 45, Axis, Vector3.zero, Vector3.one);
        // bonePos lies 90 degrees from +x, so the 45-degree limit stops the joint's turn halfway.
        Assert.Equal(45, Vector3.Angle(Axis, bone.transform.TransformDirection(Axis)), 1);

        bone.preSmoothUpdate(Vector3.zero, 180, Axis, Vector3.one, Vector3.zero, Vector3.zero);
        Assert.True(bone.transform.TransformDirection(Axis) == Axis);
        bone.smoothUpdate(Vector3.zero, 180, Axis, Vector3.zero, Vector3.one, Vector3.zero, 0.5f);
        // preSmoothUpdate leaves the joint along +x. The limit of 180 does not bind here, yet the
        // turn ends at 45 degrees, which is half of 90, matching the 0.5 passed.
        Assert.Equal(45, Vector3.Angle(Axis, bone.transform.TransformDirection(Axis)), 1);
    }
}
