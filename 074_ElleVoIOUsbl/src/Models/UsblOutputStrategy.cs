/*
 * Writes each geographic position from a configured data source to the USBL device as formatted
 * text, using the most recent elevation from a second configured source. UpdateConfig stores the
 * config, rebuilds the formatter and calls Load, which resolves both source ids. Setting either
 * source property unloads the previous observer and loads a new one; Dispose sets both to null to
 * detach them. FromXElement applies version 2 XML directly and converts older layouts into a
 * config.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using static ElleVo.Common.Extensions.XLinq;
using System.Diagnostics;

namespace ElleVo.IO.Usbl.Models
{
    public class UsblOutputStrategy : IXSerializable, IDisposable
    {
        private readonly Usbl _usblDevice;
        private UsblOutputConfig _config;
        /// <summary>
        /// Stays null until UpdateConfig runs, and OnObservation writes nothing while it is null,
        /// so a freshly constructed instance is silent until configured.
        /// </summary>
        private Func<Geographic2DObservation, Length, string, bool, Length, string> _formatter;
        private ObservationObserver<Geographic2DObservation> observationObserver;
        private DataSource<Geographic2DObservation> geographic2DDataSource;
        private DataSource<ElevationObservation> elevationDataSource;
        private ObservationObserver<ElevationObservation> elevationObserver;
        /// <summary>
        /// Cached from the elevation source and used only when the next position arrives; elevation
        /// alone never triggers output.
        /// </summary>
        private Length latestElevation;

        public UsblOutputStrategy(Usbl usblDevice, UsblOutputConfig config)
        {
            _usblDevice = usblDevice;
            _config = config;
        }

        public void UpdateConfig(UsblOutputConfig other)
        {
            _config = new UsblOutputConfig(other);
            // The formatter is rebuilt before Load re-resolves the sources, so positions arriving
            // after reloading use the new format.
            _formatter = FormatterFactory.Create(_config);
            Load();
        }


        public UsblOutputConfig Config
        {
            get => _config;
        }

        public DataSource<Geographic2DObservation> Geographic2DDataSource
        {
            get
            {
                return geographic2DDataSource;
            }
            set
            {
                // The old observer is unloaded before the reference changes, so the previous
                // source stops driving output.
                if (geographic2DDataSource != null)
                {
                    observationObserver.Unload();
                }

                geographic2DDataSource = value;

                if (geographic2DDataSource != null)
                {
                    ObservationObserver.Update(ref observationObserver, geographic2DDataSource, OnObservation);
                    observationObserver.Load();
                }
            }
        }

        public DataSource<ElevationObservation> ElevationDataSource
        {
            get
            {
                return elevationDataSource;
            }
            set
            {
                // The elevation observer is detached the same way before the source is swapped.
                if (elevationObserver != null)
                {
                    elevationObserver.Unload();
                }

                elevationDataSource = value;

                if (elevationDataSource != null)
                {
                    ObservationObserver.Update(ref elevationObserver, elevationDataSource, OnElevation);
                    elevationObserver.Load();
                }
            }
        }

        private void OnElevation(object arg1, ElevationObservation arg2)
        {
            // A null observation resets the cache to Length.Empty; otherwise the elevation is
            // stored through Inverse.
            latestElevation = arg2 == null ? Length.Empty : arg2.Elevation.Inverse();
        }

        private void OnObservation(object arg1, Geographic2DObservation arg2)
        {
            if (_formatter != null)
            {
                try
                {
                    // Formatting and writing run inside the catch, so a failing observation is
                    // traced and skipped without leaving the observer callback by an exception.
                    string output = _formatter(arg2, latestElevation, _config.OutputCode, _config.OverrideOutputSd, _config.OutputSdOverrideValue);

                    _usblDevice.Write(output);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
        }

        public void Load()
        {
            // The as cast yields null when the id resolves to nothing or to a source of another
            // type, and the setter then only detaches.
            Geographic2DDataSource = DataSourceFactory.FindDataSource(_config.OutputGeographic2DDataSourceId) as DataSource<Geographic2DObservation>;
            ElevationDataSource = DataSourceFactory.FindDataSource(_config.OutputElevationDataSourceId) as DataSource<ElevationObservation>;
        }


        public XElement ToXElement(XName name)
        {
            var element = _config.ToXElement(name);

            return element;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            double? version = (double?)element.Attribute("Version");
            // A missing Version attribute counts as 1.0. Only exactly 2.0 takes this path, so a
            // value such as 1.5 is read as the older layout.
            if (version.GetValueOrDefault(1.0) == 2.0)
            {
                UsblOutputConfig config = new UsblOutputConfig();
                config.FromXElement(element);
                UpdateConfig(config);
            }
            else
            {
                var v1GeographicDataSource = element.Element("GeoDataSource");
                var v1ElevationDataSource = element.Element("ElevationDataSource");

                DataSourcePersistence geographicDataSource = null;
                DataSourcePersistence elevationDataSource = null;

                if (v1GeographicDataSource != null)
                {
                    geographicDataSource = new DataSourcePersistence(v1GeographicDataSource);
                }

                if (v1ElevationDataSource != null)
                {
                    elevationDataSource = new DataSourcePersistence(v1ElevationDataSource);
                }

                // SSBRadiansLatLon is the fallback format when the older layout has no
                // OutputFormat.
                OutputFormat outputFormat = element.GetElementValue<OutputFormat>("OutputFormat", OutputFormat.SSBRadiansLatLon);

                // An absent data source element gives Guid.Empty as its id.
                UsblOutputConfig config = new UsblOutputConfig
                {
                    OutputFormat = outputFormat,
                    OutputElevationDataSourceId = elevationDataSource?.DataSourceId ?? Guid.Empty,
                    OutputGeographic2DDataSourceId = geographicDataSource?.DataSourceId ?? Guid.Empty
                };

                UpdateConfig(config);
            }
        }

        /// <summary>
        /// Clearing both sources through their setters unloads the observers, so no further writes
        /// reach the device.
        /// </summary>
        public void Dispose()
        {
            Geographic2DDataSource = null;
            ElevationDataSource = null;
        }
    }
}
