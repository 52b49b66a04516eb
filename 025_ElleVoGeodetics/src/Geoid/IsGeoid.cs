/*
 * Loads an ISG-style geoid file and answers geoid-height queries for geographic or projected
 * points. Initialize reads the header block into a dictionary and builds an ISGeoidHeader from it.
 * It then reads the data section from the same reader, now positioned after the header, as either
 * a dense grid or scattered points in a k-d tree, and creates the matching geoid model. The
 * GetValue overloads reject points outside the header bounds, ask the model for a raw number, and
 * turn no-data values into Length.Invalid before wrapping the result in the header's data units.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ElleVo.Common.Coordinates;
using ElleVo.Common.KdTree;
using ElleVo.Common.Units;

namespace ElleVo.Geodetics.Geoid
{
    public class IsGeoid
    {
        /// <summary>
        /// The reader is disposed once loading finishes, so afterwards all the data lives in Header
        /// and GeoidModel.
        /// </summary>
        public IsGeoid(string fileName)
        {
            using (StreamReader sr = new StreamReader(fileName))
            {
                Initialize(sr);
            }
        }

        /// <summary>
        /// The caller keeps ownership of the reader; it is advanced through the data but not closed
        /// here.
        /// </summary>
        public IsGeoid(StreamReader sr)
        {
            Initialize(sr);
        }

        private void Initialize(StreamReader sr)
        {
            if (sr == null)
            {
                throw new ArgumentNullException();
            }

            // Order matters: the header must be consumed first so the reader sits at the first
            // data line. Header must also be set, because ParseData and its helpers branch on it.
            Dictionary<string, string> headerItems = ParseHeader(sr);
            Header = new ISGeoidHeader(headerItems);

            ParseData(sr);
        }

        public ISGeoidHeader Header
        {
            get;
            private set;
        }

        public GeoidModelBase GeoidModel
        {
            get;
            private set;
        }

        private Dictionary<string, string> ParseHeader(StreamReader sr)
        {
            Dictionary<string, string> headerData = new Dictionary<string, string>();
            // Lines before "begin_of_head" are skipped; if that marker never appears, the whole
            // stream is consumed and the data section comes back empty.
            bool parseHeader = false;
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                if (line.StartsWith("begin_of_head"))
                {
                    parseHeader = true;
                }
                else
                if (parseHeader)
                {
                    // Splitting on both ':' and '=' accepts both "key: value" and "key = value". A
                    // value that itself contains either character yields more than two parts and
                    // is dropped.
                    string[] temp = line.Split(new char[] { ':', '=' });
                    if (temp.Length == 2)
                    {
                        // A key that appears twice makes Dictionary.Add throw an
                        // ArgumentException.
                        headerData.Add(temp[0].Trim(), temp[1].Trim());
                    }

                    // The end marker is tested after the split, and the loop stops here so the
                    // reader is left at the first data line.
                    if (line.StartsWith("end_of_head"))
                    {
                        break;
                    }
                }
            }

            return headerData;
        }

        private void ParseData(StreamReader sr)
        {
            // DataFormat is only ever Grid or Sparse, so one of these two cases always runs.
            switch (Header.DataFormat)
            {
                case ISGeoidHeader.DataFormatType.Grid:
                {
                    double[,] grid = ParseGrid(sr);

                    switch (Header.CoordType)
                    {
                        case ISGeoidHeader.CoordinateType.Geodetic:
                        {
                            // Geodetic grids use longitude as x and latitude as y, which matches
                            // the argument order in the geographic GetValue.
                            GeoidModel = new GridGeoidModel(Header.LonMin.DecimalDegrees, Header.LonMax.DecimalDegrees,
                                                            Header.LatMin.DecimalDegrees, Header.LatMax.DecimalDegrees,
                                                            Header.NRows, Header.NCols, Header.DeltaLon.DecimalDegrees, Header.DeltaLat.DecimalDegrees,
                                                            Header.NoData, grid);
                            break;
                        }

                        case ISGeoidHeader.CoordinateType.Projected:
                        {
                            // Projected grids take the raw Value of each Length, with easting as x
                            // and northing as y.
                            GeoidModel = new GridGeoidModel(Header.EastMin.Value, Header.EastMax.Value,
                                                            Header.NorthMin.Value, Header.NorthMax.Value,
                                                            Header.NRows, Header.NCols, Header.DeltaEast.Value, Header.DeltaNorth.Value,
                                                            Header.NoData, grid);
                            break;
                        }

                        default:
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                    }

                    break;
                }

                case ISGeoidHeader.DataFormatType.Sparse:
                {
                    KdTree<double> kdTree = ParseSparse(sr);
                    switch (Header.CoordType)
                    {
                        case ISGeoidHeader.CoordinateType.Geodetic:
                        {
                            GeoidModel = new SparseGeoidModel(Header.LonMin.DecimalDegrees, Header.LonMax.DecimalDegrees,
                                                              Header.LatMin.DecimalDegrees, Header.LatMax.DecimalDegrees,
                                                              Header.NoData, kdTree);
                            break;
                        }

                        case ISGeoidHeader.CoordinateType.Projected:
                        {
                            GeoidModel = new SparseGeoidModel(Header.EastMin.Value, Header.EastMax.Value,
                                                              Header.NorthMin.Value, Header.NorthMax.Value,
                                                              Header.NoData, kdTree);
                            break;
                        }

                        default:
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                    }

                    break;
                }
            }
        }

        private double[,] ParseGrid(StreamReader sr)
        {
            if (sr == null)
            {
                throw new ArgumentNullException();
            }

            if (Header?.DataFormat != ISGeoidHeader.DataFormatType.Grid)
            {
                throw new ArgumentException("Must be type grid");
            }

            if (Header.NRows < 0 || Header.NCols < 0)
            {
                throw new InvalidDataException("Grid dimensions in header must not be negative");
            }

            // Rows are filled from the last index upward, so the first data line lands in row
            // NRows-1. E.g. with NRows 3 the lines go to rows 2, 1 and 0, and reading then stops
            // even if more lines follow.
            double[,] data = new double[Header.NRows, Header.NCols];
            int nRows = Header.NRows - 1;
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                // Each line is one grid row. A line shorter than NCols leaves its trailing cells
                // at 0, and a blank line still uses up a row.
                string[] temp = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                if (temp.Length > Header.NCols)
                {
                    throw new InvalidDataException("Grid row has more values than ncols in header");
                }

                int index = 0;
                foreach (var str in temp)
                {
                    data[nRows, index++] = double.Parse(str, CultureInfo.InvariantCulture);
                }

                nRows--;

                if (nRows < 0)
                {
                    break;
                }
            }

            return data;
        }

        private KdTree<double> ParseSparse(StreamReader sr)
        {
            if (sr == null)
            {
                throw new ArgumentNullException();
            }

            if (Header?.DataFormat != ISGeoidHeader.DataFormatType.Sparse)
            {
                throw new ArgumentException("Must be type sparse");
            }

            // A two-dimensional tree keyed by the first two fields of each line, with the third
            // field as the stored value.
            KdTree<double> kd = new KdTree<double>(2);

            string line;
            while ((line = sr.ReadLine()) != null)
            {
                string[] temp = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                // Every remaining line must have at least three whitespace-separated fields; fewer
                // makes the indexing throw.
                kd.AddPoint(new double[] { double.Parse(temp[0], CultureInfo.InvariantCulture), double.Parse(temp[1], CultureInfo.InvariantCulture) }, double.Parse(temp[2], CultureInfo.InvariantCulture));
            }

            return kd;
        }

        public Length GetValue(Projected2D projected2D)
        {
            return GetValue(projected2D.Easting, projected2D.Northing);
        }

        /// <summary>
        /// Bounds are checked in Length terms first. The coordinates are then converted to the
        /// header's projected units so they match the model's numbers; e.g. 1000 m with "feet"
        /// units becomes about 3280.84.
        /// </summary>
        public Length GetValue(Length easting, Length northing)
        {
            if (northing < Header.NorthMin || northing > Header.NorthMax ||
                easting < Header.EastMin || easting > Header.EastMax)
            {
                return Length.Invalid;
            }

            double value = GeoidModel.GetValue(ISGeoidHeader.ToUnitValue(easting, Header.ProjectedCoordUnits),
                                               ISGeoidHeader.ToUnitValue(northing, Header.ProjectedCoordUnits));
            if (!Header.IsValidValue(value))
            {
                return Length.Invalid;
            }

            return ISGeoidHeader.ToLengthUnit(value, Header.DataUnits);
        }

        public Length GetValue(Geographic2D geographic2D)
        {
            return GetValue(geographic2D.Lat, geographic2D.Lon);
        }

        /// <summary>
        /// Same flow as the projected overload, except that degrees are passed straight to the
        /// model without unit conversion.
        /// </summary>
        public Length GetValue(Latitude latitude, Longitude longitude)
        {
            if (latitude < Header.LatMin || latitude > Header.LatMax ||
                longitude < Header.LonMin || longitude > Header.LonMax)
            {
                return Length.Invalid;
            }
            double value = GeoidModel.GetValue(longitude.DecimalDegrees, latitude.DecimalDegrees);
            if (!Header.IsValidValue(value))
            {
                return Length.Invalid;
            }

            return ISGeoidHeader.ToLengthUnit(value, Header.DataUnits);
        }
    }
}
