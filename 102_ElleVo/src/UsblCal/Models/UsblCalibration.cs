/*
 * Manages one USBL calibration session: its processing config, the beacon references and station
 * data built from that config, and the epochs that are loaded. Each station gets this object and a
 * data provider from the factory, and epochs added through AddObservation or AddObservations raise
 * events for listeners. CalculateBoxin adjusts the selected beacon's position by least squares
 * from slant ranges, then writes the solution and per-epoch residuals back, and CalculateStd sums
 * up residual RMS values. Calibrate runs the angular and scale calibration on the same epoch list
 * and stores the results. UpdateConfig must run before UpdateStationsFromConfig, because stations
 * are built from the current Config.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.Charts;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.LeastSquares;
using ElleVo.LeastSquares.Models;

namespace ElleVo.UsblCal.Models
{
    /// <summary>
    /// Config-derived properties such as Name or UsblLeverArm read through Config on every access,
    /// so replacing Config through UpdateConfig changes them at once; the Delta and Sigma
    /// properties likewise read through whatever Results currently holds.
    /// </summary>
    public class UsblCalibration : BindableObject, IDisposable, ICalDataReceiver, IUsblCalibrationPersistence, ILoadData, IUniqueName
    {
        private IUsblCalPersistenceHandler persistenceHandler;
        private IStationDataProviderFactory stationFactory;


        /// <summary>
        /// The collections are created before UpdateConfig because UpdateConfig clears and refills
        /// BeaconReferences. UpdateStationsFromConfig runs last because it needs both Config and
        /// stationFactory already set.
        /// </summary>
        public UsblCalibration(UsblCalProcessingConfig processingConfig, IStationDataProviderFactory stationFactory,
            IUsblCalPersistenceHandler persistenceHandler)
        {
            this.stationFactory = stationFactory;
            this.persistenceHandler = persistenceHandler;
            BeaconReferences = new List<BeaconReference>();
            StationDataList = new List<StationData>();
            Epochs = new List<UsblEpoch>();
            UsblObservationRms = new Engineering3D();
            Results = new UsblCalProcessingResults();
            UpdateConfig(processingConfig);
            UpdateStationsFromConfig();
        }

        public IUsblCalPersistenceHandler PersistenceHandler => persistenceHandler;

        public int DatabaseId => persistenceHandler.DatabaseId;

        /// <summary>
        /// Fixed value that Id is built from, together with DatabaseId as text.
        /// </summary>
        private static Guid baseId = new Guid("EE7B5D77-B3F6-40C2-AF77-03C8EFD145E4");


        public UsblCalProcessingConfig Config { get; private set; }

        public List<UsblEpoch> Epochs { get; set; }

        public List<StationData> StationDataList { get; set; }

        public List<BeaconReference> BeaconReferences { get; set; }

        public BeaconReference SelectedBeacon { get; set; }

        /// <summary>
        /// Returns Geographic3D.Invalid when no beacon is selected, so callers should check for it.
        /// Otherwise it joins the computed 2D position with the computed elevation, both of which
        /// CalculateBoxin writes.
        /// </summary>
        public Geographic3D SelectedBeaconComputedGeo3D
        {
            get
            {
                if (SelectedBeacon == null)
                    return Geographic3D.Invalid;
                return SelectedBeacon.ComputedBeaconGeo2D.ToGeographic3D(SelectedBeacon.ComputedBeaconElevation);
            }
        }

        public GraphicsCache Graphics { get; set; }

        public Guid Id => GuidUtility.Create(baseId, DatabaseId.ToString());

        public string Name => Config.Name;

        public string Description => Config.Description;

        public bool IsFinalized => Config.IsFinalized;

        public bool ApplyPitchRoll => Config.ApplyPitchRoll;

        public bool IsDeleted => Config.IsDeleted;

        public bool CalculateScale => Config.CalculateScale;

        public bool CalculateHeading => Config.CalculateHeading;

        public bool CalculatePitchRoll => Config.CalculatePitchRoll;

        public Length BeforeSlantRangeRms { get; set; }

        public Length SlantRangeRms { get; set; }

        public int NumberOfObservations { get; set; }

        public int UsedObservations { get; set; }

        public Engineering3D UsblObservationRms { get; set; }

        public Guid UsblSystemDataSourceId => Config.UsblSystemDataSourceId;

        public Guid ElevationSystemDataSourceId => Config.ElevationSystemDataSourceId;

        public Guid HeadingSystemDataSourceId => Config.HeadingSystemDataSourceId;

        public Guid PitchRollSystemDataSourceId => Config.PitchRollSystemDataSourceId;

        /// <summary>
        /// Takes the first reference system whose data source id is not empty, or Guid.Empty when
        /// there is none. FirstReference uses the same filter and gives null in that case.
        /// </summary>
        public Guid ReferenceSystemDataSourceId =>
            Config.ReferenceSystems.FirstOrDefault(s => s.DataSourceId != Guid.Empty)?.DataSourceId ?? Guid.Empty;

        public string UsblSystemDataSourceName => Config.UsblSystemDataSourceName;

        public string ElevationSystemDataSourceName => Config.ElevationSystemDataSourceName;

        public string HeadingSystemDataSourceName => Config.HeadingSystemDataSourceName;

        public string PitchRollSystemDataSourceName => Config.PitchRollSystemDataSourceName;

        public ReferenceSystemConfig FirstReference =>
            Config.ReferenceSystems.FirstOrDefault(s => s.DataSourceId != Guid.Empty);


        public Engineering3D ElevationSourceLeverArm => Config.ElevationSourceLeverArm;

        public Engineering3D UsblLeverArm => Config.UsblLeverArm;

        public Engineering3D UsblSystemOffsets => Config.UsblSystemOffsets;

        public Angle HeadingCMinusO => Config.HeadingCMinusO;

        public Angle PitchCMinusO => Config.PitchCMinusO;

        public Angle RollCMinusO => Config.RollCMinusO;

        public Angle DeltaH => Results.DeltaH;

        public Angle DeltaR => Results.DeltaR;

        public Angle DeltaP => Results.DeltaP;

        public double Scale => Results.Scale;

        public Angle SigmaDeltaH => Results.SigmaDeltaH;

        public Angle SigmaDeltaR => Results.SigmaDeltaR;

        public Angle SigmaDeltaP => Results.SigmaDeltaP;

        public double SigmaScale => Results.SigmaScale;

        /// <summary>
        /// Saves Config only; edited epochs are saved through SaveEpochChangesAsync.
        /// </summary>
        public async Task SaveAsync()
        {
            await persistenceHandler.SaveChangesAsync(Config);
        }

        public UsblCalProcessingResults Results { get; set; }

        public void UpdateResults(UsblCalProcessingResults results)
        {
            Results = results;
        }

        /// <summary>
        /// BeaconReferences is rebuilt from the config as new BeaconReference objects, so
        /// references to the old objects held elsewhere no longer point into this list.
        /// SelectedBeacon becomes null when no entry's Config.Id equals SelectedBeaconId.
        /// </summary>
        public void UpdateConfig(UsblCalProcessingConfig config)
        {
            Config = config;
            BeaconReferences.Clear();
            BeaconReferences.AddRange(Config.BeaconReferences.Select(s => new BeaconReference(s)));
            SelectedBeacon = BeaconReferences.FirstOrDefault(s => s.Config.Id == Config.SelectedBeaconId);
        }


        /// <summary>
        /// Discards the existing stations and creates one per entry of
        /// Config.StationDataConfigList, each with its own provider from the factory. Epochs
        /// already loaded are not cleared here.
        /// </summary>
        public void UpdateStationsFromConfig()
        {
            StationDataList.Clear();
            foreach (var stationConfig in Config.StationDataConfigList)
            {
                var dataProvider = stationFactory.Create(this, stationConfig);
                StationDataList.Add(new StationData(stationConfig, this, dataProvider));
            }
        }

        /// <summary>
        ///     Load data required for calculations
        /// </summary>


        #region load data

        public void Load()
        {
            // Starts UpdateEpochs on a thread-pool task without awaiting it, with showStatus false
            // so no progress window opens. Load returns before the update finishes.
            Task.Run(async () =>
            {
                await UpdateEpochs(false);
            });
        }

        public bool IsDataLoaded { get; set; }

        /// <summary>
        /// Load guard used through Interlocked: it is 1 while a LoadData call holds it and 0
        /// otherwise.
        /// </summary>
        public int currentlyLoading;

        public async Task LoadData(IProgress<string> progress, CancellationToken cancellation,
            StationData stationToLoad = null, LoadDataOptions option = LoadDataOptions.RealtimeLoading)
        {
            // CompareExchange sets 0 to 1 atomically and returns the old value, so only one
            // concurrent caller sees 0 and gets acquired = true.
            var acquired = Interlocked.CompareExchange(ref currentlyLoading, 1, 0) == 0;
            try
            {
                // Only one load runs at a time: a call made while another is in progress returns
                // at once without loading anything and without raising DataLoadingComplete. The
                // finally block resets the flag to 0 whenever this call took it, including after
                // an exception, so later calls are not locked out.
                if (acquired)
                {
                    // With a station given, only that station loads and the existing Epochs are
                    // kept.
                    if (stationToLoad != null)
                    {
                        //we only want to load a subset of the data
                        await stationToLoad.LoadData(progress, cancellation, option);
                    }
                    else
                    {
                        // A full load starts from an empty epoch list, so epochs from a previous
                        // load are not kept alongside the new ones. Stations load one after
                        // another in list order, not in parallel.
                        Epochs.Clear();
                        foreach (var station in StationDataList)
                            await station.LoadData(progress, cancellation, option);
                    }

                    // Listeners are notified before IsDataLoaded becomes true, so a handler that
                    // reads IsDataLoaded still sees its earlier value.
                    NotifyDataLoadingComplete();
                    IsDataLoaded = true;
                }
            }
            catch (Exception e)
            {
                // Errors are only traced and the caller is not told. When a station throws,
                // DataLoadingComplete is not raised and IsDataLoaded keeps its earlier value.
                Trace.WriteLine("Error loading USBL cal data: " + e.Message);
            }
            finally
            {
                if (acquired)
                    Interlocked.Exchange(ref currentlyLoading, 0);
            }
        }

        /// <summary>
        /// Clears the epochs before raising DataLoadingComplete, so handlers see an empty list;
        /// CalibrationUnloaded follows. Station data is kept.
        /// </summary>
        public void UnloadData()
        {
            Epochs.Clear();
            NotifyDataLoadingComplete();
            CalibrationUnloaded?.Invoke(this, EventArgs.Empty);
            IsDataLoaded = false;
        }

        public event EventHandler<EventArgs> DataLoadingComplete;

        public void NotifyDataLoadingComplete()
        {
            DataLoadingComplete?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Updates every epoch in list order with one shared cancellation token, then recomputes
        /// the residual RMS statistics. The progress window is shown only when showStatus is true,
        /// but TryClose is called either way.
        /// </summary>
        public async Task UpdateEpochs(bool showStatus = true)
        {
            using var cancellationTokenSource = new CancellationTokenSource();
            var token = cancellationTokenSource.Token;
            var cancelCommand = new CancelCommand(cancellationTokenSource);
            var progressVM = new ProgressDialogViewModel(token, cancelCommand) { DisplayName = "Updating Epochs" };
            var windowManager = IoC.Get<IWindowManager>();
            if (showStatus)
                windowManager.ShowWindow(progressVM, null, new Dictionary<string, object>
                {
                    { "ShowInTaskbar", false },
                    { "ResizeMode", ResizeMode.NoResize }
                });
            try
            {
                foreach (var epoch in Epochs)
                    await epoch.Update(token, progressVM.Progress);

                // Reached only if every epoch update finished. An exception from any epoch skips
                // this step and is only traced.
                await CalculateStd();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
            finally
            {
                progressVM.Progress.Report("Epoch Update Complete");
                progressVM.TryClose();
            }
        }

        /// <summary>
        /// Computes root-mean-square values over used epochs only, as sqrt(sum of squared residuals
        /// / used count). For example, used residuals of 0.3 m and 0.4 m give sqrt((0.09 + 0.16) /
        /// 2) ≈ 0.354 m. With one or no used epoch, only the two counts are updated and the RMS
        /// properties keep their earlier values.
        /// </summary>
        private async Task CalculateStd()
        {
            await Task.Run(() =>
            {
                NumberOfObservations = Epochs.Count;
                UsedObservations = Epochs.Count(s => s.IsUsed);

                if (UsedObservations > 1)
                {
                    BeforeSlantRangeRms =
                        Length.FromDistance(Math.Sqrt(Epochs.Where(s => s.IsUsed)
                            .Select(s => Math.Pow(s.BeforeSlantRangeResidual.DistanceValue, 2)).Sum() /
                                                      UsedObservations));
                    SlantRangeRms =
                        Length.FromDistance(Math.Sqrt(Epochs.Where(s => s.IsUsed)
                            .Select(s => Math.Pow(s.RangeResidual.DistanceValue, 2)).Sum() / UsedObservations));

                    // The USBL residual RMS is computed for each axis on its own, not as one 3D
                    // length.
                    var x = Math.Sqrt(Epochs.Where(s => s.IsUsed).Select(s =>
                        Math.Pow(s.UsblResidual.X.DistanceValue, 2)).Sum() / UsedObservations);
                    var y = Math.Sqrt(Epochs.Where(s => s.IsUsed).Select(s =>
                        Math.Pow(s.UsblResidual.Y.DistanceValue, 2)).Sum() / UsedObservations);
                    var z = Math.Sqrt(Epochs.Where(s => s.IsUsed).Select(s =>
                        Math.Pow(s.UsblResidual.Z.DistanceValue, 2)).Sum() / UsedObservations);
                    UsblObservationRms = new Engineering3D(x, y, z);
                }
            });
        }

        public void AddObservation(UsblEpoch usblEpoch)
        {
            Epochs.Add(usblEpoch);
            NotifyEpochAdded(usblEpoch);
        }

        /// <summary>
        /// Adds the whole batch and raises EpochsAdded once with the same sequence, not EpochAdded
        /// for each item. If usblEpochs is a deferred query, handlers enumerate it again.
        /// </summary>
        public void AddObservations(IEnumerable<UsblEpoch> usblEpochs)
        {
            Epochs.AddRange(usblEpochs);
            EpochsAdded?.Invoke(this, new EventArgs<IEnumerable<UsblEpoch>>(usblEpochs));
        }

        /// <summary>
        /// Returns the first station whose time span strictly contains the time, or null when none
        /// does. A time equal to a station's StartTime or EndTime does not match that station.
        /// </summary>
        public StationData GetStation(DateTime utcOfObs)
        {
            return StationDataList.FirstOrDefault(s =>
                s.StartTime < utcOfObs && s.EndTime > utcOfObs);
        }

        /// <summary>
        /// Exceptions from Changed handlers are swallowed. A handler that throws also stops later
        /// handlers in the invocation list from running.
        /// </summary>
        public void NotifyChanged()
        {
            try
            {
                Changed?.Invoke(this, EventArgs.Empty);
            }
            catch
            {
            }
        }

        public event EventHandler<EventArgs> Changed;

        public event EventHandler<EventArgs<UsblEpoch>> EpochAdded;

        /// <summary>
        /// The epoch is passed where EventArgs&lt;UsblEpoch&gt; is expected, which compiles only
        /// through a conversion from UsblEpoch to that type.
        /// </summary>
        private void NotifyEpochAdded(UsblEpoch epoch)
        {
            EpochAdded?.Invoke(this, epoch);
        }

        public event EventHandler<EventArgs<IEnumerable<UsblEpoch>>> EpochsAdded;
        public event EventHandler CalibrationUnloaded;

        #region Boxin Calcs

        public LSQCalculation BoxinCalculation { get; private set; }

        /// <summary>
        /// Builds a least-squares network with the selected beacon as the station being solved and
        /// one roving station per used epoch from that beacon, each linked to it by a slant-range
        /// observation. It solves the network and writes the results back to SelectedBeacon and the
        /// epochs. SelectedBeacon must be non-null, because it is read before anything else.
        /// </summary>
        public async Task CalculateBoxin()
        {
            BoxinCalculation = new LSQCalculation(significanceLevel: 0.05, probabilityFalseDetection: 0.2);
            var beaconGeo2D = SelectedBeacon.Config.StartingBeaconGeo2D.ToProjected2D();
            var beaconAddress = SelectedBeacon.Config.Address;
            // Thrown before the try block, so this reaches the caller rather than the message box
            // in the catch below.
            if (string.IsNullOrWhiteSpace(beaconAddress))
                throw new Exception("Please specify the beacon address in the beacon settings");
            var beaconConfig = SelectedBeacon.Config;
            // The three flags are the negations of the fixed settings: one is shared by east and
            // north, and one is for elevation. The starting sigmas go along with the starting
            // position.
            var beaconStation = new CalcStation("Beacon", SelectedBeacon,
                beaconGeo2D.Easting, beaconGeo2D.Northing, beaconConfig.StartingBeaconElevation,
                beaconConfig.StartingBeaconSigmaEast, beaconConfig.StartingBeaconSigmaNorth,
                beaconConfig.StartingBeaconSigmaElevation,
                !beaconConfig.IsBeaconPositionFixed,
                !beaconConfig.IsBeaconPositionFixed,
                !beaconConfig.IsBeaconDepthFixed);
            BoxinCalculation.AddStation(beaconStation);

            using var cancellationTokenSource = new CancellationTokenSource();
            var token = cancellationTokenSource.Token;
            var cancelCommand = new CancelCommand(cancellationTokenSource);
            var progressVM = new ProgressDialogViewModel(token, cancelCommand) { DisplayName = "Calculate Boxin" };
            IoC.Get<IWindowManager>().ShowWindow(progressVM, null, new Dictionary<string, object>
            {
                { "ShowInTaskbar", false },
                { "ResizeMode", ResizeMode.NoResize }
            });
            try
            {
                // Each epoch is reset and recomputed from scratch, and AssignBeforeValues then
                // records its state before the adjustment changes it. The before charts set up
                // below are built after this point.
                foreach (var epoch in Epochs)
                {
                    epoch.Reset();
                    await epoch.Update(token, progressVM.Progress);
                    epoch.AssignBeforeValues();
                }

                await CalculateStd();

                if (Graphics == null)
                    Graphics = new GraphicsCache();
                await Graphics.SetupBeforeSlantRangeHistorgramView(this);
                await Graphics.SetupAfterSlantRangeHistorgramView(this);
                await Graphics.SetupBeforeSlantRangeTimeSeriesView(this);
                await Graphics.SetupAfterSlantRangeTimeSeriesView(this);

                var i = 1;
                var numberOfRangeObservations = Epochs.Where(s => s.IsUsed).Count();
                // Only used epochs whose BeaconCode equals the selected beacon's address become
                // roving stations; the counter i numbers them for the progress text.
                foreach (var epoch in Epochs.Where(s => s.IsUsed && s.BeaconCode == beaconAddress))
                {
                    progressVM.Progress.Report(
                        $"Adding epoch {i} of {numberOfRangeObservations} to boxin");

                    var rovingStation = RovingStationFromUsblEpoch(epoch, beaconStation);
                    BoxinCalculation.AddStation(rovingStation);
                    i++;
                }


                await BoxinCalculation.Solve(progressVM.Progress, token, 10);

                // First() takes the beacon to be the first primary station, as it was the first
                // station added; it throws if there is none, and the catch handles that. X and Y
                // are working-CRS easting and northing, converted back to geographic coordinates.
                var computedBeacon = BoxinCalculation.PrimaryStations.First();
                SelectedBeacon.ComputedBeaconGeo2D =
                    new Projected2D(computedBeacon.X, computedBeacon.Y) { CrsCode = Geodesy.Instance.Working.CrsCode }
                        .ToGeographic2D();
                SelectedBeacon.ComputedBeaconElevation = new Length(computedBeacon.Z);
                SelectedBeacon.ComputedBeaconSigmaEast = computedBeacon.SigmaCalcX;
                SelectedBeacon.ComputedBeaconSigmaNorth = computedBeacon.SigmaCalcY;
                SelectedBeacon.ComputedBeaconSigmaElevation = computedBeacon.SigmaCalcZ;
                SelectedBeacon.ComputedBeaconCovarianceXy = computedBeacon.CovarXY;
                SelectedBeacon.ComputedBeaconCovarianceXz = computedBeacon.CovarXZ;
                SelectedBeacon.ComputedBeaconCovarianceYz = computedBeacon.CovarYZ;
                SelectedBeacon.ComputedBeaconErrorEllipse = computedBeacon.GetErrorEllipseXY();
                SelectedBeacon.IsBoxinCalculated = true;
                SelectedBeacon.ShiftX = computedBeacon.DeltaX;
                SelectedBeacon.ShiftY = computedBeacon.DeltaY;
                SelectedBeacon.ShiftZ = computedBeacon.DeltaZ;

                // Results are mapped back to epochs through SourceObject. Roving stations whose
                // source is not a UsblEpoch, or that have no range observation, are skipped. Each
                // matched epoch is updated again so that values based on the adjusted slant range
                // are refreshed.
                foreach (var rovingStation in BoxinCalculation.RovingStations)
                {
                    var epoch = rovingStation.SourceObject as UsblEpoch;
                    var range = rovingStation.StationObservations.OfType<RangeObs>().FirstOrDefault();
                    if (epoch != null && range != null)
                    {
                        epoch.RangeStandardizedResidual = range.W;
                        epoch.FlaggedForRejection = range.FlaggedForRejection;
                        epoch.BoxinCalculatedSlantRange = range.CalcValue;
                        await epoch.Update(token, progressVM.Progress);
                    }
                }

                // The a-posteriori variance and the global test result are stored before
                // BoxinCalculated is raised, so handlers can read them.
                SelectedBeacon.UnitVariance = BoxinCalculation.APosterioriVariance;
                SelectedBeacon.PassedChiSquaredTest = BoxinCalculation.GlobalTestStatus;
                NotifyBoxinCalculated();

                progressVM.Progress.Report("Boxin Adjustment Complete");
                progressVM.Progress.Report("Updating Residuals");

                // USBL residuals are refreshed only after BoxinCalculated has been raised, so
                // handlers of that event see the earlier residuals.
                foreach (var epoch in Epochs)
                    epoch.UpdateUsblResiduals(token, progressVM.Progress);
            }
            catch (Exception e)
            {
                // Failures inside the try are shown to the user and the beacon is marked not
                // calculated. Values already written to SelectedBeacon before the failure stay in
                // place.
                ElleVo.Framework.MessageBox.Show(e.Message, "Calcualtion Failed");
                SelectedBeacon.IsBoxinCalculated = false;
            }
            finally
            {
                progressVM.TryClose();
            }

            // Changed is raised after success and after failure alike.
            NotifyChanged();
        }

        private static RovingStation RovingStationFromUsblEpoch(UsblEpoch epoch, CalcStation destination)
        {
            // The hydrophone position is weighted by the primary reference system's sigmas. All
            // three flags are false here, unlike the beacon's, which are true when that component
            // is not fixed.
            var hydrophoneGeo2D = epoch.HydrophoneGeographic2D.ToProjected2D();
            var primaryGps = epoch.PrimaryReferenceSystemObservation;

            var rovingStation = new RovingStation(
                epoch.Name, epoch, hydrophoneGeo2D.Easting, hydrophoneGeo2D.Northing, epoch.HydrophoneElevation,
                primaryGps.SigmaX,
                primaryGps.SigmaY, primaryGps.SigmaZ, false, false, false);

            // When no range accuracy is set and the observed X sigma is positive, the accuracy
            // becomes the root-sum-square of the three observed sigmas; for example, 0.3, 0.4 and
            // 1.2 m give sqrt(0.09 + 0.16 + 1.44) = 1.3 m. The value is written back to the epoch,
            // so later calls use it instead of recomputing it.
            if (epoch.RangeAccuracy == Length.Empty && epoch.SigmaObservedX > Length.Empty)
            {
                //calculate slant range RMS
                var sRms = Length.FromMetres(Math.Sqrt(
                    Math.Pow(epoch.SigmaObservedX.Metres, 2) +
                    Math.Pow(epoch.SigmaObservedY.Metres, 2) +
                    Math.Pow(epoch.SigmaObservedZ.Metres, 2)
                ));
                epoch.RangeAccuracy = sRms;
            }

            rovingStation.AddRangeToStation(destination, epoch.SlantRange, epoch.RangeAccuracy);
            return rovingStation;
        }

        public event EventHandler<EventArgs> BoxinCalculated;

        public void NotifyBoxinCalculated()
        {
            BoxinCalculated?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Passes the whole Epochs list and the CalculateScale setting to UsblCalCalculation, then
        /// copies its eight outputs into a new results object. Results is replaced only when
        /// Calculate completes; on failure the previous results stay and the error is only traced.
        /// </summary>
        public async Task Calibrate()
        {
            using var cancellationTokenSource = new CancellationTokenSource();
            var token = cancellationTokenSource.Token;
            var cancelCommand = new CancelCommand(cancellationTokenSource);
            var progressVM = new ProgressDialogViewModel(token, cancelCommand) { DisplayName = "Updating Epochs" };
            IoC.Get<IWindowManager>().ShowWindow(progressVM, null, new Dictionary<string, object>
            {
                { "ShowInTaskbar", false },
                { "ResizeMode", ResizeMode.NoResize }
            });
            try
            {
                var cal = new UsblCalCalculation();
                cal.CalculateScale = CalculateScale;
                await cal.Calculate(Epochs, token, progressVM.Progress);

                var results = new UsblCalProcessingResults();
                results.DeltaH = cal.DeltaH;
                results.DeltaP = cal.DeltaP;
                results.DeltaR = cal.DeltaR;
                results.Scale = cal.Scale;
                results.SigmaDeltaH = cal.SigmaDeltaH;
                results.SigmaDeltaP = cal.SigmaDeltaP;
                results.SigmaDeltaR = cal.SigmaDeltaR;
                results.SigmaScale = cal.SigmaScale;
                UpdateResults(results);
                NotifyChanged();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
            finally
            {
                progressVM.Progress.Report("Epoch Update Complete");
                progressVM.TryClose();
            }
        }

        public async Task SetupBeforeCharts()
        {
            // The graphics cache is created the first time it is needed; CalculateBoxin and
            // SetupAfterCharts create it the same way.
            if (Graphics == null)
                Graphics = new GraphicsCache();
            await Graphics.SetupBeforeViews(this);
        }

        public async Task SetupAfterCharts()
        {
            if (Graphics == null)
                Graphics = new GraphicsCache();
            await Graphics.SetupAfterViews(this);
        }

        /// <summary>
        /// Averages beacon positions from 20 epochs drawn at random, with replacement, from the
        /// used epochs for this beacon's address. Repeats are possible and the result differs from
        /// call to call; with 3 matching epochs there are still 20 draws, each an index from 0 to
        /// 2. When no epoch matches, it returns the configured starting position and the
        /// reference's elevation.
        /// </summary>
        public Geographic3D Estimate(BeaconReference beaconRef)
        {
            var epochs = Epochs.Where(s => s.IsUsed && s.BeaconCode == beaconRef.Config.Address).ToList();
            var selectedEpochs = new List<UsblEpoch>();
            var numberOfObs = epochs.Count;

            var latitude = beaconRef.Config.StartingBeaconGeo2D.Lat.DecimalDegrees;
            var longitude = beaconRef.Config.StartingBeaconGeo2D.Lon.DecimalDegrees;
            var elevation = beaconRef.Elevation.Metres;

            if (numberOfObs > 0)
            {
                var random = new Random();
                for (var i = 0; i < 20; i++)
                {
                    var randomIndex = random.Next(0, numberOfObs);
                    selectedEpochs.Add(epochs[randomIndex]);
                }

                latitude = selectedEpochs.Average(s => s.BeaconGeo2D.Lat.DecimalDegrees);
                longitude = selectedEpochs.Average(s => s.BeaconGeo2D.Lon.DecimalDegrees);
                elevation = selectedEpochs.Average(s => s.BeaconElevation.Metres);
            }

            return new Geographic3D(Latitude.FromDegrees(latitude), Longitude.FromDegrees(longitude),
                Length.FromMetres(elevation));
        }


        /// <summary>
        /// Only empties the epoch and station lists; event subscriptions and Graphics are left
        /// unchanged.
        /// </summary>
        public void Dispose()
        {
            Epochs.Clear();
            StationDataList.Clear();
        }


        #region Persistence

        /// <summary>
        ///     Responsible for saving edited epoch data to the database.  These are epoch changes, not config.
        /// </summary>
        /// <param name="changedItems"></param>
        /// <returns></returns>
        public async Task SaveEpochChangesAsync(List<UsblEpoch> changedItems)
        {
            // The database save comes first, and in-memory epochs are touched only after it
            // completes without an exception.
            await persistenceHandler.SaveEpochChangesAsync(changedItems);
            // Join is an inner join on DbId, so only changed items that match an epoch already in
            // the list are visited. An epoch that matches several changed items is updated once
            // for each match.
            foreach (var (changedItem, item) in changedItems.Join(Epochs,
                         s => s.DbId,
                         t => t.DbId,
                         (left, right) => (left, right)))
            {
                if (item == null)
                {
                    Epochs.Add(changedItem);
                    continue;
                }

                item.UpdateFrom(changedItem);
            }
        }

        /// <summary>
        ///     Responsible for saving edited epoch data to the database.  These are epoch changes, not config.
        /// </summary>
        /// <param name="changedItems"></param>
        /// <returns></returns>
        public async Task SaveEpochChangesAsync(List<DataArchive.DataModels.UsblObsEx> changedItems)
        {
            // Works like the overload above, but matches archive rows by UsblObsId against each
            // epoch's DbId.
            await persistenceHandler.SaveEpochChangesAsync(changedItems);
            foreach (var (changedItem, item) in changedItems.Join(Epochs,
                         s => s.UsblObsId,
                         t => t.DbId,
                         (left, right) => (left, right)))
            {
                if (item == null)
                    continue;
                item.UpdateFrom(changedItem);
            }
        }

        #endregion
    }
}
