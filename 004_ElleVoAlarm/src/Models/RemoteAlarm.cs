/*
 * Mirrors an alarm whose state comes from alarm events received from elsewhere, not from
 * evaluating conditions locally. HandleRemoteAlarmEvent takes each incoming event and first ends
 * any active event that belongs to a different condition. It then either adopts the event and
 * forwards it to Parent, or resets to DefaultResult when the event carries a cleared time. The
 * fields result and currentAlarmEvent are shared by HandleRemoteAlarmEvent, HandleNoConditionsMet
 * and AcknowledgeAlarm, and HandleRemoteAlarmEvent always finishes by raising AlarmUpdated with
 * Results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Alarm.DataAbstractionLayer;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;

namespace ElleVo.Alarm.Models
{
	class RemoteAlarm : IResultingAlarm
	{
		IHiearchAlarm parent;
		/// <summary>
		/// Holds the event returned by the parent for the active alarm; null means no active event,
		/// and sounds are played or stopped only while it is set.
		/// </summary>
		AlarmEvent currentAlarmEvent;
		AlarmResults result;

		internal RemoteAlarm(IUniqueName source)
		{
			Name = source.Name;
			Id = source.Id;
			Description = source.Description;

			ConditionResults = new List<ConditionResult>();
		}

		/// <summary>
		/// Updates from other.
		/// </summary>
		/// <param name="other">The origin.</param>
		public void UpdateFrom(IAlarm other)
		{
			Name = other.Name;
			Description = other.Description;
			ParentId = other.ParentId;
			Version = other.Version;

			// The list is emptied even when other is not a RemoteAlarm, so in that case this alarm
			// is left with no conditions.
			ConditionResults.Clear();
			var remote = other as RemoteAlarm;
			if (remote != null)
			{
				ConditionResults.AddRange(remote.ConditionResults);
			}
		}


		/// <summary>
		/// Get-only, so it is set once in the constructor; UpdateFrom and FromXElement leave it
		/// unchanged.
		/// </summary>
		public Guid Id { get; }
        public string Name { get; set; }
		public string Description { get; set; }
		public int Version { get; set; }
		public string OwningStation { get; set; }

		public void Load() { }
		public void OnLoaded() { }
		public void Unload() { }
		public void OnUnloaded() { }

		public int SequenceNumber { get; set; }
		public IHiearchAlarm Parent { get { return parent; } set { parent = value; if (parent != null) ParentId = parent.Id; else ParentId = Guid.Empty; } }

		public AlarmResults DefaultResult { get; set; }
		public List<ConditionResult> ConditionResults { get; set; }

        public IHiearchAlarm Root { get { return this.GetRoot(); } }
		public IEnumerable<IAlarm> All { get { return this.GetAll(); } }
		public string FullName { get { return this.GetFullName(); } }
		public int Level { get; private set; }
        public void SetLevel(int value) { Level = value; }
        public Guid ParentId { get; set; }

        public bool Triggered { get; set; }
		public TimeSpan? TimeTriggered { get; set; }
		public bool Acknowledged { get; set; }
		public AlarmResults Results { get { return result; } }
        public bool IsUpdated { get; set; }
        public string RowVersion { get; set; }

		public void SetName(string newName)
		{ }
		public IAlarmStyle GetStyle(ElleVo.Common.Interfaces.AlarmLevel alarmLevel)
		{
			return Parent == null ? AlarmStyle.CreateDefaultOkStyle() : Root.GetStyle(alarmLevel);
        }

		public void HandleRemoteAlarmEvent(AlarmEvent alarmEvent)
		{
			// An event for another condition ends the old one first: its sound stops, the parent
			// is told it cleared, and the new event is then handled as a fresh one below.
			if (CurrentlyTriggeredOnDifferentCondition(alarmEvent.ConditionId))
			{
				if (result != null)
					result.StopCustomSound();
				HandleAlarmCleared(this, currentAlarmEvent.Id.GetItemGuid());
				currentAlarmEvent = null;
            }

			if (!alarmEvent.ClearedTime.HasValue)
			{
				// Acknowledgement is taken from the event itself, so an event that was already
				// acknowledged arrives without a sound.
				Acknowledged = alarmEvent.AcknowledgementTime.HasValue;

				if (currentAlarmEvent == null)
				{
					// With no parent this stays null, so no sound plays and the next event tries
					// to register again.
					currentAlarmEvent = HandleAlarmEvent(this, alarmEvent);
					TimeTriggered = TimeController.SystemFromUtc(alarmEvent.TimeStampUtc);

					ConditionResult remoteConditionResult = ConditionResults.FirstOrDefault(s => s.Id == alarmEvent.ConditionId);
					if (remoteConditionResult != null)
						result = remoteConditionResult.Results;
                    // If no matching condition exists, a result is
                    // built from the level and message carried in the event.
                    else
                    {
                        var props = new AlarmResultsConfig
                                        {
										    AlarmLevel = (ElleVo.Common.Interfaces.AlarmLevel)alarmEvent.AlarmLevel,
                                            Message = alarmEvent.Message
                                        };
                        result = new AlarmResults(props);
                    }
                }

				// On a repeat event for the same condition the existing result is kept, and only
				// the sound state follows the acknowledgement flag.
				if (!Acknowledged)
				{
					if (currentAlarmEvent != null)
						result.PlaySound();
                }
                else
                {
	                if (currentAlarmEvent != null)
		                result.StopCustomSound();
                }

                Triggered = true;
            }
            else
            {
	            // An event with a cleared time ends the alarm by the same path as a local alarm
	            // whose conditions are all false.
	            HandleNoConditionsMet();
            }

            NotifyAlarmUpdated();
        }

        private void HandleNoConditionsMet()
        {
			if (result != null)
				result.StopCustomSound();

			// The constructor does not set DefaultResult, so result and Results can be null here.
			result = DefaultResult;
			Triggered = false;
			TimeTriggered = null;
			if (currentAlarmEvent != null)
			{
				HandleAlarmCleared(this, currentAlarmEvent.Id.GetItemGuid());
				Acknowledged = false;
				currentAlarmEvent = null;
			}
		}

        public AlarmEvent HandleAlarmEvent(IAlarm sender, AlarmEvent alarmEvent)
        {
			return this.Parent?.HandleAlarmEvent(sender, alarmEvent);
        }

        public void HandleAlarmCleared(IAlarm sender, Guid alarmEventId)
        {
	        Parent?.HandleAlarmCleared(sender, alarmEventId);
        }

        private bool CurrentlyTriggeredOnDifferentCondition(Guid conditionId)
		{
			// Example: an active event for condition A and an incoming one for condition B gives
			// true; an incoming A, or no active event, gives false.
			return currentAlarmEvent != null && currentAlarmEvent.ConditionId != conditionId;
		}

		public void AcknowledgeAlarm(Guid alarmId)
		{
			// An id for another alarm is ignored and no AlarmUpdated is raised.
			if (alarmId == Id)
			{
				if (result != null)
					result.StopCustomSound();
				Acknowledged = true;
				NotifyAlarmUpdated();
            }
        }

		public event EventHandler<EventArgs> AlarmRemoved;
		public void NotifyRemoved() { AlarmRemoved?.Invoke(this, EventArgs.Empty); }

		public event EventHandler<EventArgs> ConfigChanged;
		public void NotifyConfigChanged() { ConfigChanged?.Invoke(this, EventArgs.Empty); }

		public event EventHandler<EventArgs<IAlarmResults>> AlarmUpdated;
		private void NotifyAlarmUpdated() { AlarmUpdated?.Invoke(this, Results); }

		/// <summary>
		/// Only the name data and parent id are written; conditions and results are not serialized.
		/// </summary>
		public XElement ToXElement(XName name)
		{
			XElement element = UniqueName.ToXElement(name, this);
			if (Parent != null)
				element.Add(new XElement("ParentId", Parent.Id));
			return element;
		}

		public void FromXElement(XElement element)
		{
			var parentIdElement = element.Element("ParentId");
			ParentId = parentIdElement != null ? (Guid)parentIdElement : Guid.Empty;
			Description = element.GetAttributeValue("Description", string.Empty);
        }
	}
}
