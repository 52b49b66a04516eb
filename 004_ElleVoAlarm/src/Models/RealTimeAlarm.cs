using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using ElleVo.Alarm.DataAbstractionLayer;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Alarm.Models
{
		/// <summary>
		/// Alarm whose state is worked out locally by running its conditions in list order; the
		/// first condition that triggers decides the result, so the list order is the priority
		/// order.
		/// </summary>
		internal class RealTimeAlarm : IKeyedValue, IResultingAlarm, IExecutableAlarm
	{
		readonly List<ExpressionEvalAlarmImpl> alarmConditions;
		XElement configElement;
		XElement dataMonitorElement;
		AlarmResults result;
		IHiearchAlarm parent;
		AlarmEvent currentAlarmEvent;
		/// <summary>
		/// 1 while ExecuteAlarm is running, 0 otherwise; changed only through Interlocked so
		/// overlapping calls skip instead of running twice.
		/// </summary>
		int isExecuting;

		/// <summary>
		/// Convenience method to create a new IAlarm.
		/// </summary>
		/// <param name="source">The source object to be based on.</param>
		/// <returns>An IAlarm object.</returns>
		public	static RealTimeAlarm Create(IUniqueName source)
		{
			return new RealTimeAlarm(source);
		}

		/// <summary>
		/// Convenience method to create a new IAlarm from an XElement, primarily used by loading configuration object.
		/// </summary>
		/// <param name="source">The source object to be based on.</param>
		/// <param name="element">An element.</param>
		/// <returns>An IAlarm object.</returns>
		public static RealTimeAlarm Create(IUniqueName source, XElement element)
		{
			return new RealTimeAlarm(source, element);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RealTimeAlarm"/> class.
		/// </summary>
		/// <param name="source">The source object to be based on.</param>
		internal RealTimeAlarm(IUniqueName source)
		{
			Name = source.Name;
			Id = source.Id;
			Description = source.Description;

			DataMonitor = new DataMonitor();
			alarmConditions = new List<ExpressionEvalAlarmImpl>();
			DefaultResult = new AlarmResults();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RealTimeAlarm"/> class.
		/// </summary>
		/// <param name="source">The source object to be based on.</param>
		/// <param name="element">Xml element containing RealTime alarm data.</param>
		public RealTimeAlarm(IUniqueName source, XElement element) : this(source)
		{
			var parentIdElement = element.Element("ParentId");
			ParentId = parentIdElement != null ? (Guid)parentIdElement : Guid.Empty;
			// The full configuration is only held here and parsed in OnLoaded, so conditions are
			// built after the alarm has been placed in its hierarchy.
			StoreConfigElementForDeferredLoading(element);
		}

		private void StoreConfigElementForDeferredLoading(XElement element)
		{
			configElement = element;
		}

		public void StoreDataMonitorElementForDeferredLoading(XElement dataMonitorElement)
		{
			this.dataMonitorElement = dataMonitorElement;
		}

		private bool HasConfigElementBeenStored()
		{
			return configElement != null;
		}

		private void LoadStoredConfigElement()
		{
			if (!HasConfigElementBeenStored())
				return;

			FromXElement(configElement);
			// Cleared so a second OnLoaded does not parse the element again and append a duplicate
			// set of conditions.
			configElement = null;
		}

		#region IXSerialize

		/// <summary>
		/// Special note: we need to store the children's alarm conditions in the RealTime alarm because
		/// the children are stored in a dictionary as individuals and we can't tell the order they were
		/// originally in.
		/// </summary>
		/// <param name="name">The name of the new XElement</param>
		/// <returns>An XElement representing the object</returns>
		public XElement ToXElement(XName name)
		{
			XElement element = UniqueName.ToXElement(name, this);
			if (Parent != null)
				element.Add(new XElement("ParentId", Parent.Id));
			element.Add(TypeSerializer.ToXAttribute("Type", typeof(RealTimeAlarm)));
			element.Add(DataMonitor.ToXElement("DataMonitor"));
			element.Add(new XElement("Version", Version));

			// Conditions are written in list order because that order is their evaluation priority
			// and cannot be rebuilt from the individually stored children.
			element.Add(ConditionsElement());
			element.Add(new XElement("SequenceNumber", SequenceNumber));
			return element;
		}

		public void FromXElement(XElement element)
		{
			var parentIdElement = element.Element("ParentId");
			ParentId = parentIdElement != null ? (Guid)parentIdElement : Guid.Empty;

			Description = element.GetAttributeValue("Description", string.Empty);
			// Only stored here; the data monitor reads it in OnLoaded.
			dataMonitorElement = element.Element("DataMonitor");

			// Conditions are appended to the existing list, so calling this on an alarm that
			// already has conditions duplicates them.
			ConditionsFromXElement(element.Element("Conditions"));

			SequenceNumber = element.GetElementValue<int>("SequenceNumber", 0);
			Version = element.GetElementValue<int>("Version", 0);
		}

		private XElement ConditionsElement()
		{
			var conditionsElement = new XElement("Conditions");

			conditionsElement.Add(DefaultResult.ToXElement("DefaultResults"));

			foreach (ExpressionEvalAlarmImpl alarm in alarmConditions)
				conditionsElement.Add(alarm.ConditionResult.ToXElement("Condition"));

			return conditionsElement;
		}

		private void ConditionsFromXElement(XElement condElement)
		{
			if (condElement == null)
				return;

			// DefaultResults is read before the conditions so the fallback result exists even when
			// no Condition elements follow.
			DefaultResult.FromXElement(condElement.Element("DefaultResults"));

			IEnumerable<XElement> elements = condElement.Elements("Condition");
			foreach (XElement element in elements)
			{
				IUniqueName un = UniqueName.FromXElement(element);
				alarmConditions.Add(new ExpressionEvalAlarmImpl(new ConditionResult(un, element), this));
			}
		}

		#endregion

		/// <summary>
		/// Adds the given conditions to the alarm.
		/// </summary>
		/// <param name="conditionResults">Collection of ConditionResults.</param>
		/// <returns>An IAlarm object.</returns>
		public IAlarm WithConditions(IEnumerable<ConditionResult> conditionResults)
		{
			alarmConditions.AddRange(conditionResults.Select(s => new ExpressionEvalAlarmImpl(s, this)));

			return this;
		}

		/// <summary>
		/// Gets the owning station name.
		/// </summary>
		/// <value>The owning station name.</value>
		public string OwningStation
		{
			get { return Config.StationName; }
		}

		/// <summary>
		/// Gets or sets the ID.
		/// </summary>
		/// <value>The ID.</value>
		public Guid Id { get; set; }

		/// <summary>
		/// Gets or sets the name of the IUniqueName.
		/// </summary>
		/// <value>The name of the alarm.</value>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description { get; set; }

		/// <summary>
		/// Gets or sets the sequence number.
		/// </summary>
		/// <value>The sequence number.</value>
		public int SequenceNumber { get; set; }

		/// <summary>
		/// Gets the data source list.
		/// </summary>
		/// <value>
		/// The data source list.
		/// </value>
		public DataMonitor DataMonitor { get; private set; }

		/// <summary>
		/// Gets the alarm conditions.
		/// </summary>
		/// <value>
		/// The alarm conditions.
		/// </value>
		public List<ExpressionEvalAlarmImpl> AlarmConditions
		{
			get { return alarmConditions; }
		}

		/// <summary>
		/// Gets the condition list.
		/// </summary>
		/// <value>
		/// The condition list.
		/// </value>
		public IEnumerable<ConditionResult> ConditionResults
		{
			get { return alarmConditions.Select(s => s.ConditionResult); }
		}

		/// <summary>
		/// Gets the the default result.
		/// </summary>
		/// <value>
		/// The result.
		/// </value>
		public AlarmResults DefaultResult { get; set; }

		/// <summary>
		/// Gets a value indicating whether the alarm is triggered.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if triggered; otherwise, <c>false</c>.
		/// </value>
		public bool Triggered { get; set; }

		/// <summary>
		/// Gets a value indicating the time the alarm was triggered, or null if not currently triggered.
		/// </summary>
		/// <value>
		/// A TimeSpan value indicating the time the alarm was triggered.
		/// </value>
		public TimeSpan? TimeTriggered { get; set; }

		/// <summary>
		/// Gets a value indicating whether the alarm has been acknowledged.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if acknowledged; otherwise, <c>false</c>.
		/// </value>
		public bool Acknowledged { get; set; }

		/// <summary>
		/// Gets the results.
		/// </summary>
		/// <value>
		/// The results.
		/// </value>
		public AlarmResults Results
		{
			get { return result; }
		}

		/// <summary>
		/// Updates from other.
		/// </summary>
		/// <param name="other">The other alarm.</param>
		public void UpdateFrom(IAlarm other)
		{
			Name = other.Name;
			Description = other.Description;
			ParentId = other.ParentId;
			Version = other.Version;

			var alarm = other as RealTimeAlarm;
			if (alarm != null)
			{
				alarmConditions.Clear();
				// Only another RealTimeAlarm carries conditions; for other alarm types the
				// existing conditions are kept.
				WithConditions(alarm.ConditionResults);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has been updated.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is updated; otherwise, <c>false</c>.
		/// </value>
		public bool IsUpdated { get; set; }

		/// <summary>
		/// Gets or sets the row version.
		/// </summary>
		/// <value>
		/// The row version.
		/// </value>
		public string RowVersion { get; set; }

		/// <summary>
		/// Gets or sets the parent ID.
		/// </summary>
		/// <value>The parent ID.</value>
		public Guid ParentId { get; set; }

		/// <summary>
		/// Gets or sets the parent.
		/// </summary>
		/// <value>The parent.</value>
		public IHiearchAlarm Parent
		{
			get { return parent; }
			set 
			{
				parent = value;
				if (parent != null)
					ParentId = parent.Id;
				else
					ParentId = Guid.Empty;
			}
		}

		public IHiearchAlarm Root { get { return this.GetRoot(); } }
		public IEnumerable<IAlarm> All { get { return this.GetAll(); } }
		public string FullName { get { return this.GetFullName(); } }
		public int Level { get; private set; }
		/// <summary>
		/// Change the level.
		/// </summary>
		/// <param name="value">new level</param>
        public void SetLevel(int value) { Level = value; }

		#region Load Unload
		
		/// <summary>
		/// Load this instance.
		/// </summary>
		public void Load()
		{
		}

		public void OnLoaded()
		{
			LoadStoredConfigElement();

			// The data monitor must be set up before scripts are prepared, since condition scripts
			// read values through this alarm's keys.
			DataMonitor.FromXElement(dataMonitorElement);
			DataMonitor.Initialize();

			SetupScript();
		}

		private void SetupScript()
		{
			foreach (var alarm in alarmConditions)
			{
				alarm.SetupScript();
			}
		}

		/// <summary>
		/// Unload this instance.
		/// </summary>
		public void Unload()
		{
			DataMonitor.Cleanup();
		}

		public void OnUnloaded()
		{

		}
		#endregion

		/// <summary>
		/// Gets the keys.
		/// </summary>
		/// <value>
		/// The keys.
		/// </value>
		public ICollection<string> Keys
		{
			get { return DataMonitor.Keys; }
		}

		/// <summary>
		/// Gets the value held in the key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>The value held in the key.</returns>
		public double GetValue(string key)
		{
			return DataMonitor.GetValue(key);
		}

		public void UpdateOrderToMatchSequences()
		{
			// Conditions are rebuilt from their sequence numbers; equal numbers keep their current
			// relative order because OrderBy is stable.
			List<ConditionResult> test = ConditionResults.OrderBy(s => s.SequenceNumber).ToList();

			ClearAlarmConditions();
			AlarmConditions.AddRange(test.Select(s => new ExpressionEvalAlarmImpl(s, this)));

			// The rebuilt conditions are new wrappers, so their scripts must be set up again
			// before the next ExecuteAlarm.
			LoadAlarmConditions();
		}

		private void ClearAlarmConditions()
		{
			AlarmConditions.Clear();
		}

		private void LoadAlarmConditions()
		{
			AlarmConditions.ForEach(s => s.SetupScript());
		}
        
		public void AddConditionResults(IEnumerable<ConditionResult> added)
		{
			added.ForEach(AddConditionResult);
        }

		public void AddConditionResult(ConditionResult added)
		{
			ExpressionEvalAlarmImpl newAlarm = new ExpressionEvalAlarmImpl(added, this);
			// Set up before it joins the list so ExecuteAlarm never sees a condition without a
			// prepared script.
			newAlarm.SetupScript();
			alarmConditions.Add(newAlarm);
        }

		public void RemoveConditionResults(IEnumerable<ConditionResult> remove)
		{
			remove.ForEach(RemoveConditionResult);
        }

		public void RemoveConditionResult(ConditionResult removed)
		{
			// Matched by reference, so an equal but separate ConditionResult instance removes
			// nothing.
			ExpressionEvalAlarmImpl itemToRemove = alarmConditions.FirstOrDefault(s => s.ConditionResult == removed);
			if (itemToRemove != null)
				alarmConditions.Remove(itemToRemove);
        }

		public void ExecuteAlarm()
		{
			// Only the caller that swaps 0 to 1 runs the evaluation; a concurrent call returns at
			// once without waiting.
			if (Interlocked.CompareExchange(ref isExecuting, 1, 0) == 0)
			{
				try
				{
					bool conditionMet = false;
					foreach (ExpressionEvalAlarmImpl condition in alarmConditions)
					{
						condition.ExecuteScript();
						conditionMet = condition.Triggered;
						if (conditionMet)
						{
							HandleConditionMet(condition);
							// Later conditions are not run once one triggers, so they keep
							// whatever state their last run left.
							break;
						}
                    }

					if (!conditionMet)
					{
						HandleNoConditionsMet();
                    }

					NotifyAlarmUpdated();
				}
				finally
				{
					// Reset in finally so an exception in a script does not block all later
					// evaluations.
					Interlocked.Exchange(ref isExecuting, 0);
                }
            }
        }

		private void HandleConditionMet(ExpressionEvalAlarmImpl condition)
		{
			var previousResult = result;
			result = condition.ConditionResult.Results;
			Triggered = true;
			TimeTriggered = TimeController.SystemNow;

			// A change of triggering condition closes the old event before a new one is raised, so
			// the parent never holds two open events for this alarm.
			if (CurrentlyTriggeredOnDifferentCondition(condition))
			{
				if (previousResult != null)
					previousResult.StopCustomSound();
				HandleAlarmCleared(this, currentAlarmEvent.Id.GetItemGuid());
				currentAlarmEvent = null;
			}

			// When the same condition stays triggered the existing event is kept and the
			// acknowledgement survives.
			if (currentAlarmEvent == null)
			{
				Acknowledged = false;
				currentAlarmEvent = HandleAlarmEvent(this, CreateAlarmEvent(condition));
			}

			// The sound plays on every evaluation while unacknowledged; acknowledging stops it
			// only until a new event is raised.
			if (!Acknowledged && currentAlarmEvent != null)
				result.PlaySound();
		}

		private AlarmEvent CreateAlarmEvent(ExpressionEvalAlarmImpl condition)
		{
			return new AlarmEvent
			{
				Id = DataAbstractionLayer.AlarmExtensions.GetItemKey(Guid.NewGuid()),
				AlarmId = Id,
				ConditionId = condition.ConditionResult.Id,
				AlarmLevel = (int)Results.AlarmLevel,
				Message = Results.Message,
				Condition = SubstituteCondition(condition.ScriptText),
				TimeStampUtc = TimeController.UtcNow
			};
		}

		private string SubstituteCondition(string condition)
		{
            if (condition == null)
            {
                return string.Empty;
            }

            // Each [name] token is replaced by a readable source label; for example "[T1] > 5"
            // becomes "Station:Temp(C) > 5" when T1 is a known source, and unknown names are left
            // as written, without brackets.
            string result = Regex.Replace(condition, @"\[(.*?)\]", match =>
            {
                string sourceName = match.Groups[1].Value;
                return GetDataSourceName(sourceName);
            });

            return result;
        }

		private string GetDataSourceName(string sourceName)
		{
			if (DataMonitor.SourceItems.TryGetValue(sourceName, out FormatChain alarmSource))
            {
                return FormatRealTimeAlarmSource(alarmSource);
            }

			return sourceName;
        }

		private string FormatRealTimeAlarmSource(FormatChain alarmSource)
		{
			var stationName = alarmSource.PropertySource.DataSource.Name;
			var propertyName = alarmSource.PropertySource.PropertyInfo.Name;
			var units = alarmSource.UnitConverter.Unit.Name;

            return stationName + ":" + propertyName + "(" + units + ")";
        }

		private bool CurrentlyTriggeredOnDifferentCondition(ExpressionEvalAlarmImpl condition)
		{
			return currentAlarmEvent != null && currentAlarmEvent.ConditionId != condition.ConditionResult.Id;
		}

		private void HandleNoConditionsMet()
		{
			if (result != null)
				result.StopCustomSound();
            
			// With nothing triggered the result falls back to DefaultResult, which is what
			// AlarmUpdated listeners then receive.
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

		public void SetName(string newName)
		{
			Name = newName;
		}

		public IAlarmStyle GetStyle(ElleVo.Common.Interfaces.AlarmLevel alarmLevel)
		{
			// Styles come from the root of the hierarchy; an alarm without a parent uses the
			// default OK style.
			return Parent == null ? AlarmStyle.CreateDefaultOkStyle() : Root.GetStyle(alarmLevel);
        }

		public AlarmEvent HandleAlarmEvent(IAlarm sender, AlarmEvent alarmEvent)
		{
            // Without a parent no event is recorded and null comes back, so currentAlarmEvent
            // stays null and the event is raised again on the next triggered evaluation.
            return Parent?.HandleAlarmEvent(sender, alarmEvent);
	    }

		public void HandleAlarmCleared(IAlarm sender, Guid alarmEventId)
		{
			Parent?.HandleAlarmCleared(sender, alarmEventId);
        }

		public void AcknowledgeAlarm(Guid alarmId)
		{
			if (alarmId == Id)
			{
				if (result != null)
					result.StopCustomSound();
				Acknowledged = true;
				NotifyAlarmUpdated();
            }
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public int Version { get; set; }

        /// <summary>
        /// Gets the sound file names.
        /// </summary>
        /// <returns>List of sound file names.</returns>
        public IEnumerable<string> GetSoundFileNames()
        {
			// Only files that exist at the time of enumeration are returned; the check runs again
			// each time the sequence is enumerated.
			IEnumerable<string> verify = ConditionResults
				.Where(s => !string.IsNullOrEmpty(s.Results.Config.CustomSoundSourceFileName))
				.Where(s => System.IO.File.Exists(s.Results.Config.CustomSoundSourceFileName))
				.Select(s => s.Results.Config.CustomSoundSourceFileName);

			foreach (var path in verify)
			{
				yield return path;
            }
        }
        
		public event EventHandler<EventArgs> AlarmRemoved;
		public void NotifyRemoved() { AlarmRemoved?.Invoke(this, EventArgs.Empty); }

		public event EventHandler<EventArgs> ConfigChanged;
		public void NotifyConfigChanged() { ConfigChanged?.Invoke(this, EventArgs.Empty); }

		public event EventHandler<EventArgs<IAlarmResults>> AlarmUpdated;
		private void NotifyAlarmUpdated() { AlarmUpdated?.Invoke(this, Results); }
	}
}
