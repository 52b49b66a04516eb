/*
 * Edits a Lodestar serial port's settings and, when the port has one, its trigger. The port
 * configuration is copied on initialize and bound through Config, while the fixed option lists
 * feed the UART mode, baud rate, parity, data bit, stop bit and boolean pickers. HasChanges
 * combines the copy-versus-model comparison with the trigger view model's own check, and saving
 * applies the port configuration before the trigger.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IO.Lodestar.Config;

namespace ElleVo.IO.Lodestar.ViewModels
{
    internal class SerialPortViewModel : PortViewModel
    {
        private LodestarSerialPortConfig config;
        private TriggerViewModel triggerViewModel;

        public SerialPortViewModel(LodestarSerialPort serialPort) : base(serialPort)
        {
            SerialPort = serialPort;
        }

        public LodestarSerialPort SerialPort { get; }

        public override string PortName => $"{SerialPort.Name} ({SerialPort.Id})";

        public LodestarSerialPortConfig Config
        {
            get => config;
            private set
            {
                // Reference comparison: each reload creates a new copy, so every UpdateFromModel
                // raises the notification.
                if (config == value)
                {
                    return;
                }

                config = value;
                NotifyOfPropertyChange(nameof(Config));
            }
        }

        public TriggerViewModel TriggerViewModel
        {
            get => triggerViewModel;
            private set
            {
                if (triggerViewModel == value)
                {
                    return;
                }
                // The outgoing trigger view model is deactivated and closed before the new one is
                // activated, so only one is active at a time. TriggerVisibility is notified as
                // well because it is derived from this property.
                triggerViewModel.TryDeactivate(true);
                triggerViewModel = value;
                triggerViewModel.TryActivate();
                NotifyOfPropertyChange(nameof(TriggerViewModel));
                NotifyOfPropertyChange(nameof(TriggerVisibility));
            }
        }

        /// <summary>
        /// Collapsed hides the trigger section entirely for ports without a trigger.
        /// </summary>
        public System.Windows.Visibility TriggerVisibility => TriggerViewModel == null
            ? System.Windows.Visibility.Collapsed
            : System.Windows.Visibility.Visible;

        public IEnumerable<Tuple<UartMode, string>> UartModeOptions
        {
            get
            {
                yield return Tuple.Create(UartMode.Rs232, "RS232");
                yield return Tuple.Create(UartMode.Rs485F, "RS485F");
                yield return Tuple.Create(UartMode.Rs485H, "RS485H");
            }
        }

        /// <summary>
        /// Offered rates run from 4800 to 921600 baud; the picker offers no value outside this
        /// list.
        /// </summary>
        public IEnumerable<int> BaudRateOptions
        {
            get
            {
                yield return 4800;
                yield return 9600;
                yield return 19200;
                yield return 38400;
                yield return 57600;
                yield return 115200;
                yield return 230400;
                yield return 921600;
            }
        }

        public IEnumerable<Tuple<LodestarParity, string>> ParityOptions
        {
            get
            {
                yield return Tuple.Create(LodestarParity.None, "None");
                yield return Tuple.Create(LodestarParity.Even, "Even");
                yield return Tuple.Create(LodestarParity.Odd, "Odd");
            }
        }

        public IEnumerable<int> DataBitOptions
        {
            get
            {
                yield return 8;
                yield return 7;
            }
        }

        public IEnumerable<int> StopBitOptions
        {
            get
            {
                yield return 1;
                yield return 2;
            }
        }

        public IEnumerable<Tuple<bool, string>> YesNoOptions
        {
            get
            {
                yield return Tuple.Create(true, "Yes");
                yield return Tuple.Create(false, "No");
            }
        }

        public IEnumerable<Tuple<bool, string>> TrueFalseOptions
        {
            get
            {
                yield return Tuple.Create(true, "True");
                yield return Tuple.Create(false, "False");
            }
        }

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            Config = new LodestarSerialPortConfig(SerialPort.SerialPortConfig);
            // A trigger view model exists only when the port has a trigger; otherwise it is null
            // and the trigger section collapses.
            TriggerViewModel = SerialPort.Trigger != null ? new TriggerViewModel(SerialPort.Trigger) : null;
        }

        /// <summary>
        /// Config is null until OnInitialize runs, and until then no change is reported.
        /// </summary>
        private bool SerialPortHasChanges => Config != null && !Config.Equals(SerialPort.SerialPortConfig);
        private bool TriggerHasChanges => TriggerViewModel != null && TriggerViewModel.HasChanges();

        public override bool HasChanges()
            => SerialPortHasChanges || TriggerHasChanges;

        public override async Task SaveChangesAsync()
        {
            try
            {
                // Port configuration is applied first; if it throws, the trigger save is skipped
                // and the message is shown instead of rethrown.
                if (SerialPortHasChanges)
                {
                    await SerialPort.ApplyConfigAsync(Config);
                }

                if (TriggerHasChanges)
                {
                    await TriggerViewModel.SaveChangesAsync();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        public override void RevertChanges()
        {
            // UpdateFromModel already replaces the trigger view model with a new one built from
            // the model, and RevertChanges is then called on that new instance.
            UpdateFromModel();
            TriggerViewModel?.RevertChanges();
        }
    }
}
