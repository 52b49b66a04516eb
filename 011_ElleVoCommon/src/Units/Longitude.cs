namespace ElleVo.Common.Units
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Runtime.Serialization;
    using System.Xml.Linq;

    /// <summary>
    /// A geographic longitude: an angle in decimal degrees, positive east of the prime meridian
    /// and negative west of it.
    /// </summary>
    /// <remarks>
    /// Formatting uses the <see cref="Angle"/> d/m/s tokens plus 'i' for the hemisphere letter
    /// (E or W), for example "d° mm.mmmm' i" prints 12.5° west as "12° 30.0000' W". Parsing accepts
    /// the same forms, with the hemisphere letter before or after the number, or a sign.
    /// </remarks>
    [DataContract(Name = "Longitude")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public partial struct Longitude : IFormattable, IComparable, IComparable<Longitude>, IEquatable<Longitude>
    {
        /// <summary>
        /// The format used by <see cref="ToString()"/> and by a null, empty or "G" format. The
        /// program sets it from the geodetic coordinate format preference.
        /// </summary>
        public static string DefaultDisplayFormat = "d° mm.mmmmm' i";

        /// <summary>An invalid longitude (NaN degrees).</summary>
        public static readonly Longitude Invalid = new Longitude(double.NaN);

        /// <summary>A longitude of zero degrees.</summary>
        public static readonly Longitude Empty = new Longitude(0.0);

        /// <summary>The prime meridian, zero degrees.</summary>
        public static readonly Longitude PrimeMeridian = new Longitude(0.0);

        /// <summary>The antimeridian, 180 degrees.</summary>
        public static readonly Longitude AntiMeridian = new Longitude(180.0);

        /// <summary>
        /// Signed decimal degrees.
        /// </summary>
        private double value;

        #region Constructors

        /// <summary>
        /// Creates a longitude from signed decimal degrees.
        /// </summary>
        public Longitude(double decimalDegrees)
        {
            this.value = decimalDegrees;
        }

        /// <summary>
        /// Creates a longitude from signed decimal degrees; null gives an invalid longitude.
        /// </summary>
        public Longitude(double? decimalDegrees)
        {
            this.value = decimalDegrees ?? double.NaN;
        }

        /// <summary>
        /// Creates a longitude from an angle in any angle unit.
        /// </summary>
        public Longitude(Angle angle)
        {
            this.value = angle.DecimalDegrees;
        }

        /// <summary>
        /// Copies a longitude.
        /// </summary>
        public Longitude(Longitude longitude)
        {
            this.value = longitude.value;
        }

        /// <summary>
        /// Creates a longitude from whole degrees and decimal minutes in a hemisphere. With a
        /// hemisphere the parts are taken as magnitudes; with <see cref="LongitudeHemisphere.None"/>
        /// the sign of the degrees is used.
        /// </summary>
        public Longitude(int degrees, double decimalMinutes, LongitudeHemisphere hemisphere)
        {
            this.value = ToDecimalDegrees(degrees, decimalMinutes, hemisphere);
        }

        /// <summary>
        /// Creates a longitude from degrees, minutes and seconds in a hemisphere.
        /// </summary>
        public Longitude(int degrees, int minutes, double seconds, LongitudeHemisphere hemisphere)
        {
            this.value = ToDecimalDegrees(degrees, minutes, seconds, hemisphere);
        }

        /// <summary>
        /// Parses a longitude in the current culture.
        /// </summary>
        /// <exception cref="ArgumentException">The text cannot be read.</exception>
        public Longitude(string value)
            : this(value, CultureInfo.CurrentCulture)
        {
        }

        /// <summary>
        /// Parses a longitude such as "-122.5", "122 30.5 W", "E12°30'15.2\"" or "122° 30.5' W".
        /// </summary>
        /// <exception cref="ArgumentException">The text cannot be read.</exception>
        public Longitude(string value, CultureInfo culture)
        {
            this.value = GeographicAngle.ParseDecimalDegrees(value, culture, 'E', 'W');
        }

        /// <summary>
        /// Reads a longitude written by <see cref="ToXElement"/> (a "Value" attribute in decimal
        /// degrees), or an <see cref="Angle"/> element.
        /// </summary>
        public Longitude(XElement element)
        {
            var uom = element.Attribute("UoM");
            if (uom != null)
                this.value = new Angle(element).DecimalDegrees;
            else
                this.value = (double)element.Attribute("Value");
        }

        /// <summary>
        /// Reads a longitude from XML, falling back to the default value when the element is
        /// missing or unreadable.
        /// </summary>
        public Longitude(XElement element, Longitude defaultValue)
        {
            try
            {
                this = new Longitude(element);
            }
            catch
            {
                this.value = defaultValue.value;
            }
        }

        #endregion

        #region Properties

        private string DebuggerDisplay => string.Format(CultureInfo.InvariantCulture, "{0:F9}°", this.value);

        /// <summary>Gets the longitude in signed decimal degrees.</summary>
        [DataMember(Name = "Value")]
        public double DecimalDegrees
        {
            get => this.value;
            private set => this.value = value;
        }

        /// <summary>Gets the longitude in signed decimal degrees.</summary>
        public double Value => this.value;

        /// <summary>Gets the longitude in signed radians.</summary>
        public double Radians => this.value * Angle.RadiansPerDegree;

        /// <summary>Gets the longitude as an angle in degrees.</summary>
        public Angle Angle => Angle.FromDegrees(this.value);

        /// <summary>
        /// Gets the hemisphere: East for zero and above, West below zero, None when invalid.
        /// </summary>
        public LongitudeHemisphere Hemisphere
        {
            get
            {
                if (double.IsNaN(this.value))
                    return LongitudeHemisphere.None;
                return this.value < 0 ? LongitudeHemisphere.West : LongitudeHemisphere.East;
            }
        }

        /// <summary>Gets the whole degrees, truncated toward zero and signed.</summary>
        public int Degrees => this.Angle.Degrees;

        /// <summary>Gets the whole minutes part (unsigned).</summary>
        public int Minutes => this.Angle.Minutes;

        /// <summary>Gets the seconds part (unsigned).</summary>
        public double Seconds => this.Angle.Seconds;

        /// <summary>Gets the minutes part with its decimal fraction (unsigned).</summary>
        public double DecimalMinutes => this.Angle.DecimalMinutes;

        public bool IsEmpty => this.value == 0.0;

        public bool IsInfinity => double.IsInfinity(this.value);

        public bool IsInvalid => double.IsNaN(this.value);

        public bool IsValid => !double.IsNaN(this.value);

        #endregion

        #region Factories

        public static Longitude FromDegrees(double value) => new Longitude(value);

        public static Longitude FromDegrees(double? value) => value.HasValue ? new Longitude(value.Value) : Invalid;

        public static Longitude FromRadians(double value) => new Longitude(value * Angle.DegreesPerRadian);

        public static Longitude FromRadians(double? value) => value.HasValue ? FromRadians(value.Value) : Invalid;

        public static Longitude FromAngle(Angle angle) => new Longitude(angle);

        /// <summary>
        /// Builds a longitude from a value and an EPSG angle unit of measure code.
        /// </summary>
        public static Longitude FromEpsgUom(double value, int epsgUomCode) => new Longitude(Angle.FromEpsgUom(value, epsgUomCode));

        public static Longitude FromEpsgUom(double value, AngleUoMCode epsgUomCode) => new Longitude(Angle.FromEpsgUom(value, epsgUomCode));

        /// <summary>
        /// Builds a longitude from degrees, minutes and seconds taken as magnitudes, in a
        /// hemisphere.
        /// </summary>
        public static Longitude FromDMS(int degrees, int minutes, double seconds, LongitudeHemisphere hemisphere) =>
            new Longitude(ToDecimalDegrees(degrees, minutes, seconds, hemisphere));

        /// <summary>
        /// Builds a longitude from degrees and decimal minutes taken as magnitudes, in a hemisphere.
        /// </summary>
        public static Longitude FromDM(int degrees, double decimalMinutes, LongitudeHemisphere hemisphere) =>
            new Longitude(ToDecimalDegrees(degrees, decimalMinutes, hemisphere));

        /// <summary>
        /// Converts degrees and decimal minutes to signed decimal degrees. West makes the result
        /// negative and East positive; None keeps the sign of <paramref name="degrees"/>.
        /// </summary>
        public static double ToDecimalDegrees(int degrees, double decimalMinutes, LongitudeHemisphere hemisphere)
        {
            switch (hemisphere)
            {
                case LongitudeHemisphere.East:
                    return Math.Abs(degrees) + Math.Abs(decimalMinutes) / 60.0;
                case LongitudeHemisphere.West:
                    return -(Math.Abs(degrees) + Math.Abs(decimalMinutes) / 60.0);
                default:
                    return Angle.ToDecimalDegrees(degrees, decimalMinutes);
            }
        }

        /// <summary>
        /// Converts degrees, minutes and seconds to signed decimal degrees. West makes the result
        /// negative and East positive; None keeps the sign of <paramref name="degrees"/>.
        /// </summary>
        public static double ToDecimalDegrees(int degrees, int minutes, double seconds, LongitudeHemisphere hemisphere)
        {
            var magnitude = Math.Abs(degrees) + Math.Abs(minutes) / 60.0 + Math.Abs(seconds) / Angle.ArcSecondsPerDegree;
            switch (hemisphere)
            {
                case LongitudeHemisphere.East:
                    return magnitude;
                case LongitudeHemisphere.West:
                    return -magnitude;
                default:
                    return Angle.ToDecimalDegrees(degrees, minutes, seconds);
            }
        }

        public static Longitude Parse(string value) => new Longitude(value, CultureInfo.CurrentCulture);

        public static Longitude Parse(string value, CultureInfo culture) => new Longitude(value, culture);

        public static bool TryParse(string value, out Longitude result) => TryParse(value, CultureInfo.CurrentCulture, out result);

        public static bool TryParse(string value, CultureInfo culture, out Longitude result)
        {
            try
            {
                result = new Longitude(value, culture);
                return true;
            }
            catch (ArgumentException)
            {
                result = Invalid;
                return false;
            }
        }

        public static explicit operator Longitude?(XElement element)
        {
            if (element == null)
                return null;
            try
            {
                return new Longitude(element);
            }
            catch
            {
                return null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the longitude in decimal degrees as the "Value" attribute.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name, new XAttribute("Value", this.value));
        }

        public Longitude Add(Longitude value) => new Longitude(this.value + value.value);

        public Longitude Add(Angle value) => new Longitude(this.value + value.DecimalDegrees);

        public Longitude AddDegrees(double degrees) => new Longitude(this.value + degrees);

        public Longitude Subtract(Longitude value) => new Longitude(this.value - value.value);

        public Longitude Subtract(Angle value) => new Longitude(this.value - value.DecimalDegrees);

        public Longitude Multiply(double value) => new Longitude(this.value * value);

        public Longitude Divide(double value) => new Longitude(this.value / value);

        public Longitude Absolute() => new Longitude(Math.Abs(this.value));

        public Longitude Inverse() => new Longitude(-this.value);

        public Longitude Round(int decimals) => new Longitude(Math.Round(this.value, decimals));

        /// <summary>
        /// Wraps the longitude into the range -180° to 180°: 190° gives -170° and -190° gives 170°.
        /// Values already in range, including both ends, are unchanged.
        /// </summary>
        public Longitude Normalize()
        {
            if (double.IsNaN(this.value) || double.IsInfinity(this.value))
                return this;

            double newValue = this.value % 360.0;
            if (newValue > 180.0)
                newValue -= 360.0;
            else if (newValue < -180.0)
                newValue += 360.0;
            return new Longitude(newValue);
        }

        /// <summary>
        /// Wraps the longitude into the range 0° (inclusive) to 360° (exclusive).
        /// </summary>
        public Longitude NormalizePositive()
        {
            if (double.IsNaN(this.value) || double.IsInfinity(this.value))
                return this;

            double newValue = this.value % 360.0;
            if (newValue < 0)
                newValue += 360.0;
            return new Longitude(newValue);
        }

        public Angle ToAngle() => Angle.FromDegrees(this.value);

        public override string ToString() => ToString(DefaultDisplayFormat, CultureInfo.CurrentCulture);

        public string ToString(string format) => ToString(format, CultureInfo.CurrentCulture);

        /// <summary>
        /// Formats with the <see cref="Angle"/> d/m/s tokens; 'i' prints the hemisphere letter
        /// (E or W) and makes the number unsigned. Null, empty or "G" uses
        /// <see cref="DefaultDisplayFormat"/>.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            return GeographicAngle.Format(this.value, format, formatProvider, DefaultDisplayFormat, 'E', 'W');
        }

        /// <summary>
        /// Compares decimal degrees exactly; two invalid longitudes are equal.
        /// </summary>
        public bool Equals(Longitude other) => this.value.Equals(other.value);

        /// <summary>
        /// Compares decimal degrees rounded to the given decimals; two invalid longitudes are equal.
        /// </summary>
        public bool Equals(Longitude other, int decimals)
        {
            if (this.IsInvalid && other.IsInvalid)
                return true;
            if (this.IsInfinity && other.IsInfinity)
                return true;
            return Math.Round(this.value, decimals).Equals(Math.Round(other.value, decimals));
        }

        public override bool Equals(object obj) => obj is Longitude longitude && Equals(longitude);

        public override int GetHashCode() => this.value.GetHashCode();

        public int CompareTo(Longitude other) => this.value.CompareTo(other.value);

        public int CompareTo(object obj)
        {
            if (obj is Longitude longitude)
                return CompareTo(longitude);
            throw new ArgumentException("Object is not a Longitude.");
        }

        #endregion

        #region Operators

        public static Longitude operator +(Longitude left, Longitude right) => left.Add(right);

        public static Longitude operator -(Longitude left, Longitude right) => left.Subtract(right);

        public static Longitude operator -(Longitude value) => value.Inverse();

        public static Longitude operator *(Longitude left, double right) => left.Multiply(right);

        public static Longitude operator *(double left, Longitude right) => right.Multiply(left);

        public static Longitude operator /(Longitude left, double right) => left.Divide(right);

        public static bool operator ==(Longitude left, Longitude right) => left.Equals(right);

        public static bool operator !=(Longitude left, Longitude right) => !left.Equals(right);

        public static bool operator <(Longitude left, Longitude right) => left.value < right.value;

        public static bool operator >(Longitude left, Longitude right) => left.value > right.value;

        public static bool operator <=(Longitude left, Longitude right) => left.value <= right.value;

        public static bool operator >=(Longitude left, Longitude right) => left.value >= right.value;

        public static explicit operator Angle(Longitude value) => value.Angle;

        public static explicit operator double(Longitude value) => value.value;

        public static explicit operator Longitude(double value) => new Longitude(value);

        #endregion
    }
}
