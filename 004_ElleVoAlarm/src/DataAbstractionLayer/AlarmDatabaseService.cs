/*
 * Keeps alarm configuration and alarm event records in MongoDB in step with the in-memory alarm
 * service, and with other instances over pub/sub. LoadAsync must run first. It starts a background
 * task queue, reads station names, opens the "AlarmEvents" database and its two collections, hooks
 * alarm service events, subscribes to two pub/sub namespaces, and then reconciles memory with the
 * database in SyncAlarmsAsync. Local changes go from alarm service events into Mongo writes, each
 * followed by a publish tagged with LocalServiceId. Messages from other instances are filtered by
 * that id and re-read from Mongo before they touch the alarm tree. Every alarm row carries a
 * Version counter that each update increments and that the sync compares with the in-memory
 * version.
 */
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using MongoDB.Bson;
using ElleVo.Alarm.Models;
using ElleVo.Common.Exceptions;
using ElleVo.Common.Time;
using ElleVo.Common.Extensions;
using System.Windows;
using System.Collections.Concurrent;
using System.Diagnostics;
using ElleVo.Common.Events;
using ElleVo.Framework;
using ElleVo.NetworkService.Models;
    
namespace ElleVo.Alarm.DataAbstractionLayer
{
    /// <summary>
    /// Exported through MEF as IAlarmDatabaseService and also implements IAlarmDatabaseOperator.
    /// Most members use fields that LoadAsync assigns, so they depend on LoadAsync having run.
    /// </summary>
    [Export(typeof(IAlarmDatabaseService))]
    class AlarmDatabaseService : IAlarmDatabaseService, IAlarmDatabaseOperator
    {
        /// <summary>
        /// Each instance gets a new LocalServiceId, which lets the pub/sub handlers recognise and
        /// drop the messages this instance published itself.
        /// </summary>
        public AlarmDatabaseService()
        {
            LocalServiceId = Guid.NewGuid();
        }


        /// <summary>
        /// Sent as SenderId in every publish and compared in OnRemoteAlarmChange and
        /// OnRemoteAlarmEventUpdate.
        /// </summary>
        public Guid LocalServiceId { get; }

        /// <summary>
        /// webServiceController.GetNamespace turns each short name into the channel used to
        /// subscribe, publish and unsubscribe, so all three must use the same name.
        /// </summary>
        public string AlarmEventsAssetTypeNamespace => "alarmevents";
        public string AlarmsNamespace => "alarms";
        public string AlarmConfigNamespace => "alarmconfig";

        IWebServiceController webServiceController;

        /// <summary>
        /// Set to true in LoadAsync just before the initial sync and back to false by Unload.
        /// Unload returns at once while it is false, so a second Unload call does nothing.
        /// </summary>
        public bool IsLoaded { get;private set; }

        string dbName;
        IMongoDatabase db;
        AlarmService alarmService;
        private IMongoCollection<AlarmEvent> alarmEvents;
        private IMongoCollection<RealTimeAlarm> realTimeAlarms;

        /// <summary>
        /// Station id of this instance, set in LoadAsync. It is stamped onto rows by FromModel and
        /// passed to ToModel when rows are read back.
        /// </summary>
        string localStationId = null;

        /// <summary>
        /// Holds the alarm event inserts started by OnAlarmEventTriggered, which ProcessTaskQueue
        /// awaits one after another. LoadAsync creates it and Unload completes it.
        /// </summary>
        BlockingCollection<Task> taskQueue;

        /// <summary>
        /// Maps an alarm event id in its string key form to that event's in-flight insert, so that
        /// clear and acknowledge can wait until the row exists. Only AddAlarmEventAsync adds and
        /// removes entries.
        /// </summary>
        ConcurrentDictionary<string, Task> pendingEventInserts = new ConcurrentDictionary<string, Task>();

        /// <summary>
        /// Blocks the caller until the insert for this id has finished, and returns at once if none
        /// is pending. Exceptions from the insert are ignored here, so the caller goes on to its
        /// update either way.
        /// </summary>
        private void WaitForPendingInsert(string id)
        {
            if (pendingEventInserts.TryGetValue(id, out var pending))
            {
                try { pending.Wait(); } catch { }
            }
        }


        /// <summary>
        /// The order of steps matters. The queue and its consumer exist before any handler can
        /// enqueue. Stations is filled before GetAlarm needs station names. The collections are
        /// assigned before the handlers that query them are attached. IsLoaded is set before the
        /// sync, so Unload still undoes the setup if the sync throws.
        /// </summary>
        public async Task LoadAsync(AlarmService alarmService, IWebServiceController webServiceController, MongoClient mongoClient)
        {
            taskQueue = new BlockingCollection<Task>();
            // The consumer task is not kept. Its loop ends after Unload calls CompleteAdding.
            Task.Run(ProcessTaskQueue);

            this.webServiceController = webServiceController;

            // Must follow the webServiceController assignment, because it reads the repository
            // cache through that field.
            await InitializeStationsList();
            localStationId = webServiceController.LocalStationdId;

            // Both collections below live in this per-project database.
            dbName = MongoHelpers.GetProjectDatabaseName("AlarmEvents");

            db = mongoClient.GetDatabase(dbName);
            alarmEvents = db.GetCollection<AlarmEvent>("AlarmEvents");
            realTimeAlarms = db.GetCollection<RealTimeAlarm>("Alarms");
            await CreateAlarmEventIndices();

            this.alarmService = alarmService;

            // Unload detaches each of these handlers with a matching -=. Every handler added here
            // needs that counterpart, or a later LoadAsync would attach it twice.
            alarmService.AlarmEventTriggered += OnAlarmEventTriggered;
            alarmService.AlarmEventCleared += OnAlarmEventCleared;
            alarmService.AlarmAcknowledged += OnAlarmAcknowledgedFromService;

            alarmService.AddedToService += OnAlarmAdded;
            alarmService.RemovedFromService += OnAlarmRemoved;

            // Subscribes to alarm event messages and alarm config messages from other instances.
            // Both handlers discard messages whose SenderId equals this instance's LocalServiceId.
            await webServiceController.PubSubClient.SubscribeAsync<AlarmEventPubSubInfo>
                (webServiceController.GetNamespace(this.AlarmEventsAssetTypeNamespace), OnRemoteAlarmEventUpdate);
            await webServiceController.PubSubClient.SubscribeAsync<PubSubArgs>
                (webServiceController.GetNamespace(this.AlarmsNamespace), OnRemoteAlarmChange);

            IsLoaded = true;

            // Runs after the handlers and subscriptions are in place. If it throws, Loaded is not
            // raised.
            await SyncAlarmsAsync();

            Trace.WriteLine("Loaded alarm database service");
            Loaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// When the alarm service acknowledges an alarm, every event of that alarm that still has
        /// no AcknowledgementTime is acknowledged in Mongo. notifyService is false, so the
        /// acknowledgement is not passed back to the alarm service it came from.
        /// </summary>
        private void OnAlarmAcknowledgedFromService(object sender, EventArgs<Guid> e)
        {
            // ToList materialises the query first, so acknowledging events inside the loop does
            // not change the sequence being iterated.
            var items = alarmEvents.AsQueryable().Where(a => a.AlarmId == e.Value && a.AcknowledgementTime == null).ToList();
            foreach (var item in items)
                AcknowledgeAlarmEvent(item.Id.GetItemGuid(), false);
        }

        private async Task CreateAlarmEventIndices()
        {
            await alarmEvents.Indexes.CreateOneAsync(Builders<AlarmEvent>.IndexKeys.Ascending(_ => _.Id));
        }
   
        /// <summary>
        /// Undoes LoadAsync in this order: unsubscribe, detach the service and per-alarm handlers,
        /// raise Unloaded, then stop the task queue. The collections and webServiceController stay
        /// assigned.
        /// </summary>
        public void Unload()
        {
            if (!IsLoaded)
                return;

            IsLoaded = false;

            db = null;

            webServiceController.PubSubClient.Unsubscribe(webServiceController.GetNamespace(this.AlarmEventsAssetTypeNamespace));
            webServiceController.PubSubClient.Unsubscribe(webServiceController.GetNamespace(this.AlarmsNamespace));

            alarmService.AlarmEventTriggered -= OnAlarmEventTriggered;
            alarmService.AlarmEventCleared -= OnAlarmEventCleared;
            
            alarmService.AlarmAcknowledged -= OnAlarmAcknowledgedFromService;
            
            alarmService.AddedToService -= OnAlarmAdded;
            alarmService.RemovedFromService -= OnAlarmRemoved;
            // ConfigChanged is attached per alarm in HandleAdd, RemoteItemAdded and
            // SyncAlarmsAsync, so it is detached here from every alarm still held by the service.
            foreach(var a in alarmService.All)
            {
                a.ConfigChanged -= OnAlarmConfigChanged;
            }   

            Trace.WriteLine("Unloaded alarm database service");
            Unloaded?.Invoke(this, EventArgs.Empty);

            // CompleteAdding lets ProcessTaskQueue finish the tasks already queued and then leave
            // its loop. Clearing the field means the next LoadAsync builds a new queue.
            taskQueue.CompleteAdding();
            taskQueue = null;
        }
        /// <summary>
        /// Maps station id to display name. GetAlarm uses it to label the station that owns each
        /// alarm.
        /// </summary>
        Dictionary<string, string> Stations { get; set; }
        /// <summary>
        /// Builds a new dictionary on every call. Dictionary.Add throws on a duplicate station id
        /// and leaves the dictionary partly filled.
        /// </summary>
        public async Task InitializeStationsList()
        {
            Stations = new Dictionary<string, string>();

            var info = await webServiceController.RepositoryCache.GetActiveStationInfosAsync();
            foreach (var station in info)
                Stations.Add(station.Id, station.Name);
        }

        /// <summary>
        /// Dispatches alarm config messages from other instances. The message carries only the
        /// asset id, so each handler reads the current state from Mongo or memory itself. Unknown
        /// actions are ignored.
        /// </summary>
        void OnRemoteAlarmChange(string channel, PubSubArgs args)
        {
            if (args.SenderId.GetItemGuid() == LocalServiceId)
                return;
            Trace.WriteLine("Received OnRemoteAlarmChanged");
            string assetId = args.AssetId;
            switch (args.Action)
            {
                case PubSubAction.Updated:
                    RemoteItemUpdated(assetId.GetItemGuid());
                    break;
                case PubSubAction.Deleted:
                    RemoteItemRemoved(assetId.GetItemGuid());
                    break;
                case PubSubAction.Added:
                    RemoteItemAdded(args.AssetId.GetItemGuid());
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// ConfigChanged is detached first, so later changes to the removed object no longer reach
        /// UpdateAlarm. An alarm with no parent stays in memory and raises no notification. An id
        /// not held in memory is ignored.
        /// </summary>
        void RemoteItemRemoved(Guid id)
        {
            var item = alarmService.All.FirstOrDefault(s => s.Id == id);
            if (item != null)
            {
                item.ConfigChanged -= OnAlarmConfigChanged;

                var parent = item.Parent;
                if(parent != null)
                {
                    parent.Remove(id);
                    alarmService.NotifyServiceUpdatedRemotely();
                }
            }
        }

        void RemoteItemAdded(Guid id)
        {
            // Find does not filter on Deleted, and the overload below does not check it, so a
            // soft-deleted row is attached like a live one.
            var remote_item = realTimeAlarms.Find(s => s.Id == id.GetItemKey()).FirstOrDefault();
           RemoteItemAdded(remote_item);
        }

        /// <summary>
        /// Builds an alarm from a row and attaches it under its parent. A null row, a row whose
        /// Type is not one of the two alarm class names, a row without an OwningStation, and a row
        /// whose parent is not yet in alarmService.All or is not an IHiearchAlarm are all ignored.
        /// </summary>
        void RemoteItemAdded(RealTimeAlarm dbItem)
        {
            if (dbItem == null)
            {
                Trace.WriteLine("Invalid - alarm does not exist in the database");
                return;
            }
            IAlarm newItem = null;

            // Type holds a class name. Any other value leaves newItem null, and nothing is added.
            if (dbItem.Type == typeof(RealTimeAlarm).Name || dbItem.Type == typeof(EmbeddedAlarm).Name)
                newItem = GetAlarm(dbItem);

            if (newItem != null)
            {
                var currentItem = alarmService.All.FirstOrDefault(s => s.Id == newItem.Id);

                var parentGuid = newItem.ParentId;
                var matchingParent = alarmService.All.FirstOrDefault(s => s.Id == parentGuid) as IHiearchAlarm;
                if (matchingParent != null)
                {
                    matchingParent.AddSilent(newItem);
                    // Hooked after the attach, so later edits made to this alarm locally are
                    // written back through UpdateAlarm.
                    newItem.ConfigChanged += OnAlarmConfigChanged;
                        
                    alarmService.NotifyServiceUpdatedRemotely();
                }
            }
        }
        /// <summary>
        /// Re-reads the row by id and copies it onto the in-memory alarm. If the row is missing or
        /// has no OwningStation, GetAlarm returns null and nothing is copied, but the remote-update
        /// notification is still raised. Ids not held in memory are ignored.
        /// </summary>
        void RemoteItemUpdated(Guid id)
        {
            var existingItem = alarmService.All.FirstOrDefault(s => s.Id == id);
            if (existingItem != null)
            {
                var newItem = GetAlarm(id);
                if (newItem != null)
                {
                    existingItem.UpdateFrom(newItem);
                }
                alarmService.NotifyServiceUpdatedRemotely();
            }
        }
        /// <summary>
        /// Works like the overload above, but takes a row the caller already has, as
        /// SyncAlarmsAsync does during reconciliation, which saves one query per alarm.
        /// </summary>
        void RemoteItemUpdated(Guid id,RealTimeAlarm dbItem)
        {
            var existingItem = alarmService.All.FirstOrDefault(s => s.Id == id);
            if (existingItem != null)
            {
                var newItem = GetAlarm(dbItem);
                if (newItem != null)
                {
                    existingItem.UpdateFrom(newItem);
                }
                alarmService.NotifyServiceUpdatedRemotely();
            }
        }
        #region ConfigProvider Implementation

        /// <summary>
        /// Handlers for local changes in the alarm service. Additions and config edits are written
        /// to Mongo and published. Removals are soft-deleted and published.
        /// </summary>
        private void OnAlarmAdded(object sender, EventArgs<IAlarm> e)
        {
            HandleAdd(e.Value);
        }
        private void OnAlarmRemoved(object sender, EventArgs<IAlarm> e)
        {
            HandleRemove(e.Value);
        }
        private void HandleAdd(IAlarm alarm)
        {
            alarm.ConfigChanged += OnAlarmConfigChanged;

            AddAlarm(alarm);
        }
        /// <summary>
        /// Here the Deleted message is published by the handler, not inside DeleteItem, so calling
        /// DeleteItem directly tells no other instance.
        /// </summary>
        private void HandleRemove(IAlarm alarm)
        {
            alarm.ConfigChanged -= OnAlarmConfigChanged;

            DeleteItem(alarm.Id);  // Changes Item With Soft Delete

            webServiceController.PubSubClient.Publish(webServiceController.GetNamespace(this.AlarmsNamespace), new PubSubArgs(LocalServiceId, alarm.Id, PubSubAction.Deleted));
        }
        /// <summary>
        /// sender is cast to IAlarm. A sender of any other type becomes null, matches neither
        /// branch of UpdateAlarm, and nothing is written.
        /// </summary>
        void OnAlarmConfigChanged(object sender, EventArgs e)
        {
            UpdateAlarm(sender as IAlarm);
        }
        #endregion

        #region Alarm Config Functions

        /// <summary>
        /// Dispatches on the concrete model type. RealTimeAlarm and EmbeddedAlarm are stored, keep
        /// the version Mongo returns, and publish Added. Any other IAlarm is only traced. The
        /// embedded branch passes true whatever allowReAdd says, so an existing row becomes an
        /// update.
        /// </summary>
        public void AddAlarm(IAlarm alarm, bool allowReAdd = true)
        {
            Trace.WriteLine("Adding Alarm");
            if(alarm is Models.RealTimeAlarm rtAlarm)
            {
                // The model keeps the version written to Mongo. That is 0 for a fresh insert, or
                // the incremented value when an existing row was updated instead.
                rtAlarm.Version = AddAlarm(rtAlarm, allowReAdd);
                webServiceController.PubSubClient.Publish(webServiceController.GetNamespace(this.AlarmsNamespace), new PubSubArgs(LocalServiceId, alarm.Id, PubSubAction.Added));
            }
            if (alarm is EmbeddedAlarm embdAlarm)
            {
                embdAlarm.Version = AddAlarm(embdAlarm, true);
                webServiceController.PubSubClient.Publish(webServiceController.GetNamespace(this.AlarmsNamespace), new PubSubArgs(LocalServiceId, alarm.Id, PubSubAction.Added));
            }
        }
        /// <summary>
        /// Async form of AddAlarm. Both typed async overloads run the existence lookup here, so an
        /// existing row is always updated rather than inserted twice.
        /// </summary>
        public async Task AddAlarmAsync(IAlarm alarm)
        {
            Trace.WriteLine("Adding Alarm");
            if (alarm is Models.RealTimeAlarm rtAlarm)
            {
                rtAlarm.Version = await AddAlarmAsync(rtAlarm);
                webServiceController.PubSubClient.Publish(webServiceController.GetNamespace(this.AlarmsNamespace), new PubSubArgs(LocalServiceId, alarm.Id, PubSubAction.Added));
            }
            if (alarm is EmbeddedAlarm embdAlarm)
            {
                embdAlarm.Version = await AddAlarmAsync(embdAlarm);
                webServiceController.PubSubClient.Publish(webServiceController.GetNamespace(this.AlarmsNamespace), new PubSubArgs(LocalServiceId, alarm.Id, PubSubAction.Added));
            }
        }
        /// <summary>
        /// Writes an in-memory alarm's config to Mongo, stores the returned version on the model,
        /// and publishes Updated so other instances re-read the row.
        /// </summary>
        public void UpdateAlarm(IAlarm alarm)
        {
            Trace.WriteLine("Sending UpdateAlarm");
            if (alarm is Models.RealTimeAlarm rtAlarm)
            {
                rtAlarm.Version = UpdateAlarm(rtAlarm);
                webServiceController.PubSubClient.Publish(webServiceController.GetNamespace(this.AlarmsNamespace), new PubSubArgs(LocalServiceId, alarm.Id, PubSubAction.Updated));
            }
            if (alarm is EmbeddedAlarm embdAlarm)
            {
                embdAlarm.Version = UpdateAlarm(embdAlarm);
                webServiceController.PubSubClient.Publish(webServiceController.GetNamespace(this.AlarmsNamespace), new PubSubArgs(LocalServiceId, alarm.Id, PubSubAction.Updated));
            }
        }
        /// <summary>
        /// Async form of UpdateAlarm. It also publishes Updated only after the write has completed.
        /// </summary>
        public async Task UpdateAlarmAsync(IAlarm alarm)
        {
            Trace.WriteLine("Sending UpdateAlarm Async");
            if (alarm is Models.RealTimeAlarm rtAlarm)
            {
                rtAlarm.Version = await UpdateAlarmAsync(rtAlarm);
                webServiceController.PubSubClient.Publish(webServiceController.GetNamespace(this.AlarmsNamespace), new PubSubArgs(LocalServiceId, alarm.Id, PubSubAction.Updated));
            }
            if (alarm is EmbeddedAlarm embdAlarm)
            {
                embdAlarm.Version = await UpdateAlarmAsync(embdAlarm);
                webServiceController.PubSubClient.Publish(webServiceController.GetNamespace(this.AlarmsNamespace), new PubSubArgs(LocalServiceId, alarm.Id, PubSubAction.Updated));
            }
        }
        /// <summary>
        /// When allowreadd is true and a row with this id exists, deleted or not, the row is
        /// updated and its incremented version is returned. Otherwise no lookup is made and
        /// InsertOne runs directly.
        /// </summary>
        public int AddAlarm(Models.RealTimeAlarm alarm, bool allowreadd = true)
        {
            if (allowreadd)
            {
                var existing = realTimeAlarms.Find(s => s.Id == alarm.Id.GetItemKey()).FirstOrDefault();
                if (existing != null)
                    return UpdateAlarm(alarm);
            }

            // New rows always start at Version 0, whatever Version the model holds. Later updates
            // count up from there.
            var initialVersion = 0;
            RealTimeAlarm item = alarm.FromModel(localStationId);
            List<FileBlob> blobs = new List<FileBlob>();
            foreach (var soundFile in alarm.GetSoundFileNames())
                blobs.Add(new FileBlob(soundFile, true));

            item.Version = initialVersion;
            realTimeAlarms.InsertOne(item);

            return initialVersion;
        }
        /// <summary>
        /// Like the sync overload, an existing row, including a soft-deleted one, is updated
        /// instead of inserted.
        /// </summary>
        public async Task<int> AddAlarmAsync(Models.RealTimeAlarm alarm)
        {
            // This overload has no allowreadd switch, so the lookup always runs.
            var existing = realTimeAlarms.Find(s => s.Id == alarm.Id.GetItemKey()).FirstOrDefault();
            if (existing != null)
                return await UpdateAlarmAsync(alarm);

            var initialVersion = 0;
            RealTimeAlarm item = alarm.FromModel(localStationId);
            List<FileBlob> blobs = new List<FileBlob>();
            foreach (var soundFile in alarm.GetSoundFileNames())
                blobs.Add(new FileBlob(soundFile, true));
            item.Version = initialVersion;
            await realTimeAlarms.InsertOneAsync(item);

            return initialVersion;
        }
        /// <summary>
        /// Embedded alarms are stored as the same row type, in the same collection, as real-time
        /// alarms.
        /// </summary>
        public int AddAlarm(EmbeddedAlarm alarm, bool allowreadd = true)
        {
            if (allowreadd)
            {
                var existing = realTimeAlarms.Find(s => s.Id == alarm.Id.GetItemKey()).FirstOrDefault();
                if (existing != null)
                    return UpdateAlarm(alarm);
            }

            var initialVersion = 0;
            RealTimeAlarm item = alarm.FromModel(localStationId);
            List<FileBlob> blobs = new List<FileBlob>();

            item.Version = initialVersion;
            realTimeAlarms.InsertOne(item);

            return initialVersion;
        }
        /// <summary>
        /// Async form of the embedded AddAlarm. It uses the same allowreadd rule and a Version 0
        /// start.
        /// </summary>
        public async Task<int> AddAlarmAsync(EmbeddedAlarm alarm, bool allowreadd = true)
        {
            if (allowreadd)
            {
                var existing = realTimeAlarms.Find(s => s.Id == alarm.Id.GetItemKey()).FirstOrDefault();
                if (existing != null)
                    return await UpdateAlarmAsync(alarm);
            }

            var initialVersion = 0;
            RealTimeAlarm item = alarm.FromModel(localStationId);
            List<FileBlob> blobs = new List<FileBlob>();
            item.Version = initialVersion;
            await realTimeAlarms.InsertOneAsync(item);

            return initialVersion;
        }
        /// <summary>
        /// Writes the config fields, clears Deleted (which revives a soft-deleted row) and
        /// increments Version, all in one atomic FindOneAndUpdate. The document is returned after
        /// the update and projected to Version alone, so the new version comes back without a
        /// second query. For example, a row at Version 3 returns 4.
        /// </summary>
        public int UpdateAlarm(Models.RealTimeAlarm alarm)
        {
            // FromModel supplies the converted fields: Conditions, ParentId and DataSourceElement.
            // Name and Description come straight from the model.
            var item = alarm.FromModel(localStationId);

            var builder = Builders<RealTimeAlarm>.Update;
            var update = builder
                .Set(a => a.Description, alarm.Description)
                .Set(a => a.Name, alarm.Name)
                .Set(a => a.Conditions, item.Conditions)
                .Set(a => a.ParentId, item.ParentId)
                .Set(a => a.DataSourceElement, item.DataSourceElement)
                .Set(a => a.Deleted, false)
                .Inc(a => a.Version, 1);
            var options = new FindOneAndUpdateOptions<RealTimeAlarm>
            {
                ReturnDocument = ReturnDocument.After,
                Projection = new ProjectionDefinitionBuilder<RealTimeAlarm>()
                    .Include(n => n.Version)
            };
            // Without upsert, an id that matches no row makes FindOneAndUpdate return null, and
            // reading Version then throws a NullReferenceException.
            return realTimeAlarms
                .FindOneAndUpdate<RealTimeAlarm>(s => s.Id == alarm.Id.GetItemKey(), update, options)
                .Version;
        }
        /// <summary>
        /// Same update as the sync overload. The returned version is read after the awaited call
        /// completes.
        /// </summary>
        public async Task<int> UpdateAlarmAsync(Models.RealTimeAlarm alarm)
        {
            var item = alarm.FromModel(localStationId);

            var builder = Builders<RealTimeAlarm>.Update;
            var update = builder
                .Set(a => a.Description, alarm.Description)
                .Set(a => a.Name, alarm.Name)
                .Set(a => a.Conditions, item.Conditions)
                .Set(a => a.ParentId, item.ParentId)  
                .Set(a => a.DataSourceElement, item.DataSourceElement)
                .Set(a => a.Deleted, false)
                .Inc(a => a.Version, 1);
            var options = new FindOneAndUpdateOptions<RealTimeAlarm>
            {
                ReturnDocument = ReturnDocument.After,
                Projection = new ProjectionDefinitionBuilder<RealTimeAlarm>()
                    .Include(n => n.Version)
            };
            return (await realTimeAlarms
                .FindOneAndUpdateAsync<RealTimeAlarm>(s => s.Id == alarm.Id.GetItemKey(), update, options))
                .Version;
        }
        /// <summary>
        /// Same field set and version increment as the real-time overload, applied to an embedded
        /// alarm converted through its own FromModel.
        /// </summary>
        public int UpdateAlarm(EmbeddedAlarm alarm)
        {
            var item = alarm.FromModel(localStationId);

            var builder = Builders<RealTimeAlarm>.Update;
            var update = builder
                .Set(a => a.Description, alarm.Description)
                .Set(a => a.Name, alarm.Name)
                .Set(a => a.Conditions, item.Conditions)
                .Set(a => a.ParentId, item.ParentId)
                .Set(a => a.DataSourceElement, item.DataSourceElement)
                .Set(a => a.Deleted, false)
                .Inc(a => a.Version, 1);
            var options = new FindOneAndUpdateOptions<RealTimeAlarm>
            {
                ReturnDocument = ReturnDocument.After,
                Projection = new ProjectionDefinitionBuilder<RealTimeAlarm>()
                    .Include(n => n.Version)
            };
            return realTimeAlarms
                .FindOneAndUpdate<RealTimeAlarm>(s => s.Id == alarm.Id.GetItemKey(), update, options)
                .Version;
        }
        /// <summary>
        /// Async form of the embedded update, with the same null result when no row matches.
        /// </summary>
        public async Task<int> UpdateAlarmAsync(EmbeddedAlarm alarm)
        {
            var item = alarm.FromModel(localStationId);

            var builder = Builders<RealTimeAlarm>.Update;
            var update = builder
                .Set(a => a.Description, alarm.Description)
                .Set(a => a.Name, alarm.Name)
                .Set(a => a.Conditions, item.Conditions)
                .Set(a => a.ParentId, item.ParentId)
                .Set(a => a.DataSourceElement, item.DataSourceElement)
                .Set(a => a.Deleted, false)
                .Inc(a => a.Version, 1);
            var options = new FindOneAndUpdateOptions<RealTimeAlarm>
            {
                ReturnDocument = ReturnDocument.After,
                Projection = new ProjectionDefinitionBuilder<RealTimeAlarm>()
                    .Include(n => n.Version)
            };
            return (await realTimeAlarms
                .FindOneAndUpdateAsync<RealTimeAlarm>(s => s.Id == alarm.Id.GetItemKey(), update, options))
                .Version;
        }
        /// <summary>
        /// Loads a row by id, soft-deleted rows included, and converts it. A missing row gives
        /// null.
        /// </summary>
        public IAlarm GetAlarm(Guid id)
        {
            var dbItem = realTimeAlarms.Find(s => s.Id == id.GetItemKey()).FirstOrDefault();
            return GetAlarm(dbItem);
        }
        /// <summary>
        /// Returns null for a null row or a row without an OwningStation. A station id missing from
        /// Stations gets a fixed placeholder name instead of failing. For example, a station that
        /// became active after LoadAsync filled Stations is labelled that way until
        /// InitializeStationsList runs again.
        /// </summary>
        public IAlarm GetAlarm(RealTimeAlarm dbItem)
        {
            if (dbItem?.OwningStation == null) return null;

            if (!Stations.TryGetValue(dbItem.OwningStation, out var stationName))
                stationName = "unknown station";
            return dbItem.ToModel(localStationId, stationName);
        }

        /// <summary>
        /// Soft delete: the row stays with Deleted set and Version incremented. A later AddAlarm of
        /// the same id finds it and revives it through the update path. SyncAlarmsAsync leaves such
        /// rows out of its live set. An unknown id matches nothing and raises no error.
        /// </summary>
        public void DeleteItem(Guid id)
        {
            var filter = new FilterDefinitionBuilder<RealTimeAlarm>().Where(x => x.Id == id.GetItemKey());
            var update = new UpdateDefinitionBuilder<RealTimeAlarm>()
                 .Set(n => n.Deleted, true)
                .Inc(n => n.Version, 1);
            realTimeAlarms.UpdateOne(filter, update);
        }
        #endregion

        /// <summary>
        /// The single consumer of taskQueue. The queued inserts started running before they were
        /// queued, so this loop only observes them in order. Catching each exception keeps one
        /// failed insert from stopping the loop, and the outer catch ends the loop quietly if the
        /// enumeration itself fails.
        /// </summary>
        private async Task ProcessTaskQueue()
        {
            try
            {
                foreach (var task in taskQueue.GetConsumingEnumerable())
                {
                    try
                    {
                        await task;
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        // Alarm Event
        public AlarmEvent AddAlarmEvent(AlarmEvent alarmEvent)
        {
            // Synchronous insert. It stamps the local station id on the event, inserts it, raises
            // AlarmEventsUpdated, and publishes the event id. The same object is returned with
            // StationId filled in.
            Trace.WriteLine("Adding " + alarmEvent.Id + " to mongo");
            alarmEvent.StationId = webServiceController.LocalStationdId;
            alarmEvents.InsertOne(alarmEvent);

            NotifyEventsUpdated();
            NotifyRemoteUsers(alarmEvent);
            Trace.WriteLine(alarmEvent.ToString());
            return alarmEvent;
        }
        /// <summary>
        /// Called from OnAlarmEventTriggered. The insert is registered in pendingEventInserts
        /// before it is awaited, so a clear or acknowledge arriving meanwhile waits for it. The
        /// finally block removes the entry even when the insert throws, and in that case the
        /// notifications below are skipped.
        /// </summary>
        private async Task<AlarmEvent> AddAlarmEventAsync(AlarmEvent alarmEvent)
        {
            Trace.WriteLine("Async Adding " + alarmEvent.Id + " to mongo");
            alarmEvent.StationId = webServiceController.LocalStationdId;
            var insert = alarmEvents.InsertOneAsync(alarmEvent);
            // The indexer replaces any earlier entry for the same id rather than throwing.
            pendingEventInserts[alarmEvent.Id] = insert;
            try { await insert; } finally { pendingEventInserts.TryRemove(alarmEvent.Id, out _); }

            NotifyEventsUpdated();
            NotifyRemoteUsers(alarmEvent);
            Trace.WriteLine(alarmEvent.ToString());
            return alarmEvent;
        }

        //should return Guid of alarm
        public Guid AcknowledgeAlarmEvent(Guid alarmEventId, bool notifyService)
        {
            // Sets AcknowledgementTime to the current UTC time from TimeController, reads the
            // event back, and returns its AlarmId. Acknowledging again replaces the earlier time.
            // Single throws when no event has this id.
            var id = alarmEventId.GetItemKey();
            // Waits for any queued insert of this event first. Without that wait, UpdateOne could
            // run before the row exists and match nothing.
            WaitForPendingInsert(id);
            var filter = new FilterDefinitionBuilder<AlarmEvent>().Where(x => x.Id == id);
            var time = TimeController.UtcNow;
            var update = new UpdateDefinitionBuilder<AlarmEvent>().Set(x => x.AcknowledgementTime, time);
            alarmEvents.UpdateOne(filter, update);
            var alarmEvent = alarmEvents.Find(s => s.Id == id).Single();

            // Acknowledge at the alarm service level
            if (notifyService)
                alarmService.AcknowledgeAlarm(alarmEvent.AlarmId);

            NotifyEventsUpdated();
            NotifyRemoteUsers(alarmEvent);

            return alarmEvent.AlarmId;
        }
        /// <summary>
        /// Sets ClearedTime for one event after any pending insert of it has finished. A second
        /// call replaces the first time. An unknown id updates nothing, but both notifications
        /// still go out.
        /// </summary>
        public void ClearAlarmEvent(Guid alarmEventId)
        {
            var id = alarmEventId.GetItemKey();
            WaitForPendingInsert(id);

            var filter = new FilterDefinitionBuilder<AlarmEvent>().Where(x => x.Id == id);
            var time = TimeController.UtcNow;
            var update = new UpdateDefinitionBuilder<AlarmEvent>().Set(x => x.ClearedTime, time);
            alarmEvents.UpdateOne(filter, update);
            
            NotifyEventsUpdated();
            NotifyRemoteUsers(alarmEventId.GetItemKey());
        }
        public void ClearAllAlarms()
        {
            // Stamps all open events with one timestamp in a single UpdateMany. Unlike
            // ClearAlarmEvent, this raises no AlarmEventsUpdated and publishes nothing.
            var filter = Builders<AlarmEvent>.Filter.Where(x => x.ClearedTime == null);
            var time = TimeController.UtcNow;
            var update = Builders<AlarmEvent>.Update.Set(x => x.ClearedTime, time);
            alarmEvents.UpdateMany(filter, update);
        }
        public IEnumerable<AlarmEvent> GetAlarmEvents(int offset, int count)
        {
            // Paging happens in memory: the whole collection is loaded, offset events are skipped
            // and up to count are returned, in the order Mongo yields them with no sort. An offset
            // past the end gives an empty list.
            return alarmEvents.AsQueryable().ToList().Skip(offset).Take(count).ToList();
        }
        public int NumberOfAlarmEvents()
        {
            return alarmEvents.AsQueryable().Count();
        }
        public int NumberOfNotAckOrClearedAlarmEvents()
        {
            // An event counts as open if either time is missing. A cleared but unacknowledged
            // event is included, so only events with both times set are left out.
            return alarmEvents.AsQueryable().Count(s => s.AcknowledgementTime == null || s.ClearedTime == null);
        }
        public async Task<IEnumerable<AlarmEvent>> GetAlarmEventsAsync(int offset, int count)
        {
            // Async form of GetAlarmEvents, paging the same way after the full list is loaded.
            return (await MongoDB.Driver.Linq.MongoQueryable.ToListAsync(alarmEvents.AsQueryable())).Skip(offset).Take(count).ToList();
        }
        public IEnumerable<AlarmEvent> GetNotAcknowledgedOrClearedAlarmEvents(int offset, int count)
        {
            // Uses the same open-event filter as NumberOfNotAckOrClearedAlarmEvents. The filter
            // runs in Mongo, and the paging runs in memory afterwards.
            return alarmEvents.AsQueryable().Where(s => s.ClearedTime == null || s.AcknowledgementTime == null).ToList().Skip(offset).Take(count).ToList();
        }
        private void NotifyEventsUpdated()
        {
            AlarmEventsUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Publishes only the event id, and receivers re-read the event from Mongo. That is why
        /// every caller publishes after its write.
        /// </summary>
        private void NotifyRemoteUsers(AlarmEvent alarmEvent)
        {
            NotifyRemoteUsers(alarmEvent.Id);
        }
        private void NotifyRemoteUsers(string alarmEventId)
        {
            webServiceController.PubSubClient.Publish(webServiceController.GetNamespace(this.AlarmEventsAssetTypeNamespace), new AlarmEventPubSubInfo()
            {
                SenderId = LocalServiceId.GetItemKey(),
                AlarmEventId = alarmEventId
            });
        }

        /// <summary>
        /// Awaitable forms of the publish, carrying the same SenderId and event id.
        /// </summary>
        private async Task NotifyRemoteUsersAsync(AlarmEvent alarmEvent)
        {
            await NotifyRemoteUsersAsync(alarmEvent.Id);
        }
        private async Task NotifyRemoteUsersAsync(string alarmEventId)
        {
            await webServiceController.PubSubClient.PublishAsync(webServiceController.GetNamespace(this.AlarmEventsAssetTypeNamespace), new AlarmEventPubSubInfo() { SenderId = LocalServiceId.GetItemKey(), AlarmEventId = alarmEventId });
        }

        public event EventHandler<EventArgs> AlarmEventsUpdated;

        /// <summary>
        /// Drops this instance's own messages and messages without an id, then reads the event from
        /// the shared collection. An id with no matching row is dropped.
        /// </summary>
        private void OnRemoteAlarmEventUpdate(string channel, AlarmEventPubSubInfo info)
        {
            if (info.SenderId.GetItemGuid() == LocalServiceId)
                return;
            if (info.AlarmEventId == null)
                return;

            var alarmEvent = alarmEvents.Find(s => s.Id == info.AlarmEventId).FirstOrDefault();
            if (alarmEvent != null)
            {
                HandleRemoteAlarmEvent(alarmEvent);
            }
        }

        private void HandleRemoteAlarmEvent(AlarmEvent alarmEvent)
        {
            // Only RemoteAlarm instances take remote events. An event for a local alarm or an
            // unknown AlarmId is ignored and raises nothing.
            var alarm = alarmService.All.OfType<RemoteAlarm>().FirstOrDefault(s => s.Id == alarmEvent.AlarmId);
            if (alarm != null)
            {
                alarm.HandleRemoteAlarmEvent(alarmEvent);
                NotifyEventsUpdated();
            }
        }

        private void OnAlarmEventTriggered(object sender, EventArgs<AlarmEvent> e)
        {
            // The insert is queued rather than awaited, so the event source never blocks on Mongo.
            // Clear and acknowledge wait for a pending insert of the same alarm event before they
            // write to Mongo.
            taskQueue.Add(AddAlarmEventAsync(e.Value));
        }

        private void OnAlarmEventCleared(object sender, EventArgs<Guid> e)
        {
            // Runs synchronously on the thread that raised AlarmEventCleared, including any wait
            // for a queued insert of the same event.
            ClearAlarmEvent(e.Value);
        }

        public event EventHandler<EventArgs> Loaded;
        public event EventHandler<EventArgs> Unloaded;


        /// <summary>
        /// Reconciles memory with Mongo in four steps. Example: memory holds A at version 2 plus B,
        /// and Mongo holds live rows A at version 1 and C. B is added to Mongo, C is built from its
        /// row and attached, and A is pushed because 2 &gt; 1. If both copies of A had version 1,
        /// the row would be copied into memory instead.
        /// </summary>
        public async Task SyncAlarmsAsync()
        {
            Stopwatch sw = new System.Diagnostics.Stopwatch();

            // Establish Event Handlers
            foreach(var alarm in alarmService.Alarms)
            {
                // Removing before adding leaves exactly one subscription per alarm, even when this
                // method runs more than once.
                alarm.ConfigChanged -= OnAlarmConfigChanged;
                alarm.ConfigChanged += OnAlarmConfigChanged;
            }
            // 1. Retrieve all alarms from Mongo - the source of truth
            // Retrieve list of items from database
            sw = new Stopwatch();
            sw.Start();
            // Reads every row, soft-deleted ones included. dbItems is a deferred filter over this
            // list and is re-evaluated each time it is enumerated.
            var existingAlarms = await MongoDB.Driver.Linq.MongoQueryable.ToListAsync(realTimeAlarms.AsQueryable());
            sw.Stop();
            var dbItems = existingAlarms.Where(s => s.Deleted == false); 
            Trace.WriteLine(string.Format("Retrieved {0} Existing Alarms from Database in {1} s", existingAlarms.Count, sw.Elapsed.TotalSeconds));
    
            // 2. Check for elements that exist in memory, but not in the database
            var idsInDB = dbItems.Select(t => t.Id.GetItemGuid()).ToList() ;
            // These are ids held in memory with no live database row, so an alarm soft-deleted in
            // the database counts here too. AddAlarmAsync then re-adds it,
            // because an existing row makes it an update that resets Deleted to false.
            var idsNotInDB = alarmService.All.Select(s => s.Id).Except(idsInDB).ToArray();

            List<Task> toAdd = new List<Task>();
            foreach(var id in idsNotInDB)
            {
                // We don't add the root node
                if (id == alarmService.Id)
                    continue;

                // id was taken from alarmService.All just above, so First finds it.
                var alarm = alarmService.All.First(s => s.Id == id);

                // Don't add remote alarms - only the local ones
                if (alarm is RemoteAlarm)
                    continue;

                try
                {
                    Trace.WriteLine("Add Alarm " + alarm.FullName + " to database");
                    // The task starts here and is awaited in step 3. An exception raised after its
                    // first await surfaces there, not in this catch.
                    toAdd.Add(AddAlarmAsync(alarm));
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message);
                }
            }
            // 3. Wait for the tasks to finish
            try
            {
                sw = new Stopwatch();
                sw.Start();

                // Waits for every add. If any fails, the first exception is logged and the sync
                // carries on.
                await Task.WhenAll(toAdd);

                sw.Stop();
                Trace.WriteLine(string.Format("Added {0} Alarms in  {1} s", toAdd.Count, sw.Elapsed.TotalSeconds));
            }
            catch(Exception e)
            {
                Trace.WriteLine("Error in adding alarms to database: " + e.Message);
            }
      
            // 4. Now go through the items that do exist, determining if they need to be updated
            List<IAlarm> inMemToUpdate = new List<IAlarm>();

            foreach (var dbItem in dbItems)
            {
                var id = dbItem.Id.GetItemGuid();

                // Rows whose ids are not in memory are built and attached as remote adds. For ids
                // in both, a higher in-memory version pushes memory to Mongo, and any other case,
                // equal included, copies the row into memory.
                var currentItem = alarmService.All.FirstOrDefault(s => s.Id == id);
                if (currentItem == null)
                {
                    // Add the "Received Remote Alarm to check"
                    RemoteItemAdded(dbItem);
                }
                else
                {
                    // Otherwise, it exists in both
                    if(currentItem.Version > dbItem.Version)
                    {
                        inMemToUpdate.Add(currentItem);
                    }
                    else
                    {
                        RemoteItemUpdated(id, dbItem);
                    }
                }
            }
            Trace.WriteLine(String.Format("Pushing {0} Alarm Updates", inMemToUpdate.Count));

            // Reset clears the time left from step 3 before the update pushes are timed.
            sw.Reset();
            sw.Start();
            var tasks = new List<Task>();
            foreach(var item in inMemToUpdate)
            {
                // UpdateAlarmAsync(IAlarm) also publishes Updated for each alarm it pushes.
                tasks.Add(UpdateAlarmAsync(item));
            }
            // Unlike step 3, a failed update is not caught here. It ends SyncAlarmsAsync with that
            // exception, so LoadAsync does not raise Loaded.
            await Task.WhenAll(tasks);

            sw.Stop();
            Trace.WriteLine(String.Format("Pushed alarm events in {0} s", sw.Elapsed.TotalSeconds));

            // NotifyConfigChanged is handed to the WPF application dispatcher through
            // InvokeWithoutBlocking. It is not called directly on the sync's thread.
            Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            { 
                alarmService.NotifyConfigChanged();
            });
        }
    }
}
