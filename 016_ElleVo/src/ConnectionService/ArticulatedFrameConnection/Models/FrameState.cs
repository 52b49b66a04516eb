/*
 * Holds the computed pose of one frame at one system time: local and mapping positions, a
 * geographic position and mapping orientation angles. The With methods change the instance they
 * are called on and return it, so they can be chained on a freshly created state. Invalid is a
 * shared instance that consumers compare by reference to tell that no pose exists.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;


namespace ElleVo.ConnectionService.ArticulatedFrameConnection.Models
{
    /// <summary>
    /// Represents the current observation state of a single frame.
    /// </summary>
    class FrameState
    {
        /// <summary>
        /// Every field is set to its unit's Invalid value and the time to TimeSpan.MinValue, so
        /// each validity check in the publisher fails.
        /// </summary>
        public static readonly FrameState Invalid = new FrameState
        {
            SystemTime = TimeSpan.MinValue,
            Geographic3D = Geographic3D.Invalid,
            Local = Engineering3D.Invalid,
            Mapping = Engineering3D.Invalid,
            XRotation = Angle.Invalid,
            YRotation = Angle.Invalid,
            ZRotation = Angle.Invalid
        };

        /// <summary>
        /// The only property with a public setter; the others change only through the With methods.
        /// </summary>
        public TimeSpan SystemTime { get; set; }

        public Engineering3D Local { get; private set; }

        public Engineering3D Mapping { get; private set; }

        public Geographic3D Geographic3D { get; private set; }

        public Angle XRotation { get; private set; }

        public Angle YRotation { get; private set; }

        public Angle ZRotation { get; private set; }

        /// <summary>
        /// Changes this instance rather than making a copy.
        /// </summary>
        public FrameState WithLocal(Engineering3D local)
        {
            Local = local;
            return this;
        }

        public FrameState WithMapping(Engineering3D mapping)
        {
            Mapping = mapping;
            return this;
        }

        public FrameState WithGeographic3D(Geographic3D geographic3D)
        {
            Geographic3D = geographic3D;
            return this;
        }

        public FrameState WithMappingOrientation(Angle xRotation, Angle yRotation, Angle zRotation)
        {
            XRotation = xRotation;
            YRotation = yRotation;
            ZRotation = zRotation;
            return this;
        }
    }
}
