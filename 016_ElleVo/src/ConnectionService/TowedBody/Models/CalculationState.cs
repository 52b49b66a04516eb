/*
 * Holds one towed-body calculation snapshot: the reference position, elevation and heading, the
 * offset, depth and cable values, and the resulting target position and elevation, stamped with
 * LastModified.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System;

namespace ElleVo.ConnectionService.TowedBody.Models
{
    internal class CalculationState
    {
        /// <summary>
        /// Every position, length and the heading start as Invalid. CatenaryFactor and LastModified
        /// are not set here and keep their default values.
        /// </summary>
        public CalculationState()
        {
            ReferenceGeographic2D = Geographic2D.Invalid;
            ReferenceElevation = Length.Invalid;
            ReferenceHeading = Angle.Invalid;
            ZOffset = Length.Invalid;
            Depth = Length.Invalid;
            CableLength = Length.Invalid;
            EffectiveCableLength = Length.Invalid;
            Layback = Length.Invalid;
            TargetGeographic2D = Geographic2D.Invalid;
            TargetElevation = Length.Invalid;
        }

        public DateTimeOffset LastModified { get; set; }

        public Geographic2D ReferenceGeographic2D { get; set; }

        public Length ReferenceElevation { get; set; }

        public Angle ReferenceHeading { get; set; }

        public Length ZOffset { get; set; }

        public Length Depth { get; set; }

        public Length CableLength { get; set; }

        public Scale CatenaryFactor { get; set; }

        public Length EffectiveCableLength { get; set; }

        public Length Layback { get; set; }

        public Geographic2D TargetGeographic2D { get; set; }

        public Length TargetElevation { get; set; }

        /// <summary>
        /// One shared instance made by the parameterless constructor, so its positions, lengths and
        /// heading read as Invalid.
        /// </summary>
        public static CalculationState Invalid { get; } = new CalculationState();
    }
}
