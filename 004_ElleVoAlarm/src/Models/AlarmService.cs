/*
 * Acts as the root of the alarm tree: it keeps the top-level alarms in a list guarded by syncLock
 * and saves alarms, results and styles to XML and reads them back. Alarms come in through
 * HandleAdd, which makes this service their parent, stores them and subscribes to their events;
 * removal undoes those steps. A config change in a child is passed up as ConfigChanged, and a
 * child update recomputes Triggered and the active results. OnLoaded passes the load down to the
 * children, then starts a background loop that runs executable alarm scripts until Unload cancels
 * it.
 */
using ElleVo.Alarm.DataAbstractionLayer;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElleVo.Alarm.Models
{
    [Export(typeof(AlarmService))]
    [Export(typeof(IAlarmService))]
    [Export(typeof(ICommonAlarmService))]
    internal class AlarmService : IHiearchAlarm, IAlarm, IUniqueName, ILoadable, IConfigChanged, ISequencedObject, IXSerializable, IHierarchical<IAlarm, IHiearchAlarm>, IAlarmService, IAddRemoveModel<IAlarm>, ICommonAlarmService
    {
        /// <summary>
        /// Fixed identifier returned by Id, so the service keeps the same Id every time it is
        /// created.
        /// </summary>
        private static readonly Guid AlarmServiceId = new Guid("B18D37AC-BAAC-436A-9C0E-ED020C136CA7");

        /// <summary>
        /// Styles must be filled here before any FromXElement call, because ReadStylesElement only
        /// updates levels that already exist in Styles.
        /// </summary>
        public AlarmService()
        {
            syncLock = new object();
            alarms = new List<IAlarm>();
            FullName = "Alarm Service";
            TriggeredResults = new AlarmResults();
            NonTriggeredResults = new AlarmResults();
            Styles = new Dictionary<AlarmLevel, AlarmStyle>();

            InitiateStyles();

            // Period between alarm script runs in PeriodicAsync once the initial delay has passed.
            updateInterval = TimeSpan.FromSeconds(1);
        }

        #region IXSerializeable Interface

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                GetAlarmsElement("Alarms"),
                GetResultsElement("Results"),
                GetStylesElement("Styles"),
                new XElement("ShowConsoleOnAlarm", ShowConsoleOnAlarm));
        }

        /// <summary>
        /// A null element leaves every setting unchanged. Existing alarms are not cleared first, so
        /// alarms read from XML are appended to those already held.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // The nullable cast gives null when the element is absent, so the current value is
            // kept instead of being reset to false.
            this.ShowConsoleOnAlarm = (bool?)element.Element("ShowConsoleOnAlarm") ?? this.ShowConsoleOnAlarm;

            ReadAlarmsElement(element.Element("Alarms"));
            ReadResultsElement(element.Element("Results"));
            ReadStylesElement(element.Element("Styles"));
        }

        #endregion




        #region Serialisation and deserialisation of nested elements


        /// <summary>
        /// Runs under syncLock and skips the service itself, RemoteAlarm and EmbeddedAlarm
        /// instances, so only the other alarm types are written out.
        /// </summary>
        private XElement GetAlarmsElement(XName name)
        {
            var element = new XElement(name);
            lock (syncLock)
            {
                foreach (var alarm in All)
                {
                    if (alarm == this)
                    {
                        continue;
                    }

                    if (alarm is RemoteAlarm)
                    {
                        continue;
                    }

                    if (alarm is EmbeddedAlarm)
                    {
                        continue;
                    }

                    // Each alarm writes its own "Alarm" element, and that element is then copied
                    // into the container.
                    element.Add(new XElement(alarm.ToXElement("Alarm")));
                }
            }
            return element;
        }

        /// <summary>
        /// Each "Alarm" child is rebuilt through AlarmFactory from its unique name and Type
        /// attribute. An element whose type cannot be resolved is skipped without any error.
        /// </summary>
        private void ReadAlarmsElement(XElement alarmsElement)
        {
            if (alarmsElement == null)
            {
                return;
            }

            var flatList = new List<IAlarm>();

            foreach (var alarmElement in alarmsElement.Elements("Alarm"))
            {
                var uniqueName = UniqueName.FromXElement(alarmElement);
                var alarmType = TypeSerializer.FromXAttribute(alarmElement.Attribute("Type"));

                if (alarmType == null)
                {
                    continue;
                }

                flatList.Add(AlarmFactory.Create(alarmType, uniqueName, alarmElement));
            }

            BuildHierarchy(flatList);
        }


        /// <summary>
        /// Construct the hierarchal tree from a flat list of alarms
        /// </summary>
        /// <param name="flatList"></param>
        private void BuildHierarchy(List<IAlarm> flatList)
        {
            // Each alarm goes through HandleAdd, so it gets its parent, its event handlers and the
            // Added and AddedToService events. SaveConfig is not called, so loading raises no
            // ConfigChanged.
            foreach (var alarm in flatList)
            {
                HandleAdd(alarm);
            }
        }


        /// <summary>
        /// Produces a "Results" element with "Triggered" and "NonTriggered" children, which
        /// ReadResultsElement reads back by the same names.
        /// </summary>
        private XElement GetResultsElement(XName name)
        {
            var element = new XElement(name);
            element.Add(TriggeredResults.ToXElement("Triggered"));
            element.Add(NonTriggeredResults.ToXElement("NonTriggered"));
            return element;
        }

        private void ReadResultsElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            TriggeredResults.FromXElement(element.Element("Triggered"));
            NonTriggeredResults.FromXElement(element.Element("NonTriggered"));
        }

        /// <summary>
        /// Each style element is tagged with an AlarmLevel attribute, which is the key
        /// ReadStylesElement uses to find the matching entry.
        /// </summary>
        private XElement GetStylesElement(XName name)
        {
            var element = new XElement(name);
            foreach (var kvp in this.Styles)
            {
                var styleElement = kvp.Value.ToXElement("Style");
                styleElement.Add(new XAttribute("AlarmLevel", kvp.Key));
                element.Add(styleElement);
            }

            return element;
        }

        /// <summary>
        /// Styles are updated in place. A level that is not already in Styles is ignored, so only
        /// the levels that InitiateStyles adds can be loaded.
        /// </summary>
        private void ReadStylesElement(XElement stylesElement)
        {
            if (stylesElement == null)
            {
                return;
            }

            foreach (var styleElement in stylesElement.Elements("Style"))
            {
                var alarmLevel = styleElement.GetAttributeValue<AlarmLevel>("AlarmLevel");
                if (this.Styles.ContainsKey(alarmLevel))
                {
                    this.Styles[alarmLevel].FromXElement(styleElement);
                }
            }
        }

        #endregion



        #region IAlarmService Interface


        public Guid Id => AlarmServiceId;

        public string Name => "Alarm Service";

        public string Description => "A service for notifying the user of issues with any data of their choosing";

        public bool ShowConsoleOnAlarm { get; set; }

        public IList<IAlarm> Items
        {
            // Returns an array snapshot taken under the lock, so callers can enumerate it while
            // alarms are added or removed. Because the result is an array, calling Add or Remove
            // on the returned IList throws NotSupportedException.
            get
            {
                lock (syncLock)
                {
                    // the alarms collection contains all the sub collections
                    // we want to be able to address just the top level
                    return alarms.ToArray();
                }
            }
        }

        /// <summary>
        /// All alarms not including the Alarm service itself
        /// </summary>
        public IEnumerable<IAlarm> Alarms
        {
            // Filters All lazily on each enumeration and without taking syncLock.
            get
            {
                foreach (var alarm in All)
                {
                    if (alarm == this)
                    {
                        continue;
                    }
                    yield return alarm;
                }
            }
        }

        /// <summary>
        /// Sorts a snapshot by SequenceNumber outside the lock, then reloads every alarm in the new
        /// order. For example, sequence numbers 3, 1, 2 become 1, 2, 3. OrderBy is stable, so equal
        /// numbers keep their current relative order.
        /// </summary>
        public void UpdateOrderToMatchSequences()
        {
            // Rebuild the collection in teh correct order
            var sortedAlarms = Items.OrderBy(s => s.SequenceNumber).ToList();
            lock (syncLock)
            {
                // Each alarm is unloaded before the list is rebuilt, then loaded and given
                // OnLoaded in the new order. OnLoaded is not called on the service itself, so the
                // timer is not restarted.
                alarms.ForEach(s => s.Unload());

                alarms.Clear();
                alarms.AddRange(sortedAlarms);

                alarms.ForEach(s => s.Load());
                alarms.ForEach(s => s.OnLoaded());
            }
        }

        #endregion



        #region IHiearchical Interface (Trees)

        /// <summary>
        /// The root has no parent id: the getter always returns Guid.Empty and the setter discards
        /// the value.
        /// </summary>
        public Guid ParentId { get => Guid.Empty; set { } }

        public IHiearchAlarm Parent { get; set; }
        /// <summary>
        /// The service is its own root and sits at level 0 of the hierarchy.
        /// </summary>
        public IHiearchAlarm Root => this;
        public IEnumerable<IAlarm> All => AlarmExtensions.GetAll(this);
        public int Level => 0;

        /// <summary>
        /// OnAlarmUpdated copies one of these two into Results, depending on whether any top-level
        /// alarm is triggered.
        /// </summary>
        public AlarmResults TriggeredResults { get; set; }
        public AlarmResults NonTriggeredResults { get; set; }

        #endregion








        #region IAlarm Interface - The service is itself an alarm
        public string FullName { get; }
        public bool Triggered { get; set; }
        public TimeSpan? TimeTriggered { get; set; }
        public bool Acknowledged { get; set; }
        public AlarmResults Results { get; set; }
        public string OwningStation => string.Empty;

        public void UpdateFrom(IAlarm other)
        {
            throw new NotImplementedException("Update from other alarm not implemented");
        }

        public bool IsUpdated { get; set; }


        #endregion



        #region IUniqueName Interface

        public string RowVersion { get; set; }
        public Dictionary<AlarmLevel, AlarmStyle> Styles { get; set; }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so this must run only once, as it does from
        /// the constructor.
        /// </summary>
        private void InitiateStyles()
        {
            Styles.Add(AlarmLevel.Ok, AlarmStyle.CreateDefaultOkStyle());
            Styles.Add(AlarmLevel.Warning, AlarmStyle.CreateDefaultWarningStyle());
            Styles.Add(AlarmLevel.Error, AlarmStyle.CreateDefaultErrorStyle());
        }

        /// <summary>
        /// Writes nothing itself. It only raises ConfigChanged for subscribers.
        /// </summary>
        public void SaveConfig()
        {
            NotifyConfigChanged();
        }

        public void SetLevel(int value)
        {
        }

        public void SetName(string newName)
        {
        }
        #endregion




        #region AlarmAdapter Interface

        public IAlarmStyle GetStyle(AlarmLevel alarmLevel)
        {
            // The indexer throws KeyNotFoundException for a level that has no entry in Styles.
            return Styles[alarmLevel];
        }

        public event EventHandler<EventArgs<AlarmEvent>> AlarmEventTriggered;
        public event EventHandler<EventArgs<Guid>> AlarmEventCleared;

        /// <summary>
        /// On a remote monitor this only traces the message. Otherwise AlarmEventTriggered is
        /// raised only for RealTimeAlarm or EmbeddedAlarm senders, while a console request is made
        /// for any sender when ShowConsoleOnAlarm is set. The event is returned unchanged.
        /// </summary>
        public AlarmEvent HandleAlarmEvent(IAlarm sender, AlarmEvent alarmEvent)
        {
            Trace.WriteLine("Alarm: " + alarmEvent.Message + " [" + alarmEvent.Condition + "]");

            if (!Config.IsRemoteMonitor) // Remote Monitors are for remotely triggered alarms only
            {
                if (sender is RealTimeAlarm || sender is EmbeddedAlarm)
                {
                    Trace.Write(" logged");
                    AlarmEventTriggered?.Invoke(this, alarmEvent);
                }

                if (ShowConsoleOnAlarm)
                {
                    RequestShowAlarmConsole();
                }
            }

            return alarmEvent;
        }

        /// <summary>
        /// Unlike HandleAlarmEvent, this is not gated on Config.IsRemoteMonitor. Only RealTimeAlarm
        /// and EmbeddedAlarm senders raise AlarmEventCleared.
        /// </summary>
        public void HandleAlarmCleared(IAlarm sender, Guid alarmEventId)
        {
            if (sender is RealTimeAlarm || sender is EmbeddedAlarm)
            {
                AlarmEventCleared?.Invoke(this, alarmEventId);
            }
        }
        #endregion


        /// <summary>
        /// Passes the id to each top-level alarm in an Items snapshot, then raises
        /// AlarmAcknowledged once, whether or not any alarm matched.
        /// </summary>
        public void AcknowledgeAlarmEvent(Guid id)
        {
            Items.ForEach(s => s.AcknowledgeAlarm(id));
            AlarmAcknowledged?.Invoke(this, id);
        }




        #region IAlarmServiceAdapter - Alarm Service backwards compatibility


        public int Version { get; set; }

        public void AddEmbedded(EmbeddedAlarmConfig item)
        {
        }

        public void AcknowledgeAlarm(Guid alarmId)
        {
            Items.ForEach(s => s.AcknowledgeAlarm(alarmId));
            AlarmAcknowledged?.Invoke(this, alarmId);
        }




        /// <summary>
        /// Searches the whole tree through Alarms. Only when a match is found does it call
        /// Remove(Guid), which looks the alarm up again and saves config.
        /// </summary>
        public void RemoveEmbedded(Guid id)
        {
            var realTimeAlarm = Alarms.FirstOrDefault(s => s.Id == id);
            if (realTimeAlarm != null)
            {
                Remove(id);
            }
        }

        #endregion

        /// <summary>
        /// Add an hierachical alarm to the service
        /// </summary>
        /// <param name="alarm"></param>
        public void Add(IAlarm alarm)
        {
            // Config is saved only when HandleAdd accepts the alarm, which means the alarm is not
            // null.
            if (HandleAdd(alarm))
            {
                SaveConfig();
            }
        }

        /// <summary>
        /// A null sequence is ignored without saving. Otherwise null items are skipped by
        /// HandleAdd, and SaveConfig runs once at the end even if nothing was added.
        /// </summary>
        public void Add(IEnumerable<IAlarm> addedAlarms)
        {
            if (addedAlarms == null)
            {
                return;
            }

            addedAlarms.ForEach(s => HandleAdd(s));

            SaveConfig();
        }

        private void AddEventHandlers(IAlarm alarm)
        {
            alarm.ConfigChanged += OnAlarmConfigChanged;
            alarm.AlarmUpdated += OnAlarmUpdated;
        }

        /// <summary>
        /// The order of steps matters: parent, list, handlers, then Added and then AddedToService,
        /// with the events raised outside the lock. There is no duplicate check, so adding the same
        /// alarm twice stores it twice and subscribes its handlers twice.
        /// </summary>
        private bool HandleAdd(IAlarm alarm)
        {
            if (alarm == null)
            {
                return false;
            }

            alarm.Parent = this; // Alarm services do not have parents
            lock (syncLock)
            {
                alarms.Add(alarm);
            }

            AddEventHandlers(alarm);

            NotifyAlarmAdded(alarm);

            AddToService(alarm);

            return true;
        }

        public void Remove(IAlarm alarm)
        {
            if (HandleRemove(alarm))
            {
                SaveConfig();
            }
        }

        /// <summary>
        /// This is only used for adding local alarms that already exist on the server
        /// </summary>
        /// <param name="alarm"></param>
        public void AddSilent(IAlarm alarm)
        {
            // Follows the same steps as HandleAdd but raises neither Added nor AddedToService and
            // does not save config.
            if (alarm == null)
            {
                return;
            }

            alarm.Parent = this; // Alarm services do not have parents
            lock (syncLock)
            {
                alarms.Add(alarm);
            }

            AddEventHandlers(alarm);
        }

        public event EventHandler<EventArgs<IAlarm>> AddedToService;
        public event EventHandler<EventArgs<IAlarm>> RemovedFromService;

        public void AddToService(IAlarm item)
        {
            AddedToService?.Invoke(this, new EventArgs<IAlarm>(item));
        }

        public void RemoveFromService(IAlarm item)
        {
            RemovedFromService?.Invoke(this, new EventArgs<IAlarm>(item));
        }

        /// <summary>
        /// Unlike Remove(IAlarm), this raises neither Removed nor RemovedFromService. SaveConfig
        /// runs even when no alarm has the id.
        /// </summary>
        public void Remove(Guid id)
        {
            var remove = Alarms.FirstOrDefault(s => s.Id == id);
            if (remove != null)
            {
                lock (syncLock)
                {
                    alarms.Remove(remove);
                }
                RemoveEventHandlers(remove);
            }

            SaveConfig();
        }

        public void Remove(IEnumerable<IAlarm> removedAlarms)
        {
            // Each alarm goes through HandleRemove, and config is saved once after the whole
            // batch.
            removedAlarms.ForEach(s => HandleRemove(s));
            SaveConfig();
        }

        private void RemoveEventHandlers(IAlarm alarm)
        {
            alarm.ConfigChanged -= OnAlarmConfigChanged;
            alarm.AlarmUpdated -= OnAlarmUpdated;
        }

        private bool HandleRemove(IAlarm alarm)
        {
            // The local removal runs first, then RemovedFromService is raised for the same alarm.
            var result = HandleRemoveLocal(alarm);

            RemoveFromService(alarm);

            return result;
        }

        /// <summary>
        /// Returns true for any non-null alarm, whether or not it was in the list. List.Remove of
        /// an absent item does nothing, but the handlers are still detached and Removed is still
        /// raised.
        /// </summary>
        private bool HandleRemoveLocal(IAlarm alarm)
        {
            if (alarm == null)
            {
                return false;
            }

            lock (syncLock)
            {
                alarms.Remove(alarm);
            }

            RemoveEventHandlers(alarm);

            NotifyAlarmRemoved(alarm);

            return true;
        }



        /// <summary>
        /// The lock is re-entrant, so the nested lock on the same thread does not block. Working on
        /// a copy lets HandleRemoveLocal remove items from alarms without changing the list being
        /// iterated. This path raises Removed but neither RemovedFromService nor ConfigChanged. If
        /// an exception occurs, it is traced and the alarms not yet processed stay in the list.
        /// </summary>
        private void Clear()
        {
            lock (syncLock)
            {
                if (!alarms.Any())
                {
                    return;
                }

                try
                {
                    List<IAlarm> clonedAlarms;
                    lock (syncLock)
                    {
                        clonedAlarms = alarms.ToList();
                    }
                    clonedAlarms.ForEach(l => HandleRemoveLocal(l));
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Error Removing alarm " + e.Message);
                }
            }
        }

        /// <summary>
        /// A config change in any child is passed up as the service's own ConfigChanged.
        /// </summary>
        private void OnAlarmConfigChanged(object sender, EventArgs e)
        {
            NotifyConfigChanged();
        }

        public event EventHandler<EventArgs> ShowAlarmConsoleRequested;

        private void RequestShowAlarmConsole()
        {
            ShowAlarmConsoleRequested?.Invoke(this, EventArgs.Empty);
        }

        #region IConfigChanged Interface

        public event EventHandler<EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region IAddRemoveModel Interface

        public event EventHandler<EventArgs<IAlarm>> Added;

        private void NotifyAlarmAdded(IAlarm alarm)
        {
            Added?.Invoke(this, new EventArgs<IAlarm>(alarm));
        }

        public event EventHandler<EventArgs<IAlarm>> Removed;

        private void NotifyAlarmRemoved(IAlarm alarm)
        {
            Removed?.Invoke(this, new EventArgs<IAlarm>(alarm));
        }
        #endregion

        #region ICommonAlarm Interface (From old Config interfaces)

        public event EventHandler<EventArgs> AlarmRemoved;

        public void NotifyRemoved()
        {
            AlarmRemoved?.Invoke(this, EventArgs.Empty);
        }
        #endregion



        #region The AlarmService is an event of sorts. IAlarm events re-generated at higher level IAdapter interfaces
        
        // IAlarm events
        public event EventHandler<EventArgs<IAlarmResults>> AlarmUpdated;
        public event EventHandler<EventArgs<Guid>> AlarmAcknowledged;

        private void NotifyAlarmUpdated()
        {
            AlarmUpdated?.Invoke(this, Results);
        }

        /// <summary>
        /// Only top-level alarms are checked, and they are read without the lock. For example, if
        /// one of three alarms is triggered, Results becomes TriggeredResults; once all three
        /// clear, it becomes NonTriggeredResults.
        /// </summary>
        private void OnAlarmUpdated(object sender, EventArgs<IAlarmResults> e)
        {
            Triggered = alarms.Any(s => s.Triggered);
            Results = Triggered ? TriggeredResults : NonTriggeredResults;

            NotifyAlarmUpdated();
        }



        #endregion

        public event EventHandler<EventArgs> ServiceUpdatedRemotely;

        public void NotifyServiceUpdatedRemotely()
        {
            ServiceUpdatedRemotely?.Invoke(this, EventArgs.Empty);
        }










        #region ILoadable Interface (wired to UI load procedures)

        public void Load()
        {
            // Pass down to hierarchy
            lock (syncLock)
            {
                // Load is passed to each top-level alarm while holding the lock.
                alarms.ForEach(s => s.Load());
            }
        }

        /// <summary>
        /// Children finish OnLoaded before the script loop starts, and the first script run waits
        /// for the 15-second start delay.
        /// </summary>
        public void OnLoaded()
        {
            // Pass down to hierarchy
            lock (syncLock)
            {
                alarms.ForEach(s => s.OnLoaded());
            }

            StartTimer(TimeSpan.FromSeconds(15));
        }

        public void Unload()
        {
            // The timer is stopped first so that no script runs while the children are unloading.
            // The alarms stay in the list until OnUnloaded calls Clear.
            StopTimer();

            // Pass down to hierarchy
            lock (syncLock)
            {
                foreach (var alarm in alarms)
                {
                    alarm.Unload();
                    alarm.OnUnloaded();
                }
            }
        }

        public void OnUnloaded()
        {
            Clear();
        }

        #endregion



        #region ICompositePlaying Interface for Alarm Scripts

        public void ExecuteAlarmScript()
        {
            // Runs every alarm in the whole tree that implements IExecutableAlarm. On the timer
            // path this happens on a thread-pool thread.
            foreach (var embeddedAlarm in All.OfType<IExecutableAlarm>())
            {
                embeddedAlarm.ExecuteAlarm();
            }
        }

        /// <summary>
        /// Replaced on each StartTimer call and cancelled by StopTimer. It is null until the timer
        /// has first started.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private Task periodicTask;
        private readonly object syncLock;
        private readonly List<IAlarm> alarms;
        private readonly TimeSpan updateInterval;

        /// <summary>
        /// Task.Run puts the loop on the thread pool, so OnLoaded returns without waiting for it.
        /// </summary>
        private void StartTimer(TimeSpan dueTime)
        {
            cancellationTokenSource = new CancellationTokenSource();
            periodicTask = Task.Run(() => PeriodicAsync(dueTime, updateInterval, cancellationTokenSource.Token));
        }

        private void StopTimer()
        {
            // Cancelling makes the pending Task.Delay throw TaskCanceledException, which ends the
            // loop.
            cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// With a 15-second start and a 1-second interval, the first script run comes about 16
        /// seconds after OnLoaded, then every second plus the run time. The start delay sits
        /// outside the try, so cancelling during it ends the task as cancelled instead of through
        /// the break. Any other exception is swallowed so that one failing script does not stop the
        /// loop.
        /// </summary>
        private async Task PeriodicAsync(TimeSpan delayStart, TimeSpan interval, CancellationToken cancellationToken)
        {
            await Task.Delay(delayStart, cancellationToken);

            while (true)
            {
                try
                {
                    await Task.Delay(interval, cancellationToken);

                    this.ExecuteAlarmScript();
                }
                catch (TaskCanceledException)
                {
                    break;
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion









        #region ISequenceObject Interface

        /// <summary>
        /// UpdateOrderToMatchSequences sorts the top-level alarms by this value.
        /// </summary>
        public int SequenceNumber { get; set; }

        #endregion

    }
}
