/*
 * Holds an editable copy of one observation source's settings for a settings screen. Assigning
 * ObservationSource copies the source's name, maximum age in seconds, use flag and priority index
 * into bindable properties, then calls the subclass hook OnObservationSourceChanged to load its
 * own fields. Edits stay in this view model until Save writes them back. CanSave compares the
 * copies with the source, and Revert copies the source values back. The device-settings command
 * climbs from the source's real-time data source through its parents to the first one that can
 * create a configuration context, and opens that context after offering to save pending edits.
 */
using System;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Calculations.Models;
using ElleVo.IODevice.ViewModels;
using ElleVo.MathEx;
using ElleVo.NavViewCore.Observations;
using Rect = System.Windows.Rect;

namespace ElleVo.Calculations.ViewModels
{
    /// <summary>
    /// SequenceNumber mirrors the source's PriorityIndex; provider editors renumber lists of these
    /// view models with SequencingService.Resequence after adding, removing or moving entries.
    /// </summary>
    public abstract class EditObservationSourceViewModel<T> : ViewModelBase, ISequencedObject where T: Observation
    {
        private ObservationSource<T> observationSource;
        private string name;
        private bool isUsed;
        private int sequenceNumber;
        /// <summary>
        /// Kept as plain seconds for binding; Save turns it back into a TimeSpan.
        /// </summary>
        private double maxAge;

        protected EditObservationSourceViewModel(ObservationSource<T> observationSource)
        {
            ObservationSource = observationSource;
        }

        public ObservationSource<T> ObservationSource
        {
            get { return observationSource; }
            // The constructor assigns this property, so the abstract hook runs inside the base
            // constructor, before any derived constructor body. A null source throws at the first
            // member access.
            protected set
            {
                observationSource = value;
                Name = observationSource.Name;
                MaxAge = observationSource.MaxAge.TotalSeconds;
                IsUsed = observationSource.IsUsed;
                SequenceNumber = observationSource.PriorityIndex;
                OnObservationSourceChanged();
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                // Notifies only on a real change, so Revert and reloads do not raise events for
                // values that already match.
                if (value != name)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public bool IsUsed
        {
            get { return isUsed; }
            set
            {
                if (value != isUsed)
                {
                    isUsed = value;
                    OnPropertyChanged("IsUsed");
                }
            }
        }

        public int SequenceNumber
        {
            get { return sequenceNumber; }
            set
            {
                if (value != sequenceNumber)
                {
                    sequenceNumber = value;
                    OnPropertyChanged("SequenceNumber");
                }
            }
        }

        public double MaxAge
        {
            get { return maxAge; }
            set
            {
                if (value != maxAge)
                {
                    maxAge = value;
                    OnPropertyChanged("MaxAge");
                }
            }
        }

        /// <summary>
        /// Writes back only maximum age, use flag and priority; for example, a MaxAge of 2.5
        /// becomes a 2.5-second TimeSpan.
        /// </summary>
        public virtual void Save()
        {
            observationSource.MaxAge = TimeSpan.FromSeconds(maxAge);
            observationSource.IsUsed = isUsed;
            observationSource.PriorityIndex = sequenceNumber;
        }

        public virtual bool CanSave
        {
            // Exact comparisons: any of the three fields differing from the source counts as an
            // unsaved change.
            get { return maxAge != observationSource.MaxAge.TotalSeconds || isUsed != observationSource.IsUsed || sequenceNumber != observationSource.PriorityIndex; }
        }

        /// <summary>
        /// Each field is reset through its property so the view is notified, and only where it
        /// differs from the source.
        /// </summary>
        public virtual void Revert()
        {
            if (name != observationSource.Name)
            {
                Name = observationSource.Name;
            }

            if (maxAge != observationSource.MaxAge.TotalSeconds)
            {
                MaxAge = observationSource.MaxAge.TotalSeconds;
            }

            if (isUsed != observationSource.IsUsed)
            {
                IsUsed = observationSource.IsUsed;
            }

            if (sequenceNumber != observationSource.PriorityIndex)
            {
                SequenceNumber = observationSource.PriorityIndex;
            }
        }

        private RelayCommand editDeviceSettingsCommand;
        public ICommand EditDeviceSettingsCommand
        {
            get
            {
                // Created on first access and cached; whether it can run is decided by
                // CanEditDeviceSettings.
                return editDeviceSettingsCommand ?? (editDeviceSettingsCommand = new RelayCommand(param =>
                {
                    EditDeviceSettings();
                }, param => { return CanEditDeviceSettings(); }));
            }
        }

        /// <summary>
        /// Yes saves the pending edits before the device is opened, No keeps going and the final
        /// Revert drops them, and Cancel stops here with the edits intact.
        /// </summary>
        private void EditDeviceSettings()
        {
            if (CanSave)
            {
                MessageBoxResult result = MessageBox.Show("You have unsaved changes. Do you wish to save these changes before editing the device?", "Save Changes", MessageBoxButton.YesNoCancel);
                switch (result)
                {
                    case MessageBoxResult.Cancel:
                        return;
                    case MessageBoxResult.Yes:
                        Save();
                        break;
                }
            }
            if (ObservationSource != null && ObservationSource.ObservationStrategy is RealTimeObservationStrategy<T>)
            {
                DataSource dataSource = (ObservationSource.ObservationStrategy as RealTimeObservationStrategy<T>).DataSource;
                // Climbs to the nearest ancestor that supplies a configuration-context factory;
                // the walk ends at null if none does.
                while (dataSource != null && dataSource.CreateConfigurationContext == null)
                {
                    dataSource = dataSource.Parent;
                }
                if (dataSource != null && dataSource.CreateConfigurationContext != null)
                {
                    // A DeviceViewModel context configures itself, any other Screen opens as a
                    // dialog, and any other context type is ignored.
                    if (dataSource.CreateConfigurationContext() is DeviceViewModel)
                    {
                        (dataSource.CreateConfigurationContext() as DeviceViewModel).ConfigureDeviceSettings();
                    }
                    else if (dataSource.CreateConfigurationContext() is Screen)
                    {
                        DialogHelper.ShowDialog(dataSource.CreateConfigurationContext());
                    }
                }
            }
            // Reloads every field from the source, which may have been changed by Save or by the
            // device dialog.
            Revert();
        }

        /// <summary>
        /// Repeats the parent walk from EditDeviceSettings, so the command is enabled exactly when
        /// that method would find a configuration context. Simulated sources and sources with no
        /// real-time strategy return false.
        /// </summary>
        public bool CanEditDeviceSettings()
        {
            if (ObservationSource != null && ObservationSource.ObservationStrategy is RealTimeObservationStrategy<T>)
            {
                DataSource dataSource = (ObservationSource.ObservationStrategy as RealTimeObservationStrategy<T>).DataSource;
                while (dataSource != null && dataSource.CreateConfigurationContext == null)
                {
                    dataSource = dataSource.Parent;
                }
                if (dataSource != null && dataSource.CreateConfigurationContext != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Called whenever ObservationSource is assigned, after the base fields have been loaded,
        /// so overrides can read the new source.
        /// </summary>
        protected abstract void OnObservationSourceChanged();
    }
}
