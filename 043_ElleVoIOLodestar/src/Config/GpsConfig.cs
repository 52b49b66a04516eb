/*
 * Holds one set of GPS settings: a lever arm as three lengths and a min/max quality pair, with a
 * copy constructor and field-by-field equality. Gps keeps one instance as its cache of device
 * state, and its ApplyConfigAsync compares a caller's instance against that cache.
 */
namespace ElleVo.IO.Lodestar.Config
{
    using ElleVo.Common.ViewModel;
    using ElleVo.Common.Units;
    using System;

    internal class GpsConfig : BindableObject, IEquatable<GpsConfig>
    {
        /// <summary>
        /// Lever-arm parts start as Length.Invalid and quality values at 0 until a sync or a setter
        /// fills them.
        /// </summary>
        public GpsConfig()
        {
            Forward = Length.Invalid;
            Starboard  = Length.Invalid;
            Down = Length.Invalid;
        }

        /// <summary>
        /// Copies every field, so the copy can be edited and passed to ApplyConfigAsync without
        /// changing the source's properties.
        /// </summary>
        public GpsConfig(GpsConfig other)
        {
            Forward = other.Forward;
            Starboard = other.Starboard;
            Down = other.Down;
            MinQuality = other.MinQuality;
            MaxQuality = other.MaxQuality;
        }

        public Length Forward { get; set; }

        public Length Starboard { get; set; }

        public Length Down { get; set; }

        public int MinQuality { get; set; }

        public int MaxQuality { get; set; }

        public bool Equals(GpsConfig other)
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
                   MinQuality.Equals(other.MinQuality) &&
                   MaxQuality.Equals(other.MaxQuality);
        }
    }
}
