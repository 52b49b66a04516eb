using System;
using System.Diagnostics;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.Common.Coordinates
{
    /// <summary>
    /// Latitude and longitude with an ellipsoidal height. The horizontal part behaves as a
    /// Geographic2D, so a Geographic3D can be passed wherever a 2D position is expected.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class Geographic3D : Geographic2D, IEquatable<Geographic3D>
    {
        private string DebuggerDisplay => $"{Lat.ToString()} {Lon.ToString()} {Elevation} {CrsCode}";

        public static new readonly Geographic3D Invalid = new Geographic3D(Latitude.Invalid, Longitude.Invalid, Length.Invalid);

        /// <summary>
        /// Latitude and longitude start Invalid, while the height starts at zero, so setting only
        /// Lat and Lon gives a usable position on the ellipsoid.
        /// </summary>
        public Geographic3D()
        {
            Elevation = Length.Zero;
        }

        public Geographic3D(Latitude lat, Longitude lon, Length elevation) : base(lat, lon)
        {
            Elevation = elevation;
        }

        public Geographic3D(Latitude lat, Longitude lon, Length elevation, int crs) : base(lat, lon, crs)
        {
            Elevation = elevation;
        }

        /// <summary>
        /// Latitude and longitude in decimal degrees.
        /// </summary>
        public Geographic3D(double lat, double lon, Length elevation) : base(lat, lon)
        {
            Elevation = elevation;
        }

        /// <summary>
        /// Keeps the 2D position's CrsCode.
        /// </summary>
        public Geographic3D(Geographic2D geographic2D, Length elevation)
            : base(geographic2D?.Lat ?? Latitude.Invalid, geographic2D?.Lon ?? Longitude.Invalid, geographic2D?.CrsCode ?? 0)
        {
            Elevation = elevation;
        }

        public Geographic3D(Geographic3D value) : base(value)
        {
            Elevation = value.Elevation;
        }

        /// <summary>
        /// Reads the attributes that ToXElement writes; a missing Elevation element gives
        /// Length.Invalid.
        /// </summary>
        public Geographic3D(XElement element) : base(element)
        {
            Elevation = (Length?)element.Element("Elevation") ?? Length.Invalid;
        }

        public Length Elevation { get; set; }

        /// <summary>
        /// Requires the height as well as latitude and longitude.
        /// </summary>
        public override bool IsValid => Is2DValid && Elevation.IsValid;

        /// <summary>
        /// Latitude and longitude only; the height is not looked at.
        /// </summary>
        public bool Is2DValid => base.IsValid;

        public override double GetZValue()
        {
            return Elevation.Value;
        }

        public override string ToFormattedString(string separator = " ")
        {
            return $"{Lat.ToString()}{separator}{Lon.ToString()}{separator}{Elevation.ToElevationString()}";
        }

        public override string ToFormattedCRSString(string separator = " ")
        {
            return $"{ToFormattedString(separator)}{separator}CRS{CrsCode}";
        }

        public override XElement ToXElement(XName name)
        {
            var result = base.ToXElement(name);
            result.Add(Elevation.ToXElement("Elevation"));
            return result;
        }

        public bool Equals(Geographic3D other)
        {
            if (other is null) return false;
            return base.Equals(other) && Elevation.Equals(other.Elevation, 4);
        }

        public override bool Equals(object obj)
        {
            if (obj is Geographic3D other)
            {
                return Equals(other);
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ Elevation.GetHashCode();
        }

        public static bool operator ==(Geographic3D left, Geographic3D right)
        {
            if (ReferenceEquals(left, right)) return true;
            if (left is null || right is null) return false;
            return left.Equals(right);
        }

        public static bool operator !=(Geographic3D left, Geographic3D right)
        {
            return !(left == right);
        }
    }
}
