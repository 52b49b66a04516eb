using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace ElleVo.IODevice.ViewModels
{
    /// <summary>
    /// Presents dialog UI to configure a device I/O.
    /// </summary>
    public class ConfigureDeviceIoViewModel : ElleVo.Framework.SaveableScreen, IDataErrorInfo
    {
        #region Fields

        private readonly Device device;
        private string name;
        private bool isDeviceNameValid;

        #endregion
        #region Constructors

        /// <summary>
        /// Initialize a new instance of the <see cref="ConfigureDeviceIoViewModel"/> class.
        /// </summary>
        public ConfigureDeviceIoViewModel(Device device) : base(ElleVo.Framework.DialogButtons.Ok | ElleVo.Framework.DialogButtons.Cancel)
        {
            // The device is read in the constructor and on every save, revert and change check, so
            // a null device is refused at once.
            if (device == null) throw new ArgumentNullException();
            this.device = device;
            DisplayName = "Configure Device I/O";
            ConfigureIoViewModels = new ObservableCollection<ConfigureIoStrategyViewModel>();

            // One child view model per I/O strategy, in the device's own order; a device with no
            // strategies gives an empty list and only the name is edited.
            foreach (var strategy in device.IoStrategies)
            {
                ConfigureIoViewModels.Add(new ConfigureIoStrategyViewModel(strategy));
            }

            // Runs after the children exist so that their RevertChanges calls also load each one
            // from its strategy.
            UpdateFromModel();
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// Device name.
        /// </summary>
        public string Name
        {
            get => name;
            set
            {
                if (value != name)
                {
                    name = value;
                    NotifyOfPropertyChange("Name");
                }
            }
        }

        /// <summary>
        /// Gets the configuration view models for the device I/O streams.
        /// </summary>
        public ObservableCollection<ConfigureIoStrategyViewModel> ConfigureIoViewModels { get; private set; }

        /// <summary>
        /// Gets the <see cref="string"/> error message (empty when valid).
        /// </summary>
        public string Error => string.Empty;

        /// <summary>
        /// Get the device validation status.
        /// </summary>
        /// <returns><value>true</value> only when device name is valid.</returns>
        public override bool IsValid() => isDeviceNameValid;

        /// <summary>
        /// Gets validation status for <see paramref="property"/> propery.
        /// </summary>
        /// <returns>Error message or <value>string.Empty</value> when valid.</returns>
        public string this[string property]
        {
            get
            {
                var result = string.Empty;

                // Only "Name" is checked; every other property reports no error and leaves the
                // validity flag untouched.
                if (property == "Name")
                {
                    if (string.IsNullOrEmpty(Name))
                    {
                        result = "Name cannot be empty!";
                        // IsValid only returns this flag, so it stays stale until the binding asks
                        // for the "Name" error again.
                        isDeviceNameValid = false;
                    }
                    else if (Name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 ||
                        Name.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
                    {
                        // The message lists only the invalid file-name characters, although
                        // invalid path characters are rejected too.
                        result = "Invalid characters - cannot use ";
                        foreach (var c in System.IO.Path.GetInvalidFileNameChars())
                        {
                            result += c;
                        }
                        isDeviceNameValid = false;
                    }
                    else isDeviceNameValid = true;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets a value indicating whether any device I/O changes where made.
        /// </summary>
        public override bool HasChanges()
        {
            // Compares the edited name with the device name, so typing the old name back counts as
            // no change.
            return (name != device.Name || ConfigureIoViewModels.Any(i => i.HasChanges()));
        }
       
        /// <summary>
        /// Apply the changes to the device.
        /// </summary>
        public override void SaveChanges()
        {
            // The name is written before the channels are saved, and a single
            // configuration-changed notice follows once all children are done.
            device.Name = name;

            foreach (var ioViewModel in ConfigureIoViewModels)
            {
                ioViewModel.SaveChanges();
            }

            device.NotifyConfigurationChanged();
        }

        /// <summary>
        /// Revert all non-saved changes back to the previous state.
        /// </summary>
        public override void RevertChanges()
        {
            UpdateFromModel();
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Update the UI presentation from the model.
        /// </summary>
        private void UpdateFromModel()
        {
            Name = device.Name;

            foreach (var ioViewModel in ConfigureIoViewModels)
            {
                ioViewModel.RevertChanges();
            }
        }

        #endregion
    }
}
