/*
 * Holds one set of IMU settings: a lever arm as three lengths and mounting roll, pitch and heading
 * as angles. It offers a copy constructor and field-by-field equality. Imu keeps one instance as
 * its cache, and its ApplyConfigAsync compares a caller's instance against it.
 */
namespace ElleVo.IO.Lodestar.Config
{
    using ElleVo.Common.ViewModel;
    using ElleVo.Common.Units;
    using System;

    internal class ImuConfig : BindableObject, IEquatable<ImuConfig>
    {
        /// <summary>
        /// Every field starts as Invalid and stays that way until a sync or a setter writes it.
        /// </summary>
        public ImuConfig()
        {
            Forward = Length.Invalid;
            Starboard  = Length.Invalid;
            Down = Length.Invalid;
            Roll = Angle.Invalid;
            Pitch = Angle.Invalid;
            Heading = Angle.Invalid;
        }

        /// <summary>
        /// Copies each of the six fields, so changes to the copy's properties do not show in the
        /// source.
        /// </summary>
        public ImuConfig(ImuConfig other)
        {
            Forward = other.Forward;
            Starboard = other.Starboard;
            Down = other.Down;
            Roll = other.Roll;
            Pitch = other.Pitch;
            Heading = other.Heading;
        }

        public Length Forward { get; set; }

        public Length Starboard { get; set; }

        public Length Down { get; set; }

        public Angle Roll { get; set; }

        public Angle Pitch { get; set; }

        public Angle Heading { get; set; }

        /// <summary>
        /// Two configs are equal only when all six fields match through their own Equals.
        /// </summary>
        public bool Equals(ImuConfig other)
        {
            // Checks whether the compared object is null.
            if (ReferenceEquals(other, null))
                return false;

            // Checks whether the compared object references the same data.
            if (ReferenceEquals(this, other))
                return true;

            return Forward.Equals(other.Forward) &&
                   Starboard.Equals(other.Starboard) &&
                   Down.Equals(other.Down) &&
                   Roll.Equals(other.Roll) &&
                   Pitch.Equals(other.Pitch) &&
                   Heading.Equals(other.Heading);
        }
    }
}
