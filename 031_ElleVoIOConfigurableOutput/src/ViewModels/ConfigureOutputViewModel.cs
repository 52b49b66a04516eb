/*
 * Backs a dialog that edits one configurable output. The constructor copies the output's strings,
 * trigger, interval, observation source, encoding and inactive-station flag into bindable state,
 * and the commands change only that copy. Each output string gets its own child view model, shown
 * as a tab. AddTab and CloseTab change that list and keep a tab selected, while AddItem appends a
 * formatter field to the selected tab. CanApply enables Apply by comparing the copy with the
 * model, and Apply and OK call Save, which writes the children and every setting back before
 * calling ApplyConfig and Save on the model.
 */
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;
using ElleVo.IO.ConfigurableOutput.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using TimeSpan = System.TimeSpan;
using Visibility = System.Windows.Visibility;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class ConfigureOutputViewModel : ViewModelBase
    {
        public ConfigureOutputViewModel(ConfigurableOutput configurableOutput)
        {
            // Both collections are created before ConfigurableOutput is assigned, because its
            // setter adds to OutputStringViewModels and searches ObservationTriggerDataSources.
            OutputStringViewModels = new ObservableCollection<ConfigureOutputStringViewModel>();
            Trash = new TrashCollection();
            // Filled once, at construction, from the service's current data sources; this
            // collection is a copy and does not follow the service afterwards.
            ObservationTriggerDataSources = new BindableCollection<DataSource>(RealTimeObservationService.Instance.AllDataSources);

            // Assigning through the property runs the copy-in logic below; the argument must not
            // be null, since the setter reads its members directly.
            ConfigurableOutput = configurableOutput;
        }

        private ConfigurableOutput configurableOutput;
        private ConfigurableOutput ConfigurableOutput
        {
            get { return configurableOutput; }
            set
            {
                if (configurableOutput != value)
                {
                    configurableOutput = value;
                    // A null OutputStrings list leaves the tab list empty, a case CanApply handles
                    // on its own branch.
                    if (configurableOutput.OutputStrings != null)
                    {
                        foreach (var outputString in configurableOutput.OutputStrings)
                        {
                            OutputStringViewModels.Add(new ConfigureOutputStringViewModel(outputString));
                        }
                    }
                    // Assigns the field, not the property, so no change notice is raised; with no
                    // strings the selection is null and AddItem stays disabled.
                    selectedOutputStringViewModel = OutputStringViewModels.FirstOrDefault();

                    OutputTrigger = configurableOutput.OutputTrigger;
                    Interval = configurableOutput.OutputInterval;
                    // Matches the stored trigger id against the loaded sources; an id with no
                    // match falls back to DataSource.Empty, so the property is not left null by
                    // this step.
                    ObservationTriggerDataSource = ObservationTriggerDataSources
                        .FirstOrDefault(i => i.Id == configurableOutput.ObservationTriggerId) ?? DataSource.Empty;
                    EncodingOption = configurableOutput.EncodingOption;
                    OverrideInactiveStation = configurableOutput.OverrideInactiveStation;
                }
            }
        }

        private OutputTrigger outputTrigger;
        /// <summary>
        /// The two visibility notices are raised here because both values are computed from this
        /// trigger, so the interval and data-source inputs switch with it.
        /// </summary>
        public OutputTrigger OutputTrigger
        {
            get { return outputTrigger; }
            set
            {
                outputTrigger = value;
                RaisePropertyChanged(nameof(OutputTrigger));
                RaisePropertyChanged(nameof(IntervalVisibility));
                RaisePropertyChanged(nameof(ObservationTriggerVisibility));
            }
        }

        /// <summary>
        /// Pairs each trigger value with its display label for a selection list; each enumeration
        /// yields new tuples.
        /// </summary>
        public IEnumerable<Tuple<OutputTrigger, string>> OutputTriggerOptions
        {
            get
            {
                yield return Tuple.Create(OutputTrigger.None, "None");
                yield return Tuple.Create(OutputTrigger.Periodic, "Periodic");
                yield return Tuple.Create(OutputTrigger.Observation, "Observation");
            }
        }

        /// <summary>
        /// The interval input shows only for Periodic and the data-source picker only for
        /// Observation; None hides both.
        /// </summary>
        public Visibility IntervalVisibility
        {
            get
            {
                return OutputTrigger == OutputTrigger.Periodic ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        public Visibility ObservationTriggerVisibility
        {
            get
            {
                return OutputTrigger == OutputTrigger.Observation ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private TimeSpan interval;
        public TimeSpan Interval
        {
            get { return interval; }
            set
            {
                // The comparison uses the unclamped value, then the stored value is held between
                // MinInterval and MaxInterval of ConfigurableOutput, so a value outside that range
                // is kept as the nearest bound.
                if (value != interval)
                {
                    interval = value.Clamp(ConfigurableOutput.MinInterval, ConfigurableOutput.MaxInterval);
                    OnPropertyChanged(nameof(Interval));
                }
            }
        }

        public BindableCollection<DataSource> ObservationTriggerDataSources { get; }

        private DataSource observationTriggerDataSource;
        public DataSource ObservationTriggerDataSource
        {
            get
            {
                return observationTriggerDataSource;
            }
            set
            {
                if (observationTriggerDataSource != value)
                {
                    observationTriggerDataSource = value;
                    RaisePropertyChanged(nameof(ObservationTriggerDataSource));
                }
            }
        }

        private bool overrideInactiveStation;
        public bool OverrideInactiveStation
        {
            get { return overrideInactiveStation; }
            set
            {
                overrideInactiveStation = value;
                RaisePropertyChanged(nameof(OverrideInactiveStation));
            }
        }

        /// <summary>
        /// Plain auto-property: a change raises no notice, though CanApply and Save still read it.
        /// </summary>
        public EncodingOption EncodingOption { get; set; }

        public IEnumerable<Tuple<EncodingOption, string>> EncodingOptions
        {
            get
            {
                yield return Tuple.Create(EncodingOption.ASCII, "ASCII");
                yield return Tuple.Create(EncodingOption.UTF7, "UTF7");
                yield return Tuple.Create(EncodingOption.UTF8, "UTF8");
                yield return Tuple.Create(EncodingOption.UTF32, "UTF32");
                yield return Tuple.Create(EncodingOption.Unicode, "Unicode");
                yield return Tuple.Create(EncodingOption.Default, "Default");
            }
        }

        /// <summary>
        /// Builds a new wrapper list from the service's hierarchical sources on every read, so each
        /// binding gets fresh objects.
        /// </summary>
        public IEnumerable<HierarchicalDataSourceFormattableItems> HierarchicalDataSourceViewModels
        {
            get
            {
                var hierarchicalDataSources = new List<HierarchicalDataSourceFormattableItems>();

                foreach (var dataSource in RealTimeObservationService.Instance.HierarchicalDataSourceObjects)
                {
                    hierarchicalDataSources.Add(new HierarchicalDataSourceFormattableItems(dataSource));
                }

                return hierarchicalDataSources;
            }
        }

        public IEnumerable<IDataProvider> CustomItems
        {
            get
            {
                // New provider instances on each read, offered as insertable items next to the
                // data sources.
                return new IDataProvider[] { new CustomString(), new CurrentDateTime() };
            }
        }

        public ObservableCollection<ConfigureOutputStringViewModel> OutputStringViewModels { get; protected set; }

        private ConfigureOutputStringViewModel selectedOutputStringViewModel;

        public ConfigureOutputStringViewModel SelectedOutputStringViewModel
        {
            get
            {
                return selectedOutputStringViewModel;
            }

            set
            {
                // Reassigning the current selection does nothing and raises no notice.
                if (value == selectedOutputStringViewModel)
                {
                    return;
                }

                selectedOutputStringViewModel = value;
                OnPropertyChanged(nameof(SelectedOutputStringViewModel));
            }
        }

        /// <summary>
        /// Gets the Trash.
        /// </summary>
        public TrashCollection Trash { get; protected set; }

        /// <summary>
        /// Gets the AddItemCommand.
        /// </summary>
        public ICommand AddItemCommand
        {
            get
            {
                // Unlike the other commands this one is not cached: each read returns a new
                // RelayCommand over the same two methods.
                return new RelayCommand(
                  param => AddItem(param),
                  param => CanAddItem(param));
            }
        }

        private void AddItem(object item)
        {
            // Lets DataFormattersCollection turn the chosen item into a formatter view model; any
            // other result is ignored and nothing is added.
            var resultTuple = DataFormattersCollection.GetObjectToInsert(item) as DataFormatterViewModel;
            if (resultTuple != null)
            {
                selectedOutputStringViewModel.AddField(resultTuple);
            }
        }

        private bool CanAddItem(object item)
        {
            // Requires both an item and a selected tab, which AddItem relies on when it calls
            // AddField on the selection.
            return (item != null && selectedOutputStringViewModel != null);
        }

        /// <summary>
        /// Gets the AddTabCommand.
        /// </summary>
        public ICommand AddTabCommand
        {
            get
            {
                if (addTabCommand == null)
                {
                    addTabCommand = new RelayCommand(
                      param => AddTab());
                }

                return addTabCommand;
            }
        }

        private RelayCommand addTabCommand;

        private void AddTab()
        {
            // The new string is built against the output being edited; it reaches the model's list
            // only when Save runs.
            var outputStringViewModel = new ConfigureOutputStringViewModel(new OutputString(ConfigurableOutput));

            OutputStringViewModels.Add(outputStringViewModel);
            // Goes through the property so a change notice is raised and the view switches to the
            // new tab.
            SelectedOutputStringViewModel = outputStringViewModel;
        }

        /// <summary>
        /// Gets the CloseTabCommand.
        /// </summary>
        public ICommand CloseTabCommand
        {
            get
            {
                if (closeTabCommand == null)
                {
                    closeTabCommand = new RelayCommand(
                      param => CloseTab());
                }

                return closeTabCommand;
            }
        }

        private RelayCommand closeTabCommand;

        private void CloseTab()
        {
            var outputStringViewModel = selectedOutputStringViewModel;

            if (outputStringViewModel != null)
            {
                // The index is read before removal so the tab that slides into that slot can be
                // selected. With tabs A, B, C, closing B (index 1) selects C; closing C (index 2)
                // leaves two tabs, 2 is not below 2, so A is selected; closing the only tab
                // selects null.
                var i = OutputStringViewModels.IndexOf(outputStringViewModel);
                OutputStringViewModels.Remove(outputStringViewModel);
                // The closed tab's view model is disposed as soon as it leaves the list.
                outputStringViewModel.Dispose();

                if (i != -1 && i < OutputStringViewModels.Count)
                {
                    SelectedOutputStringViewModel = OutputStringViewModels[i];
                }
                else
                {
                    SelectedOutputStringViewModel = OutputStringViewModels.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Gets the ApplyCommand.
        /// </summary>
        public ICommand ApplyCommand
        {
            get
            {
                if (applyCommand == null)
                {
                    applyCommand = new RelayCommand(
                      param => Save(),
                      param => CanApply());
                }

                return applyCommand;
            }
        }

        private RelayCommand applyCommand;

        /// <summary>
        /// Reports whether the edited copy differs from the model. With a stored list, a differing
        /// count (2 stored strings, 3 tabs) or any tab whose CanSave is true enables Apply; the
        /// loop indexes tabs by the stored count, which is valid because the counts are equal at
        /// that point.
        /// </summary>
        private bool CanApply()
        {
            if (configurableOutput.OutputStrings != null)
            {
                if (configurableOutput.OutputStrings.Count != OutputStringViewModels.Count)
                {
                    return true;
                }

                for (int i = 0; i < configurableOutput.OutputStrings.Count; i++)
                {
                    if (OutputStringViewModels[i].CanSave())
                    {
                        return true;
                    }
                }
            }
            else if (OutputStringViewModels.Count > 0)
            {
                // With no stored list, the answer rests only on whether the first tab has any
                // fields, and the setting checks below are skipped.
                return OutputStringViewModels[0].OutputFields.Count > 0;
            }

            // Reached when the strings show no change, or when there are neither stored strings
            // nor tabs; each setting is then compared in turn and the first difference enables
            // Apply.
            if (configurableOutput.OutputTrigger != OutputTrigger)
            {
                return true;
            }

            if (configurableOutput.OutputInterval != this.Interval)
            {
                return true;
            }

            if (configurableOutput.ObservationTriggerId != ObservationTriggerDataSource.Id)
            {
                return true;
            }

            if (configurableOutput.OverrideInactiveStation != OverrideInactiveStation)
            {
                return true;
            }

            if (configurableOutput.EncodingOption != EncodingOption)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the model's string list from the tabs in their current order, so closed tabs
        /// drop out and added ones join.
        /// </summary>
        private void Save()
        {
            var outputStrings = new List<OutputString>();

            foreach (var vm in OutputStringViewModels)
            {
                // Each tab writes its edits into its OutputString before that string is collected,
                // so the list handed to the model holds the updated strings.
                vm.Save();
                outputStrings.Add(vm.OutputString);
            }

            configurableOutput.OutputStrings = outputStrings;
            configurableOutput.OutputInterval = Interval;
            // A null selection is stored as Guid.Empty.
            configurableOutput.ObservationTriggerId = observationTriggerDataSource?.Id ?? System.Guid.Empty;
            configurableOutput.OutputTrigger = OutputTrigger;
            configurableOutput.EncodingOption = EncodingOption;
            configurableOutput.OverrideInactiveStation = OverrideInactiveStation;
            // ApplyConfig and Save run only after every field is assigned, so both see the
            // complete new configuration.
            configurableOutput.ApplyConfig();
            configurableOutput.Save();
        }

        /// <summary>
        /// Gets the OkCommand.
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new RelayCommand(
                      param => OnOk());
                }

                return okCommand;
            }
        }

        private RelayCommand okCommand;

        private void OnOk()
        {
            // OK saves even when CanApply would report no change, then closes with a true result.
            Save();

            DialogResult = true;
        }

        /// <summary>
        /// Gets the CancelCommand.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new RelayCommand(
                      param => OnCancel());
                }

                return cancelCommand;
            }
        }

        private RelayCommand cancelCommand;

        private void OnCancel()
        {
            // Closes with a false result and calls nothing on the model.
            DialogResult = false;
        }
    }
}
