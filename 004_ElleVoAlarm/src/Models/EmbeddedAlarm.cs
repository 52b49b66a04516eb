/*
 * Represents a single alarm defined by an EmbeddedAlarmConfig; Id, Name and Description are read
 * through that config, and ExecuteAlarm asks the config whether it is alarming. On a rising edge
 * it swaps in results built from Config.Result, stamps the trigger time and passes a new
 * AlarmEvent up through Parent. On a falling edge it restores DefaultResult and tells the parent
 * the event cleared. The currentAlarmEvent field, holding what the parent returned, is what
 * separates an ongoing alarm from a new one. Every execution and every matching acknowledgement
 * raises AlarmUpdated with Results.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.Alarm.DataAbstractionLayer;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Framework;

namespace ElleVo.Alarm.Models
{
    internal class EmbeddedAlarm : IResultingAlarm, IExecutableAlarm
    {
        private IHiearchAlarm parent;
        /// <summary>
        /// Event returned by the parent for the active alarm; while it is non-null, repeated
        /// alarming runs do not raise another event.
        /// </summary>
        private AlarmEvent currentAlarmEvent;
        /// <summary>
        /// Null until the first ExecuteAlarm, because the constructor fills DefaultResult rather
        /// than this field; Results and AlarmUpdated pass it as is.
        /// </summary>
        private AlarmResults result;

        internal EmbeddedAlarm(EmbeddedAlarmConfig embeddedAlarmConfig)
        {
            Config = embeddedAlarmConfig;
            DefaultResult = new AlarmResults();
            ConditionResults = new List<ConditionResult>();
        }

        public string OwningStation
        {
            get { return ElleVo.Common.Config.StationName; }
        }

        /// <summary>
        /// Copies config, parent and version from another alarm; the condition results are replaced
        /// by those of another embedded alarm, and end up empty for any other alarm.
        /// </summary>
        public void UpdateFrom(IAlarm other)
        {
            ConditionResults.Clear();
            var alarm = other as EmbeddedAlarm;
            if (alarm != null)
            {
                ConditionResults.AddRange(alarm.ConditionResults);
                // Replacing Config also changes Id, Name and Description, which read through it.
                Config = alarm.Config;
            }
            
            ParentId = other.ParentId;
            Version = other.Version;
        }

        public Guid Id
        {
            get { return Config.Id; }
        }

        public string Name
        {
            get { return Config.Name; }
        }

        public string Description
        {
            get { return Config.Description; }
        }

        public int Version { get; set; }

        public EmbeddedAlarmConfig Config { get; private set; }

        public void Load()
        {

        }

        public void OnLoaded()
        {
        }

        public void Unload()
        {
        }

        public void OnUnloaded()
        {
        }

        public int SequenceNumber { get; set; }

        public IHiearchAlarm Parent
        {
            get => parent;
            // Keeps ParentId in step, using Guid.Empty for a detached alarm. FromXElement sets
            // only ParentId, so Parent has to be assigned separately after loading.
            set
            {
                parent = value;
                if (parent != null)
                    ParentId = parent.Id;
                else
                    ParentId = Guid.Empty;
            }
        }

        public AlarmResults DefaultResult { get; set; }
        public List<ConditionResult> ConditionResults { get; set; }

        public IHiearchAlarm Root => this.GetRoot();

        public IEnumerable<IAlarm> All => this.GetAll();

        public string FullName => this.GetFullName();

        public int Level { get; private set; }

        public void SetLevel(int value)
        {
            Level = value;
        }

        public Guid ParentId { get; set; }

        public bool Triggered { get; set; }

        public TimeSpan? TimeTriggered { get; set; }

        public bool Acknowledged { get; set; }
   
        public AlarmResults Results => result;

        public bool IsUpdated { get; set; }

        public string RowVersion { get; set; }

        public void SetName(string newName)
        {
        }

        /// <summary>
        /// A detached alarm uses the default OK style; an attached one returns its root's style for
        /// the level.
        /// </summary>
        public IAlarmStyle GetStyle(AlarmLevel alarmLevel)
        {
            if (Parent == null)
            {
                return AlarmStyle.CreateDefaultOkStyle();
            }

            return Root.GetStyle(alarmLevel);
        }

        public void ExecuteAlarm()
        {
            if (Config.IsAlarming())
                HandleConditionMet();
            else
                HandleNoConditionsMet();
            
            NotifyAlarmUpdated();
        }

        private void HandleConditionMet()
        {
            var newResults = new AlarmResults(new AlarmResultsConfig
            {
                AlarmLevel = Config.Result.AlarmLevel,
                Message = Config.Result.Message
            });
            
            var evt = CreateAlarmEvent(Id, newResults, Config);
            
            // Only the first alarming run after a clear takes this branch; later runs keep the
            // existing results and trigger time. With no parent, HandleAlarmEvent returns null, so
            // currentAlarmEvent stays null and every alarming run repeats this branch.
            if (currentAlarmEvent == null)
            {
                result = newResults;
                Triggered = true;
                TimeTriggered = TimeController.SystemNow;
                Acknowledged = false;
                currentAlarmEvent = HandleAlarmEvent(this, evt);
            }
        }

        /// <summary>
        /// The event Id is stored as an item-key string; HandleNoConditionsMet turns it back into a
        /// Guid with GetItemGuid.
        /// </summary>
        private static AlarmEvent CreateAlarmEvent(Guid id, AlarmResults results, EmbeddedAlarmConfig config)
        {
            return new AlarmEvent()
            {
                Id = Guid.NewGuid().GetItemKey(),
                AlarmId = id,
                AlarmLevel = (int) results.AlarmLevel,
                Message = results.Message,
                Condition = config.Name,
                TimeStampUtc = TimeController.UtcNow
            };
        }

        private void HandleNoConditionsMet()
        {
            // Stops any custom sound of the results being replaced before falling back to
            // DefaultResult.
            result?.StopCustomSound();

            result = DefaultResult;
            Triggered = false;
            TimeTriggered = null;
            
            // A clear is reported, and Acknowledged reset, only when an event was raised;
            // otherwise only the state fields above change.
            if (currentAlarmEvent != null)
            {
                HandleAlarmCleared(this, currentAlarmEvent.Id.GetItemGuid());
                Acknowledged = false;
                currentAlarmEvent = null;
            }
        }

        /// <summary>
        /// The value returned by Parent becomes currentAlarmEvent in HandleConditionMet; it is null
        /// when there is no parent.
        /// </summary>
        public AlarmEvent HandleAlarmEvent(IAlarm sender, AlarmEvent alarmEvent)
        {
            return Parent?.HandleAlarmEvent(sender, alarmEvent);
        }

        public void HandleAlarmCleared(IAlarm sender, Guid alarmEventId)
        {
            Parent?.HandleAlarmCleared(sender, alarmEventId);
        }

        private bool CurrentlyTriggeredOnDifferentCondition(Guid conditionId)
        {
            return currentAlarmEvent != null && currentAlarmEvent.ConditionId != conditionId;
        }

        public void AcknowledgeAlarm(Guid alarmId)
        {
            // Requests for other alarm ids are ignored. A match stops the sound and raises
            // AlarmUpdated without changing Triggered.
            if (alarmId == Id)
            {
                result?.StopCustomSound();
                Acknowledged = true;
                NotifyAlarmUpdated();
            }
        }

        public event EventHandler<System.EventArgs> AlarmRemoved;

        public void NotifyRemoved()
        {
            AlarmRemoved?.Invoke(this, System.EventArgs.Empty);
        }

        public event EventHandler<System.EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public event EventHandler<Common.Events.EventArgs<IAlarmResults>> AlarmUpdated;

        private void NotifyAlarmUpdated()
        {
            AlarmUpdated?.Invoke(this, Results);
        }

        public XElement ToXElement(XName name)
        {
            // Adds ParentId only when attached; FromXElement reads it back as Guid.Empty when it
            // is absent.
            var element = UniqueName.ToXElement(name, this);
            if (Parent != null)
                element.Add(new XElement("ParentId", Parent.Id));

            return element;
        }

        public void FromXElement(XElement element)
        {
            var parentIdElement = element.Element("ParentId");
            ParentId = parentIdElement != null ? (Guid)parentIdElement : Guid.Empty;
        }

    }
}
