/*
 * A per-point boolean mask over a regular grid, with one BitArray per row, that can be written to
 * and read from a small binary file. The file holds the X and Y axis parameters followed by each
 * row packed into bytes. LoadFromFile reads fields in the same order Save writes them, then sends
 * the rows through the same size and shape checks as the public constructor.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace ElleVo.Maps3DX.Data.Grids
{
    public partial class GridCoverageMap
    {
        /// <summary>
        /// InMemoryGrid.Load stores the map next to the source file with this extension.
        /// </summary>
        public const string GridCoverageMapExtension = ".sdt_grid_coverage_map";

        public GridCoverageMap(ReadOnlyCollection<BitArray> rows, double minX, double pointSpacingX, int pointCountX,
            double minY, double pointSpacingY, int pointCountY)
        {
            MinX = minX;
            PointSpacingX = pointSpacingX;
            PointCountX = pointCountX;
            // For example, MinX 0, spacing 2 and 4 points give MaxX 6.
            MaxX = MinX + ((PointCountX - 1) * PointSpacingX);
            MinY = minY;
            PointSpacingY = pointSpacingY;
            PointCountY = pointCountY;
            MaxY = MinY + ((PointCountY - 1) * PointSpacingY);

            Maps3DXDataUtilities.VerifyGridSize(PointCountX, PointCountY);
            // There must be exactly one row per Y point, and every row must hold exactly
            // PointCountX bits.
            if (rows.Count != pointCountY || rows.Any(r => r.Length != PointCountX))
            {
                throw new ArgumentException("Grid dimensions too big ");
            }

            Rows = rows;
        }

        public double MinX { get; }
        public double MaxX { get; }
        public double PointSpacingX { get; }
        public int PointCountX { get; }
        public double MinY { get; }
        public double MaxY { get; }
        public double PointSpacingY { get; }
        public int PointCountY { get; }
        public ReadOnlyCollection<BitArray> Rows { get; }

        /// <summary>
        /// Layout: double, double, int32 for X, the same for Y, then each row as ceil(PointCountX /
        /// 8) bytes. For example, 10 points per row take 2 bytes.
        /// </summary>
        public void Save(string path)
        {
            using (var bwriter = new BinaryWriter(File.Create(path)))
            {
                bwriter.Write(MinX);
                bwriter.Write(PointSpacingX);
                bwriter.Write(PointCountX);
                bwriter.Write(MinY);
                bwriter.Write(PointSpacingY);
                bwriter.Write(PointCountY);
                Maps3DXDataUtilities.VerifyGridSize(PointCountX, PointCountY);
                var buffer = new byte[((PointCountX - 1) / 8) + 1];
                foreach (var r in Rows)
                {
                    // One buffer is reused for every row because every row has the same bit
                    // length.
                    r.CopyTo(buffer, 0);
                    bwriter.Write(buffer);
                }
            }
        }

        /// <summary>
        /// Reads the fields in the order Save wrote them; the header values are checked before any
        /// row buffer is allocated.
        /// </summary>
        public static GridCoverageMap LoadFromFile(string path)
        {
            byte[] buffer;
            int pointCountX;
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                var minX = reader.ReadDouble();
                var pointSpacingX = reader.ReadDouble();
                pointCountX = reader.ReadInt32();
                var minY = reader.ReadDouble();
                var pointSpacingY = reader.ReadDouble();
                var pointCountY = reader.ReadInt32();

                Maps3DXDataUtilities.VerifyGridSize(pointCountX, pointCountY);
                buffer = new byte[((pointCountX - 1) / 8) + 1];

                var rows = new ReadOnlyCollection<BitArray>(System.Linq.Enumerable.Range(0, pointCountY).Select(_ =>
                {
                    reader.Read(buffer, 0, buffer.Length);
                    // The BitArray copies the buffer, so reusing the buffer is fine; setting
                    // Length drops the padding bits of the last byte.
                    return new BitArray(buffer) { Length = pointCountX };
                }).ToArray());

                // The constructor validates the rows again and recomputes MaxX and MaxY.
                return new GridCoverageMap(rows, minX, pointSpacingX, pointCountX, minY, pointSpacingY, pointCountY);
            }
        }
    }
}
