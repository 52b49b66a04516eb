using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using System.Windows.Input;

namespace ElleVo.IO.TrdiPD6.ViewModels
{
    /// <summary>
    /// Represents a view model to configure this TRDI PD6 I/O device.
    /// </summary>
    public class ConfigureViewModel : ViewModelBase
    {
        // the TRDI PD6 device object
        private readonly TrdiPD6 trdiPD6;

        // commands
        private RelayCommand okCommand;

        /// <summary>
        /// Instantiates a new instance of the ConfigureViewModel class.
        /// </summary>
        /// <param name="trdiPD6">The TrdiPD6 device to configure.</param>
        public ConfigureViewModel(TrdiPD6 trdiPD6)
        {
            // The device is kept so SaveChanges can tell it about the new configuration after the
            // strategies are updated.
            this.trdiPD6 = trdiPD6;

            // Each child view model works on its own copy of the strategy settings, so nothing
            // reaches the device until SaveChanges runs.
            this.TrdiPD6BIStrategyViewModel = new TrdiPD6BIStrategyViewModel(trdiPD6.BiStrategy);
            this.TrdiPD6BSStrategyViewModel = new TrdiPD6BSStrategyViewModel(trdiPD6.BsStrategy);
        }

        /// <summary>
        /// Returns the view model that configures the BI strategy.
        /// </summary>
        public TrdiPD6BIStrategyViewModel TrdiPD6BIStrategyViewModel
        { get; set; }

        /// <summary>
        /// Returns the view model that configures the BS strategy.
        /// </summary>
        public TrdiPD6BSStrategyViewModel TrdiPD6BSStrategyViewModel
        { get; set; }

        /// <summary>
        /// Returns a command that when executed, invokes the OnOk method.
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                // The command is built on first use and reused afterwards; it can always execute.
                if (this.okCommand == null)
                    this.okCommand = new RelayCommand(param => OnOk(), delegate (object param) { return true; });
                return this.okCommand;
            }
        }

        #region Methods

        /// <summary>
        /// Invokes when the user clicks the OK button.
        /// </summary>
        private void OnOk()
        {
            // OK only closes the dialog with a true result; the caller decides whether to save.
            this.DialogResult = true;
        }

        /// <summary>
        /// Updates the specified TRDI PD6 object with the updated settings.
        /// </summary>
        public void SaveChanges()
        {
            // Both strategies are written before the device is notified, so the notification sees
            // the new values.
            this.TrdiPD6BIStrategyViewModel.SaveChanges();
            this.TrdiPD6BSStrategyViewModel.SaveChanges();

            // notify the device of the configuration change
            trdiPD6.NotifyConfigurationChanged();
        }

        /// <summary>
        /// Returns true if this view model has changes; otherwise, returns false.
        /// </summary>
        /// <returns>True if there are changes; otherwise, false.</returns>
        public bool HasChanges()
        {
            // The second check is skipped once the first reports a change, which only affects the
            // result order, not the outcome.
            return
                this.TrdiPD6BIStrategyViewModel.HasChanges() ||
                this.TrdiPD6BSStrategyViewModel.HasChanges();
        }

        #endregion
    }
}
