/*
 * Contracts linking the parts of the USBL calibration. A receiver takes USBL epochs and exposes
 * the calibration geometry, angles, scale and data source ids. Station data providers are created
 * against that receiver, and data observers are built from data-source settings. Persistence
 * handlers save configs, epochs and new child records, and a calibration service manages the set
 * of calibrations and raises added and removed events. The enums here define load phases, station
 * step positions and collection patterns.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Units;
using ElleVo.DataArchive.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.PositionAverage.Models;
using System.Xml.Linq;

namespace ElleVo.UsblCal.Models
{
    /// <summary>
    /// IStationDataProviderFactory.Create takes an instance of this interface. Station data
    /// providers push epochs in through AddObservations and can read the lever arms, C-O angles and
    /// source ids it exposes.
    /// </summary>
    public interface ICalDataReceiver
    {
        int DatabaseId { get; }

        List<BeaconReference> BeaconReferences { get; }

        BeaconReference SelectedBeacon { get; }

        void AddObservations(IEnumerable<UsblEpoch> epochs);

        Angle HeadingCMinusO { get; }

        Angle PitchCMinusO { get; }

        Angle RollCMinusO { get; }

        Engineering3D ElevationSourceLeverArm { get; }

        Engineering3D UsblLeverArm { get; }

        Engineering3D UsblSystemOffsets { get; }

        Geographic3D SelectedBeaconComputedGeo3D { get;  }

        bool ApplyPitchRoll { get; }

        Angle DeltaH { get; }

        Angle DeltaR { get; }

        Angle DeltaP { get; }

        double Scale { get; }
        
        ReferenceSystemConfig FirstReference { get; }

        Guid UsblSystemDataSourceId { get; }

        Guid ElevationSystemDataSourceId { get; }

        Guid HeadingSystemDataSourceId { get; }

        Guid PitchRollSystemDataSourceId { get; }

        Guid ReferenceSystemDataSourceId { get; }
    }

    /// <summary>
    /// Each async start or stop action has a matching synchronous Can check. LoggingState,
    /// CurrentLoggingStation and LoggingMessage describe the current state of logging. The
    /// interface is disposable, so its owner must dispose it.
    /// </summary>
    public interface ICalibrationControlDataProvider : IDisposable
    {
        Task StartLoggingSession(StationData station);

        bool CanStartLogging(StationData station);

        Task StopLoggingSession(StopLoggingMethod reason);

        bool CanStopLogging();

        LoggingStates LoggingState { get; }

        StationData CurrentLoggingStation { get; }

        string LoggingMessage { get; }
    }


    /// <summary>
    /// Builds one observer per calibration, identified by the calibration's database id and using
    /// the vessel and USBL data-source references from the settings.
    /// </summary>
    public interface IDataObserverFactory
    {
        IUsblCalDataObserver Create(int databaseId, IHaveDataObserverSettings settings);
    }

    /// <summary>
    /// Collection settings use unit types, Angle for PrimaryHeading and Length for Radius.
    /// AutoStopCount sits beside the AutoStop flag.
    /// </summary>
    public interface IHaveCollectionSettings
    {
        bool CollectOverTop { get; }

        bool CollectAtCardinals { get; }

        UsblCalDataCollectionOption OverTopOption { get; }

        UsblCalDataCollectionOption CardinalOption { get; }

        bool AutoStop { get; }

        int AutoStopCount { get; }

        Angle PrimaryHeading { get; }

        Length Radius { get; }
    }

    public interface IHaveDatabaseId
    {
        int DatabaseId { get; set; }
    }

    /// <summary>
    /// This interface has no access modifier, so it is internal to the assembly. When called
    /// without the optional arguments, LoadData loads no specific station and uses RealtimeLoading.
    /// </summary>
    interface ILoadData
    {
        Task LoadData(IProgress<string> progress, CancellationToken cancellation, StationData stationToLoad = null, LoadDataOptions option = LoadDataOptions.RealtimeLoading); 
    }

    /// <summary>
    /// FirstLoad has the same underlying value as InitialLoading. Comparisons treat the two as
    /// equal, and a switch cannot list both as separate case labels, since C# rejects duplicate
    /// case values.
    /// </summary>
    public enum LoadDataOptions
    {
        InitialLoading,
        RealtimeLoading,
        ClosingLoading,

        /// <summary>
        /// The name that UsblCalCalculation uses for InitialLoading.
        /// </summary>
        FirstLoad = InitialLoading
    }

    /// <summary>
    /// These ints are stored in CalStation rows through casts in the conversion extensions.
    /// Renumbering the members would make existing rows load as different locations.
    /// </summary>
    public enum StepLocation
    {
        Top = 0,
        Right = 1,
        Bottom = 2,
        Left = 3,
        Center = 4
    }

    /// <summary>
    /// Supplies the vessel calculation id and the per-type data-source references that
    /// IDataObserverFactory.Create uses.
    /// </summary>
    public interface IHaveDataObserverSettings
    {
        Guid VesselCalcId { get; }

        VesselDataSourceReference Geographic2DVesselDataSource { get; }

        VesselDataSourceReference HeadingVesselDataSource { get; }

        VesselDataSourceReference PitchRollVesselDataSource { get; }

        VesselDataSourceReference ElevationVesselDataSource { get; }

        UsblDataSourceReference UsblSystemDataSource { get; }
    }

    /// <summary>
    /// The values are explicit, 0 to 2. Both OverTopOption and CardinalOption in
    /// IHaveCollectionSettings use this type.
    /// </summary>
    public enum UsblCalDataCollectionOption
    {
        PrimaryOnly = 0,
        PrimaryAndReciprocal = 1,
        FourHeadings = 2
        
    }

    /// <summary>
    /// StartTime and EndTime are nullable, so callers must handle a provider with no time bounds.
    /// If no load option is given, LoadData uses RealtimeLoading, the same default as ILoadData.
    /// </summary>
    public interface IStationDataProvider
    {
        DateTime? StartTime { get; }

        DateTime? EndTime { get; }

        void UpdateConfig(StationDataConfig config);

        Task ClearActiveSessionAsync();

        Task RefreshActiveSessionAsync();

        void SetActiveSession(int sessionId);

        Task<int> LoadData(IProgress<string> progress, CancellationToken cancellation, LoadDataOptions loadDataOption = LoadDataOptions.RealtimeLoading);
    }

    /// <summary>
    /// Creates one provider per station config, tied to the receiver that will take its
    /// observations.
    /// </summary>
    public interface IStationDataProviderFactory
    {
        IStationDataProvider Create(ICalDataReceiver cal, StationDataConfig stationConfig);
    }

    /// <summary>
    /// Exposes the latest observation of each kind along with a display name for its source. It is
    /// disposable, so whoever creates it through IDataObserverFactory must dispose it.
    /// </summary>
    public interface IUsblCalDataObserver : IDisposable
    {
        Geographic2DObservation LastGeographic2d { get; }

        ElevationObservation LastElevation { get; }

        HeadingObservation LastHeading { get; }

        PitchRollObservation LastPitchRoll { get; }

        UsblObservation LastUsbl { get; }

        string Geo2DName { get; }

        string ElevationName { get; }
        string HeadingName { get; }
        string PitchRollName { get; }
        string UsblName { get; }

        IEnumerable<DataSource> DataSources { get; }
    }

    /// <summary>
    /// Offers two creation paths, one from an XML element and one from a processing config.
    /// IUsblCalibrationService has matching CreateAsync overloads.
    /// </summary>
    public interface IUsblCalFactory
    {
        UsblCalibration Create(XElement element);

        UsblCalibration Create(UsblCalProcessingConfig config);
    }

    /// <summary>
    /// SaveEpochChangesAsync is overloaded for in-memory UsblEpoch lists and for archive UsblObsEx
    /// lists. The Create methods take the parent calibration id, as the ToDb conversions do, and
    /// return lists of configs.
    /// </summary>
    public interface IUsblCalPersistenceHandler
    {
        Task SaveChangesAsync(UsblCalProcessingConfig config);

        int DatabaseId { get; }

        Task SaveEpochChangesAsync(List<UsblEpoch> changedItems);

        Task SaveEpochChangesAsync(List<ElleVo.DataArchive.DataModels.UsblObsEx> changedItems);

        Task<List<BeaconReferenceConfig>> CreateBeaconsAsync(int calibrationId, IEnumerable<BeaconReferenceConfig> items);

        Task<List<StationDataConfig>> CreateStationsAsync(int calibrationId, IEnumerable<StationDataConfig> items);
    }

    public interface IUsblCalibrationPersistence
    {
        int DatabaseId { get; }

        Task SaveAsync();
    }

    /// <summary>
    /// Each of the two lists has its own added and removed events, so subscribers can follow
    /// membership changes.
    /// </summary>
    public interface IUsblCalibrationProvider
    {
        IList<UsblCalibration> UsblCalibrations { get; }

        IList<UsblCalibrationControl> UsblCalibrationControls { get; }

        event EventHandler<EventArgs<UsblCalibration>> UsblCalibrationAdded;

        event EventHandler<EventArgs<UsblCalibration>> UsblCalibrationRemoved;

        event EventHandler<EventArgs<UsblCalibrationControl>> UsblCalibrationControlAdded;

        event EventHandler<EventArgs<UsblCalibrationControl>> UsblCalibrationControlRemoved;
    }

    /// <summary>
    /// Adds mutation, load and unload steps, saving, finalize and discard, report options and
    /// licensing to the provider's lists and events. The Create and Load methods return the
    /// resulting UsblCalibration asynchronously.
    /// </summary>
    public interface IUsblCalibrationService : IUsblCalibrationProvider
    {
        void Add(UsblCalibration usblCalibration);

        void Remove(UsblCalibration usblCalibration);

        void Load();

        void OnLoaded();

        void Unload();

        Task SaveChangesAsync();

        event EventHandler<EventArgs> ConfigChanged;

        IOnDemandDatabaseService DatabaseService { get; }

        Task FinalizeCalibrationAsync(UsblCalibrationControl calibrationControl);

        Task DiscardCalibrationAsync(UsblCalibrationControl calibrationControl);

        Task AddLocalCalibrationWizardAsync(CancellationToken token, IProgress<string> progress);

        bool CanAddCalibration();

        void ConfigureReportOptions();

        bool IsFeatureLicensed { get; }

        Task<UsblCalibration> CreateAsync(UsblCalProcessingConfig config);

        Task<UsblCalibration> LoadAsync(int databaseId, UsblCalProcessingConfig config);

        Task<UsblCalibration> CreateAsync(XElement element);
    }
}
