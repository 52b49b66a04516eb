/*
 * Reads ESRI ASCII grid geoid files into an in-memory grid and returns heights at points inside
 * its bounds. AsciiGridGeoid parses the keyed header first. That sets the origin, cell size and
 * dimensions the grid parser depends on, and the filled array and its bounds then go to a
 * GridGeoidModel. GeoidModelBase holds the bounds and the no-data value for grid models.
 * GridGeoidModel finds the cell around a query point and interpolates bilinearly when all four
 * corner values are valid, otherwise it falls back to inverse-distance weighting over the valid
 * corners.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;

namespace ElleVo.Geodetics.Geoid
{
    /// <summary>
    ///     AsciiGridGeoid (*.asc) geoid files used by the NOAA VDatum program.
    /// </summary>
    public class AsciiGridGeoid
    {
        /// <summary>
        /// Header keys are compared against the upper-cased key from each header line, so a file
        /// may write them in any case.
        /// </summary>
        public const string NCOLS = "NCOLS";
        public const string NROWS = "NROWS";
        public const string XLLCORNER = "XLLCORNER";
        public const string YLLCORNER = "YLLCORNER";
        public const string XLLCENTER = "XLLCENTER";
        public const string YLLCENTER = "YLLCENTER";
        public const string CELLSIZE = "CELLSIZE";
        public const string NODATA_VALUE = "NODATA_VALUE";

        public AsciiGridGeoid(string fileName)
        {
            using (var sr = new StreamReader(fileName))
            {
                Initialize(sr);
            }
        }

        /// <summary>
        /// Reads from the caller's reader without disposing it, and the reader must be positioned
        /// at the start of the header.
        /// </summary>
        public AsciiGridGeoid(StreamReader sr)
        {
            Initialize(sr);
        }

        private void Initialize(StreamReader sr)
        {
            if (sr == null)
            {
                throw new ArgumentNullException();
            }

            // Default for headers without a NODATA_VALUE line; it is set before parsing so that a
            // header value overrides it.
            NoDataValue = -9999;

            // The header must be read first because ParseGrid sizes its array from NumRows and
            // NumCols and expects the reader to sit on the first data line.
            ParseHeader(sr);
            var grid = ParseGrid(sr);

            // Y bounds come in as (YOrigin - (rows - 1) × size, YOrigin), with YOrigin already being the
            // top row centre, so the bounds span the bottom to the top row centre.
            GeoidModel = new GridGeoidModel(XOrigin,
                                            XOrigin + NumCols * CellSize,
                                            YOrigin - (NumRows - 1) * CellSize,
                                            YOrigin,
                                            NumRows, NumCols,
                                            CellSize, CellSize, NoDataValue, grid);
        }

        /// <summary>
        /// One bit per header key seen, so the parser can test for either complete key set with
        /// HasFlag; NoDataValue is tracked but neither set requires it.
        /// </summary>
        [Flags]
        private enum HeaderFields
        {
            None = 0x00,
            NCols = 0x01,
            NRows = 0x02,
            CellSize = 0x04,
            XllCorner = 0x08,
            XllCenter = 0x10,
            YllCorner = 0x20,
            YllCenter = 0x40,
            NoDataValue = 0x80,
            CompleteWithCorner = NCols | NRows | CellSize | XllCorner | YllCorner,
            CompleteWithCenter = NCols | NRows | CellSize | XllCenter | YllCenter
        }

        #region Properties

        public int NumCols { get; private set; }

        public int NumRows { get; private set; }

        public double CellSize { get; private set; }

        public double XllCorner { get; private set; }

        public double XllCenter { get; private set; }

        public double YllCorner { get; private set; }

        public double YllCenter { get; private set; }

        public double NoDataValue { get; private set; }

        /// <summary>
        /// XOrigin is the centre of the leftmost column and YOrigin the centre of the top row, both
        /// derived in ParseHeader from either the corner keys or the centre keys.
        /// </summary>
        public double XOrigin { get; private set; }

        public double YOrigin { get; private set; }

        public GeoidModelBase GeoidModel { get; private set; }

        /// <summary>
        /// Node count as declared by the header, not as counted from the data lines.
        /// </summary>
        public int EstimatedNumPoints
        {
            get { return NumRows * NumCols; }
        }

        #endregion

        /// <summary>
        ///     Read the header from the stream and return true if the header is valid.
        /// </summary>
        private bool ParseHeader(TextReader sr)
        {
            // Group 1 is the key and group 2 the number, with an optional minus sign and fraction;
            // a line whose value is not numeric fails the match and ends the header.
            var rx = new System.Text.RegularExpressions.Regex(@"^(\w+)\s+(-?\d+(.\d+)?)",
                                                              System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            var headerComplete = HeaderFields.None;
            var keepReading = true;
            string line;
            // Reading stops after NODATA_VALUE, at the first unknown key, or before a line that does
            // not start with a letter.
            while (keepReading && char.IsLetter((char)sr.Peek()) && (line = sr.ReadLine()) != null)
            {
                var m = rx.Match(line);

                if (!m.Success)
                    break;

                var key = m.Groups[1].Value;

                if (string.IsNullOrWhiteSpace(key)) break;

                // Parsing uses the invariant culture, so values always use a dot decimal.
                var value = double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);

                if (double.IsNaN(value)) break;

                switch (key.ToUpperInvariant())
                {
                    case NCOLS:
                        // The count is parsed as a double and truncated, so a value written as
                        // 10.0 gives 10.
                        NumCols = (int)value;
                        headerComplete |= HeaderFields.NCols;
                        break;
                    case NROWS:
                        NumRows = (int)value;
                        headerComplete |= HeaderFields.NRows;
                        break;
                    case XLLCENTER:
                        XllCenter = value;
                        headerComplete |= HeaderFields.XllCenter;
                        break;
                    case XLLCORNER:
                        XllCorner = value;
                        headerComplete |= HeaderFields.XllCorner;
                        break;
                    case YLLCENTER:
                        YllCenter = value;
                        headerComplete |= HeaderFields.YllCenter;
                        break;
                    case YLLCORNER:
                        YllCorner = value;
                        headerComplete |= HeaderFields.YllCorner;
                        break;
                    case CELLSIZE:
                        CellSize = value;
                        headerComplete |= HeaderFields.CellSize;
                        break;
                    case NODATA_VALUE:
                        NoDataValue = value;
                        headerComplete |= HeaderFields.NoDataValue;
                        // NODATA_VALUE ends the header even if more keys follow, so it must be the
                        // last header line to be read.
                        keepReading = false;
                        break;
                    default:
                        // An unknown key ends the header; its line has already been read, so it is
                        // neither parsed here nor passed on to ParseGrid.
                        keepReading = false;
                        break;
                }
            }

            // Centre keys take precedence when both sets are complete. Example: YllCenter 20.25,
            // CellSize 0.5 and NumRows 4 give YOrigin 20.25 + 3 × 0.5 = 21.75.
            if (headerComplete.HasFlag(HeaderFields.CompleteWithCenter))
            {
                XOrigin = XllCenter;
                YOrigin = YllCenter + ((NumRows - 1) * CellSize);
                return true;
            }

            if (headerComplete.HasFlag(HeaderFields.CompleteWithCorner))
            {
                // Corner keys are moved half a cell inward to the first centre. Example: XllCorner
                // 100, YllCorner 20, CellSize 0.5 and NumRows 4 give XOrigin 100.25 and YOrigin 20
                // + 0.25 + 1.5 = 21.75, matching the centre example.
                XOrigin = XllCorner + 0.5 * CellSize;
                YOrigin = YllCorner + 0.5*CellSize + ((NumRows - 1)*CellSize);
                return true;
            }

            // Reached when neither set is complete, for example with no CELLSIZE, or with a mix
            // such as XLLCENTER plus YLLCORNER.
            throw new IOException("This file is not a valid ESRI ASCII grid file.");
        }

        private double[,] ParseGrid(StreamReader sr)
        {
            if (sr == null)
            {
                throw new ArgumentNullException();
            }

            // Only negative counts are rejected; zero rows or columns pass and give an empty
            // array, which then fails on the first value it is asked to store.
            if (NumRows < 0 || NumCols < 0)
            {
                throw new IOException("This file is not a valid ESRI ASCII grid file.");
            }

            // Each value needs at least one character, so a seekable stream with fewer bytes than
            // rows times columns cannot hold the grid; the long cast keeps the product from
            // overflowing int.
            if (sr.BaseStream.CanSeek && (long)NumRows * NumCols > sr.BaseStream.Length)
            {
                throw new IOException("This file is not a valid ESRI ASCII grid file.");
            }

            // Cells that no data line reaches, from short lines or too few lines, keep 0.0, which
            // counts as valid unless the header declares 0 as NODATA_VALUE.
            var grid = new double[NumRows, NumCols];
            var row = 0;
            string line;
            // Lines fill rows in reverse file order, so the top file row is the last grid row; a
            // longer line or extra line throws an index exception.
            while ((line = sr.ReadLine()) != null)
            {
                // Only spaces separate values; RemoveEmptyEntries absorbs runs of spaces, and a
                // blank line still uses up a row.
                var values = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var column = 0;
                foreach (var value in values)
                {
                    grid[NumRows - 1 - row, column++] = double.Parse(value, CultureInfo.InvariantCulture);
                }
                row++;
            }
            return grid;
        }
    }

    /// <summary>
    /// Base class for Geoid models that provides a common interface
    /// </summary>
    public abstract class GeoidModelBase : IGeoidModel
    {
        /// <summary>
        /// Stores the inclusive query bounds and the no-data marker that derived models test
        /// against.
        /// </summary>
        protected GeoidModelBase(double xMin, double xMax, double yMin, double yMax, double noDataValue)
        {
            XMin = xMin;
            XMax = xMax;
            YMin = yMin;
            YMax = yMax;
            NoDataValue = noDataValue;
        }

        public double XMin { get; }

        public double XMax { get; }

        public double YMin { get; }

        public double YMax { get; }

        public double NoDataValue { get; }

        /// <summary>
        /// True unless the value equals NoDataValue as judged by the NE extension.
        /// </summary>
        public bool IsValidValue(double value)
        {
            return value.NE(NoDataValue);
        }
        
        public abstract double GetValue(double x, double y);
    }

    /// <summary>
    /// The grid is indexed [row, column], with row 0 at YMin and column 0 at XMin, which is the
    /// layout AsciiGridGeoid builds by reversing the file rows.
    /// </summary>
    public class GridGeoidModel : GeoidModelBase
    {
        private readonly double[,] _grid;

        public GridGeoidModel(
            double xMin, double xMax, double yMin, double yMax,
            int numRows, int numColumns, double deltaX, double deltaY, double noDataValue, double[,] grid) : 
            base(xMin, xMax, yMin, yMax, noDataValue)
        {
            NumRows = numRows;
            NumColumns = numColumns;

            DeltaX = deltaX;
            DeltaY = deltaY;
            
            _grid = grid;
        }

        public int NumRows { get; }
        public int NumColumns { get;}

        public double DeltaX { get; }
        public double DeltaY { get; }

        public override double GetValue(double x, double y)
        {
            // Grids stored in 0 to 360 longitude accept negative longitudes by shifting them, so x
            // -75 with XMax 300 becomes 285.
            if (x < 0 && XMax > 180)
            {
                x += 360;
            }
            // Bounds are inclusive, so a point exactly on XMax or YMax is still interpolated.
            if ((y < YMin || y > YMax) || (x < XMin || x > XMax))
            {
                return double.NaN;
            }

            return InterpolateGridValue(x, y);
        }

        /// <summary>
        /// Squared distance in cell units, used directly as the weight denominator, so no square
        /// root is taken.
        /// </summary>
        private static double DistanceSq(double dx, double dy)
        {
            return dx*dx + dy*dy;
        }

        private double InterpolateGridValue(double x, double y)
        {
            // grid indices of lower left corner
            var j = (int) Math.Floor((x - XMin)/DeltaX);
            // With XMin 0, DeltaX 1 and x 3.25, j is 3; i is found the same way from y, YMin and
            // DeltaY.
            var i = (int) Math.Floor((y - YMin)/DeltaY);

            // clamp the grid indices
            j = MathHelpers.Clamp(j, 0, NumColumns - 2);
            // Clamping to the second-last index keeps j + 1 and i + 1 inside the array, so a point
            // on the last column gets j = NumColumns - 2 and dx = 1.
            i = MathHelpers.Clamp(i, 0, NumRows - 2);

            // calc the grid value fraction
            var dx = (x - (XMin + DeltaX*j))/DeltaX;
            // dx and dy are fractions of a cell measured from the lower-left node, so x 3.25 above
            // gives dx 0.25.
            var dy = (y - (YMin + DeltaY*i))/DeltaY;

            // s1 is the lower-left node, s2 lower right, s3 upper left and s4 upper right.
            var s1 = _grid[i, j];
            var s2 = _grid[i, j + 1];
            var s3 = _grid[i + 1, j];
            var s4 = _grid[i + 1, j + 1];

            // check for no data values
            if (IsValidValue(s1) && IsValidValue(s2) && IsValidValue(s3) && IsValidValue(s4))
            {
                return Interpolate(s1, s2, s3, s4, dx, dy);
            }
            
            // if not all points are valid, then 
            // perform IDW interpolation

            const double epsilon = 1e-6;
            // Weights are 1 / squared distance to each valid node. For dx 0.25, dy 0 with s2
            // missing, the weights are 16 for s1, about 0.94 for s3 and 0.64 for s4.
            double sum = 0.0;
            double sumW = 0.0;

            // s1
            if (IsValidValue(s1))
            {
                var distSq = DistanceSq(dx, dy);
                // A point lying on a valid node returns that node's value directly, which also
                // avoids dividing by a zero distance.
                if (distSq.EQ(0, precision: epsilon))
                {
                    return s1;
                }
                sum += (s1/distSq);
                sumW += 1.0/distSq;
            }

            // s2
            if (IsValidValue(s2))
            {
                var distSq = DistanceSq(1 - dx, dy);
                if (distSq.EQ(0, precision: epsilon))
                {
                    return s2;
                }
                sum += (s2/distSq);
                sumW += 1.0/distSq;
            }


            // s3
            if (IsValidValue(s3))
            {
                var distSq = DistanceSq(dx, 1 - dy);
                if (distSq.EQ(0, precision: epsilon))
                {
                    return s3;
                }
                sum += (s3/distSq);
                sumW += 1.0/distSq;
            }

            // s4
            if (IsValidValue(s4))
            {
                var distSq = DistanceSq(1 - dx, 1 - dy);
                if (distSq.EQ(0, precision: epsilon))
                {
                    return s4;
                }
                sum += (s4/distSq);
                sumW += 1.0/distSq;
            }

            // All four corners are no-data, so there is nothing to weight.
            if (sumW == 0)
            {
                return double.NaN;
            }

            return sum/sumW;
        }

        /// <summary>
        /// Bilinear blend where x and y are cell fractions, and the corners come back exactly: x 1,
        /// y 1 gives s1 + (s2 - s1) + (s3 - s1) + (s1 + s4 - s2 - s3) = s4.
        /// </summary>
        private double Interpolate(double s1, double s2, double s3, double s4, double x, double y)
        {
            return s1 + (s2 - s1)*x + (s3 - s1)*y + (s1 + s4 - s2 - s3)*x*y;
        }
    }
}
