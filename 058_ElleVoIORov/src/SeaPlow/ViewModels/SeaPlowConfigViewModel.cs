/*
 * Binds the configuration dialog's controls to a SeaPlowConfig. Each getter reads straight from
 * Config, and each setter writes Config and raises a change notification, so the object passed in
 * is edited in place. The option lists are built once in the constructor: line endings come from
 * SeaPlowConfig, unit choices come from the unit tables as (enum, name, symbol) tuples, and data
 * sources come from RealTimeObservationService filtered by observation type. The four data source
 * selectors hold the chosen source object, while Config keeps only its Guid, or Guid.Empty when
 * nothing of the right type is chosen. Latency is edited as text, then parsed and clamped before
 * it is stored.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.Rov.SeaPlow.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Rov.SeaPlow.ViewModels
{
    internal class SeaPlowConfigViewModel : Screen
    {
        public SeaPlowConfigViewModel(SeaPlowConfig config)
        {
            // Held by reference; ConfigureViewModel compares this same object with the device's
            // config when Ok is pressed.
            Config = config;

            LineEndingOptions = new BindableCollection<Tuple<LineEndingOption, string>>(SeaPlowConfig.LineEndingOptions);

            // Code is cast directly to the enum type, so the table codes and the enum values must
            // agree.
            ForceUnitOptions = new BindableCollection<Tuple<ForceUnit, string, string>>(ForceUnits.Units.Select(i => new Tuple<ForceUnit, string, string>((ForceUnit)i.Code, i.Name, i.Symbol)));
            SpeedUnitOptions = new BindableCollection<Tuple<SpeedUnit, string, string>>(SpeedUnits.Units.Select(i => new Tuple<SpeedUnit, string, string>((SpeedUnit)i.Code, i.Name, i.Symbol)));
            LengthUnitOptions = new BindableCollection<Tuple<LengthUnit, string, string>>(LengthUnits.Units.Select(i => new Tuple<LengthUnit, string, string>((LengthUnit)i.Code, i.Name, i.Symbol)));

            // The service is queried only once, here, so sources registered after the dialog opens
            // are not listed.
            HeadingDataSources = new BindableCollection<DataSource<HeadingObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<HeadingObservation>());
            LinearVelocityDataSources = new BindableCollection<DataSource<LinearVelocityObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<LinearVelocityObservation>());
            ForceDataSources = new BindableCollection<DataSource<ForceObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<ForceObservation>());
            DistanceDataSources = new BindableCollection<DataSource<DistanceObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<DistanceObservation>());

            // The saved Guid is looked up among the listed sources. When nothing matches, for
            // example a source that is no longer registered, the None placeholder is selected
            // instead of null.
            rovHeadingDataSource = HeadingDataSources.FirstOrDefault(i => i.Id == Config.RovHeadingDataSourceId) ?? DataSource<HeadingObservation>.None;
            rovLinearVelocityDataSource = LinearVelocityDataSources.FirstOrDefault(i => i.Id == Config.RovLinearVelocityDataSourceId) ?? DataSource<LinearVelocityObservation>.None;
            tensionDataSource = ForceDataSources.FirstOrDefault(i => i.Id == Config.LceTensionDataSourceId) ?? DataSource<ForceObservation>.None;
            lceCountDataSource = DistanceDataSources.FirstOrDefault(i => i.Id == Config.LceCountDataSourceId) ?? DataSource<DistanceObservation>.None;
        }

        public SeaPlowConfig Config { get; }

        // UI properties

        public string Latency
        {
            get
            {
                // The getter formats the stored span on every read, so the text reflects Config
                // after parsing and clamping.
                return Config.Latency.ToAgeSecondsString(3);
            }
            set
            {
                // Text that ParseStringToTimeSpan cannot read yields null and is ignored: Config
                // keeps its old latency and no notification is sent.
                var span = value.ParseStringToTimeSpan();
                if (span == null)
                {
                    return;
                }

                // Out-of-range values are not rejected but pinned to the nearest limit. For
                // example, anything above MaximumLatency is stored as MaximumLatency.
                Config.Latency = span.Value.Clamp(SeaPlowConfig.MinimumLatency, SeaPlowConfig.MaximumLatency);
                NotifyOfPropertyChange(nameof(Latency));
            }
        }

        public BindableCollection<Tuple<LineEndingOption, string>> LineEndingOptions { get; }

        public LineEndingOption LineEndingOption
        {
            get => Config.LineEndingOption;
            set
            {
                // Unlike the data source setters, this setter and the unit setters raise a
                // notification even when the value is unchanged.
                Config.LineEndingOption = value;
                NotifyOfPropertyChange(nameof(LineEndingOption));
            }
        }

        // Units

        public BindableCollection<Tuple<ForceUnit, string, string>> ForceUnitOptions { get; }
        public BindableCollection<Tuple<SpeedUnit, string, string>> SpeedUnitOptions { get; }
        public BindableCollection<Tuple<LengthUnit, string, string>> LengthUnitOptions { get; }

        /// <summary>
        /// Each unit property below passes through to the Config property of the same name and
        /// type. Its enum type decides which of the three option lists holds its valid values.
        /// </summary>
        public ForceUnit PortPullUnit
        {
            get => Config.PortPullUnit;
            set
            {
                Config.PortPullUnit = value;
                NotifyOfPropertyChange(nameof(PortPullUnit));
            }
        }

        public ForceUnit StbdPullUnit
        {
            get => Config.StbdPullUnit;
            set
            {
                Config.StbdPullUnit = value;
                NotifyOfPropertyChange(nameof(StbdPullUnit));
            }
        }

        public ForceUnit AsLaidTensionUnit
        {
            get => Config.AsLaidTensionUnit;
            set
            {
                Config.AsLaidTensionUnit = value;
                NotifyOfPropertyChange(nameof(AsLaidTensionUnit));
            }
        }

        public LengthUnit DepressorHeightUnit
        {
            get => Config.DepressorHeightUnit;
            set
            {
                Config.DepressorHeightUnit = value;
                NotifyOfPropertyChange(nameof(DepressorHeightUnit));
            }
        }

        public LengthUnit TrenchDepthUnit
        {
            get => Config.TrenchDepthUnit;
            set
            {
                Config.TrenchDepthUnit = value;
                NotifyOfPropertyChange(nameof(TrenchDepthUnit));
            }
        }

        public LengthUnit SubDepthUnit
        {
            get => Config.SubDepthUnit;
            set
            {
                Config.SubDepthUnit = value;
                NotifyOfPropertyChange(nameof(SubDepthUnit));
            }
        }

        public LengthUnit FwdPortSkidHeightUnit
        {
            get => Config.FwdPortSkidHeightUnit;
            set
            {
                Config.FwdPortSkidHeightUnit = value;
                NotifyOfPropertyChange(nameof(FwdPortSkidHeightUnit));
            }
        }

        public LengthUnit FwdStbdSkidHeightUnit
        {
            get => Config.FwdStbdSkidHeightUnit;
            set
            {
                Config.FwdStbdSkidHeightUnit = value;
                NotifyOfPropertyChange(nameof(FwdStbdSkidHeightUnit));
            }
        }

        public LengthUnit AftPortSkidHeightUnit
        {
            get => Config.AftPortSkidHeightUnit;
            set
            {
                Config.AftPortSkidHeightUnit = value;
                NotifyOfPropertyChange(nameof(AftPortSkidHeightUnit));
            }
        }

        public LengthUnit AftStbdSkidHeightUnit
        {
            get => Config.AftStbdSkidHeightUnit;
            set
            {
                Config.AftStbdSkidHeightUnit = value;
                NotifyOfPropertyChange(nameof(AftStbdSkidHeightUnit));
            }
        }

        public LengthUnit AltitudeUnit
        {
            get => Config.AltitudeUnit;
            set
            {
                Config.AltitudeUnit = value;
                NotifyOfPropertyChange(nameof(AltitudeUnit));
            }
        }

        /// <summary>
        /// Speed-typed, unlike the length units around it, so its values come from
        /// SpeedUnitOptions.
        /// </summary>
        public SpeedUnit SpeedUnit
        {
            get => Config.SpeedUnit;
            set
            {
                Config.SpeedUnit = value;
                NotifyOfPropertyChange(nameof(SpeedUnit));
            }
        }

        public LengthUnit DistanceTravelledUnit
        {
            get => Config.DistanceTravelledUnit;
            set
            {
                Config.DistanceTravelledUnit = value;
                NotifyOfPropertyChange(nameof(DistanceTravelledUnit));
            }
        }

        /// <summary>
        /// Ship tow tension is a force, while ShipTowOutUnit after it is a length.
        /// </summary>
        public ForceUnit ShipTowTensionUnit
        {
            get => Config.ShipTowTensionUnit;
            set
            {
                Config.ShipTowTensionUnit = value;
                NotifyOfPropertyChange(nameof(ShipTowTensionUnit));
            }
        }

        public LengthUnit ShipTowOutUnit
        {
            get => Config.ShipTowOutUnit;
            set
            {
                Config.ShipTowOutUnit = value;
                NotifyOfPropertyChange(nameof(ShipTowOutUnit));
            }
        }

        public LengthUnit BurialDepthUnit
        {
            get => Config.BurialDepthUnit;
            set
            {
                Config.BurialDepthUnit = value;
                NotifyOfPropertyChange(nameof(BurialDepthUnit));
            }
        }

        /// <summary>
        /// Also a SpeedUnit, so it shares SpeedUnitOptions with SpeedUnit.
        /// </summary>
        public SpeedUnit RovSpeedOutputUnit
        {
            get => Config.RovSpeedOutputUnit;
            set
            {
                Config.RovSpeedOutputUnit = value;
                NotifyOfPropertyChange(nameof(RovSpeedOutputUnit));
            }
        }

        /// <summary>
        /// Uses ForceUnit, while LceCountOutputUnit after it uses LengthUnit.
        /// </summary>
        public ForceUnit LceDataOutputUnit
        {
            get => Config.LceDataOutputUnit;
            set
            {
                Config.LceDataOutputUnit = value;
                NotifyOfPropertyChange(nameof(LceDataOutputUnit));
            }
        }

        public LengthUnit LceCountOutputUnit
        {
            get => Config.LceCountOutputUnit;
            set
            {
                Config.LceCountOutputUnit = value;
                NotifyOfPropertyChange(nameof(LceCountOutputUnit));
            }
        }

        // Data Sources

        public BindableCollection<DataSource<HeadingObservation>> HeadingDataSources { get; }
        public BindableCollection<DataSource<LinearVelocityObservation>> LinearVelocityDataSources { get; }
        public BindableCollection<DataSource<ForceObservation>> ForceDataSources { get; }
        public BindableCollection<DataSource<DistanceObservation>> DistanceDataSources { get; }

        /// <summary>
        /// Holds the selected source object; only its Id is written to
        /// Config.RovHeadingDataSourceId.
        /// </summary>
        private DataSource<HeadingObservation> rovHeadingDataSource;
        /// <summary>
        /// Exposed as the base DataSource type. The setter narrows the value back with 'as', so a
        /// source of another observation type becomes null.
        /// </summary>
        public DataSource RovHeadingDataSourceId
        {
            get => rovHeadingDataSource;
            set
            {
                // Reselecting the same instance returns early, so neither Config nor listeners see
                // a change.
                if (ReferenceEquals(rovHeadingDataSource, value))
                {
                    return;
                }

                rovHeadingDataSource = value as DataSource<HeadingObservation>;
                // A null or wrongly typed value stores Guid.Empty. The next dialog built from this
                // config then falls back to None unless a listed source has Guid.Empty as its Id.
                Config.RovHeadingDataSourceId = rovHeadingDataSource?.Id ?? System.Guid.Empty;
                // With no argument, Caliburn.Micro fills in the calling member's name, here
                // RovHeadingDataSourceId.
                NotifyOfPropertyChange();
            }
        }

        private DataSource<LinearVelocityObservation> rovLinearVelocityDataSource;
        public DataSource RovLinearVelocityDataSource
        {
            get => rovLinearVelocityDataSource;
            set
            {
                if (ReferenceEquals(rovLinearVelocityDataSource, value))
                {
                    return;
                }

                // Same narrowing as the heading selector: a source that is not for
                // LinearVelocityObservation is stored as null, and its Id as Guid.Empty.
                rovLinearVelocityDataSource = value as DataSource<LinearVelocityObservation>;
                Config.RovLinearVelocityDataSourceId = rovLinearVelocityDataSource?.Id ?? System.Guid.Empty;
                NotifyOfPropertyChange();
            }
        }

        private DataSource<ForceObservation> tensionDataSource;
        /// <summary>
        /// Writes Config.LceTensionDataSourceId, the same Guid the constructor reads to preselect
        /// this source.
        /// </summary>
        public DataSource TensionDataSource
        {
            get => tensionDataSource;
            set
            {
                if (ReferenceEquals(tensionDataSource, value))
                {
                    return;
                }

                tensionDataSource = value as DataSource<ForceObservation>;
                Config.LceTensionDataSourceId = tensionDataSource?.Id ?? System.Guid.Empty;
                NotifyOfPropertyChange();
            }
        }

        private DataSource<DistanceObservation> lceCountDataSource;
        /// <summary>
        /// Writes Config.LceCountDataSourceId, so it must stay paired with the lookup against
        /// DistanceDataSources in the constructor.
        /// </summary>
        public DataSource LceCountDataSource
        {
            get => lceCountDataSource;
            set
            {
                if (ReferenceEquals(lceCountDataSource, value))
                {
                    return;
                }

                lceCountDataSource = value as DataSource<DistanceObservation>;
                Config.LceCountDataSourceId = lceCountDataSource?.Id ?? System.Guid.Empty;
                NotifyOfPropertyChange();
            }
        }
    }
}
