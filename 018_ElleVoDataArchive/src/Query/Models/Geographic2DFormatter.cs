/*
 * Turns 2D geographic observations into rows of text columns: latitude and longitude, and easting
 * and northing in a chosen target horizontal CRS. The target CRS comes from the Geodesy working
 * CRS or from a saved XML element, and ToXElement writes it back. The instance formatter takes its
 * source CRS from the first valid observation it formats and caches two reprojectors: one from
 * source to target, and one from source to the target's geographic CRS. Changing either CRS clears
 * both caches, so the next use rebuilds them. A static path builds the same kind of output from a
 * FormatterConfig, and Interpolate supplies time interpolation between stored observations.
 */
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.LocalizedResources;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.DataArchive.Query.Models
{
	/// <summary>
	/// Formatter for Geographic2DObservation values. It holds the target CRS and the cached
	/// reprojection state that both the compound formatter and the header text depend on.
	/// </summary>
	public class Geographic2DFormatter : MultiFormatter<Geographic2DObservation, Geographic2DObs>
    {
        /// <summary>
        /// Default format for the Latitude item that SetupNewItems creates.
        /// </summary>
        public const string DefaultLatitudeFormat = "d.ddddddd";
        /// <summary>
        /// Default format for the Longitude item that SetupNewItems creates.
        /// </summary>
        public const string DefaultLongitudeFormat = "d.ddddddd";

        /// <summary>
        /// Choices offered for Latitude and Longitude items. SetupExistingItems and SetupNewItems
        /// assign this same array instance to every such item, so a change to its contents is seen
        /// by all of them.
        /// </summary>
        public static string[] GeographicFormatOptions = new string[] {
            "d.ddddd",
            "d.dddddd",
            "d.ddddddd",

            "id.ddddd",
            "id.dddddd",
            "id.ddddddd",
            "d.dddddi",
            "d.ddddddi",
            "d.dddddddi",
            
            "id mm",
            "id mm.m",
            "id mm.mm",
            "id mm.mmm",
            "id mm.mmmm",
            "id mm.mmmmm",

            "d mmi",
            "d mm.mi",
            "d mm.mmi",
            "d mm.mmmi",
            "d mm.mmmmi",
            "d mm.mmmmmi",

            // Degrees-minutes-seconds
            "id mm ss",
            "id mm ss.s",
            "id mm ss.ss",
            "id mm ss.sss",
            "id mm ss.ssss",
            
            "d mm ssi",
            "d mm ss.si",
            "d mm ss.ssi",
            "d mm ss.sssi",
            "d mm ss.ssssi",

            // With degrees sign
            "id°",
            "id.d°",
            "id.dd°",
            "id.ddd°",
            "id° mm'",
            "id° mm.m'",
            "id° mm.mm'",
            "id° mm.mmm'",
            "id° mm.mmmm'",
            "id° mm.mmmmm'",
            "id° mm' ss\"",
            "id° mm' ss.s\"",
            "id° mm' ss.ss\"",
            "id° mm' ss.sss\"",
            "id° mm' ss.ssss\"",

            "i d°",
            "i d.d°",
            "i d.dd°",
            "i d.ddd°",
            "i d° mm'",
            "i d° mm.m'",
            "i d° mm.mm'",
            "i d° mm.mmm'",
            "i d° mm.mmmm'",
            "i d° mm.mmmmm'",
            "i d° mm' ss\"",
            "i d° mm' ss.s\"",
            "i d° mm' ss.ss\"",
            "i d° mm' ss.sss\"",
            "i d° mm' ss.ssss\"",

            "d°i",
            "d.d°i",
            "d.dd°i",
            "d.ddd°i",
            "d° mm'i",
            "d° mm.m'i",
            "d° mm.mm'i",
            "d° mm.mmm'i",
            "d° mm.mmmm'i",
            "d° mm.mmmmm'i",
            "d° mm' ss\"i",
            "d° mm' ss.s\"i",
            "d° mm' ss.ss\"i",
            "d° mm' ss.sss\"i",
            "d° mm' ss.ssss\"i",

            "d° i",
            "d.d° i",
            "d.dd° i",
            "d.ddd° i",
            "d° mm' i",
            "d° mm.m' i",
            "d° mm.mm' i",
            "d° mm.mmm' i",
            "d° mm.mmmm' i",
            "d° mm.mmmmm' i",
            "d° mm' ss\" i",
            "d° mm' ss.s\" i",
            "d° mm' ss.ss\" i",
            "d° mm' ss.sss\" i",
            "d° mm' ss.ssss\" i"
		};

        /// <summary>
        /// Default format for the Northing item that SetupNewItems creates.
        /// </summary>
        public static readonly string DefaultNorthingFormat = "0.000";
        /// <summary>
        /// Default format for the Easting item that SetupNewItems creates.
        /// </summary>
        public static readonly string DefaultEastingFormat = "0.000";


        /// <summary>
        /// Choices offered for Easting, Northing and any other item that is not Latitude or
        /// Longitude. Every such item receives this same array instance.
        /// </summary>
        public static string[] ProjectedFormatOptions = new string[] {
            "0 u",
            "0.0 u",
            "0.00 u",
            "0.000 u",
            "#,##0 u",
            "#,##0.0 u",
            "#,##0.00 u",
            "#,##0.000 u",
            "#.##0 u",
            "#.##0,0 u",
            "#.##0,00 u",
            "#.##0,000 u",

            "0",
            "0.0",
            "0.00",
            "0.000",
            "#,##0",
            "#,##0.0",
            "#,##0.00",
            "#,##0.000",
            "#.##0",
            "#.##0,0",
            "#.##0,00",
            "#.##0,000",
        };

        /// <summary>
        /// Target CRS for output. Set it through HorizontalCrs so the cached reprojectors are
        /// cleared.
        /// </summary>
        private IHorizontalCrs horizontalCrs;
        /// <summary>
        /// CRS of the incoming observations. It stays null until AssignSourceCrs runs on a valid
        /// observation.
        /// </summary>
        private IHorizontalCrs sourceCrs;
        /// <summary>
        /// Lazily built reprojector from sourceCrs to the target CRS; null means it must be
        /// rebuilt.
        /// </summary>
        private IReprojector reprojector;
        /// <summary>
        /// Lazily built reprojector from sourceCrs to the geographic CRS used for latitude and
        /// longitude; null means it must be rebuilt.
        /// </summary>
        private IReprojector geoReprojector;

        public Geographic2DFormatter(QueryDataSourceProvider<Geographic2DObservation> provider, bool headerIsFullpath = false) : base(provider, headerIsFullpath)
        {
            // New formatters start with the Geodesy working CRS as their target.
            this.HorizontalCrs = Geodesy.Instance.Working;
        }

        public Geographic2DFormatter(XElement element) : base(element)
        {
            // The explicit cast gives null when the element is absent. The value is the one
            // ToXElement saves.
            int? crsCode = (int?)element.Element("GeographicCrsId");
            if (crsCode.HasValue)
            {
                // A code that is not among the available CRSs leaves HorizontalCrs null, and the
                // check below then handles it.
                this.HorizontalCrs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(i => i.CrsCode == crsCode.Value);
            }

            // This fallback covers both a missing element and an unknown code, so HorizontalCrs is
            // never left null here.
            if (this.HorizontalCrs == null)
            {
                // Default to System
                this.HorizontalCrs = Geodesy.Instance.Working;
            }
        }

        public override XElement ToXElement(XName name)
        {
            XElement element = base.ToXElement(name);
            if (this.HorizontalCrs != null)
            {
                // Saves the target CRS code so that the XElement constructor can restore it.
                element.Add(new XElement("GeographicCrsId", HorizontalCrs.CrsCode));
            }
            
            return element;
        }

        public override string DisplayName
        {
            get
            {
                return Strings.Geographic2DFormatter;
            }
        }

        public IHorizontalCrs HorizontalCrs
        {
            get
            {
                return this.horizontalCrs;
            }
            set
            {
                // The cache is cleared only when a different reference is assigned; assigning the
                // same CRS again keeps the reprojectors already built.
                if (this.horizontalCrs != value)
                {
                    this.horizontalCrs = value;
                    this.reprojector = null;
                    this.geoReprojector = null;
                }
            }
        }

        public override FormatterConfig GetConfig()
        {
            FormatterConfig config = base.GetConfig();
            // This reads CrsCode without a null check, so it needs HorizontalCrs to be set; both
            // constructors set it.
            config.TargetCrsId = this.HorizontalCrs.CrsCode;
            return config;
        }

        public override string GetHeaderSuffix(OutputItem outputItem)
        {
            switch (outputItem)
            {
                case OutputItem.Latitude:
                case OutputItem.Longitude:
                    // Latitude and longitude headers show the geographic CRS code of the target;
                    // for example, a target whose Geog2DCrsCode is 4326 gives "(4326)", and a null
                    // target gives "(No CRS)".
                    return string.Format("({0})", this.horizontalCrs?.Geog2DCrsCode.ToString() ?? "No CRS");
               
                case OutputItem.Easting:
                case OutputItem.Northing:
                    // Easting and northing headers show a code only for a projected target; any
                    // other target gives "(N/A)".
                    return this.horizontalCrs is IProjectedCrs ? string.Format("({0})", this.horizontalCrs.CrsCode) : "(N/A)";
                
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Re-attaches the option lists to items loaded from saved state. Latitude and Longitude
        /// get the geographic list, and every other item type gets the projected list.
        /// </summary>
        protected override void SetupExistingItems()
        {
            foreach (FormattableItem item in this.OutputItems)
            {
                if (item.Type == OutputItem.Latitude || item.Type == OutputItem.Longitude)
                {
                    item.FormatOptions = GeographicFormatOptions;
                }
                else
                {
                    item.FormatOptions = ProjectedFormatOptions;
                }
            }
        }

        /// <summary>
        /// Creates the four default columns. Latitude and longitude start hidden, while easting and
        /// northing are output in the Projected2D unit. Only the easting and northing headers take
        /// the Name prefix when headerIsFullPath is true.
        /// </summary>
        protected override void SetupNewItems(bool headerIsFullPath = false)
        {
            this.OutputItems.Add(new FormattableItem()
            {
                HeaderName = "Latitude",
                Output = false,
                Type = OutputItem.Latitude,
                Alignment = null,
                Format = DefaultLatitudeFormat,
                FormatOptions = GeographicFormatOptions
            });
            this.OutputItems.Add(new FormattableItem()
            {
                Type = OutputItem.Longitude,
                HeaderName = "Longitude",
                Output = false,
                Alignment = null,
                Format = DefaultLongitudeFormat,
                FormatOptions = GeographicFormatOptions
            });
            this.OutputItems.Add(new LengthFormattableItem()
            {
                Type = OutputItem.Easting,
                HeaderName = headerIsFullPath ? this.Name + "/Easting" : "Easting",
                Output = true,
                Alignment = null,
                Format = DefaultEastingFormat,
                FormatOptions = ProjectedFormatOptions,
                SelectedUnit = (int)Length.Projected2DUnitOfMeasureCode
            });
            this.OutputItems.Add(new LengthFormattableItem()
            {
                Type = OutputItem.Northing,
                HeaderName = headerIsFullPath ? this.Name + "/Northing" : "Northing",
                Output = true,
                Alignment = null,
                Format = DefaultNorthingFormat,
                FormatOptions = ProjectedFormatOptions,
                SelectedUnit = (int)Length.Projected2DUnitOfMeasureCode
            });
        }

        #region Interpolate

        /// <summary>
        /// Sets sourceCrs from the observation's CRS code, where code 0 means the working CRS.
        /// Invalid observations leave everything unchanged. When the resolved CRS differs from the
        /// current one, both reprojector caches are dropped.
        /// </summary>
        private void AssignSourceCrs(Geographic2DObservation obs)
        {
            if (!obs.Geographic2D.IsValid)
            {
                // don't change
                return;
            }

            // An unknown non-zero code resolves to null. The compound formatter then reports this
            // as an error.
            IHorizontalCrs inCrs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(s => s.CrsCode == obs.CrsCode);
            if (obs.CrsCode == 0)
            {
                inCrs = Geodesy.Instance.Working;
            }

            if (inCrs != this.sourceCrs)
            {
                // changed
                this.sourceCrs = inCrs;
                this.reprojector = null;
                this.geoReprojector = null;
            }
        }

        /// <summary>
        /// Builds a one-off reprojector from the observation's CRS to targetCrs, with the same
        /// code-0 rule as AssignSourceCrs. It returns null for an invalid observation.
        /// </summary>
        private static IReprojector GetReprojector(Geographic2DObservation obs, IHorizontalCrs targetCrs)
        {
            if (!obs.Geographic2D.IsValid)
            {
                return null;
            }

            IHorizontalCrs inCrs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(s => s.CrsCode == obs.CrsCode);
            if (obs.CrsCode == 0)
            {
                inCrs = Geodesy.Instance.Working;
            }
            return ReprojectorFactory.CreateFromCrs(inCrs, targetCrs, Geodesy.Instance);
        }

        /// <summary>
        /// Reprojector from the source CRS to the target CRS. It depends on sourceCrs having been
        /// assigned first, which the compound formatter does before its first use.
        /// </summary>
        private IReprojector Reprojector
        {
            get
            {
                if (this.reprojector == null)
                {
                    // Initially it will be null
                    this.reprojector = ReprojectorFactory.CreateFromCrs(this.sourceCrs, this.HorizontalCrs, Geodesy.Instance);
                }

                return this.reprojector;
            }
        }

        /// <summary>
        /// Reprojector used for latitude and longitude. For a projected target it goes to that
        /// CRS's underlying geographic CRS, so the geographic columns match the projection's datum.
        /// For any other target it goes straight to the target.
        /// </summary>
        private IReprojector GeoReprojector
        {
            get
            {
                if (this.geoReprojector == null)
                {
                    // Initially it will be null
                    if (this.HorizontalCrs is IProjectedCrs projected)
                    {
                        this.geoReprojector = ReprojectorFactory.CreateFromCrs(this.sourceCrs, projected.SourceGeographic2DCrs, Geodesy.Instance);
                    }
                    else
                    {
                        this.geoReprojector = ReprojectorFactory.CreateFromCrs(this.sourceCrs, HorizontalCrs, Geodesy.Instance);
                    }

                }

                return this.geoReprojector;
            }
        }

        /// <summary>
        /// Gives the observation at systemTime, using linear interpolation between neighbours. It
        /// expects the list to be in ascending time order, because only the first and last entries
        /// are used for the range check.
        /// </summary>
        public static Geographic2DObservation Interpolate(TimeSpan systemTime, IList<Geographic2DObservation> observations)
        {
            // Empty lists and times outside the first-to-last span give an invalid observation
            // stamped with the requested time. Any() is checked first, so First() and Last() never
            // run on an empty list.
            if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
            {
                return new Geographic2DObservation(systemTime, Geographic2D.Invalid);
            }

            int index = GetNext(systemTime, observations);
            Geographic2DObservation next = observations.ElementAt(index);
            // An exact time match is returned as it is, with no interpolation.
            if (next.SystemTime == systemTime)
            {
                return next;
            }
            Geographic2DObservation previous = GetPrevious(index, observations);
            if (previous != null)
            {
                // Blends the neighbour before and the neighbour after at systemTime. When
                // GetPrevious finds no earlier neighbour, the later one is used unchanged.
                return previous.Lerp(next, systemTime);
            }
            return next;
        }

        protected override ObservationInterpolation<Geographic2DObservation> Interpolator
        {
            get
            {
                // Each read wraps the static Interpolate method in a new delegate; no instance
                // state is involved.
                return new ObservationInterpolation<Geographic2DObservation>(Interpolate);
            }
        }

        #endregion Interpolate

        #region GeographicObservationFormatter

        public static GeographicObservationFormatter CreateGeographic2DObservationFormatter(FormatterConfig config, IHorizontalCrs outputCrs)
        {
            // The factory lambda uses only the observation it is given and ignores its other two
            // arguments. Every function it produces formats config.Items for outputCrs.
            return new GeographicObservationFormatter(outputCrs, config.Items, (o,c,i) => CreateFunc(o, outputCrs, config.Items));
        }

        /// <summary>
        /// Builds both reprojectors once, from geoObs's CRS, and returns a function that reuses
        /// them for every observation it formats. The CRS lookup uses the code as it is, with no
        /// working-CRS substitution for code 0.
        /// </summary>
        private static Func<Geographic2DObservation, IEnumerable<string>> CreateFunc(Geographic2DObservation geoObs, IHorizontalCrs outputCrs, List<FormattableItem> items)
        {
            int inputCrsCode = geoObs.CrsCode;

            IHorizontalCrs inCrs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(s => s.CrsCode == inputCrsCode);
            IReprojector reprojector = ReprojectorFactory.CreateFromCrs(inCrs, outputCrs, Geodesy.Instance);

            IReprojector geoReprojector;
            if (outputCrs is IProjectedCrs projected)
            {
                geoReprojector = ReprojectorFactory.CreateFromCrs(inCrs, projected.SourceGeographic2DCrs, Geodesy.Instance);
            }
            else
            {
                geoReprojector = ReprojectorFactory.CreateFromCrs(inCrs, outputCrs, Geodesy.Instance);
            }

            // Returns one string per item whose Output flag is set, in item order. A column with
            // no value is left as an empty string, so columns stay aligned.
            return obs =>
            {
                Geographic2D geo = Geographic2D.Invalid;
                Projected2D proj = Projected2D.Invalid;

                List<string> results = new List<string>();
                if (obs.Geographic2D.IsValid)
                {
                    Coordinate projectedCoord = reprojector.Reproject(obs.Geographic2D);
                    Coordinate geoCoord = geoReprojector.Reproject(obs.Geographic2D);

                    // With a projected target, latitude and longitude are filled only if the
                    // projected result really is a Projected2D. Otherwise all four columns stay
                    // empty.
                    if (outputCrs is IProjectedCrs)
                    {
                        if (projectedCoord is Projected2D tempProj)
                        {
                            proj = tempProj;
                            geo = geoCoord as Geographic2D;
                        }
                    }
                    else
                    {
                        geo = geoCoord as Geographic2D;
                    }

                }
                
                foreach (FormattableItem item in items.Where(s => s.Output))
                {
                    if (item.Type == OutputItem.Latitude)
                    {
                        results.Add(geo != null && geo.IsValid ? geo.Lat.ToString(item.Format) : string.Empty);
                    }
                    else if (item.Type == OutputItem.Longitude)
                    {
                        results.Add(geo != null && geo.IsValid ? geo.Lon.ToString(item.Format) : string.Empty);
                    }
                    else if (item.Type == OutputItem.Easting)
                    {
                        if (proj.IsValid)
                        {
                            // When SelectedUnit is null the raw easting is formatted; otherwise
                            // the easting is first converted to that length unit.
                            results.Add(item.SelectedUnit == null
                                ? proj.Easting.ToString(item.Format)
                                : proj.Easting.ToUnitType((LengthUnit)item.SelectedUnit.Value).ToString(item.Format));
                        }
                        else
                        {
                            results.Add(string.Empty);
                        }
                    }
                    else if (item.Type == OutputItem.Northing)
                    {
                        if (proj.IsValid)
                        {
                            results.Add(item.SelectedUnit == null
                                ? proj.Northing.ToString(item.Format)
                                : proj.Northing.ToUnitType((LengthUnit)item.SelectedUnit.Value).ToString(item.Format));
                        }
                        else
                        {
                            results.Add(string.Empty);
                        }
                    }
                    else
                    {
                        results.Add(string.Empty);
                    }
                }
                return results;

            };
        }

        /// <summary>
        /// Formats observations using this instance's items and cached reprojectors. The first
        /// valid observation fixes sourceCrs for as long as the cache lasts. Invalid observations
        /// skip reprojection and give empty strings for their values.
        /// </summary>
        protected override CompoundObservationFormatter<Geographic2DObservation> CompoundObservationFormatter
        {
            get
            {
                return new CompoundObservationFormatter<Geographic2DObservation>(obs =>
                {
                    Geographic2D geo = Geographic2D.Invalid;
                    Projected2D proj = Projected2D.Invalid;

                    List<string> results = new List<string>();

                    if (obs.Geographic2D.IsValid)
                    {
                        // AssignSourceCrs is called only while sourceCrs is null, so later
                        // observations are assumed to share the first one's CRS.
                        if (this.sourceCrs == null)
                        {
                            this.AssignSourceCrs(obs);
                        }

                        // A CRS code that cannot be resolved stops the query. The message is
                        // traced and then thrown.
                        if (this.sourceCrs == null)
                        {
                            string error = string.Format("Source CRS ({0}) not found in project. Cannot perform transform and execute query.", obs.CrsCode);
                            System.Diagnostics.Trace.Write(error);
                            throw new Exception(error);
                        }

                        // Fills in a missing CRS code on the observation itself with the source's
                        // geographic code before reprojecting. This changes the caller's object.
                        if (obs.Geographic2D.CrsCode == 0)
                        {
                            obs.Geographic2D.CrsCode = this.sourceCrs.Geog2DCrsCode;
                        }

                        Coordinate projectedCoord = this.Reprojector.Reproject(obs.Geographic2D);
                        Coordinate geoCoord = this.GeoReprojector.Reproject(obs.Geographic2D);

                        // Same rule as the static path: a projected target needs a Projected2D
                        // result before either the projected or the geographic columns are filled.
                        if (this.horizontalCrs is IProjectedCrs)
                        {
                            if (projectedCoord is Projected2D tempProj)
                            {
                                proj = tempProj;
                                geo = geoCoord as Geographic2D;
                            }
                        }
                        else
                        {
                            geo = geoCoord as Geographic2D;
                        }

                    }

                    // Column order and count follow OutputItems filtered by Output, matching the
                    // headers built from the same items.
                    foreach (FormattableItem item in this.OutputItems.Where(s => s.Output))
                    {
                        if (item.Type == OutputItem.Latitude)
                        {
                            results.Add(geo != null && geo.IsValid ? geo.Lat.ToString(item.Format) : string.Empty);
                        }
                        else if (item.Type == OutputItem.Longitude)
                        {
                            results.Add(geo != null && geo.IsValid ? geo.Lon.ToString(item.Format) : string.Empty);
                        }
                        else if (item.Type == OutputItem.Easting)
                        {
                            if (proj.IsValid)
                            {
                                // A SelectedUnit value is cast to LengthUnit and the easting is
                                // converted to it before formatting; a null SelectedUnit leaves
                                // the value in its own unit.
                                results.Add(item.SelectedUnit == null
                                    ? proj.Easting.ToString(item.Format)
                                    : proj.Easting.ToUnitType((LengthUnit) item.SelectedUnit.Value).ToString(item.Format));
                            }
                            else
                            {
                                results.Add(string.Empty);
                            }
                        }
                        else if (item.Type == OutputItem.Northing)
                        {
                            if (proj.IsValid)
                            {
                                // Northing follows the same unit rule as easting: converted when
                                // SelectedUnit is set, formatted as it is when it is null.
                                results.Add(item.SelectedUnit == null
                                    ? proj.Northing.ToString(item.Format)
                                    : proj.Northing.ToUnitType((LengthUnit)item.SelectedUnit.Value).ToString(item.Format));
                            }
                            else
                            {
                                results.Add(string.Empty);
                            }
                        }
                        else
                        {
                            results.Add(string.Empty);
                        }
                    }

                    return results;
                });
            }
        }

        #endregion GeographicObservationFormatter
    }
}
