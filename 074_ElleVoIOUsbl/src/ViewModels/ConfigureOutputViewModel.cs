/*
 * Edits a USBL output configuration on a working UsblOutputConfig built from the strategy's
 * Config, so nothing reaches the strategy until SaveChanges hands that object to UpdateConfig.
 * Format, SD override and output code read and write the working config directly. The two data
 * source properties keep typed sources and write their Ids into it. RevertChanges rebuilds the
 * working config, resolves both sources from their stored Ids and refreshes the view, while the
 * source choices come from the real-time observation service.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.IO.Usbl.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Usbl.ViewModels
{
    public class ConfigureOutputViewModel : ConfigurationPageViewModelBase
    {
        private readonly UsblOutputStrategy outputStrategy;
        /// <summary>
        /// Replaced, not edited in place, on each revert; every setter below writes to whichever
        /// instance is current.
        /// </summary>
        private UsblOutputConfig local;
        private DataSource<Geographic2DObservation> geo2DDataSource;
        private DataSource<ElevationObservation> elevationDataSource;

        public ConfigureOutputViewModel(UsblOutputStrategy outputStrategy, string displayName)
        {
            DisplayName = displayName;

            this.outputStrategy = outputStrategy;
            local = new UsblOutputConfig(outputStrategy.Config);
            RevertChanges();
        }

        public IEnumerable<Tuple<OutputFormat, string>> AvailableFormats
        {
            get
            {
                // The only offered format, paired with its display label.
                yield return new Tuple<OutputFormat, string>(OutputFormat.SSBRadiansLatLon, "PSIMSSB, Radians, Lat, Lon");
            }
        }

        public OutputFormat OutputFormat
        {
            get
            {
                return local.OutputFormat;
            }
            set
            {
                local.OutputFormat = value;
                NotifyOfPropertyChange(nameof(OutputFormat));
            }
        }

        public bool OverrideOutputSd
        {
            get
            {
                return local.OverrideOutputSd;
            }
            set
            {
                local.OverrideOutputSd = value;
                NotifyOfPropertyChange(nameof(OverrideOutputSd));
            }
        }

        public Length OutputSdOverrideValue
        {
            get
            {
                return local.OutputSdOverrideValue;
            }
            set
            {
                local.OutputSdOverrideValue = value;
                NotifyOfPropertyChange(nameof(OutputSdOverrideValue));
            }
        }

        public string OutputCode
        {
            get
            {
                return local.OutputCode;
            }
            set
            {
                local.OutputCode = value;
                NotifyOfPropertyChange(nameof(OutputCode));
            }
        }

        public DataSource Geo2DDataSource
        {
            get { return geo2DDataSource; }
            set
            {
                if (geo2DDataSource != value)
                {
                    // A source of any other observation type casts to null.
                    geo2DDataSource = value as DataSource<Geographic2DObservation>;
                    NotifyOfPropertyChange(() => Geo2DDataSource);
                }
                // Runs even when the source is unchanged, so after a revert swaps in a new working
                // config the Id is still written into it. A null source stores Guid.Empty.
                local.OutputGeographic2DDataSourceId = geo2DDataSource?.Id ?? Guid.Empty;
            }
        }

        public DataSource ElevationDataSource
        {
            get { return elevationDataSource; }
            set
            {
                if (elevationDataSource != value)
                {
                    elevationDataSource = value as DataSource<ElevationObservation>;
                    NotifyOfPropertyChange(() => ElevationDataSource);
                }
                local.OutputElevationDataSourceId = elevationDataSource?.Id ?? Guid.Empty;
            }
        }

        public IEnumerable<DataSource> AvailableGeoDataSources
        {
            get
            {
                // Queried afresh from the service on every read.
                return RealTimeObservationService.Instance.AllDataSourcesOfType<Geographic2DObservation>();
            }
        }

        public IEnumerable<DataSource> AvailableElevationDataSources
        {
            get
            {
                return RealTimeObservationService.Instance.AllDataSourcesOfType<ElevationObservation>();
            }
        }

        public override void SaveChanges()
        {
            outputStrategy.UpdateConfig(local);
        }

        public override void RevertChanges()
        {            
            local = new UsblOutputConfig(outputStrategy.Config);
            // Assigning each resolved source writes its Id back into the new working config
            // through the setter, so a null result stores Guid.Empty.
            ElevationDataSource = DataSourceFactory.FindDataSource(local.OutputElevationDataSourceId);
            Geo2DDataSource = DataSourceFactory.FindDataSource(local.OutputGeographic2DDataSourceId);
            // Format, SD override and output code were not set through their properties, so
            // Refresh is what lets bound views pick up the reloaded values.
            Refresh();
        }
    }
}
