/*
 * Projected2D is a planar position holding Easting and Northing as Length values, plus a CrsCode
 * from its Coordinate base. It can be built from raw doubles, WPF Points or XML, and it converts
 * back to Points, XML and display strings; the string forms honour the global
 * SecurityViewModel.HidePosition mask. Equality uses a tolerant Length comparison plus CrsCode,
 * while ordering compares exact easting and then northing. Static helpers produce points along the
 * straight line between two positions.
 */
namespace ElleVo.Common.Coordinates {
    using ElleVo.Common.Extensions;
    using ElleVo.Common.Units;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows;
    using System.Xml.Linq;

    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class Projected2D : Coordinate, IEquatable<Projected2D>, IComparable, IComparable<Projected2D> {
        /// <summary>
        /// Shows the raw Length values and CrsCode in the debugger without applying the
        /// HidePosition mask that ToString applies.
        /// </summary>
        private string DebuggerDisplay => $"E:{Easting} N:{Northing} {CrsCode}";

        public static LengthUnit DefaultHorizontalUnitOfMeasureCode = LengthUnit.Metre;

        /// <summary>
        /// Both components are Length.Invalid, so IsValid is false for this instance.
        /// </summary>
        public static readonly Projected2D Invalid = new Projected2D(Length.Invalid, Length.Invalid);

        /// <summary>
        /// Both components are zero in the projected unit; CrsCode keeps whatever default the base
        /// gives it.
        /// </summary>
        public Projected2D() {
            this.Easting = Length.FromProjected2D(0);
            this.Northing = Length.FromProjected2D(0);
        }

        public Projected2D(Length easting, Length northing) {
            this.Easting = easting;
            this.Northing = northing;
        }

        /// <summary>
        /// Unlike the numeric and Point constructors, this one also carries over CrsCode; each
        /// Length is rebuilt through Length's copy constructor.
        /// </summary>
        public Projected2D(Projected2D value) {
            this.Easting = new Length(value.Easting);
            this.Northing = new Length(value.Northing);
            this.CrsCode = value.CrsCode;
        }

        /// <summary>
        /// Raw doubles without a unit are taken as projected-unit values.
        /// </summary>
        public Projected2D(double x, double y) {
            this.Easting = Length.FromProjected2D(x);
            this.Northing = Length.FromProjected2D(y);
        }

        public Projected2D(double x, double y, Unit unit) {
            this.Easting = Length.FromUnit(x, unit);
            this.Northing = Length.FromUnit(y, unit);
        }

        public Projected2D(double x, double y, LengthUnit lengthUnit) {
            this.Easting = Length.FromUnit(x, lengthUnit);
            this.Northing = Length.FromUnit(y, lengthUnit);
        }

        public Projected2D(Point position, Unit unit) {
            this.Easting = Length.FromUnit(position.X, unit);
            this.Northing = Length.FromUnit(position.Y, unit);
        }

        public Projected2D(Point position, LengthUnit uomCode) {
            this.Easting = Length.FromUnit(position.X, uomCode);
            this.Northing = Length.FromUnit(position.Y, uomCode);
        }

        public Projected2D(Point position) {
            this.Easting = Length.FromProjected2D(position.X);
            this.Northing = Length.FromProjected2D(position.Y);
        }

        /// <summary>
        /// Reads the N and E child elements and the CrsCode attribute, which falls back to 0 when
        /// it is absent; these are the names ToXElement writes.
        /// </summary>
        public Projected2D(XElement element) {
            this.Northing = new Length(element.Element("N"));
            this.Easting = new Length(element.Element("E"));
            this.CrsCode = element.GetAttributeValue("CrsCode", 0);
        }

        /// <summary>
        /// If any part of the parse throws, all three fields are taken from defaultValue, so a
        /// Northing that was read successfully is overwritten too.
        /// </summary>
        public Projected2D(XElement element, Projected2D defaultValue) {
            try {
                this.Northing = new Length(element.Element("N"));
                this.Easting = new Length(element.Element("E"));
                this.CrsCode = element.GetAttributeValue("CrsCode", 0);
            } catch {
                this.Northing = defaultValue.Northing;
                this.Easting = defaultValue.Easting;
                this.CrsCode = defaultValue.CrsCode;
            }
        }

        /// <summary>
        /// Turns a null element or any parse exception into a null result instead of throwing.
        /// </summary>
        public static explicit operator Projected2D(XElement element) {
            if (element == null) {
                return null;
            }

            try {
                return new Projected2D(element);
            } catch {
                return null;
            }
        }

        public Length Easting { get; set; }

        public Length Northing { get; set; }

        /// <summary>
        /// The getter reads projected-unit values and the setter stores the values back as
        /// projected-unit lengths, so a get followed by a set round-trips.
        /// </summary>
        public Point Point {
            get => new Point(this.Easting.Projected2DValue, this.Northing.Projected2DValue);
            set {
                this.Easting = Length.FromProjected2D(value.X);
                this.Northing = Length.FromProjected2D(value.Y);
            }
        }

        public bool IsValid => this.Easting.IsValid && this.Northing.IsValid;

        public bool IsInvalid => !this.IsValid;
        
        /// <summary>
        /// Each component is converted to the requested unit before its Value is read, so both
        /// coordinates share that unit.
        /// </summary>
        public Point ToPoint(Unit uom) {
            var easting = this.Easting;
            easting = easting.ToUnitType(uom);
            var e = easting.Value;
            var northing = this.Northing;
            northing = northing.ToUnitType(uom);

            return new Point(e, northing.Value);
        }

        public Point ToPoint(LengthUnit lengthUnit) {
            var easting = this.Easting;
            easting = easting.ToUnitType(lengthUnit);
            var e = easting.Value;
            var northing = this.Northing;
            northing = northing.ToUnitType(lengthUnit);

            return new Point(e, northing.Value);
        }

        /// <summary>
        /// Uses Pythagoras on Length arithmetic; from (0,0) to (3,4), de is 9 and dn is 16, and the
        /// square root of 25 gives 5.
        /// </summary>
        public Length DistanceTo(Projected2D other) {
            if (other == null) {
                throw new ArgumentNullException();
            }

            var de = (this.Easting - other.Easting).Squared();
            var dn = (this.Northing - other.Northing).Squared();
            var d = (de + dn).SquareRoot();
            return d;
        }

        /// <summary>
        /// Atan2 takes the east difference first and the north difference second, so due north
        /// gives 0 and due east gives π/2, measured clockwise from north. NormalizePositive folds
        /// negative results, such as −π/2 for due west, into the positive range.
        /// </summary>
        public Angle BearingTo(Projected2D other) {
            var de = other.Easting.Projected2DValue - this.Easting.Projected2DValue;
            var dn = other.Northing.Projected2DValue - this.Northing.Projected2DValue;

            return Angle.FromRadians(Math.Atan2(de, dn)).NormalizePositive();
        }

        /// <summary>
        /// Returns the value in whatever unit Easting holds, without conversion.
        /// </summary>
        public override double GetXValue() => this.Easting.Value;

        public override double GetYValue() => this.Northing.Value;

        public override double GetZValue() => 0;
         
        /// <summary>
        /// A null argument goes to the base Equals. The exact runtime type must match, so a derived
        /// instance never equals a plain Projected2D here.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) {
                return base.Equals(obj);
            }

            if (this.GetType() != obj.GetType()) {
                return false;
            }

            var value = obj as Projected2D;
            // Both components use the Length.Equals overload that takes 3, and CrsCode must match
            // exactly.
            return this.Easting.Equals(value.Easting, 3) && this.Northing.Equals(value.Northing, 3) && this.CrsCode.Equals(value.CrsCode);
        }

        /// <summary>
        /// XOR is symmetric, so a point and its mirror with easting and northing swapped produce
        /// the same hash.
        /// </summary>
        public override int GetHashCode() => this.Easting.GetHashCode() ^ this.Northing.GetHashCode() ^ this.CrsCode.GetHashCode();

        /// <summary>
        /// While SecurityViewModel.HidePosition is set, a fixed mask replaces both coordinates.
        /// </summary>
        public override string ToString() {
            if (SecurityViewModel.HidePosition) {
                return "●●●●●●●●, ●●●●●●●●";
            }
            return $"E:{Easting}, N:{Northing}";
        }

        /// <summary>
        /// Both values are converted to the projected unit before formatting, giving "E
        /// &lt;easting&gt;&lt;separator&gt;N &lt;northing&gt;".
        /// </summary>
        public string ToFormattedString(string separator = ", ") {
            if (SecurityViewModel.HidePosition) {
                return "●●●●●●●●" + separator + "●●●●●●●●";
            }

            const string format = "E {0}{1}N {2}";
            return string.Format(format, Easting.ToProjected2D().ToString(Length.DisplayDistanceFormat), separator, Northing.ToProjected2D().ToString(Length.DisplayDistanceFormat));

        }

        /// <summary>
        /// Same layout as ToFormattedString, but each value is printed in whatever unit it is
        /// stored in.
        /// </summary>
        public string ToNativeUnitsFormattedString(string separator = ", ") {
            if (SecurityViewModel.HidePosition) {
                return "●●●●●●●●" + separator + "●●●●●●●●";
            }

            const string format = "E {0}{1}N {2}";
            return string.Format(format, Easting.ToString(Length.DisplayDistanceFormat), separator, Northing.ToString(Length.DisplayDistanceFormat));

        }

        /// <summary>
        /// Appends the elevation, converted through ToElevation, after the planar pair. The masked
        /// output has only two fields, not three.
        /// </summary>
        public string ToFormattedString(Length zValue, string separator = ", ") {
            if (SecurityViewModel.HidePosition) {
                return "●●●●●●●●" + separator + "●●●●●●●●";
            }
            var format = $"{Length.DisplayElevationFormat}";
            return $"{ToFormattedString(separator)}{separator}{zValue.ToElevation().ToString(format)}";
        }

        /// <summary>
        /// Unlike the object overload, this one does not require the exact same runtime type.
        /// </summary>
        public bool Equals(Projected2D value) {
            if (value == null) {
                return false;
            }

            return this.Easting.Equals(value.Easting, 3) && this.Northing.Equals(value.Northing, 3) && this.CrsCode.Equals(value.CrsCode);
        }
        /// <summary>
        /// Orders by easting and then northing with exact Length comparisons, ignoring CrsCode, so
        /// a result of 0 does not imply Equals is true.
        /// </summary>
        public int CompareTo(Projected2D other) {
            if (this.Easting < other.Easting) {
                return -1;
            } else if (this.Easting > other.Easting) {
                return 1;
            } else if (this.Northing < other.Northing) {
                return -1;
            } else if (this.Northing > other.Northing) {
                return 1;
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Any argument that is not a Projected2D, null included, throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj) {
            if (obj is Projected2D) {
                return this.CompareTo(obj as Projected2D);
            } else {
                throw new ArgumentException("Object is not a Projected2D.");
            }
        }

        public override XElement ToXElement(XName name) => new XElement(name,
                                                                        this.Northing.ToXElement("N"),
                                                                        this.Easting.ToXElement("E"),
                                                                        new XAttribute("CrsCode", this.CrsCode));

        /// <summary>
        /// Works in start's easting unit and reads end's raw values, so end is expected in that
        /// same unit; nothing runs until enumeration begins. The sequence yields start, then each
        /// multiple of the interval strictly below the segment length, then end. With length 10 and
        /// interval 3 the stops are start, 3, 6, 9, end; with length 9 the 9 is skipped, so end is
        /// not repeated. Generated points get no CrsCode.
        /// </summary>
        public static IEnumerable<Projected2D> GetPointsOnLine(Projected2D start, Projected2D end, Length interval) {
            var uom = start.Easting.Units;

            var startPoint = new Point(start.GetXValue(), start.GetYValue());
            var endPoint = new Point(end.GetXValue(), end.GetYValue());
            var intervalValue = interval.ToUnitType(uom).Value;

            var dirVec = endPoint - startPoint;
            var distance = dirVec.Length;

            dirVec.Normalize();

            yield return start;

            // Coincident start and end give a distance of 0, so for a positive interval the loop
            // does not run and only start and end are yielded.
            for (var alongLine = intervalValue; alongLine < distance; alongLine += intervalValue) {
                var point = startPoint + alongLine * dirVec;
                yield return new Projected2D(new Length(point.X, uom), new Length(point.Y, uom));
            }

            yield return end;
        }

        /// <summary>
        /// Uses the same unit handling as GetPointsOnLine. A distance at or beyond the segment
        /// length returns the end instance itself, and a negative distance is not clamped, so it
        /// lands behind start.
        /// </summary>
        public static Projected2D GetPointOnLine(Projected2D start, Projected2D end, Length distance) {
            var uom = start.Easting.Units;

            var startPoint = new Point(start.GetXValue(), start.GetYValue());
            var endPoint = new Point(end.GetXValue(), end.GetYValue());
            var s = distance.ToUnitType(uom).Value;

            var dirVec = endPoint - startPoint;
            var distanceBetweenPoints = dirVec.Length;

            dirVec.Normalize();

            var alongLine = s;
            if (!(alongLine < distanceBetweenPoints)) {
                return end;
            }

            var point = startPoint + alongLine * dirVec;
            return new Projected2D(new Length(point.X, uom), new Length(point.Y, uom));
        }
    }
}
