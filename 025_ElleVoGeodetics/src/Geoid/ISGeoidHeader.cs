/*
 * Turns the key/value pairs of an ISG geoid header into typed, read-only properties. The
 * constructor reads each known key once and maps unit, format, tide and coordinate strings through
 * the static converters; absent keys keep their defaults. Grid bounds and spacing are filled only
 * after CoordType and CoordUnits are known, because those two decide whether the numbers are read
 * as angles or as metre or foot lengths. IsGeoid then uses IsValidValue and the unit converters to
 * screen and scale values from the geoid model.
 */
using System;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System.Collections.Generic;
using System.Globalization;

namespace ElleVo.Geodetics.Geoid
{
    public class ISGeoidHeader
    {
        public enum CoordinateType
        {
            Geodetic = 0,
            Projected = 1,
        }

        public enum DataFormatType
        {
            Grid = 0,
            Sparse = 1,
        }

        public enum TideSystemType
        {
            TideFree = 0,
            MeanTide = 1,
            ZeroTide = 2,
            Unpecified = 3,
        }

        public enum UnitsType
        {
            None = 0,
            Meters = 1,
            Feet = 2,
        }

        #region Conversion Methods
        /// <summary>
        /// Both spellings map to Meters. Matching is case-sensitive and exact, so any other text,
        /// including "Meters", gives None.
        /// </summary>
        public static UnitsType ToUnitsType(string value)
        {
            switch (value)
            {
                case "meters":
                case "metres":
                    return UnitsType.Meters;

                case "feet":
                    return UnitsType.Feet;

                default:
                    return UnitsType.None;
            }
        }

        /// <summary>
        /// Expresses a Length as a bare number in the given units; e.g. a 1000 m length with Feet
        /// gives about 3280.84. None yields NaN rather than throwing.
        /// </summary>
        public static double ToUnitValue(Length value, UnitsType units)
        {
            switch (units)
            {
                case UnitsType.Meters:
                    return value.Metres;

                case UnitsType.Feet:
                    return value.Feet;

                default:
                    return double.NaN;
            }
        }

        /// <summary>
        /// Inverse of ToUnitValue: wraps a raw number read in the given units. With None it returns
        /// Length.Invalid, so a header whose data units are not recognised makes every looked-up
        /// value invalid.
        /// </summary>
        public static Length ToLengthUnit(double value, UnitsType units)
        {
            switch (units)
            {
                case UnitsType.Meters:
                    return Length.FromMetres(value);

                case UnitsType.Feet:
                    return Length.FromFeet(value);

                default:
                    return Length.Invalid;
            }
        }

        /// <summary>
        /// Anything other than "projected", including a misspelt value, is treated as geodetic.
        /// </summary>
        public static CoordinateType ToCoordinateType(string value)
        {
            switch (value)
            {
                case "projected":
                    return CoordinateType.Projected;

                case "geodetic":
                    return CoordinateType.Geodetic;

                default:
                    return CoordinateType.Geodetic;
            }
        }

        /// <summary>
        /// Unrecognised tide text maps to Unpecified, the same value used when the key is absent.
        /// </summary>
        public static TideSystemType ToTideSystemType(string value)
        {
            switch (value)
            {
                case "tide-free":
                    return TideSystemType.TideFree;

                case "mean-tide":
                    return TideSystemType.MeanTide;

                case "zero-tide":
                    return TideSystemType.ZeroTide;

                default:
                    return TideSystemType.Unpecified;
            }
        }
        #endregion

        /// <summary>
        /// String properties hold the header text as trimmed by the caller, and are empty when
        /// their key is absent.
        /// </summary>
        public string ModelName
        {
            get;
        } = string.Empty;

        public string ModelYear
        {
            get;
        } = string.Empty;

        public string ModelType
        {
            get;
        } = string.Empty;

        public string DataType
        {
            get;
        } = string.Empty;

        /// <summary>
        /// Defaults to metres when the header has no "data units" key; a key whose value is not
        /// recognised gives None instead.
        /// </summary>
        public UnitsType DataUnits
        {
            get;
        } = UnitsType.Meters;

        /// <summary>
        /// Left at Grid, the enum's zero value, when the key is absent.
        /// </summary>
        public DataFormatType DataFormat
        {
            get;
        }

        public string DataOrdering
        {
            get;
        } = string.Empty;

        public string RefEllipsoid
        {
            get;
        } = string.Empty;

        public string RefFrame
        {
            get;
        } = string.Empty;

        public string HeightDatum
        {
            get;
        } = string.Empty;

        public TideSystemType TideSystem
        {
            get;
        } = TideSystemType.Unpecified;

        /// <summary>
        /// Geodetic when the key is absent, since that is the enum's zero value; this choice
        /// decides which bounds the constructor fills.
        /// </summary>
        public CoordinateType CoordType
        {
            get;
        }

        /// <summary>
        /// Computed on first read from CoordUnits, so projected "feet" or "meters" text becomes a
        /// unit usable with ToUnitValue; "dms" or "deg" give None.
        /// </summary>
        public UnitsType ProjectedCoordUnits
        {
            get
            {
                return _projectedCoordUnits.Value;
            }
        }

        public string CoordUnits
        {
            get;
        } = string.Empty;

        public string MapProjection
        {
            get;
        } = string.Empty;

        /// <summary>
        /// Zero when the key is missing, empty or not an integer.
        /// </summary>
        public int EPSGCode
        {
            get;
        }

        /// <summary>
        /// Angular bounds and spacing stay Invalid unless CoordType is geodetic and CoordUnits is
        /// "dms" or "deg".
        /// </summary>
        public Latitude LatMin
        {
            get;
        } = Latitude.Invalid;

        public Latitude LatMax
        {
            get;
        } = Latitude.Invalid;

        public Longitude LonMin
        {
            get;
        } = Longitude.Invalid;

        public Longitude LonMax
        {
            get;
        } = Longitude.Invalid;

        public Angle DeltaLat
        {
            get;
        } = Angle.Invalid;

        public Angle DeltaLon
        {
            get;
        } = Angle.Invalid;

        /// <summary>
        /// Linear bounds and spacing stay Invalid unless CoordType is projected and CoordUnits is
        /// exactly "meters" or "feet"; "metres" is not matched in that switch.
        /// </summary>
        public Length NorthMin
        {
            get;
        } = Length.Invalid;

        public Length NorthMax
        {
            get;
        } = Length.Invalid;

        public Length EastMin
        {
            get;
        } = Length.Invalid;

        public Length EastMax
        {
            get;
        } = Length.Invalid;

        public Length DeltaNorth
        {
            get;
        } = Length.Invalid;

        public Length DeltaEast
        {
            get;
        } = Length.Invalid;

        /// <summary>
        /// Zero when absent; a non-numeric value makes the constructor throw a FormatException from
        /// int.Parse.
        /// </summary>
        public int NRows
        {
            get;
        }

        public int NCols
        {
            get;
        }

        /// <summary>
        /// Sentinel that marks cells without a geoid value; IsValidValue compares against it.
        /// </summary>
        public double NoData
        {
            get;
        } = -9999.0;

        public string CreationDate
        {
            get;
        } = string.Empty;

        public string ISGFormat
        {
            get;
        } = string.Empty;

        /// <summary>
        /// Deferred so the conversion runs once, on first use of ProjectedCoordUnits, after the
        /// constructor has set CoordUnits.
        /// </summary>
        private Lazy<UnitsType> _projectedCoordUnits;

        /// <summary>
        /// Keys must match exactly, including case ("EPSG code", "ISG format"), and a missing key
        /// keeps the property default. Parsing errors in numeric fields other than the EPSG code
        /// are not caught, so a malformed number aborts construction.
        /// </summary>
        public ISGeoidHeader(Dictionary<string, string> headerItems)
        {
            if (headerItems.TryGetValue("model name", out string val))
            {
                ModelName = val;
            }

            if (headerItems.TryGetValue("model year", out val))
            {
                ModelYear = val;
            }

            if (headerItems.TryGetValue("model type", out val))
            {
                ModelType = val;
            }

            if (headerItems.TryGetValue("data type", out val))
            {
                DataType = val;
            }

            if (headerItems.TryGetValue("data units", out val))
            {
                DataUnits = ToUnitsType(val);
            }

            if (headerItems.TryGetValue("data format", out val))
            {
                // Only the exact text "grid" selects Grid; any other value that is present selects
                // Sparse.
                DataFormat = val == "grid" ? DataFormatType.Grid : DataFormatType.Sparse;
            }

            if (headerItems.TryGetValue("data ordering", out val))
            {
                DataOrdering = val;
            }

            if (headerItems.TryGetValue("ref ellipsoid", out val))
            {
                RefEllipsoid = val;
            }

            if (headerItems.TryGetValue("ref frame", out val))
            {
                RefFrame = val;
            }

            if (headerItems.TryGetValue("height datum", out val))
            {
                HeightDatum = val;
            }

            if (headerItems.TryGetValue("tide system", out val))
            {
                TideSystem = ToTideSystemType(val);
            }

            if (headerItems.TryGetValue("coord type", out val))
            {
                CoordType = ToCoordinateType(val);
            }

            if (headerItems.TryGetValue("coord units", out val))
            {
                CoordUnits = val;
            }

            if (headerItems.TryGetValue("map projection", out val))
            {
                MapProjection = val;
            }

            if (headerItems.TryGetValue("EPSG code", out val))
            {
                // TryParse keeps a non-numeric code from throwing; EPSGCode stays 0 instead.
                if (!string.IsNullOrEmpty(val) && int.TryParse(val, out int result))
                {
                    EPSGCode = result;
                }
            }

            // The lambda captures this instance and reads CoordUnits only when it is evaluated, by
            // which time CoordUnits has been assigned above.
            _projectedCoordUnits = new Lazy<UnitsType>(() =>
            {
                return ToUnitsType(CoordUnits);
            });

            // Bounds are read after CoordType and CoordUnits because those two decide how the
            // numbers are interpreted. E.g. coord type "projected" with units "feet" and "north
            // min : 100" gives a NorthMin of 100 ft, while the same header with "deg" leaves
            // NorthMin Invalid.
            switch (CoordType)
            {
                case CoordinateType.Geodetic:
                    // "dms" and "deg" go through the same Latitude, Longitude and Angle parsers,
                    // which interpret the text format. Any other unit string leaves the angular
                    // fields Invalid without an error.
                    switch (CoordUnits)
                    {
                        case "dms":
                        case "deg":
                        {
                            if (headerItems.TryGetValue("lat min", out val))
                            {
                                LatMin = Latitude.Parse(val, CultureInfo.InvariantCulture);
                            }

                            if (headerItems.TryGetValue("lat max", out val))
                            {
                                LatMax = Latitude.Parse(val, CultureInfo.InvariantCulture);
                            }

                            if (headerItems.TryGetValue("lon min", out val))
                            {
                                LonMin = Longitude.Parse(val, CultureInfo.InvariantCulture);
                            }

                            if (headerItems.TryGetValue("lon max", out val))
                            {
                                LonMax = Longitude.Parse(val, CultureInfo.InvariantCulture);
                            }

                            if (headerItems.TryGetValue("delta lat", out val))
                            {
                                // Spacing is read as an Angle in the default angle unit, using the
                                // invariant culture like the bounds.
                                DeltaLat = new Angle(val, CultureInfo.InvariantCulture, Angle.DefaultAngleUnit);
                            }

                            if (headerItems.TryGetValue("delta lon", out val))
                            {
                                DeltaLon = new Angle(val, CultureInfo.InvariantCulture, Angle.DefaultAngleUnit);
                            }

                            break;
                        }
                    }

                    break;

                case CoordinateType.Projected:
                    switch (CoordUnits)
                    {
                        case "meters":
                        {
                            if (headerItems.TryGetValue("north min", out val))
                            {
                                // double.Parse uses the invariant culture, so a header written with
                                // '.' decimals parses the same under any current culture.
                                NorthMin = Length.FromMetres(double.Parse(val, CultureInfo.InvariantCulture));
                            }

                            if (headerItems.TryGetValue("north max", out val))
                            {
                                NorthMax = Length.FromMetres(double.Parse(val, CultureInfo.InvariantCulture));
                            }

                            if (headerItems.TryGetValue("east min", out val))
                            {
                                EastMin = Length.FromMetres(double.Parse(val, CultureInfo.InvariantCulture));
                            }

                            if (headerItems.TryGetValue("east max", out val))
                            {
                                EastMax = Length.FromMetres(double.Parse(val, CultureInfo.InvariantCulture));
                            }

                            if (headerItems.TryGetValue("delta north", out val))
                            {
                                DeltaNorth = Length.FromMetres(double.Parse(val, CultureInfo.InvariantCulture));
                            }

                            if (headerItems.TryGetValue("delta east", out val))
                            {
                                DeltaEast = Length.FromMetres(double.Parse(val, CultureInfo.InvariantCulture));
                            }

                            break;
                        }

                        // Uses the same keys as the metre branch, but the values are taken as
                        // feet.
                        case "feet":
                        {
                            if (headerItems.TryGetValue("north min", out val))
                            {
                                NorthMin = Length.FromFeet(double.Parse(val, CultureInfo.InvariantCulture));
                            }

                            if (headerItems.TryGetValue("north max", out val))
                            {
                                NorthMax = Length.FromFeet(double.Parse(val, CultureInfo.InvariantCulture));
                            }

                            if (headerItems.TryGetValue("east min", out val))
                            {
                                EastMin = Length.FromFeet(double.Parse(val, CultureInfo.InvariantCulture));
                            }

                            if (headerItems.TryGetValue("east max", out val))
                            {
                                EastMax = Length.FromFeet(double.Parse(val, CultureInfo.InvariantCulture));
                            }

                            if (headerItems.TryGetValue("delta north", out val))
                            {
                                DeltaNorth = Length.FromFeet(double.Parse(val, CultureInfo.InvariantCulture));
                            }

                            if (headerItems.TryGetValue("delta east", out val))
                            {
                                DeltaEast = Length.FromFeet(double.Parse(val, CultureInfo.InvariantCulture));
                            }

                            break;
                        }
                    }

                    break;
            }

            // Row and column counts are read for every coordinate type and data format;
            // IsGeoid.ParseGrid uses them to size the grid array.
            if (headerItems.TryGetValue("nrows", out val))
            {
                NRows = int.Parse(val);
            }

            if (headerItems.TryGetValue("ncols", out val))
            {
                NCols = int.Parse(val);
            }

            if (headerItems.TryGetValue("nodata", out val))
            {
                // Parsed with the invariant culture like the bounds; when the key is absent, the
                // default -9999.0 is kept.
                NoData = double.Parse(val, CultureInfo.InvariantCulture);
            }

            if (headerItems.TryGetValue("creation date", out val))
            {
                CreationDate = val;
            }

            if (headerItems.TryGetValue("ISG format", out val))
            {
                ISGFormat = val;
            }
        }

        /// <summary>
        /// Returns true when value is not equal to NoData as judged by the NE extension; IsGeoid
        /// turns a false result into Length.Invalid.
        /// </summary>
        public bool IsValidValue(double value)
        {
            return value.NE(NoData);
        }
    }
}
