/*
 * A Caliburn.Micro screen that edits the CMR2Config handed to it in place, so every edit lands
 * directly on the caller's object. The constructor fills one list per observation type from the
 * real-time observation service. It then resolves each data source id stored in the config to a
 * matching entry, falling back to the type's None source. Source setters write the selected
 * source's id, or Guid.Empty, back into the config. Latency text is parsed and clamped, and unit
 * properties pass straight through to the config.
 */
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.Rov.CMR2.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Linq;

namespace ElleVo.IO.Rov.CMR2.ViewModels
{
    class CMR2ConfigViewModel : Screen
    {
        /// <summary>
        /// The backing fields hold the typed source currently selected for each config id.
        /// </summary>
        public DataSource<UsblObservation> _usblDataSource;
        DataSource<DistanceObservation> _rovDccDataSource;

        DataSource<Geographic2DObservation> _shipPositionDataSource;
        DataSource<HeadingObservation> _shipHeadingDataSource;
        DataSource<PitchRollObservation> _shipPitchRollDataSource;
        DataSource<Geographic2DObservation> _rovPositionDataSource;
        DataSource<DistanceObservation> _rovKpDataSource;
        public CMR2ConfigViewModel(CMR2Config config)
        {
            Config = config;

            // Each option is a (unit, name, symbol) tuple built from the LengthUnits table, with
            // the numeric code cast to LengthUnit.
            LengthUnitOptions = new BindableCollection<Tuple<LengthUnit, string, string>>(
                LengthUnits.Units.Select(i => Tuple.Create(
                            (LengthUnit)i.Code, i.Name, i.Symbol
                        )));

            // These lists are filled once at construction, so sources registered later do not
            // appear until a new view model is made.
            UsblDataSources = new BindableCollection<DataSource<UsblObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<UsblObservation>());
            Geographic2DDataSources = new BindableCollection<DataSource<Geographic2DObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<Geographic2DObservation>());
            DistanceDataSources = new BindableCollection<DataSource<DistanceObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<DistanceObservation>());
            HeadingDataSources = new BindableCollection<DataSource<HeadingObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<HeadingObservation>());
            PitchRollDataSources = new BindableCollection<DataSource<PitchRollObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<PitchRollObservation>());

            // If a saved id matches no listed source, for example one that is no longer
            // registered, FirstOrDefault gives null and None is used instead, so the selection is
            // never null at start.
            _usblDataSource = UsblDataSources.FirstOrDefault((i) => i.Id == Config.UsblDataSourceId) ?? DataSource<UsblObservation>.None;
            _rovDccDataSource = DistanceDataSources.FirstOrDefault((i) => i.Id == Config.RovDccDataSourceId) ?? DataSource<DistanceObservation>.None;

            // Ship and ROV positions both pick from Geographic2DDataSources, and DCC and KP both
            // pick from DistanceDataSources, but each writes its own config id.
            _shipPositionDataSource = Geographic2DDataSources.FirstOrDefault((i) => i.Id == Config.ShipPositionDataSourceId) ?? DataSource<Geographic2DObservation>.None;
            _shipHeadingDataSource = HeadingDataSources.FirstOrDefault((i) => i.Id == Config.ShipHeadingDataSourceId) ?? DataSource<HeadingObservation>.None;
            _shipPitchRollDataSource = PitchRollDataSources.FirstOrDefault((i) => i.Id == Config.ShipPitchRollDataSourceId) ?? DataSource<PitchRollObservation>.None;

            _rovPositionDataSource = Geographic2DDataSources.FirstOrDefault((i) => i.Id == Config.RovPositionDataSourceId) ?? DataSource<Geographic2DObservation>.None;
            _rovKpDataSource = DistanceDataSources.FirstOrDefault((i) => i.Id == Config.RovKpDataSourceId) ?? DataSource<DistanceObservation>.None;
        }

        public CMR2Config Config { get; }
    
        public string Latency 
        { 
            get => Config.Latency.ToAgeSecondsString(3); 
            set
            {
                // Text that does not parse returns early, leaving Config.Latency unchanged and
                // raising no notification.
                var newTime = value.ParseStringToTimeSpan();
                if (newTime == null) return;

                // The clamp keeps latency between MinimumLatency and MaximumLatency. Text above
                // the maximum is stored as MaximumLatency, and the notification makes the view
                // reread the clamped value through the getter.
                Config.Latency = MathHelpers.Clamp((TimeSpan)newTime, Models.CMR2Config.MinimumLatency, Models.CMR2Config.MaximumLatency);
                NotifyOfPropertyChange();
            }
        }
        public BindableCollection<DataSource<Geographic2DObservation>> Geographic2DDataSources { get; }
        public BindableCollection<DataSource<HeadingObservation>> HeadingDataSources { get; }
        public BindableCollection<DataSource<PitchRollObservation>> PitchRollDataSources { get; }
        public BindableCollection<DataSource<UsblObservation>> UsblDataSources { get; }
        public BindableCollection<DataSource<DistanceObservation>> DistanceDataSources { get; }

        /// <summary>
        /// The property is typed as the non-generic DataSource so one binding shape serves every
        /// list. The setter casts with as, so a source of another observation type becomes null. In
        /// that case the config id is set to Guid.Empty, and the null is stored as is rather than
        /// replaced with None.
        /// </summary>
        public DataSource UsblDataSource
        {
            get => _usblDataSource;
            set
            {
                // Setting the current value again returns early, so it raises no notification and
                // does not rewrite the config id.
                if (_usblDataSource == value) return;
                _usblDataSource = value as DataSource<UsblObservation>;
                Config.UsblDataSourceId = _usblDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
            }
        }
        public DataSource RovDccDataSource
        {
            get => _rovDccDataSource;
            set
            {
                if (_rovDccDataSource == value) return;
                // A source that is not a DistanceObservation source ends up as null here, and
                // RovDccDataSourceId is set to Guid.Empty.
                _rovDccDataSource = value as DataSource<DistanceObservation>;
                Config.RovDccDataSourceId = _rovDccDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
            }
        }

        public DataSource ShipPositionDataSource
        {
            get => _shipPositionDataSource;
            set
            {
                if (_shipPositionDataSource == value) return;
                _shipPositionDataSource = value as DataSource<Geographic2DObservation>;
                Config.ShipPositionDataSourceId = _shipPositionDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
            }
        }
        public DataSource ShipHeadingDataSource
        {
            get => _shipHeadingDataSource;
            set
            {
                if (_shipHeadingDataSource == value) return;
                _shipHeadingDataSource = value as DataSource<HeadingObservation>;
                Config.ShipHeadingDataSourceId = _shipHeadingDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
            }
        }
        public DataSource ShipPitchRollDataSource
        {
            get => _shipPitchRollDataSource;
            set
            {
                if (_shipPitchRollDataSource == value) return;
                _shipPitchRollDataSource = value as DataSource<PitchRollObservation>;
                Config.ShipPitchRollDataSourceId = _shipPitchRollDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
            }
        }
        public DataSource RovPositionDataSource
        {
            get => _rovPositionDataSource;
            set
            {
                if (_rovPositionDataSource == value) return;
                // This shares its list with ShipPositionDataSource, so the same source can be
                // chosen for both without any check.
                _rovPositionDataSource = value as DataSource<Geographic2DObservation>;
                Config.RovPositionDataSourceId = _rovPositionDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
            }
        }
        public DataSource RovKpDataSource
        {
            get => _rovKpDataSource;
            set
            {
                if (_rovKpDataSource == value) return;
                // The KP selection writes only RovKpDataSourceId. The DCC id set above is
                // untouched even when both use the same list.
                _rovKpDataSource = value as DataSource<DistanceObservation>;
                Config.RovKpDataSourceId = _rovKpDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange();
            }
        }

        public BindableCollection<Tuple<LengthUnit, string, string>> LengthUnitOptions { get; }
        /// <summary>
        /// Unit properties write straight to the config with no equality check, so every set raises
        /// a notification, even when the unit is unchanged.
        /// </summary>
        public LengthUnit JetPortBurialDepthUnit
        {
            get => Config.JetPortBurialDepthUnit; 
            set
            {
                Config.JetPortBurialDepthUnit = value;
                NotifyOfPropertyChange();
            }
        }
        public LengthUnit CableTrackerDoBUnit 
        {
            get => Config.CableTrackerDoBUnit; 
            set
            {
                Config.CableTrackerDoBUnit = value;
                NotifyOfPropertyChange();
            }
        }
        public LengthUnit CableTrackerHorizOffsetUnit 
        {
            get => Config.CableTrackerHorizOffsetUnit;
            set
            {
                Config.CableTrackerHorizOffsetUnit = value;
                NotifyOfPropertyChange();
            }
        }
        public LengthUnit CableTrackerVertOffsetUnit 
        {
            get => Config.CableTrackerVertOffsetUnit;
            set 
            {
                Config.CableTrackerVertOffsetUnit = value;
                NotifyOfPropertyChange();
            }
        }
        public LengthUnit CableTrackerAltitudeUnit 
        {
            get => Config.CableTrackerAltitudeUnit;
            set
            {
                Config.CableTrackerAltitudeUnit = value;
                NotifyOfPropertyChange();
            }
        }
        public LengthUnit VehicleBurialDepthUnit 
        {
            get => Config.VehicleBurialDepthUnit; 
            set
            {
                Config.VehicleBurialDepthUnit = value;
                NotifyOfPropertyChange();
            }
        }
        public LengthUnit VehicleDepthUnit 
        {
            get => Config.VehicleDepthUnit; 
            set
            {
                Config.VehicleDepthUnit = value;
                NotifyOfPropertyChange();
            }
        }
    }
}
