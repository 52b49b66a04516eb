/*
 * Edits an AradoConfig through a settings view. It offers lists of force, speed and length units,
 * and of the real-time data sources for each observation type. Its properties read and write the
 * matching fields of Config. The constructor fills every option list from the unit tables and
 * RealTimeObservationService, then matches each stored source Id against those lists to pick the
 * first selection. After that, each data-source setter stores the chosen source, writes its Id
 * back to Config and raises a change notification, while Latency is parsed and clamped on the way
 * in. Every change lands in the Config object passed to the constructor.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.Rov.Arado.Models;
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Rov.Arado.ViewModels
{
    internal class AradoConfigViewModel : Screen
    {
        public AradoConfigViewModel(AradoConfig config)
        {
            // Config must be set first, because the Id lookups at the end of the constructor read
            // it.
            Config = config;
            // Each option is a tuple: Item1 is the unit enum value cast from the table entry's
            // Code, and it is the value the unit properties below get and set. Item2 and Item3
            // carry the entry's Name and Symbol.
            ForceUnitOptions = new BindableCollection<Tuple<ForceUnit, string, string>>(ForceUnits.Units.Select(i => 
                Tuple.Create((ForceUnit)i.Code, i.Name, i.Symbol)));
            SpeedUnitOptions = new BindableCollection<Tuple<SpeedUnit, string, string>>(SpeedUnits.Units.Select(i => 
                Tuple.Create((SpeedUnit)i.Code, i.Name, i.Symbol)));
            LengthUnitOptions = new BindableCollection<Tuple<LengthUnit, string, string>>(LengthUnits.Units.Select(i =>
                Tuple.Create((LengthUnit)i.Code, i.Name, i.Symbol)));

            // The source lists are filled once here from the sources the service returns at
            // construction time, and nothing in this class adds to them later.
            Geographic2DDataSources = new BindableCollection<DataSource<Geographic2DObservation>>(
                RealTimeObservationService.Instance.AllDataSourcesOfType<Geographic2DObservation>());
            ElevationDataSources = new BindableCollection<DataSource<ElevationObservation>>(
                RealTimeObservationService.Instance.AllDataSourcesOfType<ElevationObservation>());
            HeadingDataSources = new BindableCollection<DataSource<HeadingObservation>>(
                RealTimeObservationService.Instance.AllDataSourcesOfType<HeadingObservation>());
            LinearVelocityDataSources = new BindableCollection<DataSource<LinearVelocityObservation>>(
                RealTimeObservationService.Instance.AllDataSourcesOfType<LinearVelocityObservation>());
            // One distance list serves both WaterDepthDataSource and KpDataSource, and one 2D
            // position list above serves both the vessel and the plow position.
            DistanceDataSources = new BindableCollection<DataSource<DistanceObservation>>(
                RealTimeObservationService.Instance.AllDataSourcesOfType<DistanceObservation>());
            ForceDataSources = new BindableCollection<DataSource<ForceObservation>>(
                RealTimeObservationService.Instance.AllDataSourcesOfType<ForceObservation>());
            LeverArmDataSources = new BindableCollection<DataSource<LeverArmObservation>>(
                RealTimeObservationService.Instance.AllDataSourcesOfType<LeverArmObservation>());

            // The first selections are written to the backing fields rather than through the
            // setters, so no Config Id is rewritten and no notification fires. A stored Id with no
            // match in its list falls back to that type's None source rather than null.
            vesselGeographic2DDataSource = Geographic2DDataSources.FirstOrDefault(i => i.Id == Config.VesselGeographic2DDataSourceId) ?? DataSource<Geographic2DObservation>.None;
            vesselHeadingDataSource = HeadingDataSources.FirstOrDefault(i => i.Id == Config.VesselHeadingDataSourceId) ?? DataSource<HeadingObservation>.None;
            vesselLinearVelocityDataSource = LinearVelocityDataSources.FirstOrDefault(i => i.Id == Config.VesselLinearVelocityDataSourceId) ?? DataSource<LinearVelocityObservation>.None;
            plowGeographic2DDataSource = Geographic2DDataSources.FirstOrDefault(i => i.Id == Config.PlowGeographic2DDataSourceId) ?? DataSource<Geographic2DObservation>.None;
            plowElevationDataSource = ElevationDataSources.FirstOrDefault(i => i.Id == Config.PlowElevationDataSourceId) ?? DataSource<ElevationObservation>.None;
            waterDepthDataSource = DistanceDataSources.FirstOrDefault(i => i.Id == Config.WaterDepthDataSourceId) ?? DataSource<DistanceObservation>.None;
            kpDataSource = DistanceDataSources.FirstOrDefault(i => i.Id == Config.KpDataSourceId) ?? DataSource<DistanceObservation>.None;
            tensionDataSource = ForceDataSources.FirstOrDefault(i => i.Id == Config.TensionDataSourceId) ?? DataSource<ForceObservation>.None;
            leverArmDataSource = LeverArmDataSources.FirstOrDefault(i => i.Id == Config.LeverArmDataSourceId) ?? DataSource<LeverArmObservation>.None;
        }

        public AradoConfig Config { get; }

        
        public string Latency
        {
            get => Config.Latency.ToAgeSecondsString(3);
            set
            {
                // Text that ParseStringToTimeSpan cannot turn into a value gives null, and the
                // setter returns early, leaving Config.Latency unchanged and raising no
                // notification.
                var timeSpan = value.ParseStringToTimeSpan();
                if (timeSpan == null) return;
                
                // Values outside the MinimumLatency to MaximumLatency range are pinned to the
                // nearest bound rather than rejected, so every parsed value this setter stores is
                // in range.
                Config.Latency = MathHelpers.Clamp(timeSpan.Value, AradoConfig.MinimumLatency, AradoConfig.MaximumLatency);
                // Notifying after clamping makes a bound view read the getter again, so it shows
                // the clamped and reformatted value instead of the raw text that was typed.
                NotifyOfPropertyChange(nameof(Latency));
            }
        }
        
        
        public BindableCollection<Tuple<ForceUnit, string, string>> ForceUnitOptions { get; }
        
        /// <summary>
        /// The unit properties pass straight through to Config and raise no change notification of
        /// their own.
        /// </summary>
        public ForceUnit TowTensionUnit
        {
            get => Config.TowTensionUnit;
            set => Config.TowTensionUnit = value;
        }
        
        public ForceUnit UmbilicalTensionUnit
        {
            get => Config.UmbilicalTensionUnit;
            set => Config.UmbilicalTensionUnit = value;
        }
        
        public ForceUnit AsLaidTensionUnit
        {
            get => Config.AsLaidTensionUnit;
            set => Config.AsLaidTensionUnit = value;
        }
        
        public BindableCollection<Tuple<SpeedUnit, string, string>> SpeedUnitOptions { get; }

        public SpeedUnit PlowSpeedUnit
        {
            get => Config.PlowSpeedUnit;
            set => Config.PlowSpeedUnit = value;
        }
        
        public BindableCollection<Tuple<LengthUnit, string, string>> LengthUnitOptions { get; }
        
        public LengthUnit PlowDepthUnit
        {
            get => Config.PlowDepthUnit;
            set => Config.PlowDepthUnit = value;
        }
        
        /// <summary>
        /// These are the item lists for the data-source selections, one list per observation type.
        /// </summary>
        public BindableCollection<DataSource<Geographic2DObservation>> Geographic2DDataSources { get; }
        public BindableCollection<DataSource<HeadingObservation>> HeadingDataSources { get; }
        public BindableCollection<DataSource<LinearVelocityObservation>> LinearVelocityDataSources { get; }
        public BindableCollection<DataSource<ElevationObservation>> ElevationDataSources { get; }
        public BindableCollection<DataSource<DistanceObservation>> DistanceDataSources { get; }
        public BindableCollection<DataSource<ForceObservation>> ForceDataSources { get; }
        public BindableCollection<DataSource<LeverArmObservation>> LeverArmDataSources { get; }

        /// <summary>
        /// The backing fields keep the typed DataSource&lt;T&gt;, while each public property is
        /// declared with the non-generic DataSource type, which is why every setter casts.
        /// </summary>
        private DataSource<Geographic2DObservation> vesselGeographic2DDataSource;
        public DataSource VesselGeographic2DDataSource
        {
            get => vesselGeographic2DDataSource;
            set
            {
                // A value equal to the current selection under == returns without touching Config
                // or raising a notification.
                if (vesselGeographic2DDataSource == value) return;
                // The as cast gives null for a source of another observation type. The field then
                // holds null, and the Id written below is Guid.Empty.
                vesselGeographic2DDataSource = value as DataSource<Geographic2DObservation>;
                // Config keeps only the Id. Choosing None writes whatever Id None carries, and a
                // null selection writes Guid.Empty.
                Config.VesselGeographic2DDataSourceId = vesselGeographic2DDataSource?.Id ?? Guid.Empty;
                // The notification names this property, so a bound view reads the new selection
                // back through the getter.
                NotifyOfPropertyChange(nameof(VesselGeographic2DDataSource));
            }
        }

        private DataSource<HeadingObservation> vesselHeadingDataSource;
        public DataSource VesselHeadingDataSource
        {
            get => vesselHeadingDataSource;
            set
            {
                if (vesselHeadingDataSource == value) return;
                vesselHeadingDataSource = value as DataSource<HeadingObservation>;
                Config.VesselHeadingDataSourceId = vesselHeadingDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(VesselHeadingDataSource));
            }
        }

        private DataSource<LinearVelocityObservation> vesselLinearVelocityDataSource;
        public DataSource VesselLinearVelocityDataSource
        {
            get => vesselLinearVelocityDataSource;
            set
            {
                if (vesselLinearVelocityDataSource == value) return;
                vesselLinearVelocityDataSource = value as DataSource<LinearVelocityObservation>;
                Config.VesselLinearVelocityDataSourceId = vesselLinearVelocityDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(VesselLinearVelocityDataSource));
            }
        }

        /// <summary>
        /// The plow position draws from the same Geographic2DDataSources list as the vessel
        /// position, but its Id goes to a separate Config field.
        /// </summary>
        private DataSource<Geographic2DObservation> plowGeographic2DDataSource;
        public DataSource PlowGeographic2DDataSource
        {
            get => plowGeographic2DDataSource;
            set
            {
                if (plowGeographic2DDataSource == value) return;
                plowGeographic2DDataSource = value as DataSource<Geographic2DObservation>;
                Config.PlowGeographic2DDataSourceId = plowGeographic2DDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(PlowGeographic2DDataSource));
            }
        }

        private DataSource<ElevationObservation> plowElevationDataSource;
        public DataSource PlowElevationDataSource
        {
            get => plowElevationDataSource;
            set
            {
                if (plowElevationDataSource == value) return;
                plowElevationDataSource = value as DataSource<ElevationObservation>;
                Config.PlowElevationDataSourceId = plowElevationDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(PlowElevationDataSource));
            }
        }

        /// <summary>
        /// This follows the same steps as the other selections: compare, cast to the typed source,
        /// write the Id, notify.
        /// </summary>
        private DataSource<DistanceObservation> waterDepthDataSource;
        public DataSource WaterDepthDataSource
        {
            get => waterDepthDataSource;
            set
            {
                if (waterDepthDataSource == value) return;
                waterDepthDataSource = value as DataSource<DistanceObservation>;
                Config.WaterDepthDataSourceId = waterDepthDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(WaterDepthDataSource));
            }
        }

        private DataSource<ForceObservation> tensionDataSource;
        public DataSource TensionDataSource
        {
            get => tensionDataSource;
            set
            {
                if (tensionDataSource == value) return;
                tensionDataSource = value as DataSource<ForceObservation>;
                Config.TensionDataSourceId = tensionDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(TensionDataSource));
            }
        }

        /// <summary>
        /// This draws from the same DistanceDataSources list as WaterDepthDataSource, but its Id is
        /// kept in the separate Config.KpDataSourceId.
        /// </summary>
        private DataSource<DistanceObservation> kpDataSource;
        public DataSource KpDataSource
        {
            get => kpDataSource;
            set
            {
                if (kpDataSource == value) return;
                kpDataSource = value as DataSource<DistanceObservation>;
                Config.KpDataSourceId = kpDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(KpDataSource));
            }
        }

        /// <summary>
        /// As with the other selections, picking a source here changes nothing in Config except
        /// this one Id field.
        /// </summary>
        private DataSource<LeverArmObservation> leverArmDataSource;
        public DataSource LeverArmDataSource
        {
            get => leverArmDataSource;
            set
            {
                if (leverArmDataSource == value) return;
                leverArmDataSource = value as DataSource<LeverArmObservation>;
                Config.LeverArmDataSourceId = leverArmDataSource?.Id ?? Guid.Empty;
                NotifyOfPropertyChange(nameof(LeverArmDataSource));
            }
        }
    }
}
