/*
 * Holds an ordered list of position sources and value overlays, and makes the first source the
 * reference for all of them: each new observation from that source is pushed to every source
 * through SetReferenceObservation. Settings move as a config object through GetConfig and
 * SetConfig, or as XML through ToXElement and FromXElement. Initialize drops sources that fail to
 * start and Cleanup detaches them. Whenever the list or its order changes,
 * UpdateReferenceObservationSource has to run again, and SetConfig ends by raising ConfigChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Charts.Behaviors;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.QcWidgets.Models
{
	internal class PositionMonitor : QcObservationMonitor, IConfigChanged
    {
	    private readonly List<Geographic2DObservationSource> monitoredSources;
	    public IReadOnlyCollection<Geographic2DObservationSource> SourceItems => monitoredSources;

	    private readonly List<ValueOverlayConfig> valueOverlays;
	    public IReadOnlyCollection<ValueOverlayConfig> ValueOverlays => valueOverlays;

		public string Title { get; private set; }
		public LengthUnit LengthUnit { get; private set; }
		public SeriesType SeriesType { get; private set; }

        #region IConfigChanged Implementation

        public event EventHandler<EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Configuration

        public PositionMonitorConfig GetConfig()
        {
            // Each source is copied into a new SourceConfigItem. ValueOverlays, however, is passed
            // as the monitor's own list behind its read-only view, not as a copy.
            var monitoredSources = SourceItems
                .Select(i => new SourceConfigItem<Geographic2DObservation>(i.DataSourceT, i.DisplayName)
                {
                    Plot = i.Plot
                })
                .ToList();

            return new PositionMonitorConfig(monitoredSources, ValueOverlays)
            {
                Title = Title,
                ShowLegend = ShowLegend,
                ShowTable = ShowTable,
                BufferDuration = BufferDuration,
                LengthUnit = LengthUnit,
                SeriesType = SeriesType,
            };
        }

        public void SetConfig(PositionMonitorConfig config)
        {
            this.Title = config.Title;
            this.ShowLegend = config.ShowLegend;
            this.ShowTable = config.ShowTable;
            this.SeriesType = config.SeriesType;
            this.BufferDuration = config.BufferDuration;
            this.LengthUnit = config.LengthUnit;

            // The join is materialised with ToList because the loop adds to and removes from
            // monitoredSources. Items pair when their DataSource compares equal with ==, and an
            // unpaired item carries null on the other side. Example: sources A and B against a
            // config of B and C give (A, null), (B, B) and (null, C), so A is removed and C added.
            var join = monitoredSources.FullOuterJoin(config.MonitoredSources, (i, o) => i.DataSourceT == o.DataSource).ToList();
            foreach (var item in join)
            {
                if (item.Item1 == null)
                {
                    //add
                    var source = monitoredSources.FirstOrDefault(i => i.DataSourceT.Id == item.Item2.DataSource.Id);
                    // A source is added only when no current source has the same Id, so a
                    // different DataSource instance with a known Id does not create a duplicate.
                    if (source == null)
                    {
                        monitoredSources.Add(new Geographic2DObservationSource(item.Item2.DataSource)
                        {
                            DisplayName = item.Item2.DisplayName,
                            Plot = item.Item2.Plot,
                            LengthUnit = LengthUnit,
                            SeriesType = SeriesType,
                        });
                    }
                }
                else if (item.Item2 == null)
                {
                    //remove
                    var source = config.MonitoredSources.FirstOrDefault(i => i.DataSource.Id == item.Item1.DataSourceT.Id);
                    // Likewise, a source is removed only when no config item shares its Id.
                    if (source == null)
                    {
                        monitoredSources.Remove(item.Item1);
                    }
                }
            }

            //reorder
            var list = monitoredSources.SortBy(config.MonitoredSources.Select(o => o.DataSource.Id), i => i.DataSourceT.Id).ToList();
            // The list is sorted into the config's Id order and replaced only when that order
            // differs.
            if (!monitoredSources.SequenceEqual(list))
            {
                monitoredSources.Clear();
                monitoredSources.AddRange(list);
            }

            //per item update
            monitoredSources
                .ZipDo(config.MonitoredSources, (i, o) =>
                {
                    // Sources and config items are paired by position, which relies on the reorder
                    // above having aligned both lists. Unit and series type come from the monitor,
                    // not from the item.
                    i.DisplayName = o.DisplayName;
                    i.Plot = o.Plot;
                    i.LengthUnit = LengthUnit;
                    i.SeriesType = SeriesType;

	                i.NotifyConfigChanged();
                });

            // Runs after the reorder because the first source, and with it the reference, may have
            // changed.
            UpdateReferenceObservationSource();

            valueOverlays.Clear();
            valueOverlays.AddRange(config.ValueOverlays);

            this.NotifyConfigChanged();
        }

        #endregion

        public PositionMonitor()
        {
            Title = "Position Monitor";

            monitoredSources = new List<Geographic2DObservationSource>();
	        valueOverlays = new List<ValueOverlayConfig>();
            LengthUnit = Length.DistanceUnitOfMeasureCode;
            SeriesType = SeriesType.PolarLineSeries;
        }

        #region Serialization

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(new XElement("Title", Title));
            element.Add(new XElement("LengthUnit", LengthUnit));
            element.Add(new XElement("SeriesType", SeriesType));

            var sources = new XElement("Sources");
            foreach (var source in this.SourceItems)
            {
                sources.Add(source.ToXElement("Source"));
            }
            element.Add(sources);

            var valueOverlays = new XElement("ValueOverlays");
            foreach (var valueOverlay in this.ValueOverlays)
            {
                valueOverlays.Add(valueOverlay.ToXElement("ValueOverlay"));
            }
            element.Add(valueOverlays);

            return element;
        }

        public override void FromXElement(XElement element)
        {
            if (element == null) { return; }

            // Any exception ends loading with whatever was read so far, and it is not reported.
            try
            {
                base.FromXElement(element);
                // SeriesType is read before the sources so that each new source takes it at
                // creation.
                this.SeriesType = element.GetElementValue("SeriesType", this.SeriesType);
                this.Title = (string) element.Element("Title") ?? this.Title;

                // Sources may sit directly under the element or inside an ObservationMonitor
                // child.
                var sources = element.Element("Sources") ?? element.Element("ObservationMonitor")?.Element("Sources");
                if (sources != null)
                {
                    foreach (var child in sources.Elements("Source"))
                    {
                        // A source the factory cannot build is skipped silently, and the others
                        // still load. Loading appends to the existing lists rather than replacing
                        // them.
                        try
                        {
	                        var source = QcObservationSourceFactory.CreatePositionSource(child);
	                        // LengthUnit is read from XML further down and then applied to every
	                        // source.
	                        source.LengthUnit = this.LengthUnit;
	                        source.SeriesType = this.SeriesType;

							monitoredSources.Add(source);
                        }
                        catch
                        {
                        }
                    }
                }

                var valueOverlaysElement = element.Element("ValueOverlays");
                if (valueOverlaysElement != null)
                {
                    foreach (var child in valueOverlaysElement.Elements("ValueOverlay"))
                    {
                        try
                        {
                            // Each overlay receives a fresh Guid, so overlay ids differ after
                            // every load.
                            var valueOverlay = new ValueOverlayConfig(Guid.NewGuid()).WithConfig(child);
                            valueOverlays.Add(valueOverlay);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                // A DistanceUoM integer, when present, overrides this value. The final unit is
                // then applied to every source, overwriting the unit each one was given at
                // creation.
                this.LengthUnit = element.GetElementValue( "LengthUnit", this.LengthUnit);

                var uom = (int?)element.Element("DistanceUoM");
                if ( uom != null)
                { 
                    this.LengthUnit = LengthUnits.ToLengthUnit((LengthUoMCode)uom);
                }

                foreach (var source in monitoredSources)
                {
                    source.LengthUnit = this.LengthUnit;
                }
            }
            catch
            {
            }

        }

        #endregion

        public override void Initialize()
        {
            // Failed sources are collected first because removing them from monitoredSources while
            // enumerating SourceItems, which is the same list, would throw.
            var cleanupList = new List<Geographic2DObservationSource>();
            foreach (var source in SourceItems)
            {
                try
                {
                    source.Initialize();
                }
                catch
                {
                    cleanupList.Add(source);
                }
            }

            foreach (var source in cleanupList)
            {
                monitoredSources.Remove(source);
            }

            // Rewired because a removed source may have been the first one.
            UpdateReferenceObservationSource();
        }

        public override void Cleanup()
        {
            // The list itself is kept. Only the handler is detached and each source's Cleanup
            // runs, and an error from one source does not stop the rest.
            foreach (var source in SourceItems)
            {
                try
                {
                    source.NewObservation -= OnNewObservation;
                    source.Cleanup();
                }
                catch
                {
                }
            }
        }

        #region Reference Observation Handling

        private void UpdateReferenceObservationSource()
        {
            foreach (var source in SourceItems)
            {
                // Detaching from every source first means the handler is never attached twice,
                // since removing a handler that was not attached does nothing.
                source.NewObservation -= OnNewObservation;
            }

            if (monitoredSources.Any())
            {
                // Only the first source feeds the reference, and an empty list leaves no
                // subscription at all.
                monitoredSources.First().NewObservation += OnNewObservation;
            }
        }

        private void OnNewObservation(object sender, EventArgs<Geographic2DObservation> e)
        {
            if (e?.Value == null) { return; }

            foreach (var source in SourceItems)
            {
                // The first source also receives its own observation as the reference.
                source.SetReferenceObservation(e.Value);
            }
        }

        #endregion
    }
}
