/*
 * Wraps one IAlarm for display and light editing, and provides a factory that picks a concrete
 * view model from the alarm's runtime type. While the view model is active, it listens to the
 * alarm's AlarmUpdated event and copies the triggered and acknowledged flags, the trigger times,
 * the latest results and the matching level style into bindable properties. Name and
 * SequenceNumber are buffered: SaveChanges writes them to the alarm and RevertChanges reloads
 * them. EditMode together with IsReadOnly decides whether RealTimeVm points back at this instance.
 * A value converter at the end formats an optional time for display.
 */
using System;
using System.Windows.Data;
using ElleVo.Alarm.Models;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Services;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Framework.Framework;

namespace ElleVo.Alarm.ViewModels
{
    internal abstract class AlarmViewModel : SaveableScreen, ISequencedObject
    {
        private readonly IAlarm alarm;
        private bool alarmUpdatesEnabled;
        private string name;
        private bool acknowledged;
        private bool triggered;
        private Nullable<DateTime> utcTimeTriggered;
        private string timeTriggeredString;
        private Nullable<TimeSpan> timeSinceTriggered;
        private string timeSinceTriggeredString;
        private ReadOnlyResultViewModel resultsVM;
        private ReadOnlyStyleViewModel styleVM;
        private RealTimeAlarmViewModel realTimeVm;
        private bool editMode;
        private bool isReadOnly;

        /// <summary>
        /// The type checks run in this order and the first match wins. Both remote and embedded
        /// alarms get the read-only view model. Any other IAlarm throws.
        /// </summary>
        public static AlarmViewModel Create(IAlarm alarm, bool isReadOnly)
        {
            var realTime = alarm as RealTimeAlarm;
            if (realTime != null)
            {
                return new RealTimeAlarmViewModel(realTime, isReadOnly);
            }

            var readOnly = alarm as RemoteAlarm;
            if (readOnly != null)
            {
                return new ReadOnlyAlarmViewModel(readOnly, isReadOnly);
            }

            var embedded = alarm as EmbeddedAlarm;
            if (embedded != null)
            {
                return new ReadOnlyAlarmViewModel(embedded, isReadOnly);
            }

            throw new NotImplementedException("Cannot create alarm view model");
        }

        protected AlarmViewModel(IAlarm alarm, bool isReadOnly, DialogButtons buttons) : base(buttons)
        {
            this.alarm = alarm;
            Alarms = new AddRangeObservableCollection<AlarmViewModel>();
            this.isReadOnly = isReadOnly;
            // EditMode is still false here, so RealTimeVm starts out null.
            UpdateViewModels();
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            HookupUpdates();
        }

        /// <summary>
        /// The flag keeps repeated activations from attaching the same handler more than once.
        /// OnDeactivate clears the flag only when the view model closes.
        /// </summary>
        private void HookupUpdates()
        {
            if (alarmUpdatesEnabled)
            {
                return;
            }

            alarm.AlarmUpdated += OnAlarmUpdated;
            alarmUpdatesEnabled = true;
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // Every deactivation leaves edit mode, and the EditMode setter then clears RealTimeVm.
            EditMode = false;

            if (close)
            {
                alarm.AlarmUpdated -= OnAlarmUpdated;
                alarmUpdatesEnabled = false;
            }
        }

        public string OwningStation
        {
            get { return alarm.OwningStation; }
        }

        public AddRangeObservableCollection<AlarmViewModel> Alarms { get; set; }

        public IAlarm Alarm
        {
            get { return alarm; }
        }

        public int Level
        {
            get { return alarm.Level; }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                NotifyOfPropertyChange(() => Name);
            }
        }

        public string Type
        {
            get { return alarm is IHiearchAlarm ? "Hierarchy" : "Data"; }
        }

        public bool Acknowledged
        {
            get
            {
                return acknowledged;
            }
            set
            {
                acknowledged = value;
                NotifyOfPropertyChange(() => Acknowledged);
            }
        }

        public bool Triggered
        {
            get
            {
                return triggered;
            }
            set
            {
                triggered = value;
                NotifyOfPropertyChange(() => Triggered);
            }
        }

        public Nullable<DateTime> UtcTimeTriggered
        {
            get
            {
                return utcTimeTriggered;
            }
            set
            {
                utcTimeTriggered = value;
                NotifyOfPropertyChange(() => UtcTimeTriggered);
                // The display string follows the stored value, and "--" stands in when no trigger
                // time is set.
                TimeTriggeredString = utcTimeTriggered.HasValue ? utcTimeTriggered.Value.ToUserString() : "--";
            }
        }

        public string TimeTriggeredString
        {
            get
            {
                return timeTriggeredString;
            }

            set
            {
                timeTriggeredString = value;
                NotifyOfPropertyChange(() => TimeTriggeredString);
            }
        }
       
        public Nullable<TimeSpan> TimeSinceTriggered
        {
            get
            {
                return timeSinceTriggered;
            }
            set
            {
                timeSinceTriggered = value;
                // The string is refreshed before this property's own notification, so a listener
                // for TimeSinceTriggered already sees the matching text.
                TimeSinceTriggeredString = timeSinceTriggered.HasValue ? timeSinceTriggered.Value.ToAgeSecondsString() : "--";
                NotifyOfPropertyChange(() => TimeSinceTriggered);
            }
        }

        public string TimeSinceTriggeredString
        {
            get
            {
                return timeSinceTriggeredString;
            }
            set
            {
                timeSinceTriggeredString = value;
                NotifyOfPropertyChange(() => TimeSinceTriggeredString);
            }
        }

        public ReadOnlyResultViewModel ResultsVM
        {
            get { return resultsVM; }
            set
            {
                resultsVM = value;
                NotifyOfPropertyChange(() => ResultsVM);
            }
        }

        public ReadOnlyStyleViewModel StyleVM
        {
            get
            {
                return styleVM;
            }
            set
            {
                styleVM = value;
                NotifyOfPropertyChange(() => StyleVM);
            }
        }

        public RealTimeAlarmViewModel RealTimeVm
        {
            get
            {
                return realTimeVm;
            }
            set
            {
                realTimeVm = value;
                NotifyOfPropertyChange(() => RealTimeVm);
            }
        }

        public bool EditMode
        {
            get
            {
                return editMode;
            }

            set
            {
                editMode = value;

                // Recomputes RealTimeVm before EditMode is announced, so bindings on both see a
                // consistent state.
                UpdateViewModels();
                NotifyOfPropertyChange(() => EditMode);
            }
        }

        private void UpdateViewModels()
        {
            // RealTimeVm is set to this instance only when the instance is a
            // RealTimeAlarmViewModel, is editable and is in edit mode. In every other case it is
            // null, and IsRealTime reports false.
            if (IsEditable && EditMode)
            {
                RealTimeVm = this as RealTimeAlarmViewModel;
            }
            else
            {
                RealTimeVm = null;
            }
        }

        public bool IsRealTime
        {
            get { return RealTimeVm != null; }
        }

        public AlarmStyle DisplayStyle { get; set; }

        /// <summary>
        /// Falls back to "--" and to the normal level until the first alarm update has created
        /// ResultsVM.
        /// </summary>
        public string Message
        {
            get { return ResultsVM==null ? "--" : resultsVM.Message; }
        }

        public AlarmLevel AlarmLevel
        {
            get { return ResultsVM == null ? AlarmLevel.Normal : resultsVM.AlarmLevel; }
        }

        public bool IsReadOnly
        {
            get { return isReadOnly; }
            // Pushes the flag down through child alarms recursively, because each child's setter
            // repeats the loop. It raises no change notification.
            set
            {
                isReadOnly = value;
                foreach (var a in Alarms)
                {
                    a.IsReadOnly = value;
                }
            }
        }
        
        public bool IsEditable
        {
            get { return !IsReadOnly; }
        }

        /// <summary>
        /// Runs on each AlarmUpdated event while subscribed.
        /// </summary>
        private void OnAlarmUpdated(object sender, EventArgs<IAlarmResults> e)
        {
            Triggered = alarm.Triggered;
            Acknowledged = alarm.Acknowledged;
            UpdateTriggeredTime();

            if (ResultsVM == null)
            {
                // The fields are set directly on first creation, with no per-property
                // notification. The blanket notification at the end of this method covers them.
                resultsVM = new ReadOnlyResultViewModel(e.Value);
            }
            else
            {
                ResultsVM.Update(e.Value);
            }

            // The style is looked up from the event sender, so it is refreshed only when the
            // sender is an IAlarm. Otherwise StyleVM keeps its previous value.
            var alarmService = sender as IAlarm;
            if (alarmService != null)
            {
                var style = alarmService.GetStyle(e.Value.AlarmLevel);
                if (StyleVM == null)
                {
                    styleVM = new ReadOnlyStyleViewModel(style);
                }
                else
                {
                    StyleVM.Update(style);
                }
            }
            
            // An empty property name tells WPF bindings that every property may have changed,
            // which also refreshes the derived Message and AlarmLevel.
            NotifyOfPropertyChange("");
        }

        /// <summary>
        /// The alarm's system time is converted to UTC first, and the age is measured from that.
        /// For example, a trigger at 10:00:00 UTC read at 10:00:30 UTC gives a 30-second
        /// TimeSinceTriggered. A null trigger time leaves both values null, and both strings read
        /// "--".
        /// </summary>
        private void UpdateTriggeredTime()
        {
            UtcTimeTriggered = alarm.TimeTriggered == null ? null : 
                TimeController.UtcFromSystem(alarm.TimeTriggered.Value);
            TimeSinceTriggered = UtcTimeTriggered == null ? null : TimeController.UtcNow - UtcTimeTriggered.Value;
        }

        /// <summary>
        /// Only values that differ from the alarm are written. The name goes through SetName rather
        /// than a property setter.
        /// </summary>
        public override void SaveChanges()
        {
            if (Name != alarm.Name)
            {
                alarm.SetName(name);
            }

            if (SequenceNumber != alarm.SequenceNumber)
            {
                alarm.SequenceNumber = SequenceNumber;
            }
        }

        public override void RevertChanges()
        {
            if (Name != alarm.Name)
            {
                Name = alarm.Name;
            }

            if (SequenceNumber != alarm.SequenceNumber)
            {
                SequenceNumber = alarm.SequenceNumber;
            }
        }

        public override bool HasChanges()
        {
            return Name != alarm.Name || SequenceNumber != alarm.SequenceNumber;
        }

        public int SequenceNumber { get; set; }
    }

    internal class NullableSystemTimeToUserDateConverter : IValueConverter
    {
        /// <summary>
        /// A value that is not a TimeSpan makes the as-cast null, which gives "--".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Nullable<TimeSpan> time = value as Nullable<TimeSpan>;
            if (time.HasValue)
            {
                return TimeController.UtcFromSystem(time.Value).ToUserString();
            }

            return "--";
        }

        /// <summary>
        /// Returns null, so the binding effectively works one way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
