/*
 * Describes a hull by five lengths, turns them into one closed AutoCAD polyline about the CRP, and
 * stores them as XML. CreateAutoCadEntities derives the sides and bow tip from the lengths and the
 * PortToCrp and SternToCrp offsets. ToXElement and FromXElement round-trip the same five values
 * under their property names, and UpdateFrom and the copy constructor take all five from another
 * outline.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Cad;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Visualizations
{
    /// <summary>
    /// A vessel outline drawn from its main dimensions, in metres about the common reference point
    /// (CRP): x to starboard, y forward. The hull is a rectangle from the stern that narrows to a
    /// point at the bow from SternToBowCurve onwards.
    /// </summary>
    public class OutlineFromDimensions : IEquatable<OutlineFromDimensions>
    {
        public OutlineFromDimensions()
        {
            // Defaults give a 20 m by 6 m hull with the CRP on the centreline, 10 m from the
            // stern, and the taper beginning 16 m from the stern, 4 m short of the bow.
            Length = Length.FromMetres(20);
            Width = Length.FromMetres(6);
            PortToCrp = Length.FromMetres(3);
            SternToCrp = Length.FromMetres(10);
            SternToBowCurve = Length.FromMetres(16);
        }

        /// <summary>
        /// Does not run the default constructor; every property is read from other, so a null other
        /// throws.
        /// </summary>
        public OutlineFromDimensions(OutlineFromDimensions other)
        {
            UpdateFrom(other);
        }

        /// <summary>
        /// Defaults are set first, so any value the element lacks ends up at its default.
        /// </summary>
        public OutlineFromDimensions(XElement element) : this()
        {
            FromXElement(element);
        }

        public Length Length { get; set; }
        public Length Width { get; set; }
        public Length PortToCrp { get; set; }
        public Length SternToCrp { get; set; }
        public Length SternToBowCurve { get; set; }

        public void UpdateFrom(OutlineFromDimensions other)
        {
            Length = other.Length;
            Width = other.Width;
            PortToCrp = other.PortToCrp;
            SternToCrp = other.SternToCrp;
            SternToBowCurve = other.SternToBowCurve;
        }

        /// <summary>
        /// The closed outline as one polyline. With the bow curve start at or beyond the length,
        /// the outline is a plain rectangle.
        /// </summary>
        public IReadOnlyList<AutoCadEntity> CreateAutoCadEntities()
        {
            var length = Length.Metres;
            var width = Width.Metres;
            // Port and stern are negative because PortToCrp and SternToCrp measure back from the
            // CRP; starboard and bow add the rest of the width and length. With the defaults: port
            // -3, starboard 3, stern -10, bow 10.
            var port = -PortToCrp.Metres;
            var starboard = width - PortToCrp.Metres;
            var stern = -SternToCrp.Metres;
            var bow = length - SternToCrp.Metres;
            // A negative SternToBowCurve is clamped to zero so the taper never starts aft of the
            // stern; the defaults give curveStart = -10 + 16 = 6.
            var curveStart = stern + Math.Max(0.0, SternToBowCurve.Metres);

            var points = new List<Point> { new Point(port, stern), new Point(starboard, stern) };
            // The taper is drawn only when it starts before the bow; the defaults give (-3,-10),
            // (3,-10), (3,6), (0,10), (-3,6), with the tip at port + width / 2.
            if (curveStart < bow)
            {
                points.Add(new Point(starboard, curveStart));
                points.Add(new Point(port + width / 2.0, bow));
                points.Add(new Point(port, curveStart));
            }
            else
            {
                points.Add(new Point(starboard, bow));
                points.Add(new Point(port, bow));
            }

            return new AutoCadEntity[] { new PolylineEntity(points, true) };
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                Length.ToXElement(nameof(Length)),
                Width.ToXElement(nameof(Width)),
                PortToCrp.ToXElement(nameof(PortToCrp)),
                SternToCrp.ToXElement(nameof(SternToCrp)),
                SternToBowCurve.ToXElement(nameof(SternToBowCurve)));
        }

        /// <summary>
        /// Missing values keep the current ones.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            Length = (Length?)element.Element(nameof(Length)) ?? Length;
            Width = (Length?)element.Element(nameof(Width)) ?? Width;
            PortToCrp = (Length?)element.Element(nameof(PortToCrp)) ?? PortToCrp;
            SternToCrp = (Length?)element.Element(nameof(SternToCrp)) ?? SternToCrp;
            SternToBowCurve = (Length?)element.Element(nameof(SternToBowCurve)) ?? SternToBowCurve;
        }

        public bool Equals(OutlineFromDimensions other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Length.Equals(other.Length)
                && Width.Equals(other.Width)
                && PortToCrp.Equals(other.PortToCrp)
                && SternToCrp.Equals(other.SternToCrp)
                && SternToBowCurve.Equals(other.SternToBowCurve);
        }

        public override bool Equals(object obj) => Equals(obj as OutlineFromDimensions);

        /// <summary>
        /// Uses only Length and Width, which equal outlines always share, so it stays consistent
        /// with Equals.
        /// </summary>
        public override int GetHashCode() => Length.GetHashCode() ^ Width.GetHashCode();
    }
}
