/*
 * Holds seven user-editable vehicle settings as one value. Two instances are equal when all seven
 * properties match.
 */
using System;
using ElleVo.Maps;

namespace ElleVo.Vehicles
{
    /// <summary>
    /// A copy of a vehicle's user-editable attributes; equal when every attribute is equal.
    /// </summary>
    public class VehicleAttributes : IEquatable<VehicleAttributes>
    {
        public String Name { get; set; }

        public String Description { get; set; }

        public Int32 MMSI { get; set; }

        public Boolean ShowCmgArrow { get; set; }

        public String LabelTemplate3D { get; set; }

        public String LabelTemplate2D { get; set; }

        public TextGraphicConfig TextGraphicConfig { get; set; }

        /// <summary>
        /// Null is never equal, and the same instance is always equal without comparing any fields.
        /// </summary>
        public bool Equals(VehicleAttributes other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Strings compare by value; TextGraphicConfig goes through static object.Equals, so
            // two nulls count as equal and otherwise its own Equals decides.
            return Name == other.Name && Description == other.Description && MMSI == other.MMSI &&
                   ShowCmgArrow == other.ShowCmgArrow && LabelTemplate3D == other.LabelTemplate3D &&
                   LabelTemplate2D == other.LabelTemplate2D && Equals(TextGraphicConfig, other.TextGraphicConfig);
        }

        public override bool Equals(object obj) => Equals(obj as VehicleAttributes);

        /// <summary>
        /// Only Name and MMSI feed the hash, so any instances that are equal share a hash; a null
        /// Name hashes like an empty one.
        /// </summary>
        public override int GetHashCode() => (Name ?? String.Empty).GetHashCode() ^ MMSI;
    }
}
