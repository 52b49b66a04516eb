/*
 * Lets the user pick an archive database, then a session in it, then one position, one horizontal
 * velocity and one heading data source from that session. It loads the observations of each chosen
 * source, plots them together as time series, and builds a DVL calibration from them in a separate
 * window. Control runs through chained property setters: SetManager sets SelectedArchiveDatabase,
 * which calls AddSessions, which sets SelectedSession, which calls UpdateDataSources, which
 * rebuilds the per-type source lists. The three observation list fields are shared state, written
 * by the query methods and read by RunQuery, RunCalibration and CanRunCalibration.
 */
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Interfaces;
using ElleVo.DataArchive.Models;
using ElleVo.DataArchive.Query.Models;
using ElleVo.DataArchive.ViewModels;
using ElleVo.DatabaseConnection.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Charts.ViewModels;
using System.Data;
using ElleVo.Common.Time;
using System.Windows.Input;
using System.Windows.Media;
using ElleVo.NavViewCore.Observations;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ElleVo.DataArchive.VelocityHorizontalCalibration.Models;
using ElleVo.Geodetics;
using ElleVo.Configuration.License;
using ElleVo.Common.Units;
using ElleVo.Framework;
using DataSource = ElleVo.DataArchive.DataModels.DataSource;

namespace ElleVo.DataArchive.VelocityHorizontalCalibration.ViewModels
{
    /// <summary>
    /// Caliburn.Micro Screen supplies NotifyOfPropertyChange and Refresh. Every setter below uses
    /// them to push changes to the bound view.
    /// </summary>
    internal class VelocityHorizontalCalibrationDataQueryViewModel : Screen
    {
        private readonly IArchiveDatabaseService archiveDatabaseService;
        private readonly IConnectionProvider connectionProvider;
        private readonly IAppFeatures appFeatures;

        /// <summary>
        /// Starts at 1 and is replaced by the Id of each non-null SelectedArchiveDatabase. A null
        /// selection leaves the previous id in place. CreateDataService reads it in
        /// UpdateDataSources and in each query method.
        /// </summary>
        private int databaseId = 1;
        private ArchiveDatabaseManager manager;
        /// <summary>
        /// queryStartUtc and queryEndUtc are set by Initialize to the span of all active or
        /// finalized archives. AddSessions uses that span to choose which sessions to list.
        /// </summary>
        private DateTime queryStartUtc;
        private DateTime queryEndUtc;
        private bool showQueryResults;

        /// <summary>
        /// Passed by PerformQuery as the interval argument of QueryObservationsAsync.
        /// </summary>
        private TimeSpan? minimumInterval;
        /// <summary>
        /// Initialize seeds these with DateTime.MaxValue and DateTime.MinValue, so the first
        /// archive it visits replaces both. With no qualifying archive they stay inverted. A
        /// session would then have to end at MaxValue and start at MinValue to pass the AddSessions
        /// filter.
        /// </summary>
        private DateTime minAvailableUtc;
        private DateTime maxAvailableUtc;

        private string selectedPositionObservationType;
        private string selectedVelocityObservationType;
        private string selectedHeadingObservationType;

        /// <summary>
        /// These are null until the first query and are replaced by each run of the matching
        /// Run*Query method. CanRunCalibration requires all three to be non-null and non-empty.
        /// </summary>
        private IList<Geographic2DObs> geographic2DObservations;
        private IList<VelocityHorizontalObs> velocityHorizontalObservations;
        private IList<HeadingObs> headingObservations;
        /// <summary>
        /// Assigned by RunCalibration and handed to the DvlCalibrationViewModel it opens.
        /// </summary>
        private DvlCalibration dvlCalibration;

        private SessionViewModel selectedSession;
        private bool sessionSelected;
        private MultiSeriesViewModel resultsTimeSeries;

        /// <summary>
        /// appFeatures is stored before the null checks and is not itself checked. IsEnabled
        /// dereferences it.
        /// </summary>
        public VelocityHorizontalCalibrationDataQueryViewModel(IArchiveDatabaseService service, IConnectionProvider connectionProvider, IAppFeatures appFeatures)
        {
            this.appFeatures = appFeatures;
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }
            if (connectionProvider == null)
            {
                throw new ArgumentNullException("connectionProvider");
            }
            archiveDatabaseService = service;
            this.connectionProvider = connectionProvider;
            // Both collections must exist before the branch below. When the service is already
            // initialized, SetManager runs inside this constructor and goes through AddSessions
            // and UpdateDataSources, which fill these collections.
            DataSources = new BindableCollection<QueryDataSource>();
            Sessions = new ObservableCollection<SessionViewModel>();

            if (archiveDatabaseService.Initialized)
            {
                SetManager(archiveDatabaseService.DatabaseManager);
            }
            else
            {
                // OnServiceInitializationComplete unsubscribes itself, so the deferred setup runs
                // once.
                archiveDatabaseService.InitializationComplete += OnServiceInitializationComplete;
            }
        }
        /// <summary>
        /// Driven only by the license feature flag, so the view can disable the whole screen when
        /// DVL calibration is not licensed.
        /// </summary>
        public bool IsEnabled
        {
            get { return appFeatures.HasDvlCalibration; }
        }
        public string SelectedPositionObservationType
        {
            get { return selectedPositionObservationType; }

            set
            {
                if (selectedPositionObservationType != value)
                {
                    // HasSelectedPositionObservationType is computed from this field, so its
                    // notification is raised with the property's own.
                    selectedPositionObservationType = value;
                    NotifyOfPropertyChange(() => SelectedPositionObservationType);
                    NotifyOfPropertyChange(() => SelectedPositionObservationType);
                    NotifyOfPropertyChange(() => HasSelectedPositionObservationType);
                }
            }
        }

        public bool HasSelectedPositionObservationType
        {
            get { return selectedPositionObservationType != null; }
        }

        public string SelectedVelocityObservationType
        {
            get { return selectedVelocityObservationType; }

            set
            {
                if (selectedVelocityObservationType != value)
                {
                    // Same pattern as the position type: the Has property reads the field and is
                    // notified together with it.
                    selectedVelocityObservationType = value;
                    NotifyOfPropertyChange(() => SelectedVelocityObservationType);
                    NotifyOfPropertyChange(() => SelectedVelocityObservationType);
                    NotifyOfPropertyChange(() => HasSelectedVelocityObservationType);
                }
            }
        }

        public bool HasSelectedVelocityObservationType
        {
            get { return selectedVelocityObservationType != null; }
        }
        public string SelectedHeadingObservationType
        {
            get { return selectedHeadingObservationType; }

            set
            {
                if (selectedHeadingObservationType != value)
                {
                    // Same pattern again for heading; HasSelectedHeadingObservationType turns true
                    // for any non-null string.
                    selectedHeadingObservationType = value;
                    NotifyOfPropertyChange(() => SelectedHeadingObservationType);
                    NotifyOfPropertyChange(() => SelectedHeadingObservationType);
                    NotifyOfPropertyChange(() => HasSelectedHeadingObservationType);
                }
            }
        }

        public bool HasSelectedHeadingObservationType
        {
            get { return selectedHeadingObservationType != null; }
        }

        /// <summary>
        /// The notification is raised even when the same instance is assigned again, so the view
        /// rebinds on every assignment.
        /// </summary>
        public DvlCalibration DvlCalibration
        {
            get { return dvlCalibration; }
            set
            {
                if (!ReferenceEquals(value, dvlCalibration))
                {
                    dvlCalibration = value;
                }
                NotifyOfPropertyChange("DvlCalibration");
            }
        }

        /// <summary>
        /// The setter is private. RunQuery sets it to true after building the chart, and
        /// CloseQueryResults sets it to false.
        /// </summary>
        public bool ShowQueryResults
        {
            get { return showQueryResults; }

            private set
            {
                if (value == showQueryResults)
                {
                    return;
                }

                showQueryResults = value;
                NotifyOfPropertyChange("ShowQueryResults");
            }
        }

        public SessionViewModel SelectedSession
        {
            get { return selectedSession; }
            set
            {
                // Returning on an equal value keeps the data source lists and their selections
                // from being rebuilt needlessly.
                if (value == selectedSession)
                {
                    return;
                }

                selectedSession = value;
                NotifyOfPropertyChange(nameof(SelectedSession));
                // Keeps SessionSelected in step before UpdateDataSources runs, so bindings on it
                // see the new state first.
                SessionSelected = selectedSession != null;
                // A null session, as set in AddSessions, skips the query inside UpdateDataSources
                // and leaves the source lists emptied.
                UpdateDataSources(selectedSession);
            }
        }

        public bool SessionSelected
        {
            get { return sessionSelected; }
            private set
            {
                if (value == sessionSelected)
                {
                    return;
                }

                sessionSelected = value;
                NotifyOfPropertyChange(nameof(SessionSelected));
            }
        }

        public ObservableCollection<SessionViewModel> Sessions { get; set; }

        /// <summary>
        /// Private and set only by Initialize. It notifies QueryStartDisplayTime too, because the
        /// display value is derived from the same field.
        /// </summary>
        private DateTime QueryStartUtc
        {
            get { return queryStartUtc; }

            set
            {
                if (value == queryStartUtc)
                {
                    return;
                }

                queryStartUtc = value;
                NotifyOfPropertyChange(() => QueryStartUtc);
                NotifyOfPropertyChange(() => QueryStartDisplayTime);
            }
        }

        /// <summary>
        /// The getter converts the stored UTC value with ToDisplayKind. The setter writes the bound
        /// value straight into queryStartUtc and notifies only this property.
        /// </summary>
        public DateTime QueryStartDisplayTime
        {
            get { return queryStartUtc.ToDisplayKind(); }

            set
            {

                queryStartUtc = value;
                NotifyOfPropertyChange(() => QueryStartDisplayTime);
            }
        }

        /// <summary>
        /// Mirrors QueryStartUtc for the end of the range, and is set only by Initialize.
        /// </summary>
        private DateTime QueryEndUtc
        {
            get { return queryEndUtc; }

            set
            {
                if (value == queryEndUtc)
                {
                    return;
                }

                queryEndUtc = value;
                NotifyOfPropertyChange(() => QueryEndUtc);
                NotifyOfPropertyChange(() => QueryEndDisplayTime);
            }
        }

        /// <summary>
        /// The getter converts with ToDisplayKind. The setter stores the value as given and
        /// notifies only this property.
        /// </summary>
        public DateTime QueryEndDisplayTime
        {

            get { return queryEndUtc.ToDisplayKind(); }

            set
            {
                queryEndUtc = value;
                NotifyOfPropertyChange(() => QueryEndDisplayTime);
            }
        }

        public MultiSeriesViewModel ResultsTimeSeries
        {
            get
            {
                return resultsTimeSeries;
            }
            set
            {
                // Object.Equals is used, so assigning the same chart instance raises nothing.
                if (Equals(value, resultsTimeSeries))
                {
                    return;
                }
                resultsTimeSeries = value;
                NotifyOfPropertyChange(nameof(ResultsTimeSeries));
            }
        }

        private void OnServiceInitializationComplete(object sender, EventArgs e)
        {
            // Unsubscribing before SetManager makes the handler one-shot, even if the service
            // raises the event again.
            archiveDatabaseService.InitializationComplete -= OnServiceInitializationComplete;
            SetManager(archiveDatabaseService.DatabaseManager);
        }

        private void OnManagerInitializationComplete(object sender, EventArgs e)
        {
            // One-shot like the service handler. It then fills the list and selects its last
            // entry, or null when the list is empty.
            manager.InitializationComplete -= OnManagerInitializationComplete;
            AvailableDatabases = manager.AllCurrentArchiveDatabases().ToList();
            SelectedArchiveDatabase = AvailableDatabases.LastOrDefault();
        }

        /// <summary>
        /// When the manager is already initialized, assigning SelectedArchiveDatabase triggers
        /// AddSessions; otherwise that waits for the manager's event, which fills and selects the
        /// databases the same way.
        /// </summary>
        private void SetManager(ArchiveDatabaseManager archiveDatabaseManager)
        {
            manager = archiveDatabaseManager;
            if (manager.Initialized)
            {
                AvailableDatabases = manager.AllCurrentArchiveDatabases().ToList();
                SelectedArchiveDatabase = AvailableDatabases.LastOrDefault();
            }
            else
            {
                manager.InitializationComplete += OnManagerInitializationComplete;
            }

        }


        /// <summary>
        /// The range spans every active or finalized archive, not just the selected one. For
        /// example, archives covering 01:00–05:00 and 03:00–09:00 give 01:00 to 09:00.
        /// </summary>
        private void Initialize()
        {
            minAvailableUtc = DateTime.MaxValue;
            maxAvailableUtc = DateTime.MinValue;

            foreach (ArchiveDatabase archive in manager.AllCurrentArchiveDatabases().Where(i => i.State == ArchiveDatabaseState.Active || i.State == ArchiveDatabaseState.Finalized))
            {
                DateTime minimumTimeUtc = archive.MinimumTimeUtc;
                DateTime maximumTimeUtc = archive.MaximumTimeUtc;

                if (minimumTimeUtc < minAvailableUtc)
                {
                    minAvailableUtc = minimumTimeUtc;
                }
                if (maximumTimeUtc > maxAvailableUtc)
                {
                    maxAvailableUtc = maximumTimeUtc;
                }
            }

            // Going through the private properties notifies the display-time properties as well.
            QueryStartUtc = minAvailableUtc;
            QueryEndUtc = maxAvailableUtc;
        }

        /// <summary>
        /// Order matters here. Initialize refreshes the range before the session filter reads it.
        /// SelectedSession is set to null before Clear, so the data source lists are emptied and no
        /// removed session stays selected. The final assignment selects the last listed session, or
        /// null, and that runs UpdateDataSources.
        /// </summary>
        private void AddSessions()
        {
            Initialize();
            SelectedSession = null;
            Sessions.Clear();
            if (selectedArchiveDatabase != null)
            {
                // The context is disposed as soon as the sessions have been copied into
                // SessionViewModel objects. Nothing outside this block holds it.
                using (var context = DataArchiveContext.Create(connectionProvider, selectedArchiveDatabase.DatabaseName))
                {
                    // A session is kept when it overlaps the range at all, endpoints included.
                    // With a range of 02:00–06:00, a session from 01:00–03:00 is kept, one from
                    // 06:00–07:00 is kept, and one from 07:00–08:00 is dropped.
                    foreach (var session in context.Sessions
                        .Where(s => QueryStartUtc <= s.UtcEndTime && s.UtcStartTime <= QueryEndUtc))
                    {
                        Sessions.Add(new SessionViewModel(session.Id, session.UtcStartTime, session.UtcEndTime));
                    }
                }
            }
            SelectedSession = Sessions.LastOrDefault();
        }

        /// <summary>
        /// This has no change notification. It is always assigned just before
        /// SelectedArchiveDatabase, whose Refresh call updates every binding, this list included.
        /// </summary>
        public List<ArchiveDatabase> AvailableDatabases { get; set; }
        private ArchiveDatabase selectedArchiveDatabase;
        /// <summary>
        /// There is no equality check, so assigning the current database again still reruns Refresh
        /// and AddSessions, which reloads the sessions and data sources.
        /// </summary>
        public ArchiveDatabase SelectedArchiveDatabase
        {
            get { return selectedArchiveDatabase; }
            set
            {
                selectedArchiveDatabase = value;
                if (selectedArchiveDatabase != null)
                {
                    databaseId = selectedArchiveDatabase.Id;
                }
                // Refresh raises change notification for all properties before AddSessions changes
                // the session state.
                Refresh();
                AddSessions();
                NotifyOfPropertyChange(nameof(SelectedArchiveDatabase));
            }
        }

        /// <summary>
        /// Builds a leaf node with an empty child list. UpdateDataSources rebuilds top-level nodes
        /// with their real children. A non-null ObservationTypeId is cast directly to
        /// DbObservationType.
        /// </summary>
        private QueryDataSource ToQueryDataSource(DataSource ds)
        {
            int id = ds.Id;
            string name = ds.Name;
            int? parentId = ds.ParentId;
            DbObservationType? dbobsType = ds.ObservationTypeId != null ? (DbObservationType?)ds.ObservationTypeId : null;
            List<QueryDataSource> children = new List<QueryDataSource>();
            return new QueryDataSource(id, name, parentId, dbobsType, children);
        }

        private void UpdateDataSources(SessionViewModel selectedSession)
        {
            try
            {
                // Cleared before querying, so a failure caught below leaves the source tree empty
                // and the per-type lists rebuilt after it hold only QueryDataSource.None.
                DataSources.Clear();

                // With no session, the data service is never created. Only the clearing above and
                // the list rebuilding after the try block take effect.
                if (selectedSession != null)
                using (var service = archiveDatabaseService.CreateDataService(databaseId))
                {
                    // ToList pulls the matching rows while the service is open. The Select after
                    // it is deferred, so each enumeration of allQueryDataSources builds new
                    // QueryDataSource objects from that list.
                    var allQueryDataSources = service.Context.DataSources.Where(s => s.SessionId == selectedSession.SessionId).ToList().Select(s => ToQueryDataSource(s));
                    var toplevelQueryDataSources = new List<QueryDataSource>();

                    // Nodes without a ParentId become roots. Helpers.Hierarchize receives the flat
                    // sequence and the root id and returns the child list used for the rebuilt
                    // node.
                    foreach (QueryDataSource ds in allQueryDataSources.Where(s => !s.ParentId.HasValue))
                    {
                        var children = Helpers.Hierarchize(allQueryDataSources, ds.Id);
                        var toplevel = new QueryDataSource(ds.Id, ds.Name, ds.ParentId, ds.DbObservationType, children);
                        toplevelQueryDataSources.Add(toplevel);
                    }

                    DataSources.Clear();
                    DataSources.AddRange(toplevelQueryDataSources);
                }
            }
            catch (Exception ex)
            {
                // The error is shown and execution falls through. The per-type lists are still
                // rebuilt from whatever DataSources holds.
                MessageBox.Show($"Cannot load data sources for the selected session. {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Each list starts with QueryDataSource.None, followed by the sources of that type
            // found anywhere in the tree.
            Geographic2DDataSources = new BindableCollection<QueryDataSource>(AllDataSourcesOfType(DbObservationType.Geographic2DObs));
            HeadingDataSources = new BindableCollection<QueryDataSource>(AllDataSourcesOfType(DbObservationType.HeadingObs));
            VelocityDataSources = new BindableCollection<QueryDataSource>(AllDataSourcesOfType(DbObservationType.VelocityHorizontalObs));
            // Clearing all three selections leaves CanRunQuery false until the user picks a source
            // in each list again.
            SelectedGeographic2DDataSource = null;
            SelectedHeadingDataSource = null;
            SelectedVelocityDataSource = null;
        }

        /// <summary>
        /// Walks up the Parent chain and prepends each ancestor name with a '|' separator. A source
        /// "C" under "B" under "A" gives "A|B|C".
        /// </summary>
        private static String DataSourceFullName(DataSource source, List<DataSource> allSources)
        {
            String fullname = source.Name;
            while (source.Parent != null)
            {
                fullname = fullname.Insert(0, source.Parent.Name + "|");
                source = source.Parent;
            }

            return fullname;
        }

        public BindableCollection<QueryDataSource> DataSources { get; }
        /// <summary>
        /// A lazy flattening of the tree. Each non-null root contributes everything its All
        /// property yields, and it is re-read from DataSources on every enumeration.
        /// </summary>
        private IEnumerable<QueryDataSource> AllDataSources
        {
            get
            {
                foreach (QueryDataSource queryDataSource in DataSources)
                {
                    if (queryDataSource != null)
                    {
                        foreach (QueryDataSource querySource in queryDataSource.All)
                        {
                            yield return querySource;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// QueryDataSource.None is always the first item, so even a type with no sources yields a
        /// one-item list. Sources whose type is null never match.
        /// </summary>
        private IEnumerable<QueryDataSource> AllDataSourcesOfType(DbObservationType dbType)
        {
            yield return QueryDataSource.None;
            foreach (QueryDataSource source in AllDataSources.Where(s => s.DbObservationType == dbType))
            {
                yield return source;
            }
        }

        private BindableCollection<QueryDataSource> geographic2DDataSources;
        public BindableCollection<QueryDataSource> Geographic2DDataSources
        {
            get { return geographic2DDataSources; }
            set
            {
                if (Equals(value, geographic2DDataSources))
                {
                    return;
                }

                geographic2DDataSources = value;
                NotifyOfPropertyChange(nameof(Geographic2DDataSources));
            }
        }

        private QueryDataSource selectedGeographic2DDataSource;
        public QueryDataSource SelectedGeographic2DDataSource
        {
            get { return selectedGeographic2DDataSource; }
            set
            {
                if (Equals(value, selectedGeographic2DDataSource))
                {
                    return;
                }
                selectedGeographic2DDataSource = value;
                NotifyOfPropertyChange(nameof(SelectedGeographic2DDataSource));
            }
        }

        private BindableCollection<QueryDataSource> headingDataSources;
        public BindableCollection<QueryDataSource> HeadingDataSources
        {
            get { return headingDataSources; }
            set
            {
                if (Equals(value, headingDataSources))
                {
                    return;
                }
                headingDataSources = value;
                NotifyOfPropertyChange(nameof(HeadingDataSources));
            }
        }

        private QueryDataSource selectedHeadingDataSource;
        public QueryDataSource SelectedHeadingDataSource
        {
            get { return selectedHeadingDataSource; }
            set
            {
                if (Equals(value, selectedHeadingDataSource))
                {
                    return;
                }
                selectedHeadingDataSource = value;
                NotifyOfPropertyChange(nameof(SelectedHeadingDataSource));
            }
        }

        private BindableCollection<QueryDataSource> velocityDataSources;
        public BindableCollection<QueryDataSource> VelocityDataSources
        {
            get { return velocityDataSources; }
            set
            {
                if (Equals(value, velocityDataSources))
                {
                    return;
                }
                velocityDataSources = value;
                NotifyOfPropertyChange(nameof(VelocityDataSources));
            }
        }

        private QueryDataSource selectedVelocityDataSource;
        public QueryDataSource SelectedVelocityDataSource
        {
            get { return selectedVelocityDataSource; }
            set
            {
                if (Equals(value, selectedVelocityDataSource))
                {
                    return;
                }

                selectedVelocityDataSource = value;

                NotifyOfPropertyChange(nameof(SelectedVelocityDataSource));
            }
        }

        public ICommand RunQueryCommand
        {
            // A new command object is built on every read of the property. Its can-execute check
            // is CanRunQuery.
            get { return new AsyncDelegateCommand(() => RunQuery(), () => CanRunQuery()); }
        }

        public bool CanRunQuery()
        {
            // Only non-null is checked. QueryDataSource.None is a non-null entry, so choosing it
            // in every list also passes.
            return SelectedGeographic2DDataSource != null && SelectedVelocityDataSource != null && selectedHeadingDataSource != null;
        }

        /// <summary>
        /// Observations come from ArchiveQuery over the database manager. The selected session's
        /// start and end replace the Initialize range whenever a session is selected.
        /// </summary>
        private async Task<IList<T>> PerformQuery<T>(Guid dataSourceId) where T : BaseObs
        {
            ArchiveQuery<T> query = new ArchiveQuery<T>(archiveDatabaseService.DatabaseManager);
            DateTime start = this.queryStartUtc;
            DateTime end = this.queryEndUtc;
            if(selectedSession != null)
            {
                start = selectedSession.Start;
                end = selectedSession.End;
            }
            return await query.QueryObservationsAsync(dataSourceId, start, end, minimumInterval, -1);
        }

        /// <summary>
        /// The three queries run one after another, and each returns early without touching its
        /// list when CanRunQuery is false. The chart below is built from the fields those queries
        /// left.
        /// </summary>
        private async Task RunQuery()
        {
            await RunPositionQuery();
            await RunVelocityQuery();
            await RunHeadingQuery();
            var velocityXhorSeriesName = "Velocity X ";
            var velocityYhorSeriesName = "Velocity Y ";

            // Converted once with ToObs and shared by both velocity series, which read different
            // components of the same objects.
            var allVelocity = velocityHorizontalObservations.Select(s => s.ToObs()).ToList();

            var firstVelocity = allVelocity.FirstOrDefault();

            // Only the first observation's reference frame labels the series. For example,
            // "Velocity X " becomes "Velocity X (frame)" when that observation's ReferenceFrame
            // prints as "frame".
            if (firstVelocity != null)
            {
                velocityXhorSeriesName += String.Format("({0})", firstVelocity.ReferenceFrame);
                velocityYhorSeriesName += String.Format("({0})", firstVelocity.ReferenceFrame);
            }

            var resultsTimeSeries = new MultiSeriesViewModel();

            // Latitude and longitude share the same source list and time axis and differ only in
            // YPath and styling.
            resultsTimeSeries.SeriesSource.Add(new SeriesViewModel
            {
                Source = geographic2DObservations,
                Brush = Brushes.Aqua,
                YAxisTitle = "Latitude (Deg)",
                XAxisIsTime = true,
                SeriesType = Common.Charts.Behaviors.SeriesType.LineSeries,
                XPath = nameof(Geographic2DObs.UtcTime),
                YPath = nameof(Geographic2DObs.Latitude),
                MarkerType = MarkerType.Circle,
                SeriesTitle = "Latitude (Deg)"
            });

            resultsTimeSeries.SeriesSource.Add(new SeriesViewModel()
            {
                SeriesTitle = "Longitude (Deg)",
                Source = geographic2DObservations,
                Brush = Brushes.Orange,
                YAxisTitle = "Longitude (Deg)",
                XAxisIsTime = true,
                SeriesType = Common.Charts.Behaviors.SeriesType.LineSeries,
                XPath = nameof(Geographic2DObs.UtcTime),
                YPath = nameof(Geographic2DObs.Longitude),
                MarkerType = MarkerType.Circle
            });
            resultsTimeSeries.SeriesSource.Add(new SeriesViewModel()
            {
                SeriesTitle = "Heading (Deg)",
                Source = headingObservations,
                Brush = Brushes.MediumPurple,
                YAxisTitle = "Heading (Deg)",
                XAxisIsTime = true,
                SeriesType = Common.Charts.Behaviors.SeriesType.LineSeries,
                XPath = nameof(HeadingObs.UtcTime),
                YPath = nameof(HeadingObs.Heading),
                MarkerType = MarkerType.LineDash
            });
            resultsTimeSeries.SeriesSource.Add(new SeriesViewModel()
            {
                SeriesTitle = velocityXhorSeriesName,
                Source = allVelocity,
                Brush = Brushes.Red,
                YAxisTitle = "Velocity (" + SpeedPreferences.DisplaySoundVelocityUnitAbbreviation + ")",
                XAxisIsTime = true,
                SeriesType = Common.Charts.Behaviors.SeriesType.LineSeries,
                XPath = nameof(BaseObs.UtcTime),
                YPath = "VelocityX.DisplayValue",
                MarkerType = MarkerType.DataPoint
            });
            resultsTimeSeries.SeriesSource.Add(new SeriesViewModel()
            {
                SeriesTitle = velocityYhorSeriesName,
                Source = allVelocity,
                Brush = Brushes.Blue,
                YAxisTitle = "Velocity (" + SpeedPreferences.DisplaySoundVelocityUnitAbbreviation + ")",
                XAxisIsTime = true,
                SeriesType = Common.Charts.Behaviors.SeriesType.LineSeries,
                XPath = nameof(BaseObs.UtcTime),
                YPath = "VelocityY.DisplayValue",
                MarkerType = MarkerType.DataPoint
            });
            // The chart is assigned only after every series is added, so the view receives it
            // complete, and the results panel is shown after that.
            ResultsTimeSeries = resultsTimeSeries;
            ShowQueryResults = true;

        }

        private async Task RunPositionQuery()
        {
            if (!CanRunQuery())
            {
                return;
            }
            // A fresh data service is opened and disposed for this one query. The filter sets only
            // DataSourceId.
            using (var service = archiveDatabaseService.CreateDataService(databaseId))
            {
                var filters = new ObservationFilterDefinition();
                filters.DataSourceId = SelectedGeographic2DDataSource.Id;
                geographic2DObservations = await service.GetObservationsAsync<Geographic2DObs>(filters);
            }
        }

        private async Task RunVelocityQuery()
        {
            if (!CanRunQuery())
            {
                return;
            }
            // Same pattern as the position query, and it fills the list that RunQuery converts for
            // the velocity series.
            using (var service = archiveDatabaseService.CreateDataService(databaseId))
            {
                var filters = new ObservationFilterDefinition();
                filters.DataSourceId = SelectedVelocityDataSource.Id;
                velocityHorizontalObservations = await service.GetObservationsAsync<VelocityHorizontalObs>(filters);
            }
        }

        private async Task RunHeadingQuery()
        {
            if (!CanRunQuery())
            {
                return;
            }
            // Same pattern again, and it fills the list that RunQuery plots as heading and that
            // RunCalibration converts.
            using (var service = archiveDatabaseService.CreateDataService(databaseId))
            {
                var filters = new ObservationFilterDefinition();
                filters.DataSourceId = selectedHeadingDataSource.Id;
                headingObservations = await service.GetObservationsAsync<HeadingObs>(filters);
            }
        }

        public ICommand CloseResultsCommand
        {
            // A new command object is built on each read. Closing only hides the panel, so the
            // loaded observations stay available to CalibrateCommand.
            get { return new DelegateCommand(CloseQueryResults); }
        }

        private void CloseQueryResults()
        {
            ShowQueryResults = false;
        }

        /// <summary>
        /// Created on first read and cached, so the view keeps one command instance. Its
        /// can-execute check is CanRunCalibration.
        /// </summary>
        private ICommand runCalibrationCommand;
        public ICommand CalibrateCommand
        {
            get
            {
                if (runCalibrationCommand == null)
                {
                    runCalibrationCommand = new RelayCommand(param => RunCalibration(), param => CanRunCalibration());
                }
                return runCalibrationCommand;
            }
        }

        /// <summary>
        /// Depends on CanRunCalibration having held, because First() throws on an empty position
        /// list. The first position observation's CrsCode chooses the coordinate system for every
        /// observation.
        /// </summary>
        public void RunCalibration()
        {
            int? epsg = geographic2DObservations.First().CrsCode;

            // Horizontal systems are searched first. If none matches, the base geographic CRS of
            // each projected system is checked, so a code that names only a projection's base
            // system is still found.
            var crs = Geodesy.Instance.HorizontalSystems.FirstOrDefault(s => s.CrsCode == epsg);

            if (crs == null)
            {
                crs = Geodesy.Instance.ProjectedSystems.Select(s => s.SourceGeographic2DCrs).FirstOrDefault(t => t.CrsCode == epsg);
            }

            if (crs == null)
            {
                MessageBox.Show($"Cannot find Coordinate reference system with code {epsg}. Cannot perform calibration", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The reprojector maps from the observations' CRS to the working system of the Geodesy
            // instance. The DvlCalibration is given the reprojector together with the
            // observations.
            IReprojector workingReproj = ReprojectorFactory.CreateFromCrs(crs, Geodesy.Instance.Working, Geodesy.Instance);

            var geo2Obs = geographic2DObservations.Select(s => s.ToObs()).ToList();
            var heading = headingObservations.Select(s => s.ToObs()).ToList();
            var vel = velocityHorizontalObservations.Select(s => s.ToObs()).ToList();
            // Setting the property rather than the field raises DvlCalibration's change
            // notification, and the view model below is built from the field that setter just
            // assigned.
            DvlCalibration = new DvlCalibration(geo2Obs, heading, vel, workingReproj);

            DvlCalibrationViewModel viewModel = new DvlCalibrationViewModel(dvlCalibration);
            IWindowManager wm = IoC.Get<IWindowManager>();
            // These values are passed to the window manager as window property settings: hidden
            // from the taskbar, resizable, and a fixed 950 by 700 size instead of sizing to
            // content.
            var settings = new Dictionary<string, object>
            {
                { "ShowInTaskbar", false },
                { "ResizeMode", System.Windows.ResizeMode.CanResize },
                { "SizeToContent", System.Windows.SizeToContent.Manual },
                { "Height", 700d },
                { "Width", 950d }
            };
            // ShowWindow opens the calibration window without a context argument and returns
            // without waiting for it to close.
            wm.ShowWindow(viewModel, null, settings);
        }

        public bool CanRunCalibration()
        {
            // All three lists must be non-null and hold at least one item. An empty result from
            // any query keeps calibration disabled.
            return headingObservations != null && headingObservations.Any() &&
                  velocityHorizontalObservations != null && velocityHorizontalObservations.Any() &&
                  geographic2DObservations != null && geographic2DObservations.Any();
        }


    }
}
