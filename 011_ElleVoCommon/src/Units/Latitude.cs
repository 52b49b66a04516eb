namespace ElleVo.Common.Units
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Runtime.Serialization;
    using System.Xml.Linq;

    /// <summary>
    /// A geographic latitude: an angle in decimal degrees, positive north of the equator and
    /// negative south of it.
    /// </summary>
    /// <remarks>
    /// Formatting uses the <see cref="Angle"/> d/m/s tokens plus 'i' for the hemisphere letter
    /// (N or S), for example "d° mm.mmmm' i" prints 12.5° south as "12° 30.0000' S". Parsing accepts
    /// the same forms, with the hemisphere letter before or after the number, or a sign.
    /// </remarks>
    [DataContract(Name = "Latitude")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public partial struct Latitude : IFormattable, IComparable, IComparable<Latitude>, IEquatable<Latitude>
    {
        /// <summary>
        /// The format used by <see cref="ToString()"/> and by a null, empty or "G" format. The
        /// program sets it from the geodetic coordinate format preference.
        /// </summary>
        public static string DefaultDisplayFormat = "d° mm.mmmmm' i";

        /// <summary>An invalid latitude (NaN degrees).</summary>
        public static readonly Latitude Invalid = new Latitude(double.NaN);

        /// <summary>A latitude of zero degrees.</summary>
        public static readonly Latitude Empty = new Latitude(0.0);

        /// <summary>The equator, zero degrees.</summary>
        public static readonly Latitude Equator = new Latitude(0.0);

        /// <summary>The north pole, 90 degrees.</summary>
        public static readonly Latitude NorthPole = new Latitude(90.0);

        /// <summary>The south pole, -90 degrees.</summary>
        public static readonly Latitude SouthPole = new Latitude(-90.0);

        /// <summary>
        /// Signed decimal degrees.
        /// </summary>
        private double value;

        #region Constructors

        /// <summary>
        /// Creates a latitude from signed decimal degrees.
        /// </summary>
        public Latitude(double decimalDegrees)
        {
            this.value = decimalDegrees;
        }

        /// <summary>
        /// Creates a latitude from signed decimal degrees; null gives an invalid latitude.
        /// </summary>
        public Latitude(double? decimalDegrees)
        {
            this.value = decimalDegrees ?? double.NaN;
        }

        /// <summary>
        /// Creates a latitude from an angle in any angle unit.
        /// </summary>
        public Latitude(Angle angle)
        {
            this.value = angle.DecimalDegrees;
        }

        /// <summary>
        /// Copies a latitude.
        /// </summary>
        public Latitude(Latitude latitude)
        {
            this.value = latitude.value;
        }

        /// <summary>
        /// Creates a latitude from whole degrees and decimal minutes in a hemisphere. With a
        /// hemisphere the parts are taken as magnitudes; with <see cref="LatitudeHemisphere.None"/>
        /// the sign of the degrees is used.
        /// </summary>
        public Latitude(int degrees, double decimalMinutes, LatitudeHemisphere hemisphere)
        {
            this.value = ToDecimalDegrees(degrees, decimalMinutes, hemisphere);
        }

        /// <summary>
        /// Creates a latitude from degrees, minutes and seconds in a hemisphere.
        /// </summary>
        public Latitude(int degrees, int minutes, double seconds, LatitudeHemisphere hemisphere)
        {
            this.value = ToDecimalDegrees(degrees, minutes, seconds, hemisphere);
        }

        /// <summary>
        /// Parses a latitude in the current culture.
        /// </summary>
        /// <exception cref="ArgumentException">The text cannot be read.</exception>
        public Latitude(string value)
            : this(value, CultureInfo.CurrentCulture)
        {
        }

        /// <summary>
        /// Parses a latitude such as "-12.5", "12 30.5 S", "N12°30'15.2\"" or "12° 30.5' S".
        /// </summary>
        /// <exception cref="ArgumentException">The text cannot be read.</exception>
        public Latitude(string value, CultureInfo culture)
        {
            this.value = GeographicAngle.ParseDecimalDegrees(value, culture, 'N', 'S');
        }

        /// <summary>
        /// Reads a latitude written by <see cref="ToXElement"/> (a "Value" attribute in decimal
        /// degrees), or an <see cref="Angle"/> element.
        /// </summary>
        public Latitude(XElement element)
        {
            var uom = element.Attribute("UoM");
            if (uom != null)
                this.value = new Angle(element).DecimalDegrees;
            else
                this.value = (double)element.Attribute("Value");
        }

        /// <summary>
        /// Reads a latitude from XML, falling back to the default value when the element is
        /// missing or unreadable.
        /// </summary>
        public Latitude(XElement element, Latitude defaultValue)
        {
            try
            {
                this = new Latitude(element);
            }
            catch
            {
                this.value = defaultValue.value;
            }
        }

        #endregion

        #region Properties

        private string DebuggerDisplay => string.Format(CultureInfo.InvariantCulture, "{0:F9}°", this.value);

        /// <summary>Gets the latitude in signed decimal degrees.</summary>
        [DataMember(Name = "Value")]
        public double DecimalDegrees
        {
            get => this.value;
            private set => this.value = value;
        }

        /// <summary>Gets the latitude in signed decimal degrees.</summary>
        public double Value => this.value;

        /// <summary>Gets the latitude in signed radians.</summary>
        public double Radians => this.value * Angle.RadiansPerDegree;

        /// <summary>Gets the latitude as an angle in degrees.</summary>
        public Angle Angle => Angle.FromDegrees(this.value);

        /// <summary>
        /// Gets the hemisphere: North for zero and above, South below zero, None when invalid.
        /// </summary>
        public LatitudeHemisphere Hemisphere
        {
            get
            {
                if (double.IsNaN(this.value))
                    return LatitudeHemisphere.None;
                return this.value < 0 ? LatitudeHemisphere.South : LatitudeHemisphere.North;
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

        public static Latitude FromDegrees(double value) => new Latitude(value);

        public static Latitude FromDegrees(double? value) => value.HasValue ? new Latitude(value.Value) : Invalid;

        public static Latitude FromRadians(double value) => new Latitude(value * Angle.DegreesPerRadian);

        public static Latitude FromRadians(double? value) => value.HasValue ? FromRadians(value.Value) : Invalid;

        public static Latitude FromAngle(Angle angle) => new Latitude(angle);

        /// <summary>
        /// Builds a latitude from a value and an EPSG angle unit of measure code.
        /// </summary>
        public static Latitude FromEpsgUom(double value, int epsgUomCode) => new Latitude(Angle.FromEpsgUom(value, epsgUomCode));

        public static Latitude FromEpsgUom(double value, AngleUoMCode epsgUomCode) => new Latitude(Angle.FromEpsgUom(value, epsgUomCode));

        /// <summary>
        /// Builds a latitude from degrees, minutes and seconds taken as magnitudes, in a
        /// hemisphere.
        /// </summary>
        public static Latitude FromDMS(int degrees, int minutes, double seconds, LatitudeHemisphere hemisphere) =>
            new Latitude(ToDecimalDegrees(degrees, minutes, seconds, hemisphere));

        /// <summary>
        /// Builds a latitude from degrees and decimal minutes taken as magnitudes, in a hemisphere.
        /// </summary>
        public static Latitude FromDM(int degrees, double decimalMinutes, LatitudeHemisphere hemisphere) =>
            new Latitude(ToDecimalDegrees(degrees, decimalMinutes, hemisphere));

        /// <summary>
        /// Converts degrees and decimal minutes to signed decimal degrees. South makes the result
        /// negative and North positive; None keeps the sign of <paramref name="degrees"/>.
        /// </summary>
        public static double ToDecimalDegrees(int degrees, double decimalMinutes, LatitudeHemisphere hemisphere)
        {
            switch (hemisphere)
            {
                case LatitudeHemisphere.North:
                    return Math.Abs(degrees) + Math.Abs(decimalMinutes) / 60.0;
                case LatitudeHemisphere.South:
                    return -(Math.Abs(degrees) + Math.Abs(decimalMinutes) / 60.0);
                default:
                    return Angle.ToDecimalDegrees(degrees, decimalMinutes);
            }
        }

        /// <summary>
        /// Converts degrees, minutes and seconds to signed decimal degrees. South makes the result
        /// negative and North positive; None keeps the sign of <paramref name="degrees"/>.
        /// </summary>
        public static double ToDecimalDegrees(int degrees, int minutes, double seconds, LatitudeHemisphere hemisphere)
        {
            var magnitude = Math.Abs(degrees) + Math.Abs(minutes) / 60.0 + Math.Abs(seconds) / Angle.ArcSecondsPerDegree;
            switch (hemisphere)
            {
                case LatitudeHemisphere.North:
                    return magnitude;
                case LatitudeHemisphere.South:
                    return -magnitude;
                default:
                    return Angle.ToDecimalDegrees(degrees, minutes, seconds);
            }
        }

        public static Latitude Parse(string value) => new Latitude(value, CultureInfo.CurrentCulture);

        public static Latitude Parse(string value, CultureInfo culture) => new Latitude(value, culture);

        public static bool TryParse(string value, out Latitude result) => TryParse(value, CultureInfo.CurrentCulture, out result);

        public static bool TryParse(string value, CultureInfo culture, out Latitude result)
        {
            try
            {
                result = new Latitude(value, culture);
                return true;
            }
            catch (ArgumentException)
            {
                result = Invalid;
                return false;
            }
        }

        public static explicit operator Latitude?(XElement element)
        {
            if (element == null)
                return null;
            try
            {
                return new Latitude(element);
            }
            catch
            {
                return null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the latitude in decimal degrees as the "Value" attribute.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name, new XAttribute("Value", this.value));
        }

        public Latitude Add(Latitude value) => new Latitude(this.value + value.value);

        public Latitude Add(Angle value) => new Latitude(this.value + value.DecimalDegrees);

        public Latitude AddDegrees(double degrees) => new Latitude(this.value + degrees);

        public Latitude Subtract(Latitude value) => new Latitude(this.value - value.value);

        public Latitude Subtract(Angle value) => new Latitude(this.value - value.DecimalDegrees);

        public Latitude Multiply(double value) => new Latitude(this.value * value);

        public Latitude Divide(double value) => new Latitude(this.value / value);

        public Latitude Absolute() => new Latitude(Math.Abs(this.value));

        public Latitude Inverse() => new Latitude(-this.value);

        public Latitude Round(int decimals) => new Latitude(Math.Round(this.value, decimals));

        public Angle ToAngle() => Angle.FromDegrees(this.value);

        public override string ToString() => ToString(DefaultDisplayFormat, CultureInfo.CurrentCulture);

        public string ToString(string format) => ToString(format, CultureInfo.CurrentCulture);

        /// <summary>
        /// Formats with the <see cref="Angle"/> d/m/s tokens; 'i' prints the hemisphere letter
        /// (N or S) and makes the number unsigned. Null, empty or "G" uses
        /// <see cref="DefaultDisplayFormat"/>.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            return GeographicAngle.Format(this.value, format, formatProvider, DefaultDisplayFormat, 'N', 'S');
        }

        /// <summary>
        /// Compares decimal degrees exactly; two invalid latitudes are equal.
        /// </summary>
        public bool Equals(Latitude other) => this.value.Equals(other.value);

        /// <summary>
        /// Compares decimal degrees rounded to the given decimals; two invalid latitudes are equal.
        /// </summary>
        public bool Equals(Latitude other, int decimals)
        {
            if (this.IsInvalid && other.IsInvalid)
                return true;
            if (this.IsInfinity && other.IsInfinity)
                return true;
            return Math.Round(this.value, decimals).Equals(Math.Round(other.value, decimals));
        }

        public override bool Equals(object obj) => obj is Latitude latitude && Equals(latitude);

        public override int GetHashCode() => this.value.GetHashCode();

        public int CompareTo(Latitude other) => this.value.CompareTo(other.value);

        public int CompareTo(object obj)
        {
            if (obj is Latitude latitude)
                return CompareTo(latitude);
            throw new ArgumentException("Object is not a Latitude.");
        }

        #endregion

        #region Operators

        public static Latitude operator +(Latitude left, Latitude right) => left.Add(right);

        public static Latitude operator -(Latitude left, Latitude right) => left.Subtract(right);

        public static Latitude operator -(Latitude value) => value.Inverse();

        public static Latitude operator *(Latitude left, double right) => left.Multiply(right);

        public static Latitude operator *(double left, Latitude right) => right.Multiply(left);

        public static Latitude operator /(Latitude left, double right) => left.Divide(right);

        public static bool operator ==(Latitude left, Latitude right) => left.Equals(right);

        public static bool operator !=(Latitude left, Latitude right) => !left.Equals(right);

        public static bool operator <(Latitude left, Latitude right) => left.value < right.value;

        public static bool operator >(Latitude left, Latitude right) => left.value > right.value;

        public static bool operator <=(Latitude left, Latitude right) => left.value <= right.value;

        public static bool operator >=(Latitude left, Latitude right) => left.value >= right.value;

        public static explicit operator Angle(Latitude value) => value.Angle;

        public static explicit operator double(Latitude value) => value.value;

        public static explicit operator Latitude(double value) => new Latitude(value);

        #endregion
    }
}
