/*
 * A Caliburn.Micro screen that edits a NereusConfig through data binding. The constructor builds
 * the pick lists: line-ending options, force, speed and length units, and the real-time data
 * sources of each observation kind. It then resolves each data source id stored in the config to a
 * source object from those lists. Unit and line-ending properties read and write the config
 * directly. Latency is edited as text and parsed back into a TimeSpan. Each data source property
 * keeps a typed backing field and copies the chosen source's id into the config.
 */
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.Rov.Nereus.Models;
using ElleVo.NavViewCore.Observations;
using System.Linq;

namespace ElleVo.IO.Rov.Nereus.ViewModels
{
    internal class NereusConfigViewModel : Screen
    {
        public NereusConfigViewModel(NereusConfig config)
        {
            Config = config;

            // Copies the config's static line-ending table, so the view gets a bindable list of
            // value and display-text pairs.
            LineEndingOptions = new BindableCollection<System.Tuple<LineEndingOption, string>>(NereusConfig.LineEndingOptions);
            // Each unit descriptor becomes a tuple of (enum value, name, symbol). The cast turns
            // the descriptor's numeric Code into the enum, so Code has to line up with the
            // ForceUnit values. The speed and length lists below use the same pattern.
            ForceUnitOptions = new BindableCollection<System.Tuple<ForceUnit, string, string>>(ForceUnits.Units.Select(i => System.Tuple.Create((ForceUnit)i.Code, i.Name, i.Symbol)));
            SpeedUnitOptions = new BindableCollection<System.Tuple<SpeedUnit, string, string>>(SpeedUnits.Units.Select(i => System.Tuple.Create((SpeedUnit)i.Code, i.Name, i.Symbol)));
            LengthUnitOptions = new BindableCollection<System.Tuple<LengthUnit, string, string>>(LengthUnits.Units.Select(i => System.Tuple.Create((LengthUnit)i.Code, i.Name, i.Symbol)));

            // Every data source list is filled once, when the screen is built, from the
            // observation service singleton. A source registered after construction does not
            // appear in these lists.
            HeadingDataSources = new BindableCollection<DataSource<HeadingObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<HeadingObservation>());
            LinearVelocityDataSources = new BindableCollection<DataSource<LinearVelocityObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<LinearVelocityObservation>());
            ForceDataSources = new BindableCollection<DataSource<ForceObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<ForceObservation>());
            Geographic2DDataSources = new BindableCollection<DataSource<Geographic2DObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<Geographic2DObservation>());
            ElevationDataSources = new BindableCollection<DataSource<ElevationObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<ElevationObservation>());
            UsblDataSources = new BindableCollection<DataSource<UsblObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<UsblObservation>());
            DistanceDataSources = new BindableCollection<DataSource<DistanceObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<DistanceObservation>());

            // Matches the stored id against the list of the right observation type. If no source
            // has that id, the field falls back to that type's None. For example, an id whose
            // source is no longer registered shows up as None. The fields are assigned directly,
            // not through the property setters, so the config ids are not rewritten and no change
            // notifications are raised during construction.
            _shipPositionDataSource = Geographic2DDataSources.FirstOrDefault(i => i.Id == Config.ShipPositionDataSourceId) ?? DataSource<Geographic2DObservation>.None;
            _shipSpeedDataSource = LinearVelocityDataSources.FirstOrDefault(i => i.Id == Config.ShipSpeedDataSourceId) ?? DataSource<LinearVelocityObservation>.None;
            _rovReferenceVehicleHeadingDataSource = HeadingDataSources.FirstOrDefault(i => i.Id == Config.RovReferenceVehicleHeadingDataSourceId) ?? DataSource<HeadingObservation>.None;
            _depthDataSource = DistanceDataSources.FirstOrDefault(i => i.Id == Config.DepthDataSourceId) ?? DataSource<DistanceObservation>.None;
            // The tool position resolves against the same Geographic2D list as the ship position,
            // so both selectors offer the same sources.
            _toolPositionDataSource = Geographic2DDataSources.FirstOrDefault(i => i.Id == Config.ToolPositionDataSourceId) ?? DataSource<Geographic2DObservation>.None;
            _toolDepthDataSource = ElevationDataSources.FirstOrDefault(i => i.Id == Config.ToolDepthDataSourceId) ?? DataSource<ElevationObservation>.None;
            _vehicleReferenceHeadingDataSource = HeadingDataSources.FirstOrDefault(i => i.Id == Config.VehicleReferenceHeadingDataSourceId) ?? DataSource<HeadingObservation>.None;
            _usblDataSource = UsblDataSources.FirstOrDefault(i => i.Id == Config.UsblDataSourceId) ?? DataSource<UsblObservation>.None;
            _lceTensionDataSource = ForceDataSources.FirstOrDefault(i => i.Id == Config.LceTensionDataSourceId) ?? DataSource<ForceObservation>.None;
            // The KP source is resolved against the distance list, the same list the depth source
            // uses.
            _kpDataSourceId = DistanceDataSources.FirstOrDefault(i => i.Id == Config.KpDataSourceId) ?? DataSource<DistanceObservation>.None;
        }

        /// <summary>
        /// The setters below write straight into this instance rather than into a copy made by the
        /// screen.
        /// </summary>
        public NereusConfig Config { get; }

        /// <summary>
        /// Latency is exposed as a string so a text box can edit it; the getter formats the
        /// config's TimeSpan with the age-seconds helper.
        /// </summary>
        public string Latency
        {
            get => Config.Latency.ToAgeSecondsString(3);
            set
            {
                // If the text cannot be parsed, the setter returns early. The config keeps its
                // previous latency and no change notification is raised.
                var timeSpan = value.ParseStringToTimeSpan();
                if (timeSpan == null) return;

                // A parsed value is clamped to the config's minimum and maximum before it is
                // stored. For example, input above MaximumLatency is stored as MaximumLatency. The
                // notification that follows makes the view re-read the getter and show the clamped
                // value instead of the typed text.
                Config.Latency = timeSpan.Value.Clamp(NereusConfig.MinimumLatency, NereusConfig.MaximumLatency);
                NotifyOfPropertyChange(nameof(Latency));
            }
        }

        /// <summary>
        /// Supplies the choices for LineEndingOption; the first tuple item is the value that gets
        /// stored in the config.
        /// </summary>
        public BindableCollection<System.Tuple<LineEndingOption, string>> LineEndingOptions { get; }

        /// <summary>
        /// A pass-through to the config. The setter has no equality check, so every assignment
        /// raises a change notification, even one that repeats the current value.
        /// </summary>
        public LineEndingOption LineEndingOption
        {
            get => Config.LineEndingOption;
            set
            {
                Config.LineEndingOption = value;
                NotifyOfPropertyChange(nameof(LineEndingOption));
            }
        }

        /// <summary>
        /// These lists are typed by unit enum: ForceUnitOptions matches the ForceUnit properties,
        /// SpeedUnitOptions the SpeedUnit ones, and LengthUnitOptions the LengthUnit ones.
        /// </summary>
        public BindableCollection<System.Tuple<ForceUnit, string, string>> ForceUnitOptions { get; }
        public BindableCollection<System.Tuple<SpeedUnit, string, string>> SpeedUnitOptions { get; }
        public BindableCollection<System.Tuple<LengthUnit, string, string>> LengthUnitOptions { get; }
        
        /// <summary>
        /// All the unit properties from here on follow the same pattern: read from the config,
        /// write to the config, then notify under the property's own name.
        /// </summary>
        public LengthUnit UmbilicalPayoutUnit
        {
            get => Config.UmbilicalPayoutUnit;
            set
            {
                Config.UmbilicalPayoutUnit = value;
                NotifyOfPropertyChange(nameof(UmbilicalPayoutUnit));
            }
        }

        public ForceUnit UmbilicalTensionUnit
        {
            get => Config.UmbilicalTensionUnit;
            set
            {
                Config.UmbilicalTensionUnit = value;
                NotifyOfPropertyChange(nameof(UmbilicalTensionUnit));
            }
        }

        public SpeedUnit SpeedUnit
        {
            get => Config.SpeedUnit;
            set
            {
                Config.SpeedUnit = value;
                NotifyOfPropertyChange(nameof(SpeedUnit));
            }
        }

        public LengthUnit NewTravelUnit
        {
            get => Config.NewTravelUnit;
            set
            {
                Config.NewTravelUnit = value;
                NotifyOfPropertyChange(nameof(NewTravelUnit));
            }
        }

        public LengthUnit TotalTravelUnit
        {
            get => Config.TotalTravelUnit;
            set
            {
                Config.TotalTravelUnit = value;
                NotifyOfPropertyChange(nameof(TotalTravelUnit));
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

        public LengthUnit SubDepthUnit
        {
            get => Config.SubDepthUnit;
            set
            {
                Config.SubDepthUnit = value;
                NotifyOfPropertyChange(nameof(SubDepthUnit));
            }
        }

        /// <summary>
        /// Each list feeds the selectors whose backing field holds the same observation type. The
        /// heading list serves both heading selectors, and the distance list serves both the depth
        /// and KP selectors.
        /// </summary>
        public BindableCollection<DataSource<Geographic2DObservation>> Geographic2DDataSources { get; }
        public BindableCollection<DataSource<HeadingObservation>> HeadingDataSources { get; }
        public BindableCollection<DataSource<LinearVelocityObservation>> LinearVelocityDataSources { get; }
        public BindableCollection<DataSource<ForceObservation>> ForceDataSources { get; }
        public BindableCollection<DataSource<ElevationObservation>> ElevationDataSources { get; }
        public BindableCollection<DataSource<UsblObservation>> UsblDataSources { get; }
        public BindableCollection<DataSource<DistanceObservation>> DistanceDataSources { get; }
        
        /// <summary>
        /// The output unit properties use the same unconditional write-and-notify pattern as the
        /// unit properties above.
        /// </summary>
        public SpeedUnit SpeedOutUnit
        {
            get => Config.SpeedOutUnit;
            set
            {
                Config.SpeedOutUnit = value;
                NotifyOfPropertyChange(nameof(SpeedOutUnit));
            }
        }

        public LengthUnit DepthOutUnit
        {
            get => Config.DepthOutUnit;
            set
            {
                Config.DepthOutUnit = value;
                NotifyOfPropertyChange(nameof(DepthOutUnit));
            }
        }

        public LengthUnit UsblOutUnit
        {
            get => Config.UsblOutUnit;
            set
            {
                Config.UsblOutUnit = value;
                NotifyOfPropertyChange(nameof(UsblOutUnit));
            }
        }

        public ForceUnit TensionOutUnit
        {
            get => Config.TensionOutUnit;
            set
            {
                Config.TensionOutUnit = value;
                NotifyOfPropertyChange(nameof(TensionOutUnit));
            }
        }

        public LengthUnit KpOutUnit
        {
            get => Config.KpOutUnit;
            set
            {
                Config.KpOutUnit = value;
                NotifyOfPropertyChange(nameof(KpOutUnit));
            }
        }

        private DataSource<Geographic2DObservation> _shipPositionDataSource;
        /// <summary>
        /// The property is typed as the non-generic DataSource so the view can bind it, while the
        /// backing field keeps the specific observation type.
        /// </summary>
        public DataSource ShipPositionDataSource
        {
            get => _shipPositionDataSource;

            set
            {
                // A reference comparison with the current source. Re-selecting the same source
                // leaves the config untouched and raises no notification.
                if (_shipPositionDataSource == value) return;
                // The `as` cast yields null if the value is null or a DataSource of another
                // observation type. In that case the field becomes null and the next line stores
                // Guid.Empty.
                _shipPositionDataSource = value as DataSource<Geographic2DObservation>;

                // Only the id is persisted into the config. A null field maps to Guid.Empty; the
                // constructor then fails to match Guid.Empty unless some listed source has that
                // id, and falls back to None.
                Config.ShipPositionDataSourceId = _shipPositionDataSource?.Id ?? System.Guid.Empty;
                NotifyOfPropertyChange(nameof(ShipPositionDataSource));
            }
        }

        private DataSource<LinearVelocityObservation> _shipSpeedDataSource;
        public DataSource ShipSpeedDataSource
        {
            get => _shipSpeedDataSource;

            set
            {
                if (_shipSpeedDataSource == value) return;
                // The same cast rule applies here: only LinearVelocityObservation sources are
                // kept, and anything else is stored as null with a Guid.Empty id.
                _shipSpeedDataSource = value as DataSource<LinearVelocityObservation>;

                Config.ShipSpeedDataSourceId = _shipSpeedDataSource?.Id ?? System.Guid.Empty;
                NotifyOfPropertyChange(nameof(ShipSpeedDataSource));
            }
        }

        private DataSource<HeadingObservation> _rovReferenceVehicleHeadingDataSource;
        public DataSource RovReferenceVehicleHeadingDataSource
        {
            get => _rovReferenceVehicleHeadingDataSource;

            set
            {
                if (_rovReferenceVehicleHeadingDataSource == value) return;
                // Only HeadingObservation sources survive the cast. The vehicle reference heading
                // selector further down applies the same rule to the same list.
                _rovReferenceVehicleHeadingDataSource = value as DataSource<HeadingObservation>;

                Config.RovReferenceVehicleHeadingDataSourceId = _rovReferenceVehicleHeadingDataSource?.Id ?? System.Guid.Empty;
                NotifyOfPropertyChange(nameof(RovReferenceVehicleHeadingDataSource));
            }
        }

        /// <summary>
        /// This backing field, and the ones after it, are public. Writing one of them directly
        /// bypasses the setter, so the config id is not updated and no notification is raised.
        /// </summary>
        public DataSource<DistanceObservation> _depthDataSource;
        public DataSource DepthDataSource
        {
            get => _depthDataSource;

            set
            {
                if (_depthDataSource == value) return;
                // Only DistanceObservation sources survive the cast; anything else becomes null
                // and then Guid.Empty in the config.
                _depthDataSource = value as DataSource<DistanceObservation>;

                Config.DepthDataSourceId = _depthDataSource?.Id ?? System.Guid.Empty;
                NotifyOfPropertyChange(nameof(DepthDataSource));
            }
        }

        public DataSource<Geographic2DObservation> _toolPositionDataSource;
        public DataSource ToolPositionDataSource
        {
            get => _toolPositionDataSource;

            set
            {
                if (_toolPositionDataSource == value) return;
                // Only Geographic2DObservation sources survive the cast, the same rule as the ship
                // position setter.
                _toolPositionDataSource = value as DataSource<Geographic2DObservation>;

                Config.ToolPositionDataSourceId = _toolPositionDataSource?.Id ?? System.Guid.Empty;
                NotifyOfPropertyChange(nameof(ToolPositionDataSource));
            }
        }

        public DataSource<ElevationObservation> _toolDepthDataSource;
        public DataSource ToolDepthDataSource
        {
            get => _toolDepthDataSource;

            set
            {
                if (_toolDepthDataSource == value) return;
                // The tool depth uses ElevationObservation sources, unlike the depth source above,
                // which uses DistanceObservation sources.
                _toolDepthDataSource = value as DataSource<ElevationObservation>;

                Config.ToolDepthDataSourceId = _toolDepthDataSource?.Id ?? System.Guid.Empty;
                NotifyOfPropertyChange(nameof(ToolDepthDataSource));
            }
        }

        public DataSource<HeadingObservation> _vehicleReferenceHeadingDataSource;
        public DataSource VehicleReferenceHeadingDataSource
        {
            get => _vehicleReferenceHeadingDataSource;

            set
            {
                if (_vehicleReferenceHeadingDataSource == value) return;
                // The cast keeps only HeadingObservation sources; the id written below goes into
                // the config's vehicle reference heading slot.
                _vehicleReferenceHeadingDataSource = value as DataSource<HeadingObservation>;

                Config.VehicleReferenceHeadingDataSourceId = _vehicleReferenceHeadingDataSource?.Id ?? System.Guid.Empty;
                NotifyOfPropertyChange(nameof(VehicleReferenceHeadingDataSource));
            }
        }

        public DataSource<UsblObservation> _usblDataSource;
        public DataSource UsblDataSource
        {
            get => _usblDataSource;

            set
            {
                if (_usblDataSource == value) return;
                // Only UsblObservation sources survive the cast.
                _usblDataSource = value as DataSource<UsblObservation>;

                Config.UsblDataSourceId = _usblDataSource?.Id ?? System.Guid.Empty;
                NotifyOfPropertyChange(nameof(UsblDataSource));
            }
        }

        public DataSource<ForceObservation> _lceTensionDataSource;
        public DataSource LceTensionDataSource
        {
            get => _lceTensionDataSource;

            set
            {
                if (_lceTensionDataSource == value) return;
                // Only ForceObservation sources survive the cast; the chosen source's id is stored
                // as the config's LceTensionDataSourceId.
                _lceTensionDataSource = value as DataSource<ForceObservation>;

                Config.LceTensionDataSourceId = _lceTensionDataSource?.Id ?? System.Guid.Empty;
                NotifyOfPropertyChange(nameof(LceTensionDataSource));
            }
        }

        public DataSource<DistanceObservation> _kpDataSourceId;
        public DataSource KpDataSource
        {
            get => _kpDataSourceId;

            set
            {
                if (_kpDataSourceId == value) return;
                // This field holds a source object, not an id. The cast keeps only
                // DistanceObservation sources, and the id is taken from the object on the next
                // line.
                _kpDataSourceId = value as DataSource<DistanceObservation>;

                Config.KpDataSourceId = _kpDataSourceId?.Id ?? System.Guid.Empty;
                NotifyOfPropertyChange(nameof(KpDataSource));
            }
        }
    }
}
