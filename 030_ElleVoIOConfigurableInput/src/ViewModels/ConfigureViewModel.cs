/*
 * Backs the top-level configuration dialog of a ConfigurableInput: its line ending, custom line
 * end and NMEA checksum option, plus one ConfigureCustomTelegramStrategyViewModel per custom
 * telegram strategy. The constructor copies the input's settings into local properties and builds
 * the child view models, and the dialog edits those copies. Add and Remove change the input and
 * the child list together. HasChanges, SaveChanges and RevertChanges compare the local values with
 * the input and pass the same call on to each child. The input's DataSourceUpdated event stays
 * subscribed while the input is set and is dropped on close.
 */
using System.Linq;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.NavViewCore.Observations;
using Caliburn.Micro;
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;

namespace ElleVo.IO.ConfigurableInput.ViewModels
{
    public class ConfigureViewModel : SaveableScreen, IAddRemove
    {
        private ConfigurableInput configurableInput;
        private ConfigureCustomTelegramStrategyViewModel selectedCustomTelegramStrategyVM;
        private LineEndingOption selectedLineEndingOption;
        private string customLineEnd;
        private bool useNmeaChecksum;
        private RelayCommand okCommand;

        public ConfigureViewModel(ConfigurableInput configurableInput) :
            base(DialogButtons.Ok | DialogButtons.Cancel | DialogButtons.Help)
        {
            // The input is set through the property rather than the field so that the
            // DataSourceUpdated handler gets attached.
            ConfigurableInput = configurableInput;
            DisplayName = "Configure Input";

            CustomTelegramStrategyVMs = new ObservableCollection<ConfigureCustomTelegramStrategyViewModel>();
            foreach (var customTelegramStrategy in configurableInput.CustomTelegramStrategies)
            {
                CustomTelegramStrategyVMs.Add(new ConfigureCustomTelegramStrategyViewModel(customTelegramStrategy));
            }
            // The selection is null when the input has no strategies yet.
            SelectedCustomTelegramStrategyVM = CustomTelegramStrategyVMs.FirstOrDefault();

            CustomLineEnd = configurableInput.CustomLineEnd;
            SelectedLineEndingOption = configurableInput.LineEnding;
            UseNmeaChecksum = configurableInput.UseNmeaChecksum;

            // This object, which implements IAddRemove, is passed to the add/remove buttons view
            // model.
            AddRemoveButtonsViewModel = new AddRemoveButtonsViewModel(AddRemoveButtons.AddRemove, this);
        }


        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // On close the input is set to null, which detaches OnDataSourceUpdated so the input's
            // event no longer holds a reference to this view model.
            if (close)
            {
                ConfigurableInput = null;
            }
        }

        private void OnDataSourceUpdated(object sender, EventArgs e)
        {
            // The tree is rebuilt from the data source on every read, so this notification is all
            // a refresh needs.
            NotifyOfPropertyChange("HierarchicalDataSourceViewModels");
        }

        public ConfigurableInput ConfigurableInput
        {
            get { return configurableInput; }
            set
            {
                // The equality guard keeps a repeated assignment from subscribing the handler
                // twice. The old input is unsubscribed before the new one is subscribed.
                if (configurableInput != value)
                {
                    if (configurableInput != null)
                    {
                        configurableInput.DataSourceUpdated -= OnDataSourceUpdated;
                    }

                    configurableInput = value;

                    if (configurableInput != null)
                    {
                        configurableInput.DataSourceUpdated += OnDataSourceUpdated;
                    }
                }
            }
        }

        public ObservableCollection<ConfigureCustomTelegramStrategyViewModel> CustomTelegramStrategyVMs { get; set; }

        public ConfigureCustomTelegramStrategyViewModel SelectedCustomTelegramStrategyVM
        {
            get { return selectedCustomTelegramStrategyVM; }
            set
            {
                selectedCustomTelegramStrategyVM = value;
                NotifyOfPropertyChange("SelectedCustomTelegramStrategyVM");
            }
        }

        public IEnumerable<HierarchicalDataSourceFormattableItems> HierarchicalDataSourceViewModels
        {
            get
            {
                // A new wrapper list is built on each read, with one root per child of the input's
                // data source; nothing is cached.
                var roots = new List<HierarchicalDataSourceFormattableItems>();
                
                foreach (var ds in configurableInput.DataSource.Children)
                {
                    roots.Add(new HierarchicalDataSourceFormattableItems(new ElleVo.NavViewCore.Observations.ViewModels.HierarchicalDataSource(ds)));
                }
                return roots;
            }
        }

        public LineEndingOption SelectedLineEndingOption
        {
            get { return selectedLineEndingOption; }
            set
            {
                selectedLineEndingOption = value;
                NotifyOfPropertyChange("SelectedLineEndingOption");
                // HasCustomLineEnding is derived from this value, so its change is raised here
                // too.
                NotifyOfPropertyChange("HasCustomLineEnding");
            }
        }

        public bool HasCustomLineEnding
        {
            get
            {
                return SelectedLineEndingOption == LineEndingOption.Custom;
            }
        }

        public IEnumerable<LineEndingOption> LineEndingOptions
        {
            get
            {
                // The options are listed in this fixed order, and Custom is the one that turns on
                // HasCustomLineEnding.
                yield return LineEndingOption.LF;
                yield return LineEndingOption.CR;
                yield return LineEndingOption.CRLF;
                yield return LineEndingOption.LFCR;
                yield return LineEndingOption.ETX;
                yield return LineEndingOption.EOT;
                yield return LineEndingOption.Custom;
            }
        }

        public string CustomLineEnd
        {
            get
            { 
                return customLineEnd; 
            }
            set
            {
                if (value == customLineEnd)
                {
                    return;
                }

                // Empty text is stored as null, so clearing the box while the input holds null
                // shows no difference in HasChanges.
                customLineEnd = value.IsNullOrEmpty() ? null : value;
                NotifyOfPropertyChange("CustomLineEnd");
            }
        }

        public bool UseNmeaChecksum
        {
            get
            {
                return useNmeaChecksum;
            }
            set
            {
                // The notification is raised only on an actual change.
                if (value != useNmeaChecksum)
                {
                    useNmeaChecksum = value;
                    NotifyOfPropertyChange("UseNmeaChecksum");
                }
            }
        }




        #region AddRemoveButtonsViewModel

        // Command to remove a telegram strategy.
        public bool CanRemove()
        {
            return SelectedCustomTelegramStrategyVM != null;
        }

        public void Remove()
        {
            // The selected view model is read again for the input call after it leaves the list,
            // so the selection must be reassigned only after both removals. The last remaining
            // strategy, or null, is then selected.
            if (SelectedCustomTelegramStrategyVM != null)
            {
                CustomTelegramStrategyVMs.Remove(SelectedCustomTelegramStrategyVM);

                configurableInput.RemoveCustomTelegramStrategy(SelectedCustomTelegramStrategyVM.CustomTelegramStrategy);

                SelectedCustomTelegramStrategyVM = CustomTelegramStrategyVMs.LastOrDefault();

                NotifyOfPropertyChange("HierarchicalDataSourceViewModels");
            }
        }

        // Command to add a telegram strategy.
        public bool CanAdd()
        {
            return true;
        }

        public void Add()
        {
            // The name is numbered from the current count; for example, two strategies give
            // "Telegram 3".
            string name = "Telegram " + (CustomTelegramStrategyVMs.Count() + 1).ToString();
            // The strategy is created for this input with CustomTelegram as its telegram type and
            // is registered with the input before its view model is built.
            var modifier = new CustomTelegramStrategy(configurableInput, name, typeof(CustomTelegram));
            configurableInput.AddCustomTelegramStrategy(modifier);
            CustomTelegramStrategyVMs.Add(new ConfigureCustomTelegramStrategyViewModel(modifier));

            // Last cannot throw here because an item was just added. The new strategy becomes the
            // selection.
            SelectedCustomTelegramStrategyVM = CustomTelegramStrategyVMs.Last();

            NotifyOfPropertyChange("HierarchicalDataSourceViewModels");
        }

        public AddRemoveButtonsViewModel AddRemoveButtonsViewModel { get; set; }

        #endregion


        #region SaveableView Overrides

        public override bool HasChanges()
        {
            // The input's own settings are compared only while it is set, but the child view
            // models are checked either way. The first change found ends the search.
            if (configurableInput != null)
            {
                if (configurableInput.LineEnding != SelectedLineEndingOption ||
                   configurableInput.UseNmeaChecksum != UseNmeaChecksum ||
                   configurableInput.CustomLineEnd != CustomLineEnd)
                {
                    return true;
                }
            }

            foreach (var modifier in CustomTelegramStrategyVMs)
            {
                if (modifier.HasChanges())
                {
                    return true;
                }
            }

            return false;
        }

        public override void SaveChanges()
        {

            if (configurableInput != null)
            {
                // Each input property is written only when it differs from the dialog's value.
                if (configurableInput.CustomLineEnd != this.CustomLineEnd)
                    configurableInput.CustomLineEnd = this.CustomLineEnd;
                if (configurableInput.LineEnding != this.SelectedLineEndingOption)
                    configurableInput.LineEnding = this.SelectedLineEndingOption;
                if (configurableInput.UseNmeaChecksum != this.UseNmeaChecksum)
                    configurableInput.UseNmeaChecksum = this.UseNmeaChecksum;
            }

            // Children are saved only when they report changes by their own HasChanges rules.
            foreach (var customTelegramStrategyVM in CustomTelegramStrategyVMs)
            {
                if (customTelegramStrategyVM.HasChanges())
                {
                    customTelegramStrategyVM.SaveChanges();
                }
            }
        }

        public override void RevertChanges()
        {
            // Values are copied in the other direction here, from the input into the dialog
            // properties, whose setters raise change notifications.
            if (configurableInput != null)
            {
                if (configurableInput.CustomLineEnd != this.CustomLineEnd)
                    this.CustomLineEnd = configurableInput.CustomLineEnd;
                if (configurableInput.LineEnding != this.SelectedLineEndingOption)
                    this.SelectedLineEndingOption = configurableInput.LineEnding;
                if (configurableInput.UseNmeaChecksum != this.UseNmeaChecksum)
                    this.UseNmeaChecksum = configurableInput.UseNmeaChecksum;
            }

            // As with saving, children revert only when they report changes.
            foreach (var customTelegramStrategyVM in CustomTelegramStrategyVMs)
            {
                if (customTelegramStrategyVM.HasChanges())
                {
                    customTelegramStrategyVM.RevertChanges();
                }
            }
        }

        #endregion

        #region Commands

        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    // The command is created once and is always executable.
                    okCommand = new RelayCommand((param) => this.OnOk(), (param) => true);
                }
                return okCommand;
            }
        }


        private void OnOk()
        {
            // Saving happens only when HasChanges finds a difference, so OK with no edits writes
            // nothing.
            if (HasChanges())
            {
                SaveChanges();
            }
        }


        #endregion
    }
}
