/*
 * Turns EventObservation records into text columns (latitude, longitude, easting, northing,
 * station, count), reprojecting each position from its own CRS into a chosen target horizontal
 * CRS. The instance path works through CompoundObservationFormatter: it takes the source CRS from
 * the first valid observation and caches two reprojectors, which are rebuilt when the target CRS
 * or source CRS changes. The static path, CreateEventFormatter and CreateFunc, builds fresh
 * reprojectors from a FormatterConfig for each formatter function. The target CRS code is saved to
 * XML as GeographicCrsId and to the config as TargetCrsId. Interpolator gives an observation for
 * any time inside the data by blending its neighbours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;


namespace ElleVo.DataArchive.Query.Models
{
    #region EventObservationFormatter

    public class EventObservationFormatter : MultiFormatter<EventObservation, EventObs>
    {
        /// <summary>
        /// The CRS of incoming positions. It stays null until AssignSourceCrs sees a valid
        /// position.
        /// </summary>
        private IHorizontalCrs sourceCrs;
        private IHorizontalCrs horizontalCrs;
        /// <summary>
        /// Cached reprojector from sourceCrs to the target CRS, built on first use.
        /// </summary>
        private IReprojector reprojector;
        /// <summary>
        /// Cached reprojector to the geographic CRS underlying the target, used for latitude and
        /// longitude output.
        /// </summary>
        private IReprojector geoReprojector;

        public EventObservationFormatter(QueryDataSourceProvider<EventObservation> provider, bool headerIsFullpath = false)
            : base(provider, headerIsFullpath)
        {
            HorizontalCrs = Geodesy.Instance.Working;
        }

        public EventObservationFormatter(XElement element)
            : base(element)
        {
            // The element is optional; the cast to int? gives null when it is missing.
            int? crsCode = (int?)element.Element("GeographicCrsId");
            if (crsCode != null)
            {
                HorizontalCrs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(i => i.CrsCode == crsCode);
            }

            // Reached both when no code was stored and when no available CRS matches it; either
            // way the working CRS is used.
            if (HorizontalCrs == null)
            {
                HorizontalCrs = Geodesy.Instance.Working;
            }
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            if (HorizontalCrs != null)
            {
                // This writes the element that the XElement constructor reads back.
                element.Add(new XElement("GeographicCrsId", HorizontalCrs.CrsCode));
            }

            if (OutputItems != null)
            {
                var itemElement = new XElement("Items");
                foreach (var item in OutputItems)
                {
                    itemElement.Add(item.ToXElement("Item"));
                }

                element.Add(itemElement);
            }

            return element;
        }

        public override string DisplayName
        {
            get
            {
                return "Event Obs Formatter";
            }
        }

        public IHorizontalCrs HorizontalCrs
        {
            get
            {
                return horizontalCrs;
            }

            // Changing the target CRS drops the cached reprojectors so they are rebuilt for
            // the new pair.
            set
            {
                if (horizontalCrs != value)
                {
                    horizontalCrs = value;
                    reprojector = null;
                    geoReprojector = null;
                }
            }
        }

        private IReprojector Reprojector
        {
            get
            {
                if (reprojector == null)
                {
                    // This relies on sourceCrs having been set by AssignSourceCrs;
                    // CompoundObservationFormatter calls that first.
                    reprojector = ReprojectorFactory.CreateFromCrs(sourceCrs, HorizontalCrs, Geodesy.Instance);
                }

                return reprojector;
            }
        }

        private IReprojector GeoReprojector
        {
            get
            {
                if (geoReprojector == null)
                {
                    // For a projected target, the reprojection goes to its base geographic CRS, so
                    // latitude and longitude can be output alongside the grid values. For a
                    // geographic target, this is the same pair as Reprojector.
                    IProjectedCrs crs = horizontalCrs as IProjectedCrs;
                    if (crs != null)
                    {
                        geoReprojector = ReprojectorFactory.CreateFromCrs(sourceCrs, crs.SourceGeographic2DCrs, Geodesy.Instance);
                    }
                    else
                    {
                        geoReprojector = ReprojectorFactory.CreateFromCrs(sourceCrs, HorizontalCrs, Geodesy.Instance);
                    }
                }

                return geoReprojector;
            }
        }

        protected override void SetupExistingItems()
        {
            foreach (var item in OutputItems)
            {
                // The type test comes first, so every LengthFormattableItem gets distance options,
                // including the Easting and Northing items created in SetupNewItems, before the
                // Northing/Easting branch is reached.
                if (item is LengthFormattableItem)
                {
                    item.FormatOptions = DistanceFormatter.FormatOptions;
                }
                else if (item.Type == OutputItem.Geographic2D_Latitude || item.Type == OutputItem.Geographic2D_Longitude)
                {
                    item.FormatOptions = Geographic2DFormatter.GeographicFormatOptions;
                }
                else if (item.Type == OutputItem.Geographic2D_Northing || item.Type == OutputItem.Geographic2D_Easting)
                {
                    item.FormatOptions = Geographic2DFormatter.ProjectedFormatOptions;
                }
                else if (item.Type == OutputItem.Count)
                {
                    item.FormatOptions = IntegerFormatter.FormatOptions;
                }
                else
                {
                    // Any other type, including a Station item that is not a
                    // LengthFormattableItem, gets pitch/roll options.
                    item.FormatOptions = PitchRollFormatter.FormatOptions;
                }
            }
        }

        protected override void SetupNewItems(bool headerIsFullPath = false)
        {
            // Six default columns: latitude and longitude start hidden, while easting, northing,
            // station and count are output.
            OutputItems.Add(new FormattableItem()
            {
                HeaderName = "Latitude",
                Output = false,
                Type = OutputItem.Geographic2D_Latitude,
                Alignment = null,
                Format = "d.ddddddd",
                FormatOptions = Geographic2DFormatter.GeographicFormatOptions
            });

            OutputItems.Add(new FormattableItem()
            {
                Type = OutputItem.Geographic2D_Longitude,
                HeaderName = "Longitude",
                Output = false,
                Alignment = null,
                Format = "d.ddddddd",
                FormatOptions = Geographic2DFormatter.GeographicFormatOptions
            });

            OutputItems.Add(new LengthFormattableItem()
            {
                Type = OutputItem.Geographic2D_Easting,
                HeaderName = headerIsFullPath ? this.Name + "/Easting" : "Easting",
                Output = true,
                Alignment = null,
                Format = Geographic2DFormatter.DefaultEastingFormat,
                FormatOptions = Geographic2DFormatter.ProjectedFormatOptions,
                SelectedUnit = (int)Length.Projected2DUnitOfMeasureCode
            });

            OutputItems.Add(new LengthFormattableItem()
            {
                Type = OutputItem.Geographic2D_Northing,
                HeaderName = headerIsFullPath ? this.Name + "/Northing" : "Northing",
                Output = true,
                Alignment = null,
                Format = Geographic2DFormatter.DefaultNorthingFormat,
                FormatOptions = Geographic2DFormatter.ProjectedFormatOptions,
                SelectedUnit = (int)Length.Projected2DUnitOfMeasureCode
            });

            OutputItems.Add(new LengthFormattableItem()
            {
                Type = OutputItem.Station,
                HeaderName = headerIsFullPath ? this.Name + "/Station" : "Station",
                Output = true,
                Alignment = null,
                Format = "0.000",
                FormatOptions = DistanceFormatter.FormatOptions,
                SelectedUnit = (int)Length.Projected2DUnitOfMeasureCode
            });

            OutputItems.Add(new IntegerFormattableItem()
            {
                Type = OutputItem.Count,
                HeaderName = headerIsFullPath ? this.Name + "/Count" : "Count",
                Output = true,
                Alignment = null,
                Format = "0",
                FormatOptions = IntegerFormatter.FormatOptions,
            });
        }

        public override string GetHeaderSuffix(OutputItem outputItem)
        {
            switch (outputItem)
            {
                case OutputItem.Geographic2D_Latitude:
                case OutputItem.Geographic2D_Longitude:
                    // The latitude and longitude suffix shows the target's geographic 2D code, or
                    // "No CRS" when there is no target.
                    return "(" + (horizontalCrs?.Geog2DCrsCode.ToString() ?? "No CRS") + ")";

                case OutputItem.Geographic2D_Easting:
                case OutputItem.Geographic2D_Northing:
                    // Grid columns show the target code in brackets only for a projected target; a
                    // geographic target gives "(N/A)".
                    return horizontalCrs is IProjectedCrs ? $"({horizontalCrs.CrsCode})" : "(N/A)";
                default:
                    return string.Empty;
            }
        }

        public override FormatterConfig GetConfig()
        {
            var config = base.GetConfig();
            // The target CRS code goes into the config so CreateEventFormatter can be given a
            // matching output CRS.
            config.TargetCrsId = HorizontalCrs.CrsCode;
            return config;
        }

        #region Setup Conversion Functions

        private void AssignSourceCrs(EventObservation obs)
        {
            // Invalid positions are skipped, so sourceCrs stays unset until a valid position
            // arrives.
            if (!obs.Position.IsValid)
            {
                return;
            }

            var crs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(s => s.CrsCode == obs.Position.CrsCode);
            // Code 0 is taken to mean the working CRS, replacing whatever the lookup returned.
            if (obs.Position.CrsCode == 0)
            {
                crs = Geodesy.Instance.Working;
            }

            // When the source changes, the cached source-to-target reprojector is dropped so the
            // next use builds one for the new pair.
            if (crs != sourceCrs)
            {
                sourceCrs = crs;
                reprojector = null;
            }
        }

        protected override ObservationInterpolation<EventObservation> Interpolator
        {
            get
            {
                // Each get returns a new interpolation object wrapping this lambda.
                return new ObservationInterpolation<EventObservation>((systemTime, observations) =>
                {
                    // An empty list, or a time before the first or after the last observation,
                    // gives an invalid observation with count -1 rather than extrapolating.
                    if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
                    {
                        return new EventObservation(systemTime, Geographic2D.Invalid, Length.Invalid, -1);
                    }

                    var nextIndex = GetNext(systemTime, observations);
                    var next = observations.ElementAt(nextIndex);
                    // An exact time match is returned as it is, with no blending.
                    if (next.SystemTime == systemTime)
                    {
                        return next;
                    }

                    var prear = GetPrevious(nextIndex, observations);
                    // With no earlier neighbour, the later observation is returned unchanged.
                    if (prear == null)
                    {
                        return next;
                    }

                    return prear?.Lerp(next, systemTime);
                });
            }
        }

        public static EventFormatter CreateEventFormatter(FormatterConfig config, IHorizontalCrs outputCrs)
        {
            // Every call to the builder lambda passes its observation to CreateFunc, together with
            // the same output CRS and config.Items.
            return new EventFormatter(outputCrs, config.Items, (o, c, i) => CreateFunc(o, outputCrs, config.Items));
        }

        // The formatter function
        private static Func<EventObservation, IEnumerable<string>> CreateFunc(EventObservation geoObs, IHorizontalCrs outputCrs, List<FormattableItem> items)
        {
            // As in AssignSourceCrs, code 0 is taken to be in the working CRS.
            var inputCrsCode = geoObs.Position.CrsCode;
            var inputCrs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(s => s.CrsCode == inputCrsCode);
            if (inputCrsCode == 0)
            {
                inputCrs = Geodesy.Instance.Working;
            }
            IReprojector reprojector;
            IReprojector geoReprojector;

            // Both reprojectors are fixed here from geoObs's CRS, and the returned function
            // applies them to every observation it receives.
            reprojector = ReprojectorFactory.CreateFromCrs(inputCrs, outputCrs, Geodesy.Instance);

            IProjectedCrs crs = outputCrs as IProjectedCrs;
            if (crs != null)
            {
                geoReprojector = ReprojectorFactory.CreateFromCrs(inputCrs, crs.SourceGeographic2DCrs, Geodesy.Instance);
            }
            else
            {
                geoReprojector = ReprojectorFactory.CreateFromCrs(inputCrs, outputCrs, Geodesy.Instance);
            }

            return obs =>
            {
                Geographic2D position = Geographic2D.Invalid;
                Projected2D grid = Projected2D.Invalid;

                var results = new List<string>();
                if (obs.Position.IsValid)
                {
                    var geoCoord = reprojector.Reproject(obs.Position);
                    var geographicCoord = geoReprojector.Reproject(obs.Position);
                    // The grid value is kept only for a projected target whose reprojected result
                    // is actually a Projected2D; otherwise the grid stays Invalid and the easting
                    // and northing cells are empty.
                    if (outputCrs is IProjectedCrs)
                    {
                        var reProjectedCoord = geoCoord as Projected2D;
                        if (reProjectedCoord != null)
                        {
                            grid = reProjectedCoord;
                            position = geographicCoord as Geographic2D;
                        }
                    }
                    else
                    {
                        position = geographicCoord as Geographic2D;
                    }
                }

                // Only items with Output set produce cells, in list order. Each one adds exactly
                // one string, so the row width equals the number of output items.
                foreach (FormattableItem item in items.Where(s => s.Output))
                {
                    if (item.Type == OutputItem.Geographic2D_Latitude)
                    {
                        results.Add(position != null && position.IsValid ? position.Lat.ToString(item.Format) : string.Empty);
                    }
                    else if (item.Type == OutputItem.Geographic2D_Longitude)
                    {
                        results.Add(position != null && position.IsValid ? position.Lon.ToString(item.Format) : string.Empty);
                    }
                    else if (item.Type == OutputItem.Geographic2D_Easting)
                    {
                        if (grid.IsValid)
                        {
                            // When SelectedUnit is null, the value is formatted in the reprojected
                            // coordinate's own unit.
                            results.Add(item.SelectedUnit != null ? grid.Easting.ToUnitType((LengthUnit)item.SelectedUnit).ToString(item.Format) : grid.Easting.ToString(item.Format));
                        }
                        else
                        {
                            results.Add(string.Empty);
                        }
                    }
                    else if (item.Type == OutputItem.Geographic2D_Northing)
                    {
                        if (grid.IsValid)
                        {
                            results.Add(item.SelectedUnit != null ? grid.Northing.ToUnitType((LengthUnit)item.SelectedUnit).ToString(item.Format) : grid.Northing.ToString(item.Format));
                        }
                        else
                        {
                            results.Add(string.Empty);
                        }
                    }
                    else if (item.Type == OutputItem.Station)
                    {
                        // Station always converts through SelectedUnit, which SetupNewItems sets
                        // for the default Station item.
                        results.Add(obs.Station.ToUnitType((LengthUnit)item.SelectedUnit).ToString(item.Format));
                    }
                    else if (item.Type == OutputItem.Count)
                    {
                        // Count is written with ToString(), so the item's Format string is not
                        // applied.
                        results.Add(obs.Count.ToString());
                    }
                    else
                    {
                        // An unrecognised item type still takes a column, as an empty cell.
                        results.Add(string.Empty);
                    }
                }

                return results;
            };
        }

        protected override CompoundObservationFormatter<EventObservation> CompoundObservationFormatter
        {
            get
            {
                return new CompoundObservationFormatter<EventObservation>(obs =>
                {
                    var result = new List<string>();

                    Geographic2D position = Geographic2D.Invalid;
                    Projected2D grid = Projected2D.Invalid;

                    if (obs.Position.IsValid)
                    {
                        // The source CRS is taken from the first valid observation only; later
                        // observations reuse it even if their CrsCode differs.
                        if (sourceCrs == null)
                        {
                            AssignSourceCrs(obs);
                        }

                        // AssignSourceCrs leaves sourceCrs null when no available CRS has the
                        // position's code, and the query is stopped with this message.
                        if (sourceCrs == null)
                        {
                            const string format = "Source CRS ({0}) not found in project. Cannot perform transform and execute query.";
                            var message = string.Format(format, obs.Position.CrsCode);
                            System.Diagnostics.Trace.Write(message);
                            throw new Exception(message);
                        }

                        if (obs.Position.CrsCode == 0)
                        {
                            // The observation's own position is changed here, so code 0 becomes
                            // the source's geographic 2D code before reprojection.
                            obs.Position.CrsCode = sourceCrs.Geog2DCrsCode;
                        }

                        // These use the cached Reprojector and GeoReprojector properties, so the
                        // reprojectors are built only once per source and target pair.
                        var geoCoord = Reprojector.Reproject(obs.Position);
                        var geographicCoord = GeoReprojector.Reproject(obs.Position);

                        if (horizontalCrs is IProjectedCrs)
                        {
                            var reProjectedCoord = geoCoord as Projected2D;
                            if (reProjectedCoord != null)
                            {
                                grid = reProjectedCoord;
                                position = geographicCoord as Geographic2D;
                            }
                        }
                        else
                        {
                            position = geographicCoord as Geographic2D;
                        }
                    }

                    // Unlike CreateFunc, an item whose type matches none of these branches adds no
                    // cell here.
                    foreach (FormattableItem item in OutputItems.Where(s => s.Output))
                    {
                        if (item.Type == OutputItem.Geographic2D_Latitude)
                        {
                            result.Add(position != null && position.IsValid ? position.Lat.ToString(item.Format) : string.Empty);
                        }
                        else if (item.Type == OutputItem.Geographic2D_Longitude)
                        {
                            result.Add(position != null && position.IsValid ? position.Lon.ToString(item.Format) : string.Empty);
                        }
                        else if (item.Type == OutputItem.Geographic2D_Easting)
                        {
                            if (grid.IsValid)
                            {
                                result.Add(item.SelectedUnit != null ? grid.Easting.ToUnitType((LengthUnit)item.SelectedUnit).ToString(item.Format) : grid.Easting.ToString(item.Format));
                            }
                            else
                            {
                                result.Add(string.Empty);
                            }
                        }
                        else if (item.Type == OutputItem.Geographic2D_Northing)
                        {
                            if (grid.IsValid)
                            {
                                result.Add(item.SelectedUnit != null ? grid.Northing.ToUnitType((LengthUnit)item.SelectedUnit).ToString(item.Format) : grid.Northing.ToString(item.Format));
                            }
                            else
                            {
                                result.Add(string.Empty);
                            }
                        }
                        else if (item.Type == OutputItem.Station)
                        {
                            result.Add(obs.Station.ToUnitType((LengthUnit)item.SelectedUnit).ToString(item.Format));
                        }
                        else if (item.Type == OutputItem.Count)
                        {
                            result.Add(obs.Count.ToString());
                        }
                    }

                    return result;
                });
            }
        }

        #endregion Setup Conversion Functions
    }
    #endregion EventObservationFormatter
}
