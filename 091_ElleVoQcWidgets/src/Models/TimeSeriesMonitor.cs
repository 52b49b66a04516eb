/*
 * Holds the configuration of a time-series monitor: its observed property sources, value overlays
 * and display settings such as title, legend edge, font and update interval. Settings come in from
 * XML through FromXElement or from an edited config through SetConfig, and go out through
 * ToXElement or GetConfig. SetConfig matches incoming sources to current ones by Id, so unchanged
 * sources keep their existing objects. Initialize and Cleanup are passed on to each source, and
 * ConfigChanged is raised once SetConfig has applied everything.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using ElleVo.QcWidgets.ViewModels;
using ElleVo.ResourceLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.QcWidgets.Models
{
    class TimeSeriesMonitor : QcObservationMonitor, IConfigChanged
    {
        /// <summary>
        /// The live list behind SourceItems. FromXElement, SetConfig and Initialize all change it
        /// in place, so readers of SourceItems see those changes.
        /// </summary>
        protected readonly List<IObservationPropertySource> monitoredSources;
        /// <summary>
        /// The live list behind ValueOverlays. FromXElement appends to it and SetConfig replaces
        /// its contents.
        /// </summary>
        protected readonly List<ValueOverlayConfig> valueOverlays;

        /// <summary>
        /// Defaults used until XML or a config overrides them. FromXElement keeps these values for
        /// any element that is missing.
        /// </summary>
        public TimeSeriesMonitor()
        {
            Title = "Time series";

            monitoredSources = new List<IObservationPropertySource>();
            valueOverlays = new List<ValueOverlayConfig>();

            FontSize = 15;
            FontWeight = FontWeights.Bold;
            TextColor = Colors.White;

            UpdateInterval = TimeSpan.FromSeconds(2);
        }

        // Serialization
        public override XElement ToXElement(XName name)
        {
            // Extends the base element with this monitor's settings, using the element names that
            // FromXElement reads back.
            var element = base.ToXElement(name);

            element.Add(new XElement("Title", Title));

            element.Add(new XElement("LegendEdge", LegendEdge));

            element.Add(new XElement("FontSize", FontSize));
            // Colour and font weight are written as text. FromXElement restores them with
            // FromColorString and FontWeightConverter.
            element.Add(new XElement("TextColor", TextColor.ToColorString()));
            element.Add(new XElement("FontWeight", FontWeight.ToString()));
            element.Add(new XElement("UpdateInterval", UpdateInterval));

            var sources = new XElement("Sources");

            foreach (var item in SourceItems)
                sources.Add(item.ToXElement("Source"));

            element.Add(sources);

            // This local shadows the valueOverlays field. The loop reads the ValueOverlays
            // property, so it serialises the stored configs and not this element.
            var valueOverlays = new XElement("ValueOverlays");

            foreach (var item in ValueOverlays)
                valueOverlays.Add(item.ToXElement("ValueOverlay"));

            element.Add(valueOverlays);

            return element;
        }

        /// <summary>
        /// The outer catch drops any error, so a failure partway leaves the settings read so far
        /// applied and the rest unchanged.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;

            try
            {
                base.FromXElement(element);

                Title = (string)element.Element("Title") ?? Title;

                // Unlike the other settings, LegendEdge is given InsideBottom as its fallback
                // instead of its current value.
                LegendEdge = element.GetElementValue("LegendEdge", DockEdge.InsideBottom);

                FontSize = (double?)element.Element("FontSize") ?? FontSize;
                TextColor = element.Element("TextColor").FromColorString(TextColor);
                UpdateInterval = (TimeSpan?)element.Element("UpdateInterval") ?? UpdateInterval;

                var fontWeightElement = element.Element("FontWeight");
                if (fontWeightElement != null)
                {
                    var converter = new FontWeightConverter();
                    // Parses the text that FontWeight.ToString wrote in ToXElement, for example
                    // Bold.
                    FontWeight = (FontWeight)converter.ConvertFrom(fontWeightElement.Value);
                }

                var samplesElement = element.Element("Sources");

                // For backwards compatibility
                if (samplesElement == null)
                    samplesElement = element.Element("ObservationMonitor")?.Element("Sources");

                // Sources are appended to whatever the list already holds, since nothing is
                // cleared first. Each Source is built separately, so one that fails is skipped and
                // the rest still load.
                if (samplesElement != null)
                    foreach (var serie in samplesElement.Elements("Source"))
                    {
                        try
                        {
                            var source = QcObservationSourceFactory.CreateObservationPropertySource(serie);
                            monitoredSources.Add(source);
                        }
                        catch { }
                    }

                var valueOverlaysElement = element.Element("ValueOverlays");

                if (valueOverlaysElement != null)
                    foreach (var series in valueOverlaysElement.Elements("ValueOverlay"))
                    {
                        try
                        {
                            // Each loaded overlay gets a new Guid, so overlay ids change on every
                            // load.
                            valueOverlays.Add(new ValueOverlayConfig(Guid.NewGuid()).WithConfig(series));
                        }
                        catch (Exception)
                        {
                        }
                    }
            }
            catch { }
        }

        /// <summary>
        /// Returns the field list itself typed as read-only, not a copy.
        /// </summary>
        public IReadOnlyCollection<IObservationPropertySource> SourceItems => monitoredSources;

        public IReadOnlyCollection<ValueOverlayConfig> ValueOverlays => valueOverlays;

        /// <summary>
        /// Set only by the constructor, FromXElement and SetConfig, or by subclasses.
        /// </summary>
        public string Title { get; protected set; }

        public DockEdge LegendEdge { get; set; }

        public double FontSize { get; set; }

        public FontWeight FontWeight { get; set; }

        public Color TextColor { get; set; }

        public TimeSpan UpdateInterval { get; set; }

        /// <summary>
        /// Raised by NotifyConfigChanged, which SetConfig calls once at its end.
        /// </summary>
        public event EventHandler<EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Copies each source's settings into a config item with the same Id, which SetConfig later
        /// uses to match it back. Sources' own UpdateInterval is not copied; the monitor's value is
        /// carried instead.
        /// </summary>
        public virtual TimeSeriesMonitorConfig GetConfig()
        {
            return new TimeSeriesMonitorConfig(
                monitoredSources.Select<IObservationPropertySource, TimeSeriesSourceConfigItem>(i => new TimeSeriesSourceConfigItem(i.Id)
                {
                    DataSource = i.DataSource,
                    PropertyInfo = i.PropertyInfo,
                    Unit = i.Unit,
                    DisplayName = i.DisplayName,
                    Plot = i.Plot,
                    Thickness = i.Thickness,
                    Color = i.Color,

                    LowWarningColor = i.LowWarningColor,
                    HighWarningColor = i.HighWarningColor,

                    YMaximumValue = i.YMaximumValue,
                    YMinimumValue = i.YMinimumValue,

                    TrendLineType = i.TrendLineType,
                    TrendLineZIndex = i.TrendLineZIndex,
                    TrendLineColor = i.TrendLineColor,

                    TrendLinePeriod = i.TrendLinePeriod,
                    TrendLineThickness = i.TrendLineThickness
                }).ToList(),
                ValueOverlays
            )
            {
                Title = Title,
                ShowLegend = ShowLegend,
                LegendEdge = LegendEdge,
                ShowTable = ShowTable,
                BufferDuration = BufferDuration,

                FontWeight = FontWeight,
                FontSize = FontSize,
                TextColor = TextColor,

                UpdateInterval = UpdateInterval
            };
        }

        /// <summary>
        /// Applies an edited config. Ids found only in the config create sources, and Ids missing
        /// from it remove sources. Ids whose DataSource or PropertyInfo changed are rebuilt; the
        /// rest are updated in place.
        /// </summary>
        public void SetConfig(TimeSeriesMonitorConfig config)
        {
            Title = config.Title;

            ShowLegend = config.ShowLegend;
            LegendEdge = config.LegendEdge;
            ShowTable = config.ShowTable;

            BufferDuration = config.BufferDuration;

            FontSize = config.FontSize;
            FontWeight = config.FontWeight;
            TextColor = config.TextColor;

            // Diff the lists and keep the old viewmodels when nothing has changed.
            // We want to preserve the values in the old viewmodels for as long as possible.

            var updateInterval = UpdateInterval != config.UpdateInterval;
            // The comparison on the line above must run before this assignment. It records whether
            // the interval changed, which later forces the list to be reassigned even when the
            // order is the same.
            UpdateInterval = config.UpdateInterval;

            // Each pair holds the current source in Item1 and the config item in Item2, with null
            // on the side that has no matching Id. ToList takes a snapshot of the pairs so the
            // loop can add to and remove from monitoredSources.
            var pairs = monitoredSources
                .FullOuterJoin(config.MonitoredSources, (i, o) => i.Id == o.Id)
                .ToList();

            foreach (var item in pairs)
            {
                // The Id exists only in the config, so a new source is built and every setting is
                // copied. A factory error is shown in a message box, that source is left out, and
                // the loop goes on.
                if (item.Item1 == null)
                {
                    try
                    {
                        var source = QcObservationSourceFactory.CreateObservationPropertySource(item.Item2.Id, item.Item2.DataSource, item.Item2.PropertyInfo, item.Item2.Unit);

                        source.DisplayName = item.Item2.DisplayName;
                        source.Plot = item.Item2.Plot;
                        source.Thickness = item.Item2.Thickness;
                        source.Color = item.Item2.Color;

                        source.YMaximumValue = item.Item2.YMaximumValue;
                        source.YMinimumValue = item.Item2.YMinimumValue;

                        source.LowWarningColor = item.Item2.LowWarningColor;
                        source.HighWarningColor = item.Item2.HighWarningColor;

                        source.TrendLineType = item.Item2.TrendLineType;
                        source.TrendLineColor = item.Item2.TrendLineColor;
                        source.TrendLinePeriod = item.Item2.TrendLinePeriod;
                        source.TrendLineThickness = item.Item2.TrendLineThickness;
                        source.TrendLineZIndex = item.Item2.TrendLineZIndex;

                        monitoredSources.Add(source);
                    }
                    catch (Exception exc)
                    {
                        ElleVo.Framework.MessageBox.Show(exc.Message, "Error", ElleVo.Framework.MessageBoxButton.OK, ElleVo.Framework.MessageBoxImage.Error);
                    }
                }
                else
                {
                    // The Id exists only in the current list. The source is removed unless some
                    // config item still reports Equals with it.
                    if (item.Item2 == null)
                    {
                        if (config.MonitoredSources.FirstOrDefault(i => i.Equals(item.Item1)) == null)
                            monitoredSources.Remove(item.Item1);
                        continue;
                    }

                    // DataSource is compared by reference and PropertyInfo with ==. If either
                    // differs, a new source with the same Id replaces the old one and is placed at
                    // the end until the sort below.
                    if (!ReferenceEquals(item.Item2.DataSource, item.Item1.DataSource)
                        || item.Item2.PropertyInfo != item.Item1.PropertyInfo)
                    {
                        try
                        {
                            var source = QcObservationSourceFactory.CreateObservationPropertySource(item.Item2.Id, item.Item2.DataSource, item.Item2.PropertyInfo, item.Item2.Unit);

                            source.DisplayName = item.Item2.DisplayName;
                            source.Plot = item.Item2.Plot;
                            source.Thickness = item.Item2.Thickness;
                            source.Color = item.Item2.Color;

                            source.YMaximumValue = item.Item2.YMaximumValue;
                            source.YMinimumValue = item.Item2.YMinimumValue;

                            source.LowWarningColor = item.Item2.LowWarningColor;
                            source.HighWarningColor = item.Item2.HighWarningColor;

                            source.TrendLineType = item.Item2.TrendLineType;
                            source.TrendLineColor = item.Item2.TrendLineColor;
                            source.TrendLinePeriod = item.Item2.TrendLinePeriod;
                            source.TrendLineThickness = item.Item2.TrendLineThickness;
                            source.TrendLineZIndex = item.Item2.TrendLineZIndex;

                            monitoredSources.Remove(item.Item1);
                            monitoredSources.Add(source);
                        }
                        catch (Exception exc)
                        {
                            ElleVo.Framework.MessageBox.Show(exc.Message, "Error", ElleVo.Framework.MessageBoxButton.OK, ElleVo.Framework.MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        // The data and property are the same, so the existing object is kept.
                        // Units are pushed only when the Unit reference differs.
                        if (!ReferenceEquals(item.Item2.Unit, item.Item1.Unit))
                            item.Item1.UpdateUnits(item.Item2.Unit);

                        item.Item1.DisplayName = item.Item2.DisplayName;
                        item.Item1.Plot = item.Item2.Plot;
                        item.Item1.Thickness = item.Item2.Thickness;
                        item.Item1.Color = item.Item2.Color;

                        item.Item1.YMaximumValue = item.Item2.YMaximumValue;
                        item.Item1.YMinimumValue = item.Item2.YMinimumValue;

                        item.Item1.LowWarningColor = item.Item2.LowWarningColor;
                        item.Item1.HighWarningColor = item.Item2.HighWarningColor;

                        item.Item1.TrendLineType = item.Item2.TrendLineType;
                        item.Item1.TrendLineColor = item.Item2.TrendLineColor;
                        item.Item1.TrendLinePeriod = item.Item2.TrendLinePeriod;
                        item.Item1.TrendLineThickness = item.Item2.TrendLineThickness;
                        item.Item1.TrendLineZIndex = item.Item2.TrendLineZIndex;

                        // Only sources kept in place get this call; new and rebuilt sources do
                        // not.
                        item.Item1.NotifyConfigChanged();
                    }
                }
            }

            // Puts the sources in the Id order of config.MonitoredSources. For example, current
            // [A, B] with config [B, A] gives [B, A].
            var newSources = monitoredSources.SortBy(config.MonitoredSources.Select(i => i.Id), i => i.Id).ToList();

            foreach (var item in newSources)
            {
                // Every source gets the monitor's interval, whether or not it changed.
                item.UpdateInterval = UpdateInterval;
            }

            // SequenceEqual compares item by item in order. The list is reassigned only when the
            // order differs or the interval changed; otherwise it is left as it is.
            if (!monitoredSources.SequenceEqual(newSources) || updateInterval)
            {
                monitoredSources.Clear();
                monitoredSources.AddRange(newSources);
            }


            // Overlays are not matched one by one; the config's list replaces them all.
            valueOverlays.Clear();
            valueOverlays.AddRange(config.ValueOverlays);

            NotifyConfigChanged();
        }

        /// <summary>
        /// Initializes each source and drops any whose Initialize throws. Removal waits for the
        /// second loop because SourceItems is the list itself, and changing a List&lt;T&gt; while
        /// enumerating it throws.
        /// </summary>
        public override void Initialize()
        {
            // Clean bad ones
            var dirtyList = new List<IObservationPropertySource>();
            foreach (var item in SourceItems)
            {
                try
                {
                    item.Initialize();
                }
                catch { dirtyList.Add(item); }
            }
            foreach (var dirty in dirtyList)
            {
                monitoredSources.Remove(dirty);
            }
        }

        /// <summary>
        /// Exceptions are swallowed per source so one failing Cleanup does not stop the others.
        /// Sources stay in the list afterwards.
        /// </summary>
        public override void Cleanup()
        {
            foreach (var item in SourceItems)
            {
                try
                {
                    item.Cleanup();
                }
                catch { }
            }
        }
    }
}
