/*
 * Represents a two-dimensional latitude/longitude point tagged with an integer CRS code. It can be
 * built from Latitude/Longitude objects, decimal degrees, nullable values, a copy or an XML
 * element, and written back with ToXElement using the same attribute names. Equality compares both
 * axes to a number of decimals plus an exact CRS match. Ordering puts longitude first, then
 * latitude. Arithmetic works axis by axis and keeps the left operand's CRS code.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.Common.Coordinates
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [DataContract]
    public class Geographic2D : Coordinate, IEquatable<Geographic2D>, IComparable, IComparable<Geographic2D>
    {
        #region Implementation

        private string DebuggerDisplay => $"{Lat.ToString()} {Lon.ToString()} {CrsCode}";

        #endregion

        #region Constructors

        #region Default

        public Geographic2D()
        {
            // A default instance uses the Invalid markers, so IsValid is false until both axes are
            // set.
            Lat = Latitude.Invalid;
            Lon = Longitude.Invalid;
            CrsCode = 0;
        }

        #endregion

        #region Objects

        public Geographic2D(Latitude lat, Longitude lon)
        {
            Lat = lat;
            Lon = lon;
        }

        public Geographic2D(Latitude lat, Longitude lon, int crs)
        {
            Lat = lat;
            Lon = lon;
            CrsCode = crs;
        }

        #endregion

        #region Decimal degrees

        public Geographic2D(double lat, double lon)
        {
            Lat = new Latitude(lat);
            Lon = new Longitude(lon);
        }

        public Geographic2D(double lat, double lon, int crs)
        {
            Lat = new Latitude(lat);
            Lon = new Longitude(lon);
            CrsCode = crs;
        }

        /// <summary>
        /// A null argument becomes the decimal-degree value of the matching Invalid marker, so a
        /// missing axis reads as invalid.
        /// </summary>
        public Geographic2D(double? lat, double? lon)
        {
            Lat = new Latitude(lat ?? Latitude.Invalid.DecimalDegrees);
            Lon = new Longitude(lon ?? Longitude.Invalid.DecimalDegrees);
        }

        public Geographic2D(double? lat, double? lon, int? crs)
        {
            Lat = new Latitude(lat ?? Latitude.Invalid.DecimalDegrees);
            Lon = new Longitude(lon ?? Longitude.Invalid.DecimalDegrees);
            CrsCode = crs ?? 0;
        }

        #endregion

        #region Copy

        public Geographic2D(Geographic2D value)
        {
            Lat = new Latitude(value.Lat);
            Lon = new Longitude(value.Lon);
            CrsCode = value.CrsCode;
        }

        #endregion

        #region XML

        public Geographic2D(XElement element)
        {
            // Converting a missing attribute to double throws ArgumentNullException, and
            // unparsable text throws FormatException; this constructor lets both escape.
            Lat = new Latitude((double)element.Attribute("Lat"));
            Lon = new Longitude((double)element.Attribute("Lon"));
            // CrsCode is optional in the XML, with 0 passed as its fallback.
            CrsCode = element.GetAttributeValue("CrsCode", 0);
        }

        /// <summary>
        /// Returns null instead of throwing, both for a null element and for any failure inside the
        /// XElement constructor.
        /// </summary>
        public static explicit operator Geographic2D(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            try
            {
                return new Geographic2D(element);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// On any parse failure, all three values are taken from defaultValue, including an axis
        /// that was already assigned before the failure.
        /// </summary>
        public Geographic2D(XElement element, Geographic2D defaultValue)
        {
            try
            {
                Lat = new Latitude((double)element.Attribute("Lat"));
                Lon = new Longitude((double)element.Attribute("Lon"));
                CrsCode = element.GetAttributeValue("CrsCode", 0);
            }
            catch
            {
                Lat = defaultValue.Lat;
                Lon = defaultValue.Lon;
                CrsCode = defaultValue.CrsCode;
            }
        }

        #endregion

        #endregion

        #region Properties

        [DataMember(Name = "Lat")]
        public Latitude Lat { get; set; }

        [DataMember(Name = "Lon")]
        public Longitude Lon { get; set; }

        /// <summary>
        /// X maps to longitude and Y to latitude, so Lat 48.2, Lon 16.4 gives X = 16.4 and Y =
        /// 48.2.
        /// </summary>
        public override double GetXValue()
        {
            return Lon.DecimalDegrees;
        }

        public override double GetYValue()
        {
            return Lat.DecimalDegrees;
        }

        public override double GetZValue()
        {
            return 0;
        }

        public override bool Equals(object obj)
        {
            // A non-Geographic2D argument, including null, falls through to the base class
            // comparison.
            if (!(obj is Geographic2D))
                return base.Equals(obj);
            var o = obj as Geographic2D;
            // Passes 11 to the axis comparisons, while Equals(Geographic2D) and therefore == pass
            // 12.
            if (Lat.Equals(o.Lat, 11) && Lon.Equals(o.Lon, 11) && CrsCode.Equals(o.CrsCode))
                return true;
            return false;
        }

        public static bool operator ==(Geographic2D left, Geographic2D right)
        {
            // Reference equality covers two nulls. The object casts keep the null checks from
            // calling this operator again.
            if (ReferenceEquals(left, right))
                return true;
            if (((object)left == null) || ((object)right == null))
                return false;
            return left.Equals(right);
        }

        public static bool operator !=(Geographic2D left, Geographic2D right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            // Combines the three hashes with XOR.
            return Lat.GetHashCode() ^ Lon.GetHashCode() ^ CrsCode.GetHashCode();
        }

        public override string ToString()
        {
            return ToFormattedString();
        }

        public virtual string ToFormattedString(string separator = " ")
        {
            // Leaves out the CRS code; ToFormattedCRSString appends it, so CrsCode 5 with
            // separator "," ends in ",CRS5".
            return $"{Lat.ToString()}{separator}{Lon.ToString()}";
        }

        public virtual string ToFormattedCRSString(string separator = " ")
        {
            return $"{Lat.ToString()}{separator}{Lon.ToString()}{separator}CRS{CrsCode}";
        }

        public static readonly Geographic2D Invalid = new Geographic2D(Latitude.Invalid, Longitude.Invalid);
        /// <summary>
        /// Backs the settable static Default property, so assigning Default replaces this shared
        /// instance for every caller.
        /// </summary>
        private static Geographic2D defaultValue = new Geographic2D(0, 0);

        public virtual bool IsValid => Lat != Latitude.Invalid && Lon != Longitude.Invalid;

        public virtual bool IsInvalid => !IsValid;

        public static Geographic2D Default
        {
            get => defaultValue;
            set => defaultValue = value;
        }

        #endregion

        #region Public

        #region IEquatable

        public bool Equals(Geographic2D other)
        {
            // A null other throws NullReferenceException when other.Lat is read.
            if (Lat.Equals(other.Lat, 12) && Lon.Equals(other.Lon, 12) && CrsCode.Equals(other.CrsCode))
                return true;
            return false;
        }

        public bool Equals(Geographic2D other, int decimals)
        {
            if (Lat.Equals(other.Lat, decimals) && Lon.Equals(other.Lon, decimals) && CrsCode.Equals(other.CrsCode))
                return true;
            return false;
        }

        #endregion

        #region IComparable

        /// <summary>
        /// Compares longitude before latitude and ignores CrsCode. For example, Lat 10, Lon 5 sorts
        /// after Lat 20, Lon 3, because 5 &gt; 3 decides the result first.
        /// </summary>
        public int CompareTo(Geographic2D other)
        {
            if (Lon < other.Lon)
                return -1;
            if (Lon > other.Lon)
                return 1;
            if (Lat < other.Lat)
                return -1;
            return Lat > other.Lat ? 1 : 0;
        }

        public int CompareTo(object obj)
        {
            var temp = obj as Geographic2D;
            if (temp != null)
            {
                return CompareTo(temp);
            }

            // A null argument also ends here, because the as-cast yields null.
            throw new ArgumentException("Object is not a Geographic2D.");
        }

        #endregion

        #region XML

        /// <summary>
        /// Writes the same Lat, Lon and CrsCode attribute names that the XElement constructors
        /// read, so the output can be parsed back.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var result = new XElement(name,
                new XAttribute("Lat", Lat.DecimalDegrees),
                new XAttribute("Lon", Lon.DecimalDegrees),
                new XAttribute("CrsCode", CrsCode));
            return result;
        }

        #endregion

        #region Math

        public Geographic2D Add(Geographic2D value)
        {
            // Adds each axis with the Latitude and Longitude operators. The right operand's CRS
            // code is dropped, so the operands are assumed to share a CRS.
            return new Geographic2D(Lat + value.Lat, Lon + value.Lon, CrsCode);
        }

        public Geographic2D Subtract(Geographic2D value)
        {
            return new Geographic2D(Lat - value.Lat, Lon - value.Lon, CrsCode);
        }

        /// <summary>
        /// Scales both axes by the same factor and keeps this point's CRS code.
        /// </summary>
        public Geographic2D Multiply(double value)
        {
            return new Geographic2D(Lat * value, Lon * value, CrsCode);
        }

        public Geographic2D Divide(double value)
        {
            // Divides both axes by value using the Latitude and Longitude division operators.
            return new Geographic2D(Lat / value, Lon / value, CrsCode);
        }

        public static Geographic2D operator +(Geographic2D left, Geographic2D right)
        {
            // A null left operand throws NullReferenceException, since the operator calls an
            // instance method on it.
            return left.Add(right);
        }

        public static Geographic2D operator -(Geographic2D left, Geographic2D right)
        {
            return left.Subtract(right);
        }

        public static Geographic2D operator *(Geographic2D left, double right)
        {
            return left.Multiply(right);
        }

        public static Geographic2D operator /(Geographic2D left, double right)
        {
            return left.Divide(right);
        }

        #endregion

        #endregion
    }
}
