/*
 * Lets a user view and edit one INS input port's settings (device, IP mode, address and port, baud
 * rate, protocol) on a saveable dialog screen. Activation fetches the port's three configuration
 * kinds into the shared INS state and then copies them into local UI fields. Saving sends the UI
 * fields back in a fixed order, and reverting fetches them again; both then re-copy the state into
 * the UI. The validation indexer records failing fields in a flag set that IsValid reads, and
 * IsValid also needs all three configuration kinds present for the port.
 */
using ElleVo.Framework;
using ElleVo.IO.IxBlueIns.DataSentences;
using ElleVo.IO.IxBlueIns.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    public class InputConfigurationViewModel : SaveableScreen, IDataErrorInfo
    {
        private readonly IxBlueIns insDevice;
        private readonly Port port;
        /// <summary>
        /// Taken once from the device in the constructor and shared by every read and write here;
        /// it may be null, which HasState and HasChanges check before using it.
        /// </summary>
        private readonly InsState state;

        private bool isBusy;

        // Stores current ui values
        private Protocol selectedProtocol;
        private Device selectedDevice;
        private IpInputMode ipMode;
        private string ipAddress;
        private int ipPort;
        private BaudRate selectedBaudRate;

        #region Error Handling

        /// <summary>
        /// One bit per validated field, so each field's error can be set or cleared without
        /// touching the other's.
        /// </summary>
        [Flags]
        private enum PropertyFields 
        {
            IpAddress = 1,
            IpPort = 2
        }

        /// <summary>
        /// Flags persist between indexer reads, so a field stays in error until its own property is
        /// checked again and passes; 0 means no field is failing.
        /// </summary>
        private PropertyFields propertyError = 0;
        /// <summary>
        /// Cached result of the flag test, refreshed on every indexer read and returned by IsError.
        /// </summary>
        private bool error;

        /// <summary>
        /// There is no object-level error text; only the indexer gives per-property messages.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        public bool IsError()
        {
            return this.error;
        }

        /// <summary>
        /// Besides returning the message for a property, each read updates that field's flag. Names
        /// other than IpAddress and IpPort return null and leave the flags alone, but still refresh
        /// the error field.
        /// </summary>
        public string this[string property]
        {
            get 
            {
                string err = null;
                 
                switch(property)
                {
                    case "IpAddress":
                        {
                            System.Net.IPAddress outIpAddress;
                            if (!System.Net.IPAddress.TryParse(this.IpAddress, out outIpAddress))
                            {
                                err = "Invalid IP address format";
                                this.propertyError |= PropertyFields.IpAddress;
                            }
                            else
                            {
                                this.propertyError &= ~PropertyFields.IpAddress;                            
                            }
                            break;
                        }
                    case "IpPort":
                        {
                            // Example: 0 or 70000 fails the range check, 8110 passes the range but
                            // is refused next, and 8111 clears the IpPort flag.
                            if (this.IpPort < 1 || this.IpPort > 65535)
                            {
                                err = "Port must be between 1 and 65535";
                                this.propertyError |= PropertyFields.IpPort;
                            }
                            else if (this.IpPort == 8110)
                            {
                                err = "Port 8110 is reserved for the control port";
                                this.propertyError |= PropertyFields.IpPort;
                            }
                            else
                            {
                                this.propertyError &= ~PropertyFields.IpPort;
                            }
                            break;
                        }
                }
                

                // Recomputed from all the flags, so a failing IpAddress keeps error true even
                // while IpPort is checked and passes.
                this.error = this.propertyError > 0;
                return err;
            }
        }

        #endregion Error Handling

        #region Constructors

        /// <summary>
        /// The dialog is built with Save and Revert buttons, and DisplayName is "Input " followed
        /// by the port's text.
        /// </summary>
        public InputConfigurationViewModel(IxBlueIns ins, Port port)
            : base(DialogButtons.Save | DialogButtons.Revert)
        {
            this.DisplayName = $"Input {port}";
            this.insDevice = ins;
            this.port = port;
            this.state = this.insDevice.State;
        }

        #endregion Constructors

        #region Surfaced Properties

        public bool IsBusy
        {
            get { return this.isBusy; }
            set
            {
                this.isBusy = value;
                this.NotifyOfPropertyChange("IsBusy");
            }
        }

        public DataSentences.Port Port
        {
            get { return this.port; }
        }

        #region Transport Layer

        /// <summary>
        /// Each read builds a new sequence that pairs every enum value with its name, in the order
        /// Enum.GetValues returns them; the other Available lists work the same way.
        /// </summary>
        public IEnumerable<Tuple<Protocol, string>> AvailableProtocols
        {
            get 
            {
                return Enum.GetValues(typeof (Protocol))
                            .Cast<Protocol>()
                            .Select(protocol => Tuple.Create(protocol, protocol.ToString()));
            }
        }

        public Protocol SelectedProtocol
        {
            get { return this.selectedProtocol; }
            set 
            {
                this.selectedProtocol = value;
                this.NotifyOfPropertyChange("SelectedProtocol");
            }
        }

        #endregion Transport Layer

        #region Device

        public IEnumerable<Tuple<Device, string>> AvailableDevices
        {
            get
            {
                return Enum.GetValues(typeof(Device))
                            .Cast<Device>()
                            .Select(device => Tuple.Create(device, device.ToString()));
            }
        }

        public Device SelectedDevice
        {
            get { return this.selectedDevice; }
            set 
            { 
                this.selectedDevice = value;
                this.NotifyOfPropertyChange("SelectedDevice");
                // Changing the device switches which of the Ethernet or Serial property groups is
                // shown, so both derived flags are announced as well.
                this.NotifyOfPropertyChange(() => this.ShowEthernetProperties);
                this.NotifyOfPropertyChange(() => this.ShowSerialProperties);
            }
        }

        public bool ShowEthernetProperties
        {
            get { return this.selectedDevice == Device.Ethernet; }
        }

        public bool ShowSerialProperties
        {
            get { return this.selectedDevice == Device.Serial; }
        }

        #endregion Device

        #region IP Mode

        public IEnumerable<Tuple<IpInputMode, string>> AvailableIpModes
        {
            get
            {
                return Enum.GetValues(typeof(IpInputMode))
                            .Cast<IpInputMode>()
                            .Select(ipInputMode => Tuple.Create(ipInputMode, ipInputMode.ToString()));
            }
        }

        public IpInputMode IpMode
        {
            get { return this.ipMode; }
            set 
            {
                this.ipMode = value;
                this.NotifyOfPropertyChange("IpMode");
                this.NotifyOfPropertyChange(() => this.ShowIpAddress);
            }
        }

        /// <summary>
        /// True only for TCPClient, UDPPointToPoint and UDPMultiCast; any other mode hides the
        /// address.
        /// </summary>
        public bool ShowIpAddress
        {
            get
            {
                return IpMode == IpInputMode.TCPClient ||
                       IpMode == IpInputMode.UDPPointToPoint ||
                       IpMode == IpInputMode.UDPMultiCast;
            }
        }

        /// <summary>
        /// Held as text: the indexer checks it with IPAddress.TryParse, and only SetStateAsync
        /// converts it into an address.
        /// </summary>
        public string IpAddress
        {
            get { return this.ipAddress; }
            set 
            {
                this.ipAddress = value; 
                this.NotifyOfPropertyChange("IpAddress");
            }
        }

        public int IpPort
        {
            get { return this.ipPort; }
            set 
            { 
                this.ipPort = value;
                this.NotifyOfPropertyChange("IpPort");
            }
        }

        #endregion IP Mode

        /// <summary>
        /// True only when the state exists and holds an IP configuration, a device selection and a
        /// port configuration entry for this port; UpdateFromModel and IsValid depend on it.
        /// </summary>
        public bool HasState
        {
            get 
            {
                return this.state != null && 
                    this.state.InputIPConfigurationSentences.ContainsKey(this.Port) &&
                    this.state.InputDeviceSelectionSentences.ContainsKey(this.Port) &&
                    this.state.InputPortConfigurationSentences.ContainsKey(this.Port);
            }
        }

        public string HasStateToolTip
        {
            get
            {
                if (this.HasState)
                {
                    return "Port states are valid";
                }
                else if (this.state == null)
                {
                    return "No INS state";
                }
                else
                {
                    // Example: with IP configuration present but device selection missing, the
                    // text lists only the entries whose dictionary lacks this port, one per line
                    // under the heading.
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("The following states are missing:");
                    if (!this.state.InputIPConfigurationSentences.ContainsKey(this.Port))
                    {
                        builder.AppendLine("IP Configuration");
                    }
                    if (!this.state.InputDeviceSelectionSentences.ContainsKey(this.Port))
                    {
                        builder.AppendLine("Transport Layer Configuration");
                    }
                    if (!this.state.InputPortConfigurationSentences.ContainsKey(this.Port))
                    {
                        builder.AppendLine("Serial and Protocol Configuration");
                    }

                    return builder.ToString();
                }
            }
        }

        #region Baud Rate

        public IEnumerable<Tuple<BaudRate, string>> AvailableBaudRates
        {
            get
            {
                return Enum.GetValues(typeof(BaudRate))
                            .Cast<BaudRate>()
                            .Select(baudRate => Tuple.Create(baudRate, baudRate.ToString()));
            }
        }

        public BaudRate SelectedBaudRate
        {
            get { return this.selectedBaudRate; }
            set 
            {
                this.selectedBaudRate = value;
                this.NotifyOfPropertyChange("SelectedBaudRate");
            }
        }

        #endregion Baud Rate

        #endregion Surfaced Properties

        #region Event Handlers

        /// <summary>
        /// Each activation fetches this port's settings again and then refreshes the UI fields from
        /// them.
        /// </summary>
        protected override async void OnActivate()
        {
            base.OnActivate();

            await this.GetStateAsync();
        }

        #endregion Event Handlers

        #region Helpers

        /// <summary>
        /// Copies the state's values for this port into the UI through the property setters,
        /// raising their change notifications. With incomplete state the UI values are left as they
        /// were.
        /// </summary>
        public void UpdateFromModel()
        {
            if (this.HasState)
            {
                this.SelectedDevice = this.state.Device(this.Port);
                this.IpMode = this.state.IpInputMode(this.Port);
                // The address is kept as text, so HasChanges later compares it as a string with
                // the state's formatted address.
                this.IpAddress = this.state.IpAddress(this.Port).ToString();
                this.IpPort = this.state.IpPort(this.Port);
                this.SelectedBaudRate = this.state.BaudRate(this.Port);
                this.SelectedProtocol = this.state.Protocol(this.Port);
            }
        }

        /// <summary>
        /// Requests the three configuration kinds one after another; an exception stops the
        /// remaining requests and is shown in a message box instead of being rethrown.
        /// </summary>
        public async Task GetStateAsync()
        {
            try
            {
                this.IsBusy = true;
                await this.state.GetInputIPConfigurationAsync(this.Port);
                await this.state.GetInputPortConfigurationAsync(this.Port);
                await this.state.GetInputDeviceSelectionAsync(this.Port);
            }
            catch (Exception ex)
            {
                ElleVo.Framework.MessageBox.Show(ex.Message);
            }
            finally
            {
                this.IsBusy = false;
                // The finally block also runs after a failure, so HasState, the tooltip and the UI
                // fields reflect whatever state did arrive.
                this.NotifyOfPropertyChange(() => this.HasState);
                this.NotifyOfPropertyChange(() => this.HasStateToolTip);
                this.UpdateFromModel();
                // Asks WPF on the UI thread to re-evaluate command CanExecute, since the busy flag
                // and validity may have changed.
                Application.Current.Dispatcher.Invoke(CommandManager.InvalidateRequerySuggested);
            }
        }

        /// <summary>
        /// Sends the device selection, then baud rate and protocol, then the IP configuration. If
        /// IpAddress is not valid text, IPAddress.Parse throws after the first two writes have
        /// already been sent, and the message box shows the error.
        /// </summary>
        public async Task SetStateAsync()
        {
            try
            {
                this.IsBusy = true;
                await this.state.SetInputDeviceSelectionAsync(this.Port, this.SelectedDevice);
                await this.state.SetInputPortConfigurationAsync(this.Port, this.SelectedBaudRate, this.SelectedProtocol);
                await this.state.SetInputIPConfigurationAsync(this.Port, this.IpMode, System.Net.IPAddress.Parse(this.IpAddress), this.IpPort);
            }
            catch (Exception ex)
            {
                ElleVo.Framework.MessageBox.Show(ex.Message);
            }
            finally
            {
                this.IsBusy = false;
                // Reloads the UI fields from the state after the write, whether or not it
                // succeeded.
                this.UpdateFromModel();
                Application.Current.Dispatcher.Invoke(CommandManager.InvalidateRequerySuggested);
            }
        }

        #endregion Helpers

        #region Save Screen Interface

        /// <summary>
        /// Example: with complete state but port 8110 entered this gives false; a missing
        /// configuration entry also gives false.
        /// </summary>
        public override bool IsValid()
        {
            return this.HasState && !this.IsError();
        }

        /// <summary>
        /// Reads the state directly, so it needs the state to be present for this port; with no
        /// state object it reports no changes.
        /// </summary>
        public override bool HasChanges()
        {
            if (this.state == null) { return false; }
            if (this.SelectedDevice != this.state.Device(this.Port)) { return true; }
            if (this.IpMode != this.state.IpInputMode(this.Port)) { return true; }
            if (this.IpAddress != this.state.IpAddress(this.Port).ToString()) { return true; }
            if (this.IpPort != this.state.IpPort(this.Port)) { return true; }
            if (this.SelectedBaudRate != this.state.BaudRate(this.Port)) { return true; }
            if (this.SelectedProtocol != this.state.Protocol(this.Port)) { return true; }

            return false;
        }

        /// <summary>
        /// With the control port closed nothing is sent, and when HasState holds the edits are
        /// overwritten by the values already in the state.
        /// </summary>
        public override async void SaveChanges()
        {
            if (this.insDevice.IsControlPortOpen())
            {
                await this.SetStateAsync();
            }

            this.UpdateFromModel();
        }

        /// <summary>
        /// Re-reads from the device only when the control port is open; otherwise it restores the
        /// UI from the state already held.
        /// </summary>
        public override async void RevertChanges()
        {
            if (this.insDevice.IsControlPortOpen())
            {
                await this.GetStateAsync();
            }

            this.UpdateFromModel();
        }
        #endregion Save Screen Interface

    }
}
