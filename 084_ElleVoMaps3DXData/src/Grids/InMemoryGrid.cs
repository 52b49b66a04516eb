/*
 * A regular grid of float heights held in memory as jagged rows, with row 0 at the maximum Y and
 * column 0 at the minimum X. Load picks the XYZ or ESRI ASCII reader by file extension, gives the
 * callback one last chance to cancel, and may then write a GridCoverageMap beside the source file.
 */
using System;
using System.IO;
using System.Windows.Media.Media3D;

using ElleVo.Maps3DX.Data.Grids.DataReaders;

namespace ElleVo.Maps3DX.Data.Grids
{
    public class InMemoryGrid
    {
        public InMemoryGrid(float[][] data, double minX, double pointSpacingX, int pointCountX,
            double minY, double pointSpacingY, int pointCountY)
        {
            // The array is stored as passed in, indexed [row][column].
            this.Data = data;
            MinX = minX;
            // MaxX is derived rather than passed in. For example, MinX 100, spacing 10 and 5
            // points give 140.
            MaxX = MinX + ((pointCountX - 1) * pointSpacingX);
            PointSpacingX = pointSpacingX;
            PointCountX = pointCountX;

            MinY = minY;
            MaxY = MinY + ((pointCountY - 1) * pointSpacingY);
            PointSpacingY = pointSpacingY;
            PointCountY = pointCountY;

            Maps3DXDataUtilities.VerifyGridSize(PointCountX, PointCountY);
        }

        public float[][] Data { get; }

        public double MinX { get; }
        public double MaxX { get; }
        public double PointSpacingX { get; }
        public int PointCountX { get; }
        public double MinY { get; }
        public double MaxY { get; }
        public double PointSpacingY { get; }
        public int PointCountY { get; }

        /// <summary>
        /// Row 0 maps to MaxY. For example, MaxY 140, spacing 10 and row 2 give Y 120.
        /// </summary>
        public Point3D GetPoint(int column, int row)
        {
            return new Point3D(
                MinX + (column * PointSpacingX),
                MaxY - (row * PointSpacingY),
                Data[row][column]);
        }

        public static InMemoryGrid Load(string path, bool saveGridCoverageMap = true, Func<double, bool> reportProgressAndCheckCancel = null)
        {
            InMemoryGrid grid;

            // Only the ".xyz" extension, in any letter case, selects the XYZ reader; every other
            // path is read as ESRI ASCII.
            if (path.EndsWith(".xyz", StringComparison.OrdinalIgnoreCase))
            {
                grid = GriddedXyzReader.LoadData(path, reportProgressAndCheckCancel: reportProgressAndCheckCancel);
            }
            else
            {
                grid = EsriAsciiGridReader.LoadData(path, reportProgressAndCheckCancel);
            }

            // After reading, the callback is called with 100; returning true becomes an
            // IOException instead of a null result.
            if ((reportProgressAndCheckCancel != null) && reportProgressAndCheckCancel(100))
            {
                throw new IOException("Cancelled by user");
            }

            // The map is written only when the file does not already exist, so an existing map is
            // never overwritten.
            var gridCoverageMapPath = System.IO.Path.ChangeExtension(path, GridCoverageMap.GridCoverageMapExtension);
            if (saveGridCoverageMap && !File.Exists(gridCoverageMapPath))
            {
                try
                {
                    var map = new GridCoverageMap(grid);
                    if ((reportProgressAndCheckCancel != null) && reportProgressAndCheckCancel(100))
                    {
                        throw new IOException("Cancelled by user");
                    }

                    map.Save(gridCoverageMapPath);
                }
                catch (Exception e) when (Maps3DXDataUtilities.IsCommonMaps3DXException(e))
                {
                }
            }

            return grid;
        }
    }
}
