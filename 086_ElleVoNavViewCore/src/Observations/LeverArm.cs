using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using System;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// The Lever Arm class
    /// </summary>
    public class LeverArm : ILeverArm, IUniqueName, IEquatable<LeverArm>
    {
        /// <summary>
        /// A lever arm with invalid offset and offset sigma
        /// </summary>
        /// <returns></returns>
        public static LeverArm Invalid()
        {
            // Both the offset and its sigma are invalid, unlike the constructor, which creates
            // empty offsets.
            return new LeverArm { Offset = Engineering3D.Invalid, SigmaOffset = Engineering3D.Invalid };
        }

        /// <summary>
        /// Constructs a lever arm.
        /// </summary>
        public LeverArm()
        {
            // Each new arm gets a fresh Id, but Equals ignores the Id, so copies with new Ids
            // still compare equal.
            Id = Guid.NewGuid();
            Name = "name";
            Offset = new Engineering3D();
            SigmaOffset = new Engineering3D();
        }

        /// <summary>
        /// Gets the Id of the lever arm.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets the name of the lever arm.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets the description of the lever arm
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Gets the offset of the lever arm.
        /// </summary>
        public Engineering3D Offset { get; set; }
        /// <summary>
        /// Gets the sigma offset of the lever arm.
        /// </summary>
        public Engineering3D SigmaOffset { get; set; }

        /// <summary>
        /// Determines whethere the specified <see cref="LeverArm"/> is equal to the current <see cref="LeverArm"/>.
        /// </summary>
        /// <param name="other">The other lever arm to compare.</param>
        /// <returns>True if the specified object is equal to the current object, otherwise false.</returns>
        public bool Equals(LeverArm other)
        {
            if (other == null)
            {
                return false;
            }
            // This is a reference check: the == operator is not overloaded in the code here.
            if (other == this)
            {
                return true;
            }

            // Name, Description and both offsets decide equality. Id has no part in it.
            return
                Name == other.Name &&
                Description == other.Description &&
                Offset.Equals(other.Offset) &&
                SigmaOffset.Equals(other.SigmaOffset);
        }
    }
}
