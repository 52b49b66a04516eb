/*
 * Drives a tool pane that lets the user pick a remote database and session, list its data sources,
 * fetch position, heading and horizontal velocity observations, plot them, and start a DVL
 * calibration. Control moves in stages: databases load at construction, choosing a database fills
 * sessions, GetDataSources builds the source tree and three per-type pick lists, QueryData fills
 * grids, raw lists and a chart, and Calibrate turns the raw lists into a calibration window. Each
 * stage's command is enabled by a Can method that checks the earlier stage's selections or
 * results. IsReadyToQuery switches the view between query and results mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;

using ElleVo.Common.Charts.Behaviors;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Commands;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.DataArchive.VelocityHorizontalCalibration.Models;
using ElleVo.DataArchive.VelocityHorizontalCalibration.ViewModels;

namespace ElleVo.DataArchive.RemoteControl.Client.ViewModels
{
    class RemoteDvlCalViewModel : Tool
    {
        /// <summary>
        /// Remote backend used for every database, data-source and observation fetch; it is
        /// supplied by the constructor and never replaced.
        /// </summary>
        private RemoteDataQueryService service;

        #region Private Data

        /// <summary>
        /// Backing field for IsReadyToQuery; true means the query controls are active, false means
        /// results are on display.
        /// </summary>
        private bool isReadyToQuery;

        private RemoteDatabaseViewModel selectedDatabase;
        private RemoteSessionViewModel selectedSession;

        /// <summary>
        /// Per-type pick lists and their selections; GetDataSources rebuilds each list, and each
        /// list starts with QueryDataSource.None.
        /// </summary>
        private BindableCollection<QueryDataSource> geographic2DDataSources;
        private QueryDataSource selectedGeographic2DDataSource;
        private BindableCollection<QueryDataSource> headingDataSources;
        private QueryDataSource selectedHeadingDataSource;
        private BindableCollection<QueryDataSource> velocityDataSources;
        private QueryDataSource selectedVelocityDataSource;

        /// <summary>
        /// Raw observations from the last QueryData run; they stay null until the first query and
        /// feed both the chart and Calibrate.
        /// </summary>
        private List<Geographic2DObservation> geoObsResults;
        private List<HeadingObservation> headingObsResults;
        private List<VelocityHorizontalObservation> velocityObsResults;

        /// <summary>
        /// Backing field for the chart model that QueryData rebuilds on each successful query.
        /// </summary>
        private MultiSeriesViewModel resultsTimeSeries;

        #endregion
        #region Public Data

        /// <summary>
        /// Creates the bound collections before anything can read them, then starts loading
        /// databases on a pool thread without awaiting; failures are reported by GetDatabases' own
        /// handler.
        /// </summary>
        public RemoteDvlCalViewModel(RemoteDataQueryService service)
        {
            DisplayName = "Remote DVL Cal";
            this.service = service;

            Databases = new BindableCollection<RemoteDatabaseViewModel>();
            Sessions = new BindableCollection<RemoteSessionViewModel>();
            DataSources = new BindableCollection<QueryDataSource>();

            Geo2DObservations = new BindableCollection<Geographic2DObservationViewModel>();
            VelocityHorizontalObservations =
                new BindableCollection<VelocityHorizontalObservationViewModel>();
            HeadingObservations = new BindableCollection<HeadingObservationViewModel>();

            // Starting in query mode keeps HasQueryResults false until a query succeeds.
            IsReadyToQuery = true;

            Task.Run(() => GetDatabases());
        }
        #endregion
        #region Find UI

        public bool IsReadyToQuery
        {
            get { return isReadyToQuery; }
            set
            {
                // The early return stops property-changed events from firing when the value is
                // unchanged.
                if (value == isReadyToQuery)
                {
                    return;
                }

                isReadyToQuery = value;

                // HasQueryResults is derived from this flag, so its change is raised here too;
                // without it, views bound to HasQueryResults would not update.
                NotifyOfPropertyChange(() => IsReadyToQuery);
                NotifyOfPropertyChange(() => HasQueryResults);
            }
        }

        /// <summary>
        /// Always the inverse of IsReadyToQuery; it has no backing field.
        /// </summary>
        public bool HasQueryResults
        {
            get { return !IsReadyToQuery; }
        }

        #endregion
        #region Databases
        public BindableCollection<RemoteDatabaseViewModel> Databases { get; }

        public RemoteDatabaseViewModel SelectedDatabase
        {
            get { return selectedDatabase; }
            set
            {
                if (Equals(value, selectedDatabase))
                {
                    return;
                }

                selectedDatabase = value;
                // Sessions from the previous database are dropped before the new database's
                // sessions are added.
                Sessions.Clear();
                if (selectedDatabase != null)
                {
                    Sessions.AddRange(
                        selectedDatabase.Model.Sessions
                            .Select(s => new RemoteSessionViewModel(s))
                    );
                    // Choosing the last session cascades into the SelectedSession setter, which
                    // resets all three data-source selections to None. For sessions A, B, C,
                    // session C is selected; with no sessions LastOrDefault gives null.
                    SelectedSession = Sessions.LastOrDefault();
                }

                NotifyOfPropertyChange(() => SelectedDatabase);
            }
        }

        /// <summary>
        /// The command is created on first access and cached, so every later read returns the same
        /// instance.
        /// </summary>
        public ICommand GetDatabasesCommand
        {
            get
            {
                return getDatabasesCommand ?? (getDatabasesCommand = new AsyncDelegateCommand(
                    () => GetDatabases(), () => CanGetDatabases()));
            }
        }

        /// <summary>
        /// Replaces Databases with the service result and selects the last entry, which through
        /// SelectedDatabase refills Sessions and selects a session. Any exception is shown in a
        /// message box instead of propagating.
        /// </summary>
        private async Task GetDatabases()
        {
            try
            {
                List<RemoteDatabase> dbs = await service.GetDatabases();

                Databases.Clear();
                Databases.AddRange(
                    dbs.Select(s => new RemoteDatabaseViewModel(s))
                );
                SelectedDatabase = Databases.LastOrDefault();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Getting databases: " + ex.Message, "Error", MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Always enabled, so the database list can be reloaded at any time.
        /// </summary>
        public bool CanGetDatabases()
        {
            return true;
        }

        #endregion
        #region Sessions
        public BindableCollection<RemoteSessionViewModel> Sessions { get; }

        public RemoteSessionViewModel SelectedSession
        {
            get { return selectedSession; }
            set
            {
                if (Equals(value, selectedSession))
                {
                    return;
                }

                selectedSession = value;

                // A new session makes the old data-source choices stale, so all three are reset to
                // None; the pick lists are not rebuilt until GetDataSources runs again.
                SelectedGeographic2DDataSource = QueryDataSource.None;
                SelectedHeadingDataSource = QueryDataSource.None;
                SelectedVelocityDataSource = QueryDataSource.None;

                NotifyOfPropertyChange(() => SelectedSession);
            }
        }

        #endregion
        #region DataSources
        /// <summary>
        /// Holds only root sources (those without a ParentId), each carrying its descendants as
        /// children.
        /// </summary>
        public BindableCollection<QueryDataSource> DataSources { get; }

        /// <summary>
        /// Flattens the tree by yielding each non-null root's All sequence in order; it is lazy, so
        /// it reflects DataSources at the moment it is enumerated.
        /// </summary>
        private IEnumerable<QueryDataSource> AllDataSources
        {
            get
            {
                foreach (var d in DataSources)
                {
                    if (d != null)
                    {
                        foreach (var ds in d.All)
                            yield return ds;
                    }
                }
            }
        }

        /// <summary>
        /// Yields QueryDataSource.None first, then every flattened source whose DbObservationType
        /// matches, so each pick list offers a no-selection entry at index 0.
        /// </summary>
        private IEnumerable<QueryDataSource> AllDataSourcesOfType(DataModels.DbObservationType dbType)
        {
            yield return QueryDataSource.None;

            foreach (QueryDataSource ds in AllDataSources.Where(
                s => s.DbObservationType == dbType))
                yield return ds;
        }

        /// <summary>
        /// The three list and selection property pairs below share one pattern: setters ignore an
        /// equal value, otherwise store it and raise change notification for that property alone.
        /// </summary>
        public BindableCollection<QueryDataSource> Geographic2DDataSources
        {
            get { return geographic2DDataSources; }
            set
            {
                if (Equals(value, geographic2DDataSources)) return;
                geographic2DDataSources = value;
                NotifyOfPropertyChange(() => Geographic2DDataSources);
            }
        }

        public QueryDataSource SelectedGeographic2DDataSource
        {
            get { return selectedGeographic2DDataSource; }
            set
            {
                if (Equals(value, selectedGeographic2DDataSource)) return;
                selectedGeographic2DDataSource = value;
                NotifyOfPropertyChange(() => SelectedGeographic2DDataSource);
            }
        }

        public BindableCollection<QueryDataSource> HeadingDataSources
        {
            get { return headingDataSources; }
            set
            {
                if (Equals(value, headingDataSources)) return;
                headingDataSources = value;
                NotifyOfPropertyChange(() => HeadingDataSources);
            }
        }

        public QueryDataSource SelectedHeadingDataSource
        {
            get { return selectedHeadingDataSource; }
            set
            {
                if (Equals(value, selectedHeadingDataSource)) return;
                selectedHeadingDataSource = value;
                NotifyOfPropertyChange(() => SelectedHeadingDataSource);
            }
        }

        public BindableCollection<QueryDataSource> VelocityDataSources
        {
            get { return velocityDataSources; }
            set
            {
                if (Equals(value, velocityDataSources)) return;
                velocityDataSources = value;
                NotifyOfPropertyChange(() => VelocityDataSources);
            }
        }

        public QueryDataSource SelectedVelocityDataSource
        {
            get { return selectedVelocityDataSource; }
            set
            {
                if (Equals(value, selectedVelocityDataSource)) return;
                selectedVelocityDataSource = value;
                NotifyOfPropertyChange(() => SelectedVelocityDataSource);
            }
        }

        /// <summary>
        /// Created lazily and cached, like the other command properties.
        /// </summary>
        public ICommand GetDataSourcesCommand
        {
            get
            {
                return getDataSourcesCommand ?? (getDataSourcesCommand = new AsyncDelegateCommand(
                           () => GetDataSources(), () => CanGetDataSources()));
            }
        }

        /// <summary>
        /// Fetches the flat source list for the selected database and session, rebuilds it into a
        /// tree, then rebuilds the three per-type lists. CanGetDataSources guards the
        /// SelectedDatabase and SelectedSession dereferences in the service call.
        /// </summary>
        private async Task GetDataSources()
        {
            try
            {
                List<QueryDataSource> sources = await service.GetDataSources(SelectedDatabase.Model.Id, SelectedSession.Model.Id);

                List<QueryDataSource> l = new List<QueryDataSource>();

                // Each source without a ParentId becomes a root; Helpers.Hierarchize gets the full
                // flat list and the root's Id, and its result becomes the children. For example,
                // sources 1 (no parent), 2 (parent 1) and 3 (no parent) give two roots, 1 and 3.
                foreach (
                    QueryDataSource root in
                        sources.Where(s => s.ParentId.HasValue == false)
                )
                {
                    IEnumerable<QueryDataSource> children = Helpers.Hierarchize(sources, root.Id);
                    // A new QueryDataSource is built instead of reusing root so that the children
                    // can be attached through the constructor.
                    QueryDataSource q = new QueryDataSource(root.Id, root.Name, root.ParentId,
                        root.DbObservationType, children);
                    l.Add(q);
                }

                DataSources.Clear();
                DataSources.AddRange(l);

                // Each pick list is copied into a new collection, so later changes to DataSources
                // do not reach it until this method runs again.
                Geographic2DDataSources =
                    new BindableCollection<QueryDataSource>(
                        AllDataSourcesOfType(DataModels.DbObservationType.Geographic2DObs));
                HeadingDataSources =
                    new BindableCollection<QueryDataSource>(
                        AllDataSourcesOfType(DataModels.DbObservationType.HeadingObs));
                VelocityDataSources =
                    new BindableCollection<QueryDataSource>(
                        AllDataSourcesOfType(DataModels.DbObservationType.VelocityHorizontalObs));

                // Because AllDataSourcesOfType yields None first, FirstOrDefault always picks None
                // here, matching the reset done when a session is chosen.
                SelectedGeographic2DDataSource = Geographic2DDataSources.FirstOrDefault();
                SelectedHeadingDataSource = HeadingDataSources.FirstOrDefault();
                SelectedVelocityDataSource = VelocityDataSources.FirstOrDefault();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Getting data sources: " + ex.Message, "Error", MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Both selections must exist because GetDataSources reads their Model.Id.
        /// </summary>
        public bool CanGetDataSources()
        {
            return SelectedDatabase != null && SelectedSession != null;
        }

        #endregion
        #region Data

        public ICommand QueryDataCommand
        {
            get
            {
                return queryDataCommand ?? (queryDataCommand = new AsyncDelegateCommand(
                           () => QueryData(), () => CanQueryData()));
            }
        }

        /// <summary>
        /// Clears earlier results, fetches the three selected sources in one service call, sorts
        /// the returned observations by each key's DbObservationType into typed raw lists and row
        /// view models, then builds the chart and switches to results mode.
        /// </summary>
        private async Task QueryData()
        {
            try
            {
                Geo2DObservations.Clear();
                HeadingObservations.Clear();
                VelocityHorizontalObservations.Clear();

                // Fresh lists leave the previous chart's series sources untouched until
                // ResultsTimeSeries is replaced below.
                geoObsResults = new List<Geographic2DObservation>();
                headingObsResults = new List<HeadingObservation>();
                velocityObsResults = new List<VelocityHorizontalObservation>();

                Dictionary<QueryDataSource, List<Observation>> obsDict =
                    await service.QueryData(SelectedDatabase.Model.Id, SelectedSession.Model.Id,
                        new[] {SelectedGeographic2DDataSource, SelectedHeadingDataSource, SelectedVelocityDataSource});

                // Each key's observations are filtered with OfType for its declared type, so items
                // of any other runtime type are dropped; a key whose type matches none of the
                // three is ignored.
                foreach (QueryDataSource ds in obsDict.Keys)
                {
                    List<Observation> obs = obsDict[ds];

                    if (ds.DbObservationType == DataModels.DbObservationType.Geographic2DObs)
                    {
                        geoObsResults.AddRange(obs.OfType<Geographic2DObservation>());
                        Geo2DObservations.AddRange(
                            geoObsResults.Select(s => new Geographic2DObservationViewModel(s))
                        );
                    }

                    if (ds.DbObservationType == DataModels.DbObservationType.HeadingObs)
                    {
                        headingObsResults.AddRange(obs.OfType<HeadingObservation>());
                        HeadingObservations.AddRange(
                            headingObsResults.Select(s => new HeadingObservationViewModel(s))
                        );
                    }

                    if (ds.DbObservationType == DataModels.DbObservationType.VelocityHorizontalObs)
                    {
                        velocityObsResults.AddRange(obs.OfType<VelocityHorizontalObservation>());
                        VelocityHorizontalObservations.AddRange(
                            velocityObsResults.Select(s => new VelocityHorizontalObservationViewModel(s))
                        );
                    }
                }

                // Series titles get the first velocity observation's ReferenceFrame appended; if
                // it prints as Ship, name1 becomes "Velocity X (Ship)". With no velocity results
                // the titles keep no suffix.
                string name1 = "Velocity X ";
                string name2 = "Velocity Y ";

                VelocityHorizontalObservation velObs = velocityObsResults.FirstOrDefault();
                if (velObs != null)
                {
                    name1 += string.Format("({0})", velObs.ReferenceFrame);
                    name2 += string.Format("({0})", velObs.ReferenceFrame);
                }

                // All five series are scatter plots against UtcTime on a time X axis. XPath and
                // YPath are property-path strings resolved on the observation objects, so renaming
                // those properties does not cause a compile error.
                MultiSeriesViewModel mvm = new MultiSeriesViewModel();

                mvm.SeriesSource.Add(
                    new SeriesViewModel()
                    {
                        Source = geoObsResults,
                        Brush = System.Windows.Media.Brushes.Aqua,
                        YAxisTitle = "Latitude (Deg)",
                        XAxisIsTime = true,
                        SeriesType = SeriesType.Scatter,
                        XPath = "UtcTime",
                        YPath = "Latitude.DecimalDegrees",
                        MarkerType = MarkerType.Circle,
                        SeriesTitle = "Latitude (Deg)"
                    }
                );

                mvm.SeriesSource.Add(
                    new SeriesViewModel()
                    {
                        SeriesTitle = "Longitude (Deg)",
                        Source = geoObsResults,
                        Brush = System.Windows.Media.Brushes.Orange,
                        YAxisTitle = "Longitude (Deg)",
                        XAxisIsTime = true,
                        SeriesType = SeriesType.Scatter,
                        XPath = "UtcTime",
                        YPath = "Longitude.DecimalDegrees",
                        MarkerType = MarkerType.Circle
                    }
                    );


                mvm.SeriesSource.Add(
                    new SeriesViewModel()
                    {
                        SeriesTitle = "Heading (Deg)",
                        Source = headingObsResults,
                        Brush = System.Windows.Media.Brushes.MediumPurple,
                        YAxisTitle = "Heading (Deg)",
                        XAxisIsTime = true,
                        SeriesType = SeriesType.Scatter,
                        XPath = "UtcTime",
                        YPath = "Heading.DecimalDegrees",
                        MarkerType = MarkerType.Square
                    }
                    );

                // Both velocity series plot DisplayValue, and their axis title takes its unit
                // abbreviation from SpeedPreferences.
                mvm.SeriesSource.Add(
                    new SeriesViewModel()
                    {
                        SeriesTitle = name1,
                        Source = velocityObsResults,
                        Brush = System.Windows.Media.Brushes.Red,
                        YAxisTitle = "Velocity (" + Common.Units.SpeedPreferences.DisplaySoundVelocityUnitAbbreviation + ")",
                        XAxisIsTime = true,
                        SeriesType = SeriesType.Scatter,
                        XPath = "UtcTime",
                        YPath = "VelocityX.DisplayValue",
                        MarkerType = MarkerType.Star
                    }
                    );

                mvm.SeriesSource.Add(
                    new SeriesViewModel()
                    {
                        SeriesTitle = name2,
                        Source = velocityObsResults,
                        Brush = System.Windows.Media.Brushes.Blue,
                        YAxisTitle = "Velocity (" + Common.Units.SpeedPreferences.DisplaySoundVelocityUnitAbbreviation + ")",
                        XAxisIsTime = true,
                        SeriesType = SeriesType.Scatter,
                        XPath = "UtcTime",
                        YPath = "VelocityY.DisplayValue",
                        MarkerType = MarkerType.Star
                    }
                    );

                // The chart is assigned before IsReadyToQuery is cleared, so it is already in
                // place when HasQueryResults becomes true.
                ResultsTimeSeries = mvm;
                IsReadyToQuery = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error querying data: " + ex.Message, "Error", MessageBoxButton.OK,
                    MessageBoxImage.Error);
                // On failure the view stays in query mode, and the lists cleared at the top stay
                // empty or partly filled.
                IsReadyToQuery = true;
            }
        }

        /// <summary>
        /// Requires a database, a session and a selected source for each of the three types; any
        /// selection with Id -1 blocks the query.
        /// </summary>
        public bool CanQueryData()
        {
            return SelectedDatabase != null
                   && SelectedSession != null
                   && SelectedGeographic2DDataSource != null && SelectedGeographic2DDataSource.Id != -1
                   && SelectedHeadingDataSource != null && SelectedHeadingDataSource.Id != -1
                   && SelectedVelocityDataSource != null && SelectedVelocityDataSource.Id != -1;
        }

        #endregion
        #region Display of results

        /// <summary>
        /// Row view models for the result grids, filled by QueryData from the matching raw lists.
        /// </summary>
        public BindableCollection<Geographic2DObservationViewModel> Geo2DObservations { get; }
        public BindableCollection<HeadingObservationViewModel> HeadingObservations { get; }
        public BindableCollection<VelocityHorizontalObservationViewModel> VelocityHorizontalObservations { get; set; }
        
        /// <summary>
        /// Replaced as a whole by QueryData on each successful query.
        /// </summary>
        public MultiSeriesViewModel ResultsTimeSeries
        {
            get { return resultsTimeSeries; }
            set
            {
                if (Equals(value, resultsTimeSeries)) return;
                resultsTimeSeries = value;
                NotifyOfPropertyChange(() => ResultsTimeSeries);
            }
        }


        #endregion
        #region Commands
        /// <summary>
        /// Backing fields for the lazily created command properties.
        /// </summary>
        private AsyncDelegateCommand getDatabasesCommand;
        private AsyncDelegateCommand getDataSourcesCommand;
        private AsyncDelegateCommand queryDataCommand;
        private RelayCommand closeResultsCommand;

        public ICommand CloseResultsCommand
        {
            get
            {
                return closeResultsCommand ?? (closeResultsCommand = new RelayCommand(
                           (param) => CloseResults(), (param) => CanCloseResults()));
            }
        }
        /// <summary>
        /// Only switches back to query mode; the result collections, raw lists and chart stay until
        /// the next QueryData call, so CanCalibrate can still pass.
        /// </summary>
        private void CloseResults()
        {
            IsReadyToQuery = true;

        }

        public bool CanCloseResults()
        {
            return true;
        }
        /// <summary>
        /// Asks the docking host to place this tool in the bottom pane.
        /// </summary>
        public override PaneLocation PreferredLocation =>
            PaneLocation.Bottom;

        #endregion
        #region Velocity Horizontal Calibration

        private DvlCalibration dvlCalibration;
        private AsyncDelegateCommand calibrateCommand;

        /// <summary>
        /// This setter raises change notification even when the same instance is assigned again.
        /// </summary>
        public DvlCalibration DvlCalibration
        {
            get
            {
                return dvlCalibration;
            }
            set
            {
                if (!ReferenceEquals(value, dvlCalibration))
                {
                    dvlCalibration = value;
                }
                NotifyOfPropertyChange(() => DvlCalibration);
            }
        }

        public ICommand CalibrateCommand
        {
            get
            {
                return
                    calibrateCommand ?? (calibrateCommand = new AsyncDelegateCommand(
                        () => Calibrate(),
                        () => CanCalibrate()));
            }
        }

        /// <summary>
        /// Looks up the coordinate reference system of the first position observation, builds a
        /// reprojector from it to the working system, creates the calibration from the three raw
        /// lists and opens it in its own window. First() relies on CanCalibrate having confirmed
        /// geoObsResults is not empty.
        /// </summary>
        private async Task Calibrate()
        {
            try
            {
                int crs = geoObsResults.First().CrsCode;

                // The code is searched first among horizontal systems, then among the source
                // geographic systems of projected systems; the first observation's code is applied
                // to all positions.
                IHorizontalCrs crsI = Geodesy.Instance.HorizontalSystems.FirstOrDefault(s => s.CrsCode == crs);
                if (crsI == null)
                {
                    crsI = Geodesy.Instance.ProjectedSystems.Select(s => s.SourceGeographic2DCrs).FirstOrDefault(
                        t => t.CrsCode == crs);
                }
                if (crsI == null)
                {
                    MessageBox.Show($"Cannot find Coordinate reference system with code {crs}. Cannot perform calibration", "Error", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                }

                // Positions are reprojected into Geodesy.Instance.Working, so the calibration runs
                // in that system.
                IReprojector reprojectorToWorking = ReprojectorFactory
                    .CreateFromCrs(crsI, Geodesy.Instance.Working,
                        Geodesy.Instance);


                DvlCalibration = new DvlCalibration(geoObsResults, headingObsResults, velocityObsResults,
                    reprojectorToWorking);
                DvlCalibrationViewModel rvm = new DvlCalibrationViewModel(DvlCalibration);

                // ShowWindow opens a non-modal, resizable window that starts at 950 by 700 and is
                // kept off the taskbar; this method returns without waiting for it to close.
                IoC.Get<IWindowManager>().ShowWindow(rvm, null, new Dictionary<string, object>()
                {
                    {"ShowInTaskbar", false},
                    {"ResizeMode", System.Windows.ResizeMode.CanResize},
                    {"SizeToContent", System.Windows.SizeToContent.Manual},
                    {"Height", 700d},
                    {"Width", 950d}
                }
                );
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// All three raw lists must be non-empty; they are null until the first query, so
        /// calibration stays disabled before one runs.
        /// </summary>
        public bool CanCalibrate()
        {
            return geoObsResults != null && geoObsResults.Any() &&
                   headingObsResults != null && headingObsResults.Any() &&
                   velocityObsResults != null && velocityObsResults.Any();
        }

        #endregion

    }
}
