/*
 * Holds a polygon as one exterior ring and a list of interior rings of bulged nodes. The
 * constructor replaces null rings with empty lists, takes the bounds from the exterior ring only,
 * and records whether any node in any ring has a non-zero bulge. It draws no geometry of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common.Cad
{
    public class PolygonEntity : AutoCadEntity
    {
        /// <summary>
        /// Shared instance with no nodes. Its bounds fall to the zero-size rectangle at the origin.
        /// </summary>
        public static readonly PolygonEntity Empty = Create(new List<PolylineNode>(), new List<IList<PolylineNode>>());

        public static PolygonEntity Create(IList<PolylineNode> exteriorRing, IList<IList<PolylineNode>> interiorRings)
        {
            return new PolygonEntity(exteriorRing, interiorRings);
        }

        public PolygonEntity(IList<PolylineNode> exteriorRing, IList<IList<PolylineNode>> interiorRings)
        {
            this.ExteriorRing = exteriorRing ?? new List<PolylineNode>();
            this.InteriorRings = interiorRings ?? new List<IList<PolylineNode>>();

            // ymax gathers the smallest Y and ymin the largest. Rect built from two points orders
            // the corners itself, so the result is the same.
            double xmin = Double.MaxValue, xmax = Double.MinValue, ymax = Double.MaxValue, ymin = Double.MinValue;
            foreach (var node in ExteriorRing)
            {
                if (node.X < xmin) { xmin = node.X; }
                if (node.X > xmax) { xmax = node.X; }
                if (node.Y < ymax) { ymax = node.Y; }
                if (node.Y > ymin) { ymin = node.Y; }
            }

            // some lisp objects linked to empty polygons just set to zero to keep things working
            if (xmin == Double.MaxValue || ymax == Double.MaxValue)
            {
                xmin = xmax = ymax = ymin = 0;
            }

            this.Bounds = new Rect(new Point(xmin, ymin), new Point(xmax, ymax));
            this.HasCurves = ExteriorRing.Any(i => i.Bulge != 0.0) ||
                             InteriorRings.Any(r => r.Any(i => i.Bulge != 0.0));
        }

        public IList<PolylineNode> ExteriorRing { get; }

        public IList<IList<PolylineNode>> InteriorRings { get; }

        public bool HasCurves { get; }

        public override Geometry GetGeometry(Point layerOrigin)
        {
            return Geometry.Empty;
        }
    }
}
