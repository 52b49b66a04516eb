/*
 * Holds a range paired with a bearing, built empty, from XML, from a pair of values or from
 * another instance, and written back to XML under the same "Range" and "Bearing" child names that
 * the XML constructor and FromXElement read. Validity and emptiness come from the two parts, and
 * shared Invalid, Infinity and Empty instances give named sentinel values.
 */
using ElleVo.Common.Units;
using System.Xml.Linq;

namespace ElleVo.Geodetics
{
    public class RangeBearing
    {
        /// <summary>
        /// Constructs a RangeBearing with Range and Bearings equal to Zero
        /// </summary>
        public RangeBearing()
        {
            // Range starts as a zero distance from Length.FromDistance, while the static Empty
            // instance uses Length.Empty instead.
            Range = Length.FromDistance(0);
            Bearing = Angle.Empty;
        }

        /// <summary>
        /// RangeBearing loading from XML
        /// </summary>
        public RangeBearing(XElement element)
        {
            // Each part is read from its named child element, matching what ToXElement writes, so
            // one instance round-trips through XML.
            Range = new Length(element.Element("Range"));
            Bearing = new Angle(element.Element("Bearing"));
        }

        public RangeBearing(Length range, Angle bearing)
        {
            Range = new Length(range);
            Bearing = new Angle(bearing);
        }

        public RangeBearing(RangeBearing other)
        {
            Range = new Length(other.Range);
            Bearing = new Angle(other.Bearing);
        }

        public RangeBearing DeepCopy()
        {
            // MemberwiseClone copies the property references, so both parts are then rebuilt
            // through their constructors.
            var anotherRB = (RangeBearing)MemberwiseClone();
            anotherRB.Range = new Length(Range);
            anotherRB.Bearing = new Angle(Bearing);
            return anotherRB;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name, Range.ToXElement("Range"), Bearing.ToXElement("Bearing"));
        }

        public void FromXElement(XElement element)
        {
            Range = new Length(element.Element("Range"));
            Bearing = new Angle(element.Element("Bearing"));
        }

        public bool IsValid => !IsInvalid;

        /// <summary>
        /// Invalid when either part is invalid, whereas IsEmpty needs both parts to be empty.
        /// </summary>
        public bool IsInvalid =>
            Range.IsInvalid || Bearing.IsInvalid;

        public bool IsEmpty => Range.IsEmpty && Bearing.IsEmpty;

        /// <summary>
        /// Get the decimal degrees angle of the RangeBearing
        /// </summary>
        public Angle Bearing { get; set; }

        /// <summary>
        /// Get the distance of the RangeBearing
        /// </summary>
        public Length Range { get; set; }

        public static readonly RangeBearing Invalid = new RangeBearing(Length.Invalid, Angle.Invalid);

        public static readonly RangeBearing Infinity = new RangeBearing(Length.PositiveInfinity, Angle.Infinity);

        public static readonly RangeBearing Empty = new RangeBearing(Length.Empty, Angle.Empty);

        public override string ToString()
        {
            // Produces "range @ bearing", with each part formatted by its own ToString.
            return string.Format("{0} @ {1}", Range, Bearing);
        }

        public string ToPreferencesString()
        {
            return string.Format("{0} @ {1}", Range.ToDistanceString(), Bearing.ToDisplayAngleString());
        }
    }
}
