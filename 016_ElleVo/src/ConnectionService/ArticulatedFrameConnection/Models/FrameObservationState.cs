using System;
using ElleVo.Common.Units;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.Models
{
    /// <summary>
    /// Represents the observation state of a single frame in an articulated frame.
    /// </summary>    
    class FrameObservationState
    {
        /// <summary>
        /// Used to match a received state to its Frame by Id; states built from local providers
        /// leave it as Guid.Empty.
        /// </summary>
        public Guid Id { get; set; }

        public Angle Rotation { get; set; }

        /// <summary>
        /// Sentinel whose values are all Invalid.
        /// </summary>
        public static readonly FrameObservationState Invalid = new FrameObservationState
        {
            Id = Guid.Empty,
            Rotation = Angle.Invalid,
            Dx = Length.Invalid,
            Dy = Length.Invalid,
            Dz = Length.Invalid
        };

        public Length Dx { get; set; }

        public Length Dy { get; set; }

        public Length Dz { get; set; }
    }
}
