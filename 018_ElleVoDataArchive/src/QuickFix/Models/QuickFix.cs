/*
 * Captures a "quick fix" when its configured hotkey is pressed: it grabs camera frames, asks the
 * user to name the fix, stores a new session with its data sources and recent observations, then
 * saves the fix with its positions and can forward positions as waypoints. ApplyConfig is the hub:
 * it rebuilds the data source list and snapshot collectors, upserts the fix source record and
 * registers the hotkey, so Load or UpdateConfig must run before a fix can be taken.
 * CreateSessionAsync fills dataSourceMapper, which AddObservations and UpdateQuickFixItemsAsync
 * then read, so that order inside TakeFix must be kept.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.VideoCommon;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.Query.Models;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Models;
using ElleVo.DataArchive.QuickFix.ViewModels;
using ElleVo.DatabaseConnection.Models;
using ElleVo.Framework;
using ElleVo.NavViewCore.Attributes.Models;
using ElleVo.NavViewCore.NHotKey;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using DataArchiveModelHelpers = ElleVo.DataArchive.DataAccess.DatabaseMappers;
using DomainEntities = ElleVo.DataArchive.DataModels;
using DataSource = ElleVo.NavViewCore.Observations.DataSource;
using ElleVo.Common.Time;

namespace ElleVo.DataArchive.QuickFix.Models
{
    /// <summary>
    /// One configured quick fix. It pairs the stored configuration with the live observation
    /// collectors and the database rows it writes to.
    /// </summary>
    class QuickFix : IUniqueName, IXSerializable, IHaveDataSources
    {
        private readonly IQuickFixControl quickFixControl;
        private readonly OnDemandDatabase eventDatabase;
        /// <summary>
        /// Created lazily by EnsureDataWriter on the first fix that has observations, then reused
        /// for later fixes.
        /// </summary>
        private DataCacheWriterManager dataWriter;
        private readonly IConnectionProvider connectionProvider;
        /// <summary>
        /// Live data sources chosen by the current config, rebuilt by each ApplyConfig. Sources
        /// that are not selectable stay in this list, so they still get session rows, but they get
        /// no collector.
        /// </summary>
        private readonly List<DataSource> dataSources;
        /// <summary>
        /// Latest observation per data source, filled by the collectors and read through a
        /// SnapShotObservationCollectorReader when a fix is taken.
        /// </summary>
        private readonly ObservationSnapshotCache observationSnapShotCache;
        /// <summary>
        /// Links each live data source to the database row created for it in the most recent
        /// session. Entries are overwritten per session and never removed here.
        /// </summary>
        private readonly Dictionary<DataSource, DomainEntities.DataSource> dataSourceMapper;
        private readonly SnapShotObservationCollectors observationCollectors;
        private readonly IReadOnlyList<IFrameSourceProvider> frameSourceProviders;
        private readonly IReadOnlyList<IAcceptPosition> positionOutputHandlers;
        /// <summary>
        /// 0 when idle, 1 while a fix is being taken. It is switched with Interlocked so concurrent
        /// hotkey events cannot both pass the gate.
        /// </summary>
        private int quickFixInUse;

        public event EventHandler ConfigChanged;

        public QuickFix(IQuickFixControl quickFixControl, OnDemandDatabase eventDatabase, IConnectionProvider connectionProvider,
            IReadOnlyList<IAcceptPosition> positionOutputHandlers)
        {
            Config = new QuickFixConfig();
            this.quickFixControl = quickFixControl;
            this.eventDatabase = eventDatabase;
            this.connectionProvider = connectionProvider;
            this.positionOutputHandlers = positionOutputHandlers;
            // Providers are resolved from the IoC container once; FrameSources re-enumerates their
            // current frames on every access.
            frameSourceProviders = Caliburn.Micro.IoC.GetAll<IFrameSourceProvider>().ToList();
            dataSources = new List<DataSource>();
            observationCollectors = new SnapShotObservationCollectors();
            observationSnapShotCache = new ObservationSnapshotCache();
            dataSourceMapper = new Dictionary<DataSource, DomainEntities.DataSource>();
        }

        public IReadOnlyList<DataSource> DataSources => dataSources;
        public QuickFixConfig Config { get; private set; }

        public Guid Id => Config.Id;
        public string Name => Config.Name;
        public string Description => Config.Description;
        public Key Key => Config.Key;

        /// <summary>
        /// Builds a fresh list on each call, so a lookup inside a loop re-queries every provider
        /// each time.
        /// </summary>
        public IReadOnlyList<IFrameSource> FrameSources => 
            frameSourceProviders.SelectMany(i => i.FrameSources).ToList();

        /// <summary>
        /// Names of the values stored per fix: the three fixed names first, then each configured
        /// attribute label, then each image source template name, in config order.
        /// </summary>
        public IEnumerable<string> GetPerFixAttributes()
        {
            yield return FixNameAttribute;
            yield return FixTimeStampAttribute;
            yield return FixDescriptionAttribute;

            foreach (var item in Config.Attributes)
                yield return item.Label;

            foreach (var item in Config.ImageSources)
                yield return item.TemplateName;
        }

        /// <summary>
        /// Names of the seven per-source values, always in the same fixed order.
        /// </summary>
        public IEnumerable<string> GetSourceAttributes()
        {
            yield return ProjectNameAttribute;
            yield return SourceNameAttribute;
            yield return SourceDescriptionAttribute;
            yield return QueryNameAttribute;
            yield return QueryDescriptionAttribute;
            yield return MinTimeAttribute;
            yield return MaxTimeAttribute;
        }

        public static string ProjectNameAttribute => "ProjectName";
        public static string FixNameAttribute => "Name";
        public static string FixDescriptionAttribute => "Description";
        public static string FixTimeStampAttribute => "TimeStamp";
        public static string SourceNameAttribute => "SourceName";
        public static string SourceDescriptionAttribute => "SourceDescription";
        public static string QueryNameAttribute => "QueryName";
        public static string QueryDescriptionAttribute => "QueryDescription";
        public static string MinTimeAttribute => "MinTime";
        public static string MaxTimeAttribute => "MaxTime";
         
        /// <summary>
        /// Hotkey callback registered in ApplyConfig. It is async void, so an exception from
        /// TakeFix propagates from here after the finally has reset the gate.
        /// </summary>
        private async void OnTakeFix(object sender, HotkeyEventArgs e)
        {
            if (!quickFixControl.CanTakeFix)
                return;

            // This guarantees that only one quick fix can run at any one time and
            // will only succeed for the very first QuickFix to try to run.
            if (Interlocked.CompareExchange(ref quickFixInUse, 1, 0) != 0)
                return;

            try
            {
                await (TakeFix());
                // Reached only when TakeFix completes without throwing, including when the user
                // cancels the dialog.
                e.Handled = true;
            }
            finally
            {
                // This will guarantee that only one quick fix operation can run at one time.
                Interlocked.Exchange(ref quickFixInUse, 0);
            }
        }  

        /// <summary>
        /// Takes one fix from start to finish: frames, user dialog, session, observations, the fix
        /// record with positions, then waypoints. Cancelling the dialog returns early, so
        /// NotifyFixTaken is called only for a completed fix.
        /// </summary>
        private async Task TakeFix()
        {
            // The reader is created before any await so the observation snapshot reflects the
            // moment the hotkey was pressed. The finally disposes it on every path, including
            // cancel and exceptions.
            var reader = new SnapShotObservationCollectorReader(observationSnapShotCache);

            try
            {
                var now = TimeController.UtcNow;
                var images = new List<DomainEntities.FixImage>();
                var frames = new List<DomainEntities.FixImage>();

                #region Create Fix 

                // these are the read operations that are used to gather an image. 
                // Therefore they should be started before anything else to minimize the time 
                // between when an image provider returns frames.
                var tasks = new List<Task>();
                // The same three seconds is handed to each frame request and used again as the
                // overall wait below.
                TimeSpan timeout = TimeSpan.FromSeconds(3);
                foreach (var imageSource in Config.ImageSources)
                {
                    // Image sources whose id matches no current frame source are skipped silently,
                    // so the fix just has fewer images.
                    var frameSource = FrameSources.FirstOrDefault(i => i.Id == imageSource.ImageSourceId);
                    if (frameSource != null)
                    {                            
                        try
                        {
                            // The continuation may run on a pool thread for each source at once,
                            // hence the lock. Reading Result on a faulted task throws inside the
                            // try and is swallowed, so one failing camera does not affect the
                            // rest.
                            var task = frameSource.GetFrameAsync(timeout).ContinueWith(
                                (t) =>
                                {
                                    try
                                    {
                                        if (t.Result != null)
                                        {
                                            lock (frames)
                                            {
                                                frames.Add(new DomainEntities.FixImage
                                                {
                                                    Name = imageSource.Name,
                                                    Data = t.Result.Data
                                                });
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                });
                            tasks.Add(task);
                        }
                        catch
                        {
                        }
                    }
                }
                // only wait if we are actually waiting for a task to complete
                if (tasks.Any())
                {
                    // Waits for all frames or the timeout, whichever comes first. Frames that
                    // arrive later still enter the frames list but miss the copy below, so they
                    // never reach the fix.
                    await Task.WhenAny(Task.WhenAll(tasks), Task.Delay(timeout));
                }
                lock (frames)
                {
                    // Copies under the same lock the continuations use, so this snapshot is never
                    // taken halfway through an Add.
                    images.AddRange(frames);
                }


                // The dialog lets the user edit the name, description and attribute values. The
                // name defaults to the capture time formatted for display.
                var viewModel = new QuickFixDetailsViewModel(now, Config.Attributes, images)
                {
                    Name = now.ToUserString()
                };

                // ShowDialog returns a nullable bool; closing or cancelling yields false or null,
                // and both abandon the fix without writing anything.
                if (DialogHelper.ShowDialog(viewModel, settings: new Dictionary<string, object>
                {
                    { "Owner", Application.Current.MainWindow },
                    { "ShowInTaskbar", false },
                    { "ResizeMode", ResizeMode.NoResize },
                }) != true)
                {
                    return;
                }

                // Must run before AddObservations and UpdateQuickFixItemsAsync, because it fills
                // dataSourceMapper with this session's data source rows.
                var session = await CreateSessionAsync(now, viewModel.Name, viewModel.Description);
                // Positions starts as an empty list, so the null check in UpdateQuickFixItemsAsync
                // does not fire for fixes built here.
                var fix = new DomainEntities.Fix
                {
                    Name = viewModel.Name,
                    Description = viewModel.Description,
                    Attributes = viewModel.FormatAttributesAsString(),
                    FixSourceId = Id,
                    SessionId = session.Id,
                    UtcTimeCreated = now,
                    UtcTimeModified = now,
                    Images = images,
                    Positions = new List<DomainEntities.FixPosition>()
                };

                EnsureDataWriter();
                // Observations are written only when the snapshot holds any. The database's
                // maximum time is moved to now before writing.
                if (reader.Any())
                {
                    await AddObservations(fix.UtcTimeCreated, reader.Cache);
                    eventDatabase.MaximumTimeUtc = TimeController.UtcNow;
                    await dataWriter.WriteAsync(eventDatabase.ConnectionString);
                }

                // Saves the fix and resolves its positions from the observations written just
                // above.
                await (UpdateQuickFixItemsAsync(fix));

                //create fix position waypoint(s)
                foreach (var positionConfig in Config.FixPositionConfigs.Where(i => i.AutoCreateWaypoint))
                {
                    // Only position configs that found a 2D observation were added to Positions,
                    // so the others are skipped here.
                    var dbPosition = fix.Positions?.FirstOrDefault(i => i.Name == positionConfig.Name);
                    if (dbPosition == null)
                        continue;
                    // The handler is selected by a fixed id. If no output handler has it, no
                    // waypoints are sent.
                    var positionService = positionOutputHandlers.FirstOrDefault(i => i.Id == Guid.Parse("C5F0E31D-3075-4F17-BC6C-9762486FFD0B"));
                    if (positionService == null)
                        continue;
                    // An invalid 2D position skips the waypoint. A missing or invalid elevation
                    // only falls back to Length.Empty.
                    var geographic2dObs = dbPosition.Geographic2DObs.ToObs();
                    if (!geographic2dObs.Geographic2D.IsValid)
                        continue;
                    var elevation = ElleVo.Common.Units.Length.Empty;
                    var elevationObs = dbPosition.ElevationObs?.ToObs();
                    if (elevationObs != null)
                    {
                        if (elevationObs.Elevation.IsValid)
                            elevation = elevationObs.Elevation;
                    }
                    // Example: a fix named "Fix1" with position config "Bow" and key F5 sends the
                    // name "Fix1-Bow" with the label "Quick Fix F5".
                    await positionService.AcceptPosition($"{fix.Name}-{positionConfig.Name}", fix.Description, $"Quick Fix {Config.Key}", geographic2dObs.Geographic2D, elevation, false);                       
                }

                #endregion
            }
            finally
            {
                reader?.Dispose();
            }

            quickFixControl.NotifyFixTaken();
        }

        
        /// <summary>
        /// Builds one FixPosition per position config from the first stored observations of that
        /// config's sources, then adds the fix and its positions in a single SaveChanges.
        /// </summary>
        private async Task UpdateQuickFixItemsAsync(DomainEntities.Fix fix)
        {
            using (var dataContext = DataArchiveContext.Create(connectionProvider, eventDatabase.DatabaseName))
            {
                foreach (var item in Config.FixPositionConfigs)
                {
                    // The source must be both configured and present in dataSourceMapper;
                    // otherwise the position gets no 2D observation and is dropped below.
                    var geo2DSource = dataSources.FirstOrDefault(i => i.Id == item.Geographic2DSourceId);
                    var fixPping = new DomainEntities.FixPosition()
                    {
                        Name = item.Name
                    };
                    if (geo2DSource != null && dataSourceMapper.TryGetValue(geo2DSource, out var tfGeo2DSource))
                    {
                        // The row is matched by the database data source id. Each session gets new
                        // rows, so this finds observations written for this fix.
                        fixPping.Geographic2DObs = await dataContext.Geographic2DObs.FirstOrDefaultAsync(i => i.DataSourceId == tfGeo2DSource.Id);
                    }
                    // Elevation and heading are looked up only when a 2D observation exists.
                    // Positions without one are never added, while missing elevation or heading
                    // leave those fields null.
                    if (fixPping.Geographic2DObs != null)
                    {
                        var elevationSource = dataSources.FirstOrDefault(i => i.Id == item.ElevationSourceId);
                        if (elevationSource != null && dataSourceMapper.TryGetValue(elevationSource, out var tfElevationSource))
                        {
                            fixPping.ElevationObs = await dataContext.ElevationObs.FirstOrDefaultAsync(i => i.DataSourceId == tfElevationSource.Id);
                        }
                        var headingSource = dataSources.FirstOrDefault(i => i.Id == item.HeadingSourceId);
                        if (headingSource != null && dataSourceMapper.TryGetValue(headingSource, out var tfHeadingSource))
                        {
                            fixPping.HeadingObs = await dataContext.HeadingObs.FirstOrDefaultAsync(i => i.DataSourceId == tfHeadingSource.Id);
                        }
                        if (fix.Positions == null)
                        {
                            fix.Positions = new List<DomainEntities.FixPosition>();
                        }
                        fix.Positions.Add(fixPping);
                    }
                }
                dataContext.Fixes.Add(fix);
                await dataContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Runs on a pool thread and adds each usable snapshot observation to the shared data
        /// writer. Writing happens afterwards, in the caller.
        /// </summary>
        private async Task AddObservations(DateTime fixTimeUtc, IEnumerable<KeyValuePair<DataSource, Observation>> observations)
        {
            await Task.Run(() =>
            {
                foreach (var pair in observations)
                {
                    //need to make sure that this observation is within the max time range that we are accepting for quick fixes
                    if (fixTimeUtc.Subtract(pair.Value.UtcTime) > Config.ObsMaxAge)
                        continue;

                    // Observations from sources without a row in the current session are dropped.
                    if (!dataSourceMapper.ContainsKey(pair.Key))
                        continue;

                    var dbDataSource = dataSourceMapper[pair.Key];
                    dataWriter.AddObservation(dbDataSource, pair.Value);
                }
            });
        }

        /// <summary>
        /// Null input or a config equal to the current one is ignored, so nothing is re-applied and
        /// no event is raised.
        /// </summary>
        public void UpdateConfig(QuickFixConfig config)
        {
            if (config == null)
                return;

            if (Config.Equals(config))
                return;

            // Stores a copy so later changes to the caller's object do not reach this fix.
            Config = new QuickFixConfig(config);
            ApplyConfig();
            NotifyConfigChanged();
        }

        /// <summary>
        /// Unsubscribes the old collectors, rebuilds the source list and collectors from the
        /// config, syncs the fix source record in the database and rebinds the hotkey. The snapshot
        /// cache is not cleared here, so earlier snapshots survive a reconfigure.
        /// </summary>
        private void ApplyConfig()
        {
            // unload the scrubbers
            foreach (var item in observationCollectors)
                item.Unsubscribe();
            observationCollectors.Clear();
            dataSources.Clear();

            foreach (var dataSourceId in Config.DataSourceIds)
            {
                // Ids that no live data source currently matches are skipped, so they get neither
                // a session row nor a collector.
                var dataSource = RealTimeObservationService.Instance.FirstOrDefault(d => d.Id == dataSourceId);
                if (dataSource == null) continue;

                dataSources.Add(dataSource);
                if (!dataSource.IsSelectable) continue;

                // The observation type comes from the source's IObservationPublisher<T> interface.
                // A source that implements none is kept in dataSources but is never collected.
                var type = dataSource.GetType().GetInterfaces()
                    .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IObservationPublisher<>));

                if (type == null) continue;

                var observationType = type.GenericTypeArguments[0];

                // The generic collector is built by reflection for the found T and given the
                // source and the shared cache.
                var collector = (ISnapShotObservationCollector)Activator.CreateInstance(
                    typeof(SnapShotObservationCollector<>).MakeGenericType(observationType), dataSource, observationSnapShotCache);
                
                observationCollectors.Add(collector);
            }
            
            observationCollectors.Subscribe();

            using (var dataContext = DataArchiveContext.Create(connectionProvider, eventDatabase.DatabaseName))
            {
                // The station is looked up by the configured station name and created on first
                // use, because the fix source needs its id.
                var station = dataContext.Stations.FirstOrDefault(i => i.Name == ElleVo.Common.Config.StationName);
                if (station == null)
                {
                    station = new DomainEntities.Station { Name = ElleVo.Common.Config.StationName };
                    dataContext.Stations.Add(station);
                    dataContext.SaveChanges();
                }
                var fixSource =
                    dataContext.FixSources.Include(i => i.QueryItems).FirstOrDefault(i => i.Id == Config.Id);
                if (fixSource == null)
                {
                    dataContext.FixSources.Add(new DomainEntities.FixSource
                    {
                        Id = Id,
                        Name = Name,
                        Description = Description,
                        Config = Config.ConfigToDbFormat(),
                        QueryItems = Config.QueryConfigs.Select(t => t.ToDb()).ToList(),
                        StationId = station.Id
                        
                    });
                }
                else
                {
                    fixSource.Name = Name;
                    fixSource.Description = Description;
                    fixSource.Config = Config.ConfigToDbFormat();
                    fixSource.StationId = station.Id;
                  
                    // Pairs stored query items with configured queries by Id. A side missing from
                    // the pairing is null: a config-only query is inserted, a database-only item
                    // is removed, and a matched pair is overwritten.
                    var updateItems =
                        fixSource.QueryItems.FullOuterJoin(Config.QueryConfigs, (i, o) => i.Id == o.Id).ToList();

                    foreach (var (i, o) in updateItems)
                    {
                        //if the configuration holds a query that has no record yet then add it
                        if (i == null)
                            fixSource.QueryItems.Add(o.ToDb());

                        //if the configuration no longer contains a record then delete it        
                        else if (o == null)
                            fixSource.QueryItems.Remove(i);
                        else
                        {
                            i.Name = o.Name;
                            i.Description = o.Description;
                            i.ItemType = "Query";
                            i.Data = o.ConfigToDbFormat();
                        }
                    }
                }
                dataContext.SaveChanges();
            }

            // Hotkey registration is posted to the UI dispatcher. AddOrReplace keyed by the fix id
            // means reapplying replaces the old binding instead of adding a second one.
            Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                HotkeyManager.Current.AddOrReplace(Id.ToString(), Config.Key, Config.ModifierKeys, OnTakeFix);
            });
        }

        /// <summary>
        /// Raised by UpdateConfig after the new config has been applied.
        /// </summary>
        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Activates the current config. FromXElement alone registers no hotkey and starts no
        /// collectors until this runs.
        /// </summary>
        public void Load()
        {
            ApplyConfig();
        }

        /// <summary>
        /// Stops collecting, empties the snapshot cache and removes the hotkey with the same id
        /// used to register it. Config and database records are left in place.
        /// </summary>
        public void Unload()
        {
            // unload the scrubbers
            foreach (var item in observationCollectors)
                item.Unsubscribe();
            observationCollectors.Clear();
            observationSnapShotCache.Clear();
            Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                HotkeyManager.Current.Remove(Id.ToString());
            });
        }

        public XElement ToXElement(XName name)
        {
            return Config.ToXElement(name);
        }
         
        /// <summary>
        /// Loads into the existing Config without applying it or raising ConfigChanged. A null
        /// element leaves the config unchanged.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Config.FromXElement(element);
        }

        /// <summary>
        /// Synchronous variant of session creation. It reuses an existing data source row when
        /// FindDataSource finds one for this session and only refreshes its name and description;
        /// dataSourceMapper is updated only for rows it creates.
        /// </summary>
        private DomainEntities.Session CreateSession(DateTime fixTime, string fixName, string fixDescription)
        {
            using (var dataContext = DataArchiveContext.Create(connectionProvider, eventDatabase.DatabaseName))
            using (var ds = new DataService(dataContext))
            {
                //find the station associated with this application. 
                //A station record is created during installation
                var station = ds.FindStation(ElleVo.Common.Config.StationName);

                if (station == null)
                {
                    station = new DomainEntities.Station {Name = ElleVo.Common.Config.StationName};
                    station = ds.AddStation(station);
                }

                // create the fix;
                var fix = new DomainEntities.Session
                {
                    StationId = station.Id,
                    UtcStartTime = fixTime,
                    UtcEndTime = fixTime,
                    Name = fixName,
                    Description = fixDescription,
                };

                //save the fix
                fix = ds.AddOrUpdateSession(fix);
                                
                foreach (var dataSource in dataSources)
                {
                    if (dataSource == null)
                    {
                        continue;
                    }

                    var dbDataSource = ds.FindDataSource(dataSource.Id, fix.Id);
                    if (dbDataSource == null)
                    {
                        int? observationTypeId = null; 
                        var dbObservationType = DataArchiveModelHelpers.GetDbObservationType(dataSource); 
                        if (dbObservationType.HasValue)
                        {
                            observationTypeId = (int)dbObservationType.Value;
                        }
                        dbDataSource = new DomainEntities.DataSource
                        {
                            SessionId = fix.Id,
                            DataSourceId = dataSource.Id,
                            Name = dataSource.Name,
                            Description = dataSource.Description,
                            Reprocessed = false,
                            IsRejected = false,
                            Version = 1,
                            ObservationTypeId = observationTypeId

                        };
                        dataSourceMapper[dataSource] = dbDataSource;
                        // The parent is found only if it was saved earlier in this loop, so the
                        // link depends on the order of dataSources.
                        if (dataSource.Parent != null)
                        {
                            var dbParent = ds.FindDataSource(dataSource.Parent.Id, fix.Id);
                            if (dbParent != null)
                            {
                                dbDataSource.ParentId = dbParent.Id;
                            }
                        }
                    }
                    else
                    {
                        dbDataSource.Name = dataSource.Name;
                        dbDataSource.Description = dataSource.Description;
                    }

                    dbDataSource = ds.AddDataSource(dbDataSource);
                }

                return fix;
            }
        }

        /// <summary>
        /// Creates the station if needed, saves a zero-length session at the fix time, then adds
        /// one new data source row per configured source and links parents. It fills
        /// dataSourceMapper as a side effect.
        /// </summary>
        private async Task<DomainEntities.Session> CreateSessionAsync(DateTime fixTimeUtc, string fixName, string fixDescription)
        {
            using (var dataContext = DataArchiveContext.Create(connectionProvider, eventDatabase.DatabaseName))
            using (var dataService = new DataService(dataContext))
            {
                // Keyed by live data source id so parents can be found in the second pass.
                // Dictionary.Add throws if dataSources holds the same id twice.
                var dataSourcesToAdd = new Dictionary<Guid, (DomainEntities.DataSource, DataSource)>();

                //find the station associated with this application. 
                //A station record is created during installation
                var station = await dataService.FindStationAsync(ElleVo.Common.Config.StationName);

                if (station == null)
                {
                    station = new DomainEntities.Station { Name = ElleVo.Common.Config.StationName };
                    station = await dataService.AddStationAsync(station);
                }

                // create the fix;
                var session = new DomainEntities.Session
                {
                    StationId = station.Id,
                    UtcStartTime = fixTimeUtc,
                    UtcEndTime = fixTimeUtc,
                    Name = fixName,
                    Description = fixDescription,
                };

                //save the fix
                session = await dataService.AddOrUpdateSessionAsync(session);

                foreach (var dataSource in dataSources)
                {
                    if (dataSource == null)
                    {
                        continue;
                    }

                    // this entity will always be new, no need to check if it exist in the database first
                    int? observationTypeId = null;
                    var dbObservationType = DataArchiveModelHelpers.GetDbObservationType(dataSource);
                    if (dbObservationType.HasValue)
                    {
                        observationTypeId = (int)dbObservationType.Value;
                    }
                    var dbDataSource = new DomainEntities.DataSource
                    {
                        SessionId = session.Id,
                        DataSourceId = dataSource.Id,
                        Name = dataSource.Name,
                        Description = dataSource.Description,
                        Reprocessed = false,
                        IsRejected = false,
                        Version = 1,
                        ObservationTypeId = observationTypeId

                    };
                    // The mapper points to the entity object itself, so ids assigned when it is
                    // stored are visible to later lookups through the mapper.
                    dataSourceMapper[dataSource] = dbDataSource;
                    dataSourcesToAdd.Add(dbDataSource.DataSourceId, (dbDataSource, dataSource));
                }

                // All rows are added in one batch before parents are linked, so every parent entry
                // exists when the second pass reads its id.
                await dataService.AddEntitiesAsync(dataSourcesToAdd.Values.Select(s => s.Item1));

                //save the updates.
                foreach (var tuple in dataSourcesToAdd.Values)
                {
                    var dbDataSource = tuple.Item1;
                    var dataSource = tuple.Item2;

                    if (dataSource.Parent != null)
                    {
                        // A parent that is not among the configured data sources leaves the link
                        // unset.
                        if (dataSourcesToAdd.TryGetValue(dataSource.Parent.Id, out var parentEntry))
                            dbDataSource.ParentId = parentEntry.Item1.Id;
                    }
                }

                // Persists the ParentId values set in the loop above.
                await dataContext.SaveChangesAsync();

                return session;
            }
        }

       
        /// <summary>
        /// Creates the writer once. Observations added through AddObservations accumulate in it
        /// until the caller writes them.
        /// </summary>
        private void EnsureDataWriter()
        {
            if (dataWriter == null)
            {
                dataWriter = new DataCacheWriterManager();   
            }
        }
    }
}
