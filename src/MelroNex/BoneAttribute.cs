using System;

namespace MelroNex
{
	/// <summary>
	/// A bone's own settings; PhysicalBoneBase uses them in place of the chain's when the flags are set.
	/// </summary>
	[Serializable]
	public class BoneAttribute
	{
		public bool useIndividualAttribute;
		public float mass = 1;
		public float stiffness;
		public float airFriction;

		public bool useIndividualRadius;
		public float radius;
	}
}
