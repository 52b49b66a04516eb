/*
 * Turns a sequence of drawing entities into one byte array: a collection header and entity count,
 * then each supported entity as its own header followed by its coordinates, lengths, M values and
 * flags. Coordinates and lengths are scaled by the XY factor of the Precision given to the
 * constructor and rounded to whole numbers before being written as zigzag varints; M values use
 * their own power of ten, capped at seven digits. Polyline nodes, polygon rings and arc end points
 * are stored as differences between scaled integers, so small steps take few bytes. Everything is
 * buffered in a memory stream that is flushed and copied out once all entities are written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ElleVo.Common.Cad
{
    /// <summary>
    /// Encodes drawing entities into the compact binary geometries that TCadDecoder reads:
    /// coordinates as zigzag varints scaled by a power of ten, so the round trip keeps only the
    /// digits that the precision asks for. The entities go into one geometry collection; those
    /// that the format has no type for (text) are left out.
    /// </summary>
    public class TCadEncoder
    {
        // The extended header holds the M digits in three bits.
        private const int MaxMPrecision = 7;

        private readonly Precision precision;

        public TCadEncoder(Precision precision)
        {
            this.precision = precision ?? throw new ArgumentNullException(nameof(precision));
        }

        public byte[] Encode(IEnumerable<AutoCadEntity> entities)
        {
            // Filtering comes first because the count is written before the entities; counting
            // text or other unsupported entities would make the count disagree with what follows.
            var encodable = entities.Where(IsEncodable).ToList();

            using (var stream = new MemoryStream())
            using (var bw = new BinaryWriter(stream))
            {
                // The outer collection carries no M, so its header is two bytes: type with XY
                // digits, then the None metadata flags.
                WriteHeader(bw, GeometryType.GeometryCollection, null);
                bw.Write7BitEncodedInt((uint)encodable.Count);

                foreach (var entity in encodable)
                {
                    WriteEntity(bw, entity);
                }

                bw.Flush();
                // ToArray copies only the bytes written, not the stream's whole internal buffer.
                return stream.ToArray();
            }
        }

        private static bool IsEncodable(AutoCadEntity entity)
        {
            return entity is PointEntity || entity is CircleEntity || entity is LineEntity || entity is PolylineEntity
                   || entity is PolygonEntity || entity is EllipseEntity || entity is ArcEntity || entity is EllipticalArc;
        }

        private void WriteEntity(BinaryWriter bw, AutoCadEntity entity)
        {
            switch (entity)
            {
                case PointEntity point:
                    WriteHeader(bw, GeometryType.Point, null);
                    WriteXY(bw, point.Origin.X, point.Origin.Y);
                    break;

                case CircleEntity circle:
                    // A point with M is read back as a circle whose radius is the M value.
                    var radiusPrecision = Math.Min(precision.XYPrecision, MaxMPrecision);
                    // Capping keeps the radius digits within the three bits of the extended
                    // header; with XY precision 9 the radius is stored with 7 digits.
                    WriteHeader(bw, GeometryType.Point, radiusPrecision);
                    WriteXY(bw, circle.Center.X, circle.Center.Y);
                    WriteM(bw, circle.Radius, radiusPrecision);
                    break;

                case LineEntity line:
                    WriteHeader(bw, GeometryType.Linestring, null);
                    WriteNodes(bw, new[] { new PolylineNode(line.StartPoint.X, line.StartPoint.Y), new PolylineNode(line.EndPoint.X, line.EndPoint.Y) }, null);
                    break;

                case PolylineEntity polyline:
                    {
                        var nodes = polyline.Nodes.Select(i => (PolylineNode)i).ToList();
                        // Bulges go in M; a polyline without any is written without M.
                        int? bulgePrecision = nodes.Any(i => i.HasBulge) ? BulgePrecision : null;
                        WriteHeader(bw, GeometryType.Linestring, bulgePrecision);
                        WriteNodes(bw, nodes, bulgePrecision);
                        break;
                    }

                case PolygonEntity polygon:
                    {
                        var rings = new List<IList<PolylineNode>>();
                        // With an empty exterior ring no ring is written, interior ones included,
                        // and the ring count written is zero.
                        if (polygon.ExteriorRing.Count > 0)
                        {
                            rings.Add(polygon.ExteriorRing);
                            rings.AddRange(polygon.InteriorRings);
                        }

                        // One bulge in any ring makes every node of every ring carry an M value.
                        int? bulgePrecision = rings.Any(r => r.Any(i => i.HasBulge)) ? BulgePrecision : null;
                        WriteHeader(bw, GeometryType.Polygon, bulgePrecision);
                        bw.Write7BitEncodedInt((uint)rings.Count);
                        foreach (var ring in rings)
                        {
                            WriteNodes(bw, ring, bulgePrecision);
                        }

                        break;
                    }

                case EllipseEntity ellipse:
                    // The rotation is the M value, so this header carries the extended part with
                    // the angle digits.
                    WriteHeader(bw, GeometryType.Ellipse, AnglePrecision);
                    WriteXY(bw, ellipse.Center.X, ellipse.Center.Y);
                    WriteLength(bw, ellipse.MajorRadius);
                    WriteLength(bw, ellipse.MinorRadius);
                    WriteM(bw, ellipse.Rotation, AnglePrecision);
                    break;

                case ArcEntity arc:
                    WriteHeader(bw, GeometryType.Arc, null);
                    WriteStartAndOffset(bw, arc.StartPoint.X, arc.StartPoint.Y, arc.EndPoint.X, arc.EndPoint.Y);
                    WriteLength(bw, arc.Radius);
                    // Direction and the large-arc choice share one byte that follows the radius.
                    bw.Write((byte)Flags(arc.Clockwise, arc.IsLargeArc));
                    break;

                case EllipticalArc ellipticalArc:
                    WriteHeader(bw, GeometryType.EllipticalArc, AnglePrecision);
                    WriteStartAndOffset(bw, ellipticalArc.StartPoint.X, ellipticalArc.StartPoint.Y, ellipticalArc.EndPoint.X, ellipticalArc.EndPoint.Y);
                    WriteLength(bw, ellipticalArc.MajorRadius);
                    WriteLength(bw, ellipticalArc.MinorRadius);
                    WriteM(bw, ellipticalArc.Rotation, AnglePrecision);
                    bw.Write((byte)Flags(ellipticalArc.Clockwise, ellipticalArc.IsLargeArc));
                    break;
            }
        }

        /// <summary>
        /// Both M precisions are cut to MaxMPrecision for the same three-bit reason as the circle
        /// radius.
        /// </summary>
        private int BulgePrecision => Math.Min(precision.BulgePrecision, MaxMPrecision);

        private int AnglePrecision => Math.Min(precision.AnglePrecision, MaxMPrecision);

        private static ArcFlags Flags(bool clockwise, bool largeArc)
        {
            return (clockwise ? ArcFlags.Clockwise : ArcFlags.None) | (largeArc ? ArcFlags.LargeArc : ArcFlags.None);
        }

        /// <summary>
        /// Type and XY digits, then the metadata flags; with an M precision the extended header
        /// (M digits and the HasM bit) follows.
        /// </summary>
        private void WriteHeader(BinaryWriter bw, GeometryType type, int? mPrecision)
        {
            // Upper four bits hold the XY digits and lower four the type; XY precision 3 with a
            // type whose value is 2 gives the byte 0x32.
            bw.Write((byte)((precision.XYPrecision << 4) | ((int)type & 0b0_1111)));

            if (mPrecision.HasValue)
            {
                bw.Write((byte)MetaDataHeader.HasExtendedPrecision);
                // M digits sit in the top three bits with the HasM flag below; three digits give 3
                // << 5 = 96 combined with the flag.
                bw.Write((byte)((mPrecision.Value << 5) | (int)ExtendedDimension.HasM));
            }
            else
            {
                bw.Write((byte)MetaDataHeader.None);
            }
        }

        private void WriteXY(BinaryWriter bw, double x, double y)
        {
            // X is written before Y, each as a zigzag 64-bit varint of the scaled value.
            bw.Write7BitEncodedLong(EncodeZigZag(Scale(x, precision.XYPrecisionFactor)));
            bw.Write7BitEncodedLong(EncodeZigZag(Scale(y, precision.XYPrecisionFactor)));
        }

        private void WriteStartAndOffset(BinaryWriter bw, double x1, double y1, double x2, double y2)
        {
            var startX = Scale(x1, precision.XYPrecisionFactor);
            var startY = Scale(y1, precision.XYPrecisionFactor);
            bw.Write7BitEncodedLong(EncodeZigZag(startX));
            bw.Write7BitEncodedLong(EncodeZigZag(startY));
            // The end point is written as its offset from the start on the scaled integers; start
            // (1000, 2000) and end (1010, 1990) give offsets 10 and -10, written as 20 and 19.
            bw.Write7BitEncodedLong(EncodeZigZag(Scale(x2, precision.XYPrecisionFactor) - startX));
            bw.Write7BitEncodedLong(EncodeZigZag(Scale(y2, precision.XYPrecisionFactor) - startY));
        }

        private void WriteLength(BinaryWriter bw, double value)
        {
            // Lengths go out as 32-bit varints: the scaled value is narrowed to int before zigzag
            // encoding.
            bw.Write7BitEncodedInt(EncodeZigZag((int)Scale(value, precision.XYPrecisionFactor)));
        }

        private static void WriteM(BinaryWriter bw, double value, int mPrecision)
        {
            // A bulge of 0.5 with three M digits scales to 500 and is written as zigzag 1000.
            bw.Write7BitEncodedInt(EncodeZigZag((int)Scale(value, Math.Pow(10, mPrecision))));
        }

        /// <summary>
        /// Node count, then each node as the change from the one before (the first from the
        /// origin), taken on the scaled integers so that rounding does not build up.
        /// </summary>
        private void WriteNodes(BinaryWriter bw, IList<PolylineNode> nodes, int? mPrecision)
        {
            bw.Write7BitEncodedInt((uint)nodes.Count);

            // Starting from zero makes the first delta the node's absolute scaled position.
            long previousX = 0;
            long previousY = 0;
            foreach (var node in nodes)
            {
                var x = Scale(node.X, precision.XYPrecisionFactor);
                var y = Scale(node.Y, precision.XYPrecisionFactor);
                // Nodes (1.0, 2.0) and (1.5, 2.0) with a factor of 10 scale to (10, 20) and (15,
                // 20), so the deltas written are (10, 20) then (5, 0).
                bw.Write7BitEncodedLong(EncodeZigZag(x - previousX));
                bw.Write7BitEncodedLong(EncodeZigZag(y - previousY));
                if (mPrecision.HasValue)
                {
                    WriteM(bw, node.Bulge, mPrecision.Value);
                }

                previousX = x;
                previousY = y;
            }
        }

        private static long Scale(double value, double factor)
        {
            // Halves round away from zero, so 12.5 gives 13 and -12.5 gives -13.
            return (long)Math.Round(value * factor, MidpointRounding.AwayFromZero);
        }

        private static ulong EncodeZigZag(long value)
        {
            // The arithmetic shift yields all ones for negatives, so -2 becomes 3 and 2 becomes 4,
            // the inverse of ZigZag.Decode.
            return (ulong)((value << 1) ^ (value >> 63));
        }

        private static uint EncodeZigZag(int value)
        {
            // Same mapping on 32 bits, used for lengths and M values.
            return (uint)((value << 1) ^ (value >> 31));
        }
    }
}
