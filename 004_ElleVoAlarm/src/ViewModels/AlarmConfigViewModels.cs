/*
 * Provides the editing view models behind the alarm configuration dialogs. Each editor keeps its
 * own copy of the model's values: RevertChanges loads them from the model, HasChanges compares
 * them with it, and SaveChanges writes them back, with each parent passing these calls down to its
 * child editors. The hierarchical editor wraps every child alarm of its service, keeps that list
 * in step with the service's Added and Removed events on the UI thread, and unsubscribes when it
 * is closed. Condition text is validated through IDataErrorInfo against the source names of the
 * owning real-time alarm, and small read-only wrappers expose results and styles to the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Alarm.LocalizedResources;
using ElleVo.Alarm.Models;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.Alarm.ViewModels
{
    /// <summary>
    /// Edits one condition and its results. Condition and SequenceNumber are kept as edit copies,
    /// while the results are edited by a nested ResultViewModel. Ok saves and closes with a true
    /// result; Cancel closes with false and leaves the model as it was.
    /// </summary>
    class ConditionResultViewModel : Caliburn.Micro.Screen, ISequencedObject, IDataErrorInfo
    {
        /// <summary>
        /// One bit per validated property, so several property errors can be tracked in one value.
        /// </summary>
        [Flags]
        protected enum PropertyFields
        {
            Condition = 1 << 0,
        }
        
        private readonly ConditionResult conditionResult;
        /// <summary>
        /// Invoked on every read of Sources, so validation sees the names as they are at that
        /// moment rather than as they were when this editor was built.
        /// </summary>
        private Func<IEnumerable<string>> sources;

        public ConditionResultViewModel(ConditionResult conditionResult, Func<IEnumerable<string>> sources)
        {
            DisplayName = "Condition Result";
            this.conditionResult = conditionResult;
            this.sources = sources;

            // Must be created before RevertChanges runs, because RevertChanges calls into it.
            this.ResultViewModel = new ResultViewModel(conditionResult.Results);

            // Loads the model's values into the edit fields, so a fresh editor reports no changes.
            RevertChanges();
        }

        public ConditionResult ConditionResult => conditionResult;

        public ResultViewModel ResultViewModel { get; }
        
        public IEnumerable<string> Sources => sources.Invoke();

        private string condition;

        [Category("Alarm Condition"), DisplayName("Condition")]
        public string Condition
        {
            get { return condition; }
            set
            {
                condition = value;
                NotifyOfPropertyChange(nameof(Condition));
            }
        }

        public int SequenceNumber { get; set; }
        
        /// <summary>
        /// Writes the edits into the model before closing, so the dialog result true always comes
        /// with saved data.
        /// </summary>
        public void Ok()
        {
            SaveChanges();
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }

        /// <summary>
        /// Checks the editor's own fields first and then hands over to the results editor; any
        /// single difference is enough to return true.
        /// </summary>
        public bool HasChanges()
        {
            if (this.Condition != conditionResult.Condition)
                return true;

            if (this.SequenceNumber != conditionResult.SequenceNumber)
                return true;

            return ResultViewModel.HasChanges();
        }
        
        /// <summary>
        /// Copies each edited value that differs from the model, then saves the results.
        /// </summary>
        public void SaveChanges()
        {
            if (this.Condition != conditionResult.Condition)
                conditionResult.Condition = this.Condition;

            if (this.SequenceNumber != conditionResult.SequenceNumber)
                conditionResult.SequenceNumber = this.SequenceNumber;

            ResultViewModel.SaveChanges();
        }

        /// <summary>
        /// Assigns through the property setters, so bound views are notified of the reloaded
        /// values.
        /// </summary>
        public void RevertChanges()
        {
            if (this.Condition != conditionResult.Condition)
                this.Condition = conditionResult.Condition;

            if (this.SequenceNumber != conditionResult.SequenceNumber)
                this.SequenceNumber = conditionResult.SequenceNumber;
             
            ResultViewModel.RevertChanges();
        }

        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Bit mask of properties whose last validation failed.
        /// </summary>
        protected PropertyFields propertyError;
        
        /// <summary>
        /// Cached error flag. It is updated only when the indexer runs, so IsError reflects the
        /// most recent validation call.
        /// </summary>
        protected bool error;

        public bool IsError()
        {
            return error;
        }

        /// <summary>
        /// IDataErrorInfo lookup, called by WPF bindings for each property. For Condition it checks
        /// the script against the current source names: on failure it returns the prefixed message
        /// and sets the bit, and on success it clears the bit. Any other property returns null and
        /// leaves the bits unchanged.
        /// </summary>
        public virtual string this[string property]
        {
            get
            {
                string result = null;
                switch (property)
                {
                    case nameof(Condition):
                        // Sources.ToList() takes a snapshot of the names at the moment of the
                        // check.
                        StatusMessage resultStatus = ExpressionEvalAlarmImpl.CheckScript(Condition, Sources.ToList());
                        if (!resultStatus.Status)
                        {
                            result = "Error in condition: " + resultStatus.Message;
                            this.propertyError |= PropertyFields.Condition;
                        }
                        else
                        {
                            // Clears only the Condition bit, so errors recorded for other flags
                            // survive.
                            this.propertyError &= (~PropertyFields.Condition);
                        }
                        break;
                }

                // For example, a bit value of 1 makes error true, and after a valid condition
                // clears it back to 0, error becomes false.
                error = this.propertyError != 0;
                return result;
            }
        }
    }
    
    /// <summary>
    /// Edits an alarm whose service holds child alarms. It wraps each child in its own editor and
    /// keeps that list in step with the service's events. Save, revert and change checks cover both
    /// its own fields and every child editor.
    /// </summary>
    class HierarchAlarmViewModel : AlarmViewModel
    {
        private readonly IAlarmService service;

        public HierarchAlarmViewModel(IHiearchAlarm service, bool isReadonly, DialogButtons buttons = DialogButtons.OkCancelRemove) : base(service, isReadonly, buttons)
        {
            DisplayName = Strings.AlarmsConfiguration;
            this.service = service;
            // Each child editor is parented here and follows this screen's activation and
            // deactivation through Caliburn's ActivateWith and DeactivateWith.
            foreach (var item in service.Items)
            {
                AlarmViewModel alarmViewModel = AlarmViewModel.Create(item, isReadonly);
                alarmViewModel.Parent = this;
                alarmViewModel.ActivateWith(this);
                alarmViewModel.DeactivateWith(this);
                Alarms.Add(alarmViewModel);
            }

            // Selects the first child, or null when there are none; the setter activates the
            // chosen child.
            SelectedAlarmViewModel = Alarms.FirstOrDefault();
            SelectedAlarmType = "RealTime";
            // The service holds delegates to this editor until OnDeactivate unsubscribes them on
            // close.
            service.ConfigChanged += OnConfigChanged;
            service.Added += OnAdded;
            service.Removed += OnRemoved;
            // Runs after the children are built, so both this editor and its children start from
            // the model's current values.
            RevertChanges();
        }
        
        protected override void OnActivate()
        {
            base.OnActivate();
        }

        /// <summary>
        /// Handlers are removed only when the screen is closing. A plain deactivation keeps them,
        /// so the list still follows the service.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            if (close)
            {
                service.ConfigChanged -= OnConfigChanged;
                service.Added -= OnAdded;
                service.Removed -= OnRemoved;
            }
        }

        /// <summary>
        /// A configuration change in the service reloads every changed editor from the model, which
        /// discards unsaved edits.
        /// </summary>
        private void OnConfigChanged(object sender, EventArgs e)
        {
            RevertChanges();
        }
        
        /// <summary>
        /// Adds a wrapper only when the alarm is not already wrapped and its ParentId equals this
        /// service's Id. The collection change is dispatched to the UI thread, whichever thread
        /// raised the event.
        /// </summary>
        private void OnAdded(object sender, Common.Events.EventArgs<IAlarm> e)
        {
            Trace.WriteLine($"OnAdded VM: {e.Value.Id} to {service.Id}. ParentId = {e.Value.ParentId}");
            if (Alarms.FirstOrDefault(s => s.Alarm == e.Value) == null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (service.Id == e.Value.ParentId)
                    {
                        AlarmViewModel alarmViewModel = AlarmViewModel.Create(e.Value, IsReadOnly);
                        alarmViewModel.Parent = this;
                        alarmViewModel.ActivateWith(this);
                        alarmViewModel.DeactivateWith(this);
                        Alarms.Add(alarmViewModel);
                    }

                });
            }
        }

        /// <summary>
        /// Finds the wrapper by reference to the removed alarm and drops it on the UI thread.
        /// Nothing happens if the alarm is not wrapped here.
        /// </summary>
        private void OnRemoved(object sender, Common.Events.EventArgs<IAlarm> e)
        {
            Trace.WriteLine($"OnRemoved VM: {e.Value.Id} from {service.Id}. ParentId = {e.Value.ParentId}");
            var found = Alarms.FirstOrDefault(s => s.Alarm == e.Value);
            if (found != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    Alarms.Remove(found);
                });
            }
        }
        
        public string TimeTriggeredLabel
        {
            get { return string.Format("Time Triggered ({0})", DateTimePreferences.DateTimeKindDisplay); }
        }
        
        /// <summary>
        /// Names of the AlarmTypeSelection values, in the order Enum.GetValues returns them.
        /// </summary>
        public IEnumerable<string> AvailableAlarmTypes
        {
            get { return Enum.GetValues(typeof(AlarmTypeSelection)).Cast<AlarmTypeSelection>().Select(s => s.ToString()); }
        }
        
        private string selectedAlarmType;

        public string SelectedAlarmType
        {
            get { return selectedAlarmType; }
            set
            {
                selectedAlarmType = value;
                NotifyOfPropertyChange(nameof(SelectedAlarmType));
            }
        }
        
        private IEnumerable<IAlarm> multiSelectedAlarms;
        /// <summary>
        /// A non-null multi-selection clears the single selection; assigning null leaves the single
        /// selection as it is.
        /// </summary>
        public IEnumerable<IAlarm> MultiSelectedAlarms
        {
            get { return multiSelectedAlarms; }
            set
            {
                multiSelectedAlarms = value;

                // if the multiselect list changed, clear the single select
                if (value != null)
                    SelectedAlarmViewModel = null;
            }
        }

        private AlarmViewModel selectedAlarmViewModel;
        
        /// <summary>
        /// Deactivates the outgoing child (without closing it) before activating the incoming one,
        /// then notifies the view.
        /// </summary>
        public AlarmViewModel SelectedAlarmViewModel
        {
            get { return selectedAlarmViewModel; }
            set
            {
                if (selectedAlarmViewModel != null)
                {
                    ScreenExtensions.TryDeactivate(selectedAlarmViewModel, false);
                }
                
                selectedAlarmViewModel = value;
                
                if (selectedAlarmViewModel != null)
                {
                    ScreenExtensions.TryActivate(selectedAlarmViewModel);
                }
                
                NotifyOfPropertyChange(nameof(SelectedAlarmViewModel));
            }
        }
        
        private RelayCommand acknowledgeCommand;
        
        public RelayCommand AcknowledgeCommand
        {
            // Created on first use; it can execute only while CanAck returns true.
            get { return acknowledgeCommand ?? (acknowledgeCommand = new RelayCommand(p => Acknowledge(), p => CanAck())); }
        }

        /// <summary>
        /// Acts only on a real-time selection and passes that alarm's Id to the service.
        /// </summary>
        private void Acknowledge()
        {
            if (this.SelectedAlarmViewModel is RealTimeAlarmViewModel alarm)
            {
                this.service.AcknowledgeAlarmEvent(alarm.Alarm.Id);
            }
        }

        /// <summary>
        /// True for a real-time alarm that has triggered (TimeSinceTriggered is set) and is not yet
        /// acknowledged.
        /// </summary>
        private bool CanAck()
        {
            if (this.SelectedAlarmViewModel is RealTimeAlarmViewModel alarm)
                return !alarm.Acknowledged && alarm.TimeSinceTriggered != null;

            return false;
        }

        public override bool HasChanges()
        {
            if (base.HasChanges())
                return true;

            if (Alarms.Any(s => s.HasChanges()))
                return true;

            return false;
        }

        /// <summary>
        /// Saves its own fields only if they changed, then each changed child, and finally notifies
        /// the service. It loops over an array copy, so changes to Alarms during a child's save
        /// cannot break the loop.
        /// </summary>
        public override void SaveChanges()
        {
            if (base.HasChanges())
                base.SaveChanges();

            foreach (var optionViewModel in Alarms.ToArray())
            {
                if (optionViewModel.HasChanges())
                    optionViewModel.SaveChanges();
            }

            service.NotifyConfigChanged();
        }

        /// <summary>
        /// Sealed, so the call in the constructor cannot reach an override in a further subclass.
        /// </summary>
        public sealed override void RevertChanges()
        {
            if (base.HasChanges())
                base.RevertChanges();

            foreach (var optionViewModel in Alarms.ToArray())
            {
                if (optionViewModel.HasChanges())
                    optionViewModel.RevertChanges();
            }
        }

        private int GetNextSequenceNumber()
        {
            if (!Alarms.Any())
                return 1;

            return Alarms.Max(s => s.SequenceNumber) + 1;
        }

        private ICommand removeItemCommand;

        public ICommand RemoveItemCommand
        {
            get { return removeItemCommand ?? (removeItemCommand = new RelayCommand(param => Remove(), param => this.CanRemove())); }
        }

        /// <summary>
        /// Needs administrator rights and a selected child.
        /// </summary>
        public bool CanRemove()
        {
            if (!HasAuthorityToAddRemove())
                return false;

            return SelectedAlarmViewModel != null;
        }

        /// <summary>
        /// Asks for confirmation first; a refusal surfaces as OperationCanceledException and is
        /// silently swallowed. If the selected child's alarm has a parent and the child's Parent is
        /// a hierarchical editor, that parent selects the child and removes it. Any other error is
        /// shown in a message box.
        /// </summary>
        public void Remove()
        {
            try
            {
                ThrowIfUserDoesNotConfirmRemove();

                if (SelectedAlarmViewModel != null)
                {
                    if (SelectedAlarmViewModel.Alarm.Parent != null && SelectedAlarmViewModel.Parent is HierarchAlarmViewModel parent)
                    {
                        parent.SelectedAlarmViewModel = SelectedAlarmViewModel;
                        parent.RemoveOne();
                    }
                    else
                    {
                        RemoveOne();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Just trap Canceled but no need to show to user
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error in removing alarm(s): " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        /// <summary>
        /// Removes without asking; the wrapper leaves Alarms through OnRemoved.
        /// </summary>
        public void Remove(AlarmViewModel itemToRemove)
        {
            Trace.WriteLine($"Removing {itemToRemove.Alarm.Id} from {service.Id}");
            service.Remove(itemToRemove.Alarm);
        }

        /// <summary>
        /// Any answer other than Yes aborts Remove by throwing.
        /// </summary>
        private void ThrowIfUserDoesNotConfirmRemove()
        {
            var msgWarning = string.Format("This will remove the selected {0} from the project. Do you wish to continue?", PluralizeAlarmMessage());
            if (MessageBox.Show(msgWarning, "Confirm", MessageBoxButton.YesNo,
                                   MessageBoxImage.Warning) != MessageBoxResult.Yes)
                throw new OperationCanceledException();
        }

        private string PluralizeAlarmMessage()
        {
            return "alarm";
        }
        
        /// <summary>
        /// Records the selected position before removing, so the selection can move to a neighbour
        /// afterwards.
        /// </summary>
        private void RemoveOne()
        {
            var selectedIndex = Alarms.IndexOf(SelectedAlarmViewModel);
            // The service removal runs on the UI thread through the dispatcher.
            System.Windows.Application.Current.Dispatcher.Invoke(() => { service.Remove(SelectedAlarmViewModel.Alarm); });
            SelectSameIndex(selectedIndex);
        }

        /// <summary>
        /// With three children and index 1, it selects the child now at index 1. With index 2 and
        /// only two children left, it falls back to the last child. With an empty list,
        /// LastOrDefault yields null.
        /// </summary>
        private void SelectSameIndex(int selectedIndex)
        {
            if (selectedIndex < Alarms.Count && selectedIndex >= 0)
                SelectedAlarmViewModel = Alarms.ElementAt(selectedIndex);
            else
                SelectedAlarmViewModel = Alarms.LastOrDefault();
        }

        /// <summary>
        /// Adding needs administrator rights.
        /// </summary>
        public bool CanAdd()
        {
            return this.HasAuthorityToAddRemove();
        }

        /// <summary>
        /// Creates a real-time alarm through AddRealTimeAlarm.
        /// </summary>
        public void Add()
        {
            AddRealTimeAlarm();
        }

        /// <summary>
        /// Adds the alarm to the service; its wrapper arrives through OnAdded.
        /// </summary>
        public void Add(AlarmViewModel itemToAdd)
        {
            Trace.WriteLine($"Adding {itemToAdd.Alarm.Id} to {service.Id}");
            service.Add(itemToAdd.Alarm);
        }
        
        public void Insert(int index, AlarmViewModel itemToInsert)
        {
            service.Add(itemToInsert.Alarm);
        }

        private void UpdateSequencesToMatchOrder()
        {
            Common.Services.SequencingService.Resequence(Alarms);
        }
        
        private RelayCommand<string> addTopItemCommand;

        /// <summary>
        /// The command parameter is the alarm type string, which is stored in SelectedAlarmType
        /// before Add runs.
        /// </summary>
        public ICommand AddTopItemCommand
        {
            get { return addTopItemCommand ?? (addTopItemCommand = new RelayCommand<string>(this.AddTopItem, this.CanAddTopItem)); }
        }

        private void AddTopItem(string type)
        {
            this.SelectedAlarmType = type;
            Add();
        }

        public bool CanAddTopItem(string type)
        {
            return this.HasAuthorityToAddRemove();
        }
        
        private RelayCommand<string> addSubItemCommand;

        public ICommand AddSubItemCommand
        {
            get { return addSubItemCommand ?? (addSubItemCommand = new RelayCommand<string>(this.AddSubItem, this.CanAddSubItem)); }
        }

        /// <summary>
        /// Forwards to the selected child, which CanAddSubItem requires to be a hierarchical
        /// editor.
        /// </summary>
        private void AddSubItem(string type)
        {
            ((HierarchAlarmViewModel)SelectedAlarmViewModel).SelectedAlarmType = type;
            ((HierarchAlarmViewModel)SelectedAlarmViewModel).Add();
        }

        /// <summary>
        /// Needs an editable screen, a hierarchical selection and a non-empty type.
        /// </summary>
        public bool CanAddSubItem(string type)
        {
            return IsEditable && this.SelectedAlarmViewModel is HierarchAlarmViewModel && !String.IsNullOrEmpty(type);
        }

        /// <summary>
        /// The new alarm gets a name built from a fresh GUID and a display name from
        /// GetNewAlarmName.
        /// </summary>
        public void AddRealTimeAlarm()
        {
            var result = RealTimeAlarm.Create(UniqueName.CreateForNamespace(Guid.NewGuid(), GetNewAlarmName()));
            service.Add(result);
        }      
        
        /// <summary>
        /// Numbers from the current child count, so two children give "Alarm 3".
        /// </summary>
        private string GetNewAlarmName()
        {
            return string.Format("Alarm {0}", Alarms.Count + 1);
        }

        private void UpdateOrderToMatchSequences()
        {
            var sequenceOrder = Alarms.OrderBy(s => s.SequenceNumber).ToList();
            Alarms.Reset(sequenceOrder);
        }
        
        private RelayCommand selectedEditModeCommand;

        public ICommand SelectedEditModeCommand
        {
            get
            {
                // Opens the selected child in its own dialog, sized to fit its content.
                return selectedEditModeCommand ?? (selectedEditModeCommand = new RelayCommand(param => SelectedEditMode(), ( param => this.CanSelectEditMode())));
            }
        }

        private void SelectedEditMode()
        {
            DialogHelper.ShowDialog(SelectedAlarmViewModel, settings: new Dictionary<string, object> { { "SizeToContent", System.Windows.SizeToContent.WidthAndHeight } });
        }

        public bool CanSelectEditMode()
        {
            return this.SelectedAlarmViewModel != null;
        }

        /// <summary>
        /// Add and remove rights come from the administrator flag.
        /// </summary>
        private bool HasAuthorityToAddRemove()
        {
            return Security.IsAdministrator;
        }
    }

    /// <summary>
    /// Read-only view of alarm results. Update swaps in a new source and calls Refresh, so every
    /// bound property is read again.
    /// </summary>
    class ReadOnlyResultViewModel : Caliburn.Micro.Screen
    {
        private IAlarmResults results;

        /// <inheritdoc />
        public ReadOnlyResultViewModel(IAlarmResults results)
        {
            this.results = results;
        }

        public void Update(IAlarmResults resultsIn)
        {
            results = resultsIn;
            Refresh();
        }

        public AlarmLevel AlarmLevel => results.AlarmLevel;

        public string Message => results.Message;
    }
    
    /// <summary>
    /// Read-only view of an alarm style. Update replaces the source and refreshes all bindings, as
    /// with the results wrapper.
    /// </summary>
    class ReadOnlyStyleViewModel : Caliburn.Micro.Screen
    {
        private IAlarmStyle results;

        /// <inheritdoc />
        public ReadOnlyStyleViewModel(IAlarmStyle results)
        {
            this.results = results;
        }

        public void Update(IAlarmStyle resultsIn)
        {
            results = resultsIn;
            Refresh();
        }
        public System.Windows.Media.SolidColorBrush Foreground => results.ForegroundBrush;

        public System.Windows.Media.SolidColorBrush Background => results.BackgroundBrush;

        public double FontSize => results.FontSize;
        
        public bool IsFlashing => results.IsFlashing;
    }

    /// <summary>
    /// Edits a real-time alarm as three parts: a data monitor whose entries are variables, a
    /// default result, and a list of condition results. The monitor's source names feed condition
    /// validation.
    /// </summary>
    class RealTimeAlarmViewModel : AlarmViewModel, IDataErrorInfo
    {
        [Flags]
        private enum PropertyFields
        {
            Script = 1 << 0,
        }

        private readonly RealTimeAlarm realTimeAlarm;

        public RealTimeAlarmViewModel(RealTimeAlarm realTimeAlarm, bool isReadOnly, DialogButtons buttons = DialogButtons.OkCancelRemove) : base(realTimeAlarm, isReadOnly, buttons)
        {
            DisplayName = Strings.AlarmsConfiguration;
            this.realTimeAlarm = realTimeAlarm;
            // The child editors must exist before the RevertChanges call at the end of the
            // constructor, which reverts each of them.
            DefaultResultViewModel = new ResultViewModel(realTimeAlarm.DefaultResult);
            DataMonitorViewModel = new EditDataMonitorViewModel(realTimeAlarm.DataMonitor)
            {
                ShowFormat = false,
                NamingOption = NamingOption.Variable,
                NameColumnName = "Variable Name"
            };

            // Passes a lambda rather than a list, so conditions are checked against the monitor's
            // sources as they stand at validation time.
            ConditionResultsViewModel = new ConditionResultsViewModel(realTimeAlarm, () => this.SourceNames);
            
            RevertChanges();
        }

        public EditDataMonitorViewModel DataMonitorViewModel { get; set; }

        public IEnumerable<string> SourceNames
        {
            // Re-enumerated on each read, yielding the display names of the monitor's current
            // sources.
            get {  foreach (var dataSource in this.DataMonitorViewModel.Sources) yield return dataSource.DisplayName; }
        }

        public ResultViewModel DefaultResultViewModel { get; set; }
        
        public ConditionResultsViewModel ConditionResultsViewModel { get; set; }

        private AlarmDataSourceViewModel selectedAlarmDataSource;

        public AlarmDataSourceViewModel SelectedAlarmDataSource
        {
            get { return selectedAlarmDataSource; }
            set
            {
                selectedAlarmDataSource = value;
                NotifyOfPropertyChange(nameof(SelectedAlarmDataSource));
            }
        }

        /// <summary>
        /// Validity depends only on the data monitor.
        /// </summary>
        public override bool IsValid()
        {
            return DataMonitorViewModel.IsValid();
        }

        public override bool HasChanges()
        {
            if (base.HasChanges())
                return true;

            if (DataMonitorViewModel.HasChanges())
                return true;

            if (DefaultResultViewModel.HasChanges())
                return true;

            return ConditionResultsViewModel.HasChanges();
        }

        /// <summary>
        /// Saves the base fields, then the conditions, the default result and a changed monitor,
        /// and then notifies the alarm. The final RevertChanges reloads all edits from the saved
        /// model, so HasChanges then reports false.
        /// </summary>
        public override void SaveChanges()
        {
            base.SaveChanges();
            
            ConditionResultsViewModel.SaveChanges();
            DefaultResultViewModel.SaveChanges();
            
            if (DataMonitorViewModel.HasChanges())
                DataMonitorViewModel.SaveChanges();

            realTimeAlarm.NotifyConfigChanged();
            RevertChanges();
        }

        /// <summary>
        /// Reverts the child editors before the base fields.
        /// </summary>
        public sealed override void RevertChanges()
        {                     
            ConditionResultsViewModel.RevertChanges();
            DefaultResultViewModel.RevertChanges();
            DataMonitorViewModel.RevertChanges();
            base.RevertChanges();
        }

        public string Error
        {
            get { return null; }
        }

        private PropertyFields propertyError;

        private bool error;

        public bool IsError()
        {
            return error;
        }

        public string this[string property]
        {
            get
            {
                error = propertyError != 0;
                return null;
            }
        }

        private bool ValidateScript(out string reason)
        {
            reason = string.Empty;
            try
            {
                return false;
            }
            catch (Exception e)
            {
                reason = e.Message;
                return false;
            }
        }
    }

    /// <summary>
    /// Editor for a resulting alarm. Beyond the base fields, only the default result can be edited,
    /// and the alarm always counts as valid.
    /// </summary>
    class ReadOnlyAlarmViewModel : AlarmViewModel, IDataErrorInfo
    {
        [Flags]
        private enum PropertyFields
        {
            Script = 1 << 0,
        }

        private readonly IAlarm readOnlyAlarm;

        public ReadOnlyAlarmViewModel(IResultingAlarm readOnlyAlarm, bool isReadOnly, DialogButtons buttons = DialogButtons.OkCancelRemove) : base(readOnlyAlarm, isReadOnly, buttons)
        {
            DisplayName = Strings.AlarmsConfiguration;
            this.readOnlyAlarm = readOnlyAlarm;
            DefaultResultViewModel = new ResultViewModel(readOnlyAlarm.DefaultResult);
            
            RevertChanges();
        }
        
        public ResultViewModel DefaultResultViewModel { get; set; }

        public override bool IsValid()
        {
            return true;
        }

        public override bool HasChanges()
        {
            if (base.HasChanges())
                return true;

            if (DefaultResultViewModel.HasChanges())
                return true;

            return false;
        }

        /// <summary>
        /// Saves the base fields and then the default result, and notifies the alarm. It then
        /// reloads the edits from the saved model, so no changes remain pending.
        /// </summary>
        public override void SaveChanges()
        {
            base.SaveChanges();
            
            DefaultResultViewModel.SaveChanges();

            readOnlyAlarm.NotifyConfigChanged();
            RevertChanges();
        }

        /// <summary>
        /// Reverts the default result before the base fields.
        /// </summary>
        public sealed override void RevertChanges()
        {                     
            DefaultResultViewModel.RevertChanges();
            base.RevertChanges();
        }

        public string Error
        {
            get { return null; }
        }
        
        private PropertyFields propertyError;

        private bool error;

        public bool IsError()
        {
            return error;
        }

        public string this[string property]
        {
            get
            {
                error = propertyError != 0;
                return null;
            }
        }

        private bool ValidateScript(out string reason)
        {
            reason = string.Empty;
            try
            {
                return false;
            }
            catch (Exception e)
            {
                reason = e.Message;
                return false;
            }
        }
    }
}
