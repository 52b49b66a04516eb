/*
 * Loads a gridded XYZ text file, one "x y z" point per line, into an InMemoryGrid in two passes
 * over the file. The first pass collects the distinct X and Y values and checks the grid size as
 * it goes. DetermineCellSize then derives the minimum, spacing and count of each axis from those
 * sets. The second pass rereads the file and writes each Z into the cell found by rounding its
 * coordinates onto that lattice; cells with no point stay NaN. Progress runs 0–50 for the first
 * pass and 50–100 for the second, and cancelling returns null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3DX.Data.Grids.DataReaders
{
    public static class GriddedXyzReader
    {
        public static InMemoryGrid LoadData(string path, char[] separatorChars = null, Func<double, bool> reportProgressAndCheckCancel = null)
        {
            if (separatorChars == null)
            {
                // Comma, space and tab by default; repeated separators count as one because empty
                // entries are removed.
                separatorChars = new[] { ',', ' ', '\t' };
            }

            // The sets hold distinct coordinates only, so repeated X or Y values add nothing; the
            // size argument only sets initial capacity.
            var xValues = new HashSet<double>(Maps3DXDataUtilities.MaxGridWidthHeightPoints);
            var yValues = new HashSet<double>(Maps3DXDataUtilities.MaxGridWidthHeightPoints);

            var timeOfLastProgressReportCheck = DateTime.UtcNow;
            long lineNumber = 0;
            using (var file = new StreamReader(File.OpenRead(path)))
            {
                while (!file.EndOfStream)
                {
                    var line = file.ReadLine();
                    lineNumber++;

                    if ((reportProgressAndCheckCancel != null) && (timeOfLastProgressReportCheck.AddMilliseconds(250) < DateTime.UtcNow))
                    {
                        timeOfLastProgressReportCheck = DateTime.UtcNow;
                        if (reportProgressAndCheckCancel(Maps3DXDataUtilities.GetReadProgressPercent(file.BaseStream) / 2))
                        {
                            return null;
                        }
                    }

                    if (string.IsNullOrEmpty(line))
                    {
                        continue;
                    }

                    try
                    {
                        var p = ParsePoint(line, separatorChars);
                        xValues.Add(p.X);
                        yValues.Add(p.Y);
                        // The size is checked after every point, so a file with too many distinct
                        // coordinates fails before the whole file is read.
                        Maps3DXDataUtilities.VerifyGridSize(xValues.Count, yValues.Count);
                    }
                    catch (IOException ioex)
                    {
                        throw new IOException(string.Format("Could not parse data on line {0}: ", lineNumber) + ioex.Message);
                    }
                }
            }

            DetermineCellSize(xValues, out double minX, out double pointSpacingX, out int pointCountX);
            DetermineCellSize(yValues, out double minY, out double pointSpacingY, out int pointCountY);

            Maps3DXDataUtilities.VerifyGridSize(pointCountX, pointCountY);
            // Every cell starts as NaN, so lattice positions with no point in the file stay NaN.
            var data =
                System.Linq.Enumerable.Range(0, pointCountY).Select(_ => System.Linq.Enumerable.Range(0, pointCountX).Select(ix => float.NaN).ToArray()).
                    ToArray();

            // The file is reopened because the cell size is not known until the first pass has
            // seen every coordinate.
            using (var file = new StreamReader(File.OpenRead(path)))
            {
                while (!file.EndOfStream)
                {
                    var line = file.ReadLine();

                    if ((reportProgressAndCheckCancel != null) && (timeOfLastProgressReportCheck.AddMilliseconds(250) < DateTime.UtcNow))
                    {
                        timeOfLastProgressReportCheck = DateTime.UtcNow;
                        if (reportProgressAndCheckCancel(50 + (Maps3DXDataUtilities.GetReadProgressPercent(file.BaseStream) / 2)))
                        {
                            return null;
                        }
                    }

                    if (string.IsNullOrEmpty(line))
                    {
                        continue;
                    }

                    var p = ParsePoint(line, separatorChars);
                    // For example, minX 100, spacing 10 and X 130 give column 3; rounding absorbs
                    // small floating-point drift.
                    var column = (int)Math.Round((p.X - minX) / pointSpacingX);
                    // Rows are flipped so that row 0 holds the largest Y. For example, 5 rows,
                    // minY 0, spacing 2 and Y 8 give lattice index 4, which is row 0.
                    var row = (pointCountY - 1) - (int)Math.Round((p.Y - minY) / pointSpacingY);
                    // If the file repeats a coordinate, the later line's Z overwrites the earlier
                    // one.
                    data[row][column] = (float)p.Z;
                }
            }

            return new InMemoryGrid(data, minX, pointSpacingX, pointCountX, minY, pointSpacingY, pointCountY);
        }

        /// <summary>
        /// Needs exactly three fields, parsed with the invariant culture; NumberStyles.Float also
        /// accepts exponents such as 1e3.
        /// </summary>
        private static Point3D ParsePoint(string line, char[] separatorChars)
        {
            var elements = line.Trim().Split(separatorChars, StringSplitOptions.RemoveEmptyEntries);
            if (elements.Length != 3)
            {
                throw new IOException();
            }

            var values = elements.Select(el =>
            {
                if (double.TryParse(el, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out var value))
                {
                    return value;
                }

                throw new IOException();
            }).ToArray();

            return new Point3D(values[0], values[1], values[2]);
        }

        /// <summary>
        /// Finds the axis minimum, spacing and point count from the distinct values. The first
        /// guess for the spacing is the smallest gap, and the average gap is the fallback. Every
        /// value must then lie within 0.01 spacing of a lattice step, or IOException is thrown.
        /// </summary>
        private static void DetermineCellSize(HashSet<double> axisValues,
            out double minValue, out double pointSpacing, out int pointCount)
        {
            // At least two distinct values are needed to define a spacing.
            if (axisValues.Count < 2)
            {
                throw new IOException("Grid dimensions too small");
            }

            var orderedValues = axisValues.OrderBy(v => v).ToArray();

            double predictedPointSpacing;

            var diffs = System.Linq.Enumerable.Range(1, orderedValues.Length - 1).Select(ix => orderedValues[ix] - orderedValues[ix - 1]).ToArray();
            try
            {
                // For example, values 0, 10 and 30 give gaps 10 and 20, so the spacing is 10; 30 /
                // 10 is a whole number, so the check passes.
                predictedPointSpacing = diffs.Min();
                VerifyPredictedPointSpacing();
            }
            catch (IOException)
            {
                // Fallback: the overall range divided by the number of gaps. If this fails the
                // check too, the IOException leaves the method.
                predictedPointSpacing = (orderedValues.Max() - orderedValues.Min()) / (orderedValues.Length - 1);
                VerifyPredictedPointSpacing();
            }

            // Counts lattice points over the full range, including gaps with no data; for 0 to 30
            // at spacing 10 this gives 4.
            pointCount = (int)Math.Round((orderedValues.Last() - orderedValues.First()) / predictedPointSpacing) + 1;
            // The spacing is recomputed from the rounded count, so that the last lattice point
            // falls exactly on the maximum.
            predictedPointSpacing = (orderedValues.Last() - orderedValues.First()) / (pointCount - 1);
            VerifyPredictedPointSpacing();

            minValue = orderedValues.First();
            pointSpacing = predictedPointSpacing;

            // This local function reads predictedPointSpacing by capture, so each call checks the
            // value current at that moment.
            void VerifyPredictedPointSpacing()
            {
                if (orderedValues.Any(v =>
                    Math.Abs(((v - orderedValues[0]) / predictedPointSpacing) -
                             Math.Round((v - orderedValues[0]) / predictedPointSpacing)) > 0.01))
                {
                    throw new IOException("Unable to determine cell size");
                }
            }
        }
    }
}
