using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.NetTopologySuite;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Routes;
using NetTopologySuite.Geometries;

namespace ElleVo.SurveyLines.Models
{
    /// <summary>
    /// A survey line: a route with its map graphics and the row version that network sync keeps.
    /// Saved to and loaded from XML through ToXElement and the XElement constructor.
    /// </summary>
    public class SurveyLine : Route
    {
        private static string DefaultName = "Survey Line";

        public SurveyLine()
        {
            Name = DefaultName;
            Graphics = new SurveyLineGraphics();
        }

        public SurveyLine(Guid id) : this() => Id = id;

        /// <summary>
        /// Line and node labels drawn in the given colour; without one the line gets the default
        /// random colour.
        /// </summary>
        public SurveyLine(Color? color) : this()
        {
            if (color.HasValue)
            {
                Graphics = new SurveyLineGraphics(color.Value);
            }
        }

        /// <summary>
        /// Reads a line as written by ToXElement; parts missing from the element keep the
        /// defaults of a new line.
        /// </summary>
        public SurveyLine(XElement element) : this()
        {
            FromXElement(element);
        }

        /// <summary>
        /// A survey line over another route: same Id, settings and copies of its nodes, with
        /// default graphics.
        /// </summary>
        public SurveyLine(Route route) : this()
        {
            Id = route.Id;
            UpdateFrom(route);
        }

        public string RowVersion { get; set; }

        public bool IsUpdated
        {
            // True whenever RowVersion is null or empty. Setting any value, even false, clears
            // RowVersion.
            get { return string.IsNullOrEmpty(RowVersion); }
            set { RowVersion = string.Empty; }
        }

        public SurveyLineGraphics Graphics { get; private set; }

        /// <summary>
        /// Segments in the working projection, without run-in and run-out. The routes here hold no
        /// container segments, so both flags give the line's own segments as they are.
        /// </summary>
        public IList<ISegment> GetForwardSegments(bool includeContainers = false, bool expandContainers = false)
        {
            return GetForwardSegments(Geodesy.Instance.Working, false, false);
        }

        /// <summary>
        /// Writes the nodes, in the working projection, as one line string; the file's extension
        /// (.shp or .wkt) picks the format.
        /// </summary>
        public void ExportPolyline(string fileName)
        {
            var factory = new GeometryFactory();
            WriteGeometry(factory.CreateLineString(GetProjectedCoordinates().ToArray()), fileName);
        }

        /// <summary>
        /// Writes the area the nodes enclose, in the working projection, as one polygon; the ring
        /// is closed back to the first node. The file's extension (.shp or .wkt) picks the format.
        /// </summary>
        public void ExportPolygon(string fileName)
        {
            var coordinates = GetProjectedCoordinates();
            if (coordinates.Count > 0 && !coordinates.First().Equals2D(coordinates.Last()))
            {
                coordinates.Add(coordinates.First().Copy());
            }

            var factory = new GeometryFactory();
            WriteGeometry(factory.CreatePolygon(coordinates.ToArray()), fileName);
        }

        private List<Coordinate> GetProjectedCoordinates()
        {
            return Nodes.Select(i => i.Geographic2D.ToProjected2D())
                .Select(p => new Coordinate(p.Easting.Projected2DValue, p.Northing.Projected2DValue))
                .ToList();
        }

        private static void WriteGeometry(NetTopologySuite.Geometries.Geometry geometry, string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".shp":
                    geometry.WriteToShape(fileName);
                    break;
                case ".wkt":
                    geometry.WriteToWKT(fileName);
                    break;
                default:
                    throw new NotSupportedException($"Cannot export to {Path.GetExtension(fileName)} files.");
            }
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);

            element.Add(new XElement("RowVersion", RowVersion));
            element.Add(Graphics.ToXElement("Graphics"));

            return element;
        }

        public override void FromXElement(XElement element)
        {
            // A null element leaves the line unchanged.
            if (element == null)
            {
                return;
            }

            base.FromXElement(element);

            RowVersion = element.GetElementValue("RowVersion", string.Empty);
            Graphics.FromXElement(element.Element("Graphics"));
        }
    }
}
