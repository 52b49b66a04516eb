/*
 * Snapshot of the last body pose accepted by ArticulatedFrame.UpdateBody, with its time in UTC.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.Models
{
    internal class ArticulatedFrameState
    {
        public Guid Id { get; set; }
        public DateTime LastModifiedUtc { get; set; }

        public Geographic2D Geographic2D { get; set; }
        public Length Elevation { get; set; }
        public Angle Heading { get; set; }
        public Angle Pitch { get; set; }
        public Angle Roll { get; set; }

        /// <summary>
        /// One shared sentinel instance used before any valid update. Its setters are public, so
        /// changing it would affect every holder.
        /// </summary>
        public static readonly ArticulatedFrameState Invalid = new ArticulatedFrameState() { Id = Guid.Empty, LastModifiedUtc = DateTime.MinValue, Geographic2D = Geographic2D.Invalid, Elevation = Length.Invalid, Heading = Angle.Invalid, Pitch = Angle.Invalid, Roll = Angle.Invalid };
    }
}
