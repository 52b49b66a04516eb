using ElleVo.Common;
using ElleVo.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Class to monitor one or more ObservationPropertyPublishers in a single monitor.
    /// Used to monitor GNSS Quality Indicator (multiple values) and DGNSS/RTK age (multiple sources - one active)
    /// </summary>
    public class DataMonitor : IConfigChanged, IKeyedValue, IKeyedString
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DataMonitor()
        {
            SourceItems = new Dictionary<string, FormatChain>();
        }

        /// <summary>
        /// Return an XElement containing the saved state of this DataMonitor object
        /// </summary>
        /// <param name="name">The name to use for the XElement containing the saved state</param>
        /// <returns>An XElement containing the saved state of this DataMonitor object</returns>
        public XElement ToXElement(XName name)
        {
            // Construct the Monitored Sources element
            var monitoredSourcesElement = new XElement("Sources");
            // One Source element is written per item, in dictionary order.
            foreach (var source in SourceItems)
            {
                monitoredSourcesElement.Add(source.Value.ToXElement("Source"));
            }

            // Construct and return the Monitor element
            var element = new XElement(name);
            element.Add(monitoredSourcesElement);
            return element;
        }

        /// <summary>
        /// Load the state of the monitor from the saved state element
        /// </summary>
        /// <param name="element">The element containing the saved state of the monitor</param>
        public void FromXElement(XElement element)
        {
            if (element is null)
            {
                return;
            }

            // Loading never throws; whatever fails is simply left out.
            try
            {
                var monitoredSourcesElement = element.Element("Sources");
                if (monitoredSourcesElement is not null)
                {
                    // Load each of the monitored sources
                    foreach (var sourceElement in monitoredSourcesElement.Elements("Source"))
                    {
                        try
                        {
                            // Try to load the source. This may fail if for instance the port no longer exists
                            var source = FormatChainFactory.Create(sourceElement);
                            var sourceName = source.DisplayName;
                            // Items are keyed by display name, so a second saved source with the
                            // same name throws and is skipped by the catch below.
                            SourceItems.Add(sourceName, source);
                        }
                        catch {}
                    }
                }
            }
            catch {}
        }

        public Dictionary<string, FormatChain> SourceItems { get; private set; }

        /// <summary>
        /// Occurs when [configuration changed].
        /// </summary>
        public event EventHandler<EventArgs> ConfigChanged;

        /// <summary>
        /// Notifies the config changed.
        /// </summary>
        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <returns>DataMonitorConfig</returns>
        public DataMonitorConfig GetConfig()
        {
            // The config lists items in dictionary order; its timeout stays at the default because
            // the monitor does not store one.
            return new DataMonitorConfig(
                SourceItems.Values.Select(i => new DataMonitorConfigItem(i.Id)
                {
                    DataSource = i.PropertySource.DataSource,
                    PropertyInfo = i.PropertySource.PropertyInfo,
                    Unit = i.UnitConverter.Unit,
                    Format = i.Formatter.Format,
                    DisplayName = i.DisplayName,
                }).ToList());
        }

        /// <summary>
        /// Sets the configuration.
        /// </summary>
        /// <param name="config">The configuration.</param>
        public void SetConfig(DataMonitorConfig config)
        {
            // Clean up old monitored strings
            Cleanup();
            // The old items are cleaned up before the dictionary is cleared, so no detached item
            // is left running.
            SourceItems.Clear();

            // Create new string monitors from config
            foreach (var item in config.MonitoredSources)
            {
                var displayName = item.DisplayName;
                // Display names are dictionary keys, so two config items with the same name make
                // Add throw and abort SetConfig before Initialize runs.
                SourceItems.Add(displayName, FormatChainFactory.Create(item));
            }

            // Initialize new string monitors
            Initialize();

            NotifyConfigChanged();
        }

        /// <summary>
        /// Initializes this monitor
        /// </summary>
        public void Initialize()
        {
            // Create a list to collect any items in the collection with invalid data sources
            var invalidItems = new List<FormatChain>();

            // Try to initialise each of the monitored items in the collection
            foreach (var item in SourceItems.Values)
            {
                try
                {
                    item.Initialize();
                }
                catch
                {
                    // If this one failed to initialize remember it for later removal
                    invalidItems.Add(item);
                }
            }

            // Remove any items with bad initialization (i.e. invalid data sources)
            foreach (var invalidItem in invalidItems)
            {
                var displayName = invalidItem.DisplayName;
                SourceItems.Remove(displayName);
            }
        }

        /// <summary>
        /// Cleans up this monitor
        /// </summary>
        public void Cleanup()
        {
            // Each item is cleaned up independently, so one failure does not stop the others from
            // being cleaned up.
            foreach (var item in SourceItems.Values)
            {
                try
                {
                    item.Cleanup();
                }
                catch {}
            }
        }

        public double GetFirstValue()
        {
            try
            {
                // With no items, First throws; the catch turns that into NaN.
                return SourceItems.Values.First().CurrentValue;
            }
            catch {}
            return double.NaN;
        }

        #region IKeyedValue implementation

        /// <summary>
        /// Gets a collection of keys supported
        /// </summary>
        public ICollection<string> Keys => SourceItems.Keys;

        public double GetValue(string key)
        {
            try
            {
                // An unknown key gives NaN and an empty string, the same as a read that fails.
                return SourceItems.TryGetValue(key, out var item) ? item.CurrentValue : double.NaN;
            }
            catch {}
            return double.NaN;
        }

        public string GetString(string key)
        {
            try
            {
                return SourceItems.TryGetValue(key, out var item) ? item.CurrentString : string.Empty;
            }
            catch {}
            return string.Empty;
        }

        #endregion

    }
}
