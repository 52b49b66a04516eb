/*
 * Turns a binary geometry stream into AutoCAD entity objects. The public Decode wraps the bytes in
 * a reader and drains the private iterator. That iterator reads a header for each geometry (type,
 * precisions, flags, optional size and bounding box), then hands the reader to a Parse method for
 * the body. Coordinates are varints run through ZigZag.Decode and divided by a power of ten;
 * linestring and ring vertices are deltas from the previous vertex. Options carries the
 * precisions, and the reader position is the only shared state, so each step must consume exactly
 * its own bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ElleVo.Common.Cad
{
    public class TCadDecoder
    {
        /// <summary>
        /// Settings decoded from one geometry header and passed to its parser. Only the XY and M
        /// factors scale values; Z coordinates, where present, are read and dropped.
        /// </summary>
        private class Options
        {
            public GeometryType GeometryType { get; set; }

            public int XYPrecision { get; set; }

            public bool HasZ { get; set; }

            public bool HasM { get; set; }

            public int ZPrecision { get; set; }

            public int MPrecision { get; set; }

            public int XYPrecisionFactor { get; set; }

            public int ZPrecisionFactor { get; set; }

            public int MPrecisionFactor { get; set; } = 1;
        }

        /// <summary>
        /// ToList runs inside the using blocks so the lazy iterator has read everything before the
        /// stream is disposed. Any exception during decoding makes the whole result null, so
        /// callers get either every entity or null, never a partial list. Examples are a stream
        /// that ends mid-geometry or an over-long varint.
        /// </summary>
        public IEnumerable<AutoCadEntity> Decode(byte[] content)
        {
            try
            {
                using (var stream = new MemoryStream(content))
                using (var br = new BinaryReader(stream))
                {
                    return Decode(br).ToList();
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Walks nested collections without recursion. The stack holds how many geometries each
        /// nesting level still needs, and the starting 1 is the single top-level geometry. Example,
        /// a collection of two points: [1], pop 1, push 0, read the collection header, push 2 gives
        /// [0,2]. Pop 2, push 1, yield a point; pop 1, push 0, yield a point. Then both zeros are
        /// popped and the loop ends.
        /// </summary>
        private IEnumerable<AutoCadEntity> Decode(BinaryReader br)
        {
            // geometries still to be read at each nesting level of geometry collections
            var pending = new Stack<uint>();
            pending.Push(1);

            while (pending.Count > 0)
            {
                var remaining = pending.Pop();
                // A level whose count has run out is dropped, returning control to the enclosing
                // level.
                if (remaining == 0)
                {
                    continue;
                }

                // Decrementing before the header is read matters: a collection pushes its member
                // count above this entry, so the outer level resumes with the right remainder once
                // the members are done.
                pending.Push(remaining - 1);

                var options = new Options();
                // read the type (4 bits)
                var typeAndHasXYPrecision = br.ReadByte();
                // The high nibble is the XY digit count and the low nibble the type; a byte 0x32
                // gives precision 3, factor 1000 and type value 2.
                options.XYPrecision = typeAndHasXYPrecision >> 4;
                options.XYPrecisionFactor = (int)Math.Pow(10, options.XYPrecision);
                options.GeometryType = (GeometryType)(typeAndHasXYPrecision & 0b0_1111);

                // Each flag decides whether an optional section follows. The sections are read in
                // a fixed order: extended precision, size, bounding box. Reading them in any other
                // order would misalign every later field.
                var metaDataFlags = (MetaDataHeader)br.ReadByte();
                if (metaDataFlags.HasFlag(MetaDataHeader.HasExtendedPrecision))
                {
                    // read the extended dimension and precision
                    // M M M Z Z Z HasM HasZ
                    var zzzzz_mm_hasZhasM = br.ReadByte();
                    // Without the extended-precision flag, HasZ and HasM stay false, the Z factor
                    // stays 0 and the M factor stays 1.
                    options.HasZ = (zzzzz_mm_hasZhasM & 0b0000_0001) == 1;
                    options.HasM = (zzzzz_mm_hasZhasM & 0b0000_0010) == 2;
                    // For an extended byte 0x66: bit 0 is clear so there is no Z, and bit 1 is set
                    // so HasM is true. The Z precision is 0x04 >> 2 = 1, and the M precision is
                    // 0x60 >> 5 = 3, giving an M factor of 1000.
                    options.ZPrecision = ((zzzzz_mm_hasZhasM & 0b0001_1100) >> 2);
                    options.ZPrecisionFactor = (int)Math.Pow(10, options.ZPrecision);
                    options.MPrecision = (zzzzz_mm_hasZhasM & 0b1110_0000) >> 5;
                    options.MPrecisionFactor = (int)Math.Pow(10, options.MPrecision);
                }

                // ignore the size
                if (metaDataFlags.HasFlag(MetaDataHeader.HasSizeAttribute))
                {
                    // The size varint is read only to move past it; the body is still parsed field
                    // by field.
                    var _ = br.Read7BitEncodedInt();
                }

                // ignore the BBox
                if (metaDataFlags.HasFlag(MetaDataHeader.HasBoundingBox))
                {
                    // The box holds a min and a max varint per dimension: two for XY, plus one
                    // each for Z and M. It is read only to skip it. HasZ and HasM come solely from
                    // the extended byte, so without that byte the box is taken as two-dimensional,
                    // while a box with Z and M spans eight varints.
                    var dimensions = 2;
                    if (options.HasZ)
                    {
                        dimensions++;
                    }

                    if (options.HasM)
                    {
                        dimensions++;
                    }

                    for (var i = 0; i < dimensions; i++)
                    {
                        var _min = br.Read7BitEncodedInt();
                        var _max = br.Read7BitEncodedInt();
                    }
                }

                // An empty geometry has no body and yields nothing, yet it still counts toward its
                // level because the decrement already happened.
                if (metaDataFlags.HasFlag(MetaDataHeader.IsEmpty))
                {
                    continue;
                }

                // Each case reads one body and continues the loop. Multi types yield one entity
                // per member, not a grouped entity, and an unrecognised type reads no body bytes.
                switch (options.GeometryType)
                {
                    case GeometryType.Point:
                        {
                            yield return ParsePoint(br, options);

                            continue;
                        }
                    case GeometryType.Linestring:
                        {
                            yield return ParseLineString(br, options);

                            continue;
                        }
                    case GeometryType.Polygon:
                        {
                            yield return ParsePolygon(br, options);

                            continue;
                        }
                    case GeometryType.MultiLinestring:
                        {
                            foreach (var entity in ParseMultiLinestring(br, options))
                            {
                                yield return entity;
                            }

                            continue;
                        }
                    case GeometryType.MultiPolygon:
                        {
                            foreach (var entity in ParseMultiPolygon(br, options))
                            {
                                yield return entity;
                            }

                            continue;
                        }
                    case GeometryType.GeometryCollection:
                        {
                            // the member geometries are read before the remaining ones of this level
                            pending.Push(br.Read7BitEncodedInt());

                            continue;
                        }
                    case GeometryType.Ellipse:
                        {
                            yield return ParseEllipse(br, options);

                            continue;
                        }

                    case GeometryType.Arc:
                        {
                            yield return ParseArc(br, options);

                            continue;
                        }
                    case GeometryType.EllipticalArc:
                        {
                            yield return ParseEllipticalArc(br, options);

                            continue;
                        }
                    default:
                        {
                            continue;
                        }
                }
            }
        }

        private IEnumerable<AutoCadEntity> ParseGeometryCollection(BinaryReader br, Options options)
        {
            var geometryCount = br.Read7BitEncodedInt();
            for (var i = 0; i < geometryCount; i++)
            {
                foreach (var entity in Decode(br))
                {
                    yield return entity;
                }
            }
        }

        /// <summary>
        /// Point coordinates are absolute, not deltas. With M, the scaled M value is passed to
        /// CircleEntity.Create as its third argument, so the point becomes a circle entity; without
        /// M it becomes a point entity. Example: a decoded X of 12345 with factor 1000 gives
        /// 12.345.
        /// </summary>
        private AutoCadEntity ParsePoint(BinaryReader br, Options options)
        {
            if (options.HasM)
            {
                var x = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
                var y = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
                if (options.HasZ)
                {
                    var _z = br.Read7BitEncodedLong();
                }
                // M is read as a 32-bit varint while X and Y use 64-bit varints, so the stream
                // must match these widths field by field.
                var m = ZigZag.Decode(br.Read7BitEncodedInt()) / (double)options.MPrecisionFactor;

                return CircleEntity.Create(x, y, m);
            }

            {
                var x = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
                var y = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
                if (options.HasZ)
                {
                    var _z = br.Read7BitEncodedLong();
                }

                return PointEntity.Create(x, y);
            }
        }

        /// <summary>
        /// Reads a vertex count, then for each vertex an XY delta, an optional Z that is dropped
        /// and, with M, a bulge. With M the result is a polyline even for two vertices. Without M,
        /// a two-vertex result with no bulge becomes a line entity, and anything else becomes a
        /// polyline.
        /// </summary>
        private AutoCadEntity ParseLineString(BinaryReader br, Options options)
        {
            if (options.HasM)
            {
                var currentX = 0D;
                var currentY = 0D;

                var count = br.Read7BitEncodedInt();
                // InitialCapacity only sizes the list; the loop still runs count times, so a count
                // larger than the data ends in a read past the end and an exception.
                var nodes = new List<PolylineNode>(InitialCapacity(br, count));
                for (var i = 0; i < count; i++)
                {
                    var x = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
                    var y = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
                    if (options.HasZ)
                    {
                        var _z = br.Read7BitEncodedLong();
                    }
                    var m = ZigZag.Decode(br.Read7BitEncodedInt()) / (double)options.MPrecisionFactor;

                    // delta is from previous node
                    x += currentX;
                    y += currentY;

                    nodes.Add(new PolylineNode(x, y) { Bulge = m });
                    // currentX and currentY hold the absolute position of the last node. Example
                    // with factor 1 and deltas (10,5) then (3,-2): the nodes are (10,5) and
                    // (13,3).
                    currentX = x;
                    currentY = y;
                }

                return PolylineEntity.Create(nodes);
            }
            else
            {
                var currentX = 0D;
                var currentY = 0D;

                var count = br.Read7BitEncodedInt();
                var nodes = new List<PolylineNode>(InitialCapacity(br, count));
                for (var i = 0; i < count; i++)
                {
                    var x = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
                    var y = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
                    if (options.HasZ)
                    {
                        var _z = br.Read7BitEncodedLong();
                    }

                    // delta is from previous node
                    x += currentX;
                    y += currentY;

                    nodes.Add(new PolylineNode(x, y));
                    currentX = x;
                    currentY = y;
                }

                if (nodes.Count == 2 && !nodes.Any(i => i.HasBulge))
                {
                    var start = nodes[0];
                    var end = nodes[1];

                    return LineEntity.Create(start.X, start.Y, end.X, end.Y);
                }

                return PolylineEntity.Create(nodes);
            }
        }

        /// <summary>
        /// All members share this header's precisions and are yielded one by one, so callers cannot
        /// tell which entities came from the same multi-linestring.
        /// </summary>
        private IEnumerable<AutoCadEntity> ParseMultiLinestring(BinaryReader br, Options options)
        {
            var lineCount = br.Read7BitEncodedInt();
            for (var idx = 0; idx < lineCount; idx++)
            {
                yield return ParseLineString(br, options);
            }
        }

        /// <summary>
        /// The center is absolute, and both radii are 32-bit varints scaled by the XY factor. The
        /// fifth value is read whether or not HasM is set.
        /// </summary>
        private EllipseEntity ParseEllipse(BinaryReader br, Options options)
        {
            var cx = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
            var cy = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
            var rx = ZigZag.Decode(br.Read7BitEncodedInt()) / (double)options.XYPrecisionFactor;
            var ry = ZigZag.Decode(br.Read7BitEncodedInt()) / (double)options.XYPrecisionFactor;
            // M is divided by MPrecisionFactor, which is 1 when the extended header is absent.
            var m = ZigZag.Decode(br.Read7BitEncodedInt()) / (double)options.MPrecisionFactor;

            return EllipseEntity.Create(cx, cy, rx, ry, m);
        }

        /// <summary>
        /// The body holds the absolute start, the offset from start to the stored midpoint, the
        /// radius and a flags byte, whose Clockwise and LargeArc bits become the last two
        /// arguments. Example with factor 1: start (2,3) and offset (1,-1) give a midpoint of
        /// (3,2). No Z or M is read, whatever the header says.
        /// </summary>
        private ArcEntity ParseArc(BinaryReader br, Options options)
        {
            var startX = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
            var startY = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;

            var oX = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
            var largestArcMidPointX = startX + oX;

            var oY = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
            var largestArcMidPointY = startY + oY;

            var radius = ZigZag.Decode(br.Read7BitEncodedInt()) / (double)options.XYPrecisionFactor;
            var flags = (ArcFlags)br.ReadByte();

            return ArcEntity.Create(startX, startY, largestArcMidPointX, largestArcMidPointY, radius, flags.HasFlag(ArcFlags.Clockwise), flags.HasFlag(ArcFlags.LargeArc));
        }

        /// <summary>
        /// Uses the same layout as an arc, except that two radii and an M value come before the
        /// flags byte.
        /// </summary>
        private EllipticalArc ParseEllipticalArc(BinaryReader br, Options options)
        {
            var startX = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
            var startY = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;

            var oX = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
            var largestArcMidPointX = startX + oX;

            var oY = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
            var largestArcMidPointY = startY + oY;

            var xr = ZigZag.Decode(br.Read7BitEncodedInt()) / (double)options.XYPrecisionFactor;
            var yr = ZigZag.Decode(br.Read7BitEncodedInt()) / (double)options.XYPrecisionFactor;
            var m = ZigZag.Decode(br.Read7BitEncodedInt()) / (double)options.MPrecisionFactor;

            var flags = (ArcFlags)br.ReadByte();

            return EllipticalArc.Create(startX, startY, largestArcMidPointX, largestArcMidPointY, xr, yr, m, flags.HasFlag(ArcFlags.Clockwise), flags.HasFlag(ArcFlags.LargeArc));
        }

        /// <summary>
        /// Reads one polygon ring. Deltas restart from the origin on every call, so each ring's
        /// first vertex is absolute and later ones are relative to the vertex before. Without M,
        /// each vertex is built as a System.Windows.Point and converted to a PolylineNode by
        /// explicit cast.
        /// </summary>
        private static IList<PolylineNode> ParsePointArray(BinaryReader br, Options options)
        {
            if (options.HasM)
            {
                var currentX = 0D;
                var currentY = 0D;

                var count = br.Read7BitEncodedInt();
                var nodes = new List<PolylineNode>(InitialCapacity(br, count));
                for (var i = 0; i < count; i++)
                {
                    var x = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
                    var y = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
                    if (options.HasZ)
                    {
                        var _z = br.Read7BitEncodedLong();
                    }
                    var m = ZigZag.Decode(br.Read7BitEncodedInt()) / (double)options.MPrecisionFactor;

                    // delta is from previous node
                    x += currentX;
                    y += currentY;

                    nodes.Add(new PolylineNode(x, y) { Bulge = m });
                    currentX = x;
                    currentY = y;
                }
                return nodes;
            }
            {
                var currentX = 0D;
                var currentY = 0D;

                var pointCount = br.Read7BitEncodedInt();

                var nodes = new List<PolylineNode>(InitialCapacity(br, pointCount));

                for (var i = 0; i < pointCount; i++)
                {
                    var dX = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
                    var dY = ZigZag.Decode(br.Read7BitEncodedLong()) / (double)options.XYPrecisionFactor;
                    if (options.HasZ)
                    {
                        var _z = br.Read7BitEncodedLong();
                    }

                    dX = dX + currentX;
                    dY = dY + currentY;

                    // add to the set
                    nodes.Add((PolylineNode)new System.Windows.Point(dX, dY));

                    // set the currentPoint
                    currentX = dX;
                    currentY = dY;
                }
                return nodes;
            }
        }

        /// <summary>
        /// Example: a count of 1,000,000 with 40 bytes left gives a capacity of 40, so a corrupt
        /// count cannot preallocate far beyond the data. A position past the end clamps to zero.
        /// </summary>
        private static int InitialCapacity(BinaryReader br, uint count)
        {
            // every node takes at least one byte, so the rest of the stream bounds the count
            var remaining = Math.Max(0L, br.BaseStream.Length - br.BaseStream.Position);
            return (int)Math.Min(Math.Min(count, remaining), int.MaxValue);
        }

        /// <summary>
        /// A ring count of zero returns PolygonEntity.Empty without reading further. Otherwise the
        /// first ring is the exterior and each further ring an interior, read back to back; a count
        /// of 3 gives one exterior and two interiors.
        /// </summary>
        private PolygonEntity ParsePolygon(BinaryReader br, Options options)
        {
            // ringCount
            var ringCount = br.Read7BitEncodedInt();
            if (ringCount == 0)
            {
                return PolygonEntity.Empty;
            }

            var exterior = ParsePointArray(br, options);
            var interiors = new List<IList<PolylineNode>> { };

            for (var i = 1; i < ringCount; i++)
            {
                interiors.Add(ParsePointArray(br, options));
            }

            return PolygonEntity.Create(exterior, interiors);
        }

        /// <summary>
        /// A member count of zero yields one Empty polygon instead of nothing. Otherwise each
        /// member polygon is yielded on its own, all using this header's precisions.
        /// </summary>
        private IEnumerable<PolygonEntity> ParseMultiPolygon(BinaryReader br, Options options)
        {
            var polygonCount = br.Read7BitEncodedInt();
            if (polygonCount == 0)
            {
                yield return PolygonEntity.Empty;
            }

            for (var idx = 0; idx < polygonCount; idx++)
            {
                yield return ParsePolygon(br, options);
            }
        }

        private void ParseGeometryCollection()
        {
        }
    }
}
