namespace ElleVo.DataArchive.Query.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Xml.Linq;

    using Common;
    using Common.Units;

    using ElleVo.DataArchive.DataModels;
    using ElleVo.DataArchive.LocalizedResources;
    using ElleVo.NavViewCore.Observations;

    /// <summary>
    /// QueryItemFormatter for DistanceAngleObservations.
    /// </summary>
    public class DistanceAngleObservationFormatter : MultiFormatter<DistanceAngleObservation, DistanceAngleObs>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DistanceAngleObservationFormatter"/> class that is a member of a collection of formatters.
        /// </summary>
        /// <param name="provider">
        /// The provider.
        /// </param>
        /// <param name="headerIsFullpath">
        /// The header is Full Path.
        /// </param>
        public DistanceAngleObservationFormatter(QueryDataSourceProvider<DistanceAngleObservation> provider, bool headerIsFullpath = false)
            : base(provider, headerIsFullpath)
            {
            }

        /// <summary>
        /// Initializes a new instance of the <see cref="DistanceAngleObservationFormatter"/> class that is read from XML data.
        /// </summary>
        /// <param name="element">
        /// The element.
        /// </param>
        public DistanceAngleObservationFormatter(XElement element)
            : base(element)
            {
                // OutputItems
                var items = element.Element("Items");
                // Without an Items element the settings hold no saved columns, so the default
                // distance and angle columns are created instead of restoring any.
                if (items != null)
                {
                    var list = new List<FormattableItem>();
                    foreach (var item in items.Elements("Item"))
                    {
                        // Each Item loads on its own, so one malformed entry is traced and skipped
                        // while the rest of the saved columns still load.
                        try
                        {
                            var formatItem = new FormattableItem(item);
                            list.Add(formatItem);
                        }
                        catch (Exception e)
                        {
                            System.Diagnostics.Trace.WriteLine("Failed to load field in queries output " + this.Name + " : " + e.Message);
                        }
                    }

                    // The list keeps only the items that loaded, in their saved order, which is
                    // the column order used on export.
                    this.OutputItems = list;
                    // Loaded items do not carry their format options, so they are reattached here
                    // from the item types.
                    this.SetupExistingItems();
                }
                else
                {
                    // SetupNewItems adds to OutputItems, so the list has to exist before it is
                    // called.
                    this.OutputItems = new List<FormattableItem>();
                    this.SetupNewItems();
                }
            }

        /// <summary>
        /// Creates an XML representation of the object.
        /// </summary>
        /// <param name="name">
        /// The name of the XMLElement to be created.
        /// </param>
        /// <returns>
        /// An XML representation of the object.
        /// </returns>
        public override XElement ToXElement(XName name)
        {
            // The base element is written first and the Items child is appended to it, matching
            // what the XML constructor reads back.
            var element = base.ToXElement(name);

            // OutputItems
            if (OutputItems != null)
            {
                // Each column goes into an Item child under Items, the same names the XML
                // constructor looks for when loading.
                var items = new XElement("Items");
                foreach (var itm in OutputItems)
                {
                    items.Add(itm.ToXElement("Item"));
                }

                element.Add(items);
            }
            return element;
        }

        #region DisplayName

        /// <summary>
        /// Gets the display name of the formatter.
        /// </summary>
        public override string DisplayName
        {
            get { return Strings.DistanceAngleFormatter; }
        }

        #endregion

        /// <summary>
        /// Performs basic configuration of the element.
        /// </summary>
        protected override void SetupExistingItems()
        {
            // Any item that is neither a LengthFormattableItem nor a Distance item gets the angle
            // options, so a third item type added later would silently get angle formats.
            foreach (var item in this.OutputItems)
            {
                if (item is LengthFormattableItem || item.Type == OutputItem.Distance)
                {
                    item.FormatOptions = DistanceFormatter.FormatOptions;
                }
                else
                {
                    item.FormatOptions = PitchRollFormatter.FormatOptions;
                }
            }
        }

        /// <summary>
        /// Setups the new items.
        /// </summary>
        ///<param name="headerIsFullPath">If header name should formatted as the full path or not.</param>
        protected  override void SetupNewItems(bool headerIsFullPath = false)
        {
            // The distance column is added before the angle column, and this order sets the
            // default column order of the export.
            this.OutputItems.Add(new LengthFormattableItem
            {
                HeaderName = headerIsFullPath ? this.Name + "/Distance" : "Distance",
                Output = true,
                Type = OutputItem.Distance,
                Alignment = null,
                Format = Length.DisplayDistanceValueFormat,
                FormatOptions = DistanceFormatter.FormatOptions,
                SelectedUnit = (int)Length.DistanceUnitOfMeasureCode
            });

            // A plain FormattableItem is used for the angle, which is what SetupExistingItems
            // relies on to give it the angle options.
            this.OutputItems.Add(new FormattableItem
            {
                Type = OutputItem.Angle,
                HeaderName = headerIsFullPath ? this.Name + "/Angle": "Angle",
                Output = true,
                Alignment = null,
                Format = Angle.DefaultDisplayValueFormat,
                FormatOptions = PitchRollFormatter.FormatOptions
            });
        }

        /// <summary>
        /// Gets the interpolation routine to be used to fill gaps in observation data for export.
        /// </summary>
        protected override ObservationInterpolation<DistanceAngleObservation> Interpolator
        {
            get
            {
                // Times before the first or after the last reading give an invalid observation, so
                // the export never extrapolates beyond the recorded range.
                return new ObservationInterpolation<DistanceAngleObservation>((systemTime, observations) =>
                {
                    // if there are no observations then just return the invalid observatino
                    if (observations.Any() == false || observations.First().SystemTime > systemTime ||
                        systemTime > observations.Last().SystemTime)
                    {
                        return new DistanceAngleObservation(systemTime, Length.Invalid, Angle.Invalid);
                    }

                    // The boundary check above guarantees at least one reading and a time inside
                    // the recorded range before the index is looked up.
                    var index = GetNext(systemTime, observations);
                    var current = observations.ElementAt(index);

                    // if the observations exactly matches the system time then just return it
                    if (current.SystemTime == systemTime)
                    {
                        return current;
                    }

                    // get the previous observation to interpolate between values
                    var previous = GetPrevious(index, observations);
                    if (previous is null)
                    {
                        // With no earlier reading there is nothing to blend with, so the later
                        // reading is returned unchanged.
                        return current;
                    }

                    // r is the fraction of the gap between the two readings that has passed at
                    // systemTime.
                    var r = Ratio(systemTime, previous, current);

                    // interpolate the distance and angle observation values, store as typed values in metres and decimal degrees
                    var d_gap = current.Distance.Metres - previous.Distance.Metres;
                    // The angle is blended as a plain difference of degrees, with no wrap
                    // handling, so 350 to 10 degrees passes through 180 rather than 0.
                    var a_gap = current.Angle.DecimalDegrees - previous.Angle.DecimalDegrees;
                    Length distance = previous.Distance + Length.FromMetres(d_gap * r);
                    Angle angle = previous.Angle + Angle.FromDegrees(a_gap * r);


                    return new DistanceAngleObservation(
                        systemTime,
                        distance,
                        angle);
                });
            }
        }

        /// <summary>
        /// Gets the formatter that is used to transform the observation into a list of string values.
        /// </summary>
        protected override CompoundObservationFormatter<DistanceAngleObservation> CompoundObservationFormatter
        {
            get
            {
                return CreateFormatter(OutputItems);
            }
        }

        /// <summary>
        /// Creates an observation formatter for the distance and angle observation.
        /// </summary>
        public static CompoundObservationFormatter<DistanceAngleObservation> CreateFormatter(IEnumerable<FormattableItem> configItems)
        {
            return new CompoundObservationFormatter<DistanceAngleObservation>(obs =>
                {
                    var result = new List<string>();

                    // Only the items marked for output add a string, in list order, so the strings
                    // line up with the enabled columns.
                    foreach (var item in configItems.Where(s => s.Output))
                    {
                        // An item whose type is neither Distance nor Angle adds no string.
                        switch (item.Type)
                        {
                            case OutputItem.Distance:
                                result.Add(obs.Distance.ToString(item.Format));
                                break;
                            case OutputItem.Angle:
                                result.Add(obs.Angle.ToString(item.Format));
                                break;
                        }
                    }

                    return result;
                });
        }
    }
}
