using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.IO.IxBlueIns.DataSentences;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.Common.Commands;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    /// <summary>
    /// Port configuration, shows a collection of port configs
    /// </summary>
    /// <seealso cref="Conductor{T}.Collection.OneActive" />
    /// <seealso cref="ISaveable" />
    public class PortConfigurationViewModel : Conductor<InputConfigurationViewModel>.Collection.OneActive, ISaveable
    {
        private readonly InsState state;
        private readonly IxBlueIns insDevice;

        bool isBusy;
        /// <summary>
        /// Five child view models are created, one per input port A to E, and they share the device
        /// with this screen.
        /// </summary>
        public PortConfigurationViewModel(IxBlueIns ins)
        {
            // This screen keeps the device's own state object, so reads and writes through the
            // device show up here without copying.
            insDevice = ins;
            // share the state with the device
            state = insDevice.State; // Note: state may be null

            DisplayName = "Inputs";
            Items.AddRange(new List<InputConfigurationViewModel>
            {
                // create config vm's for all five port inputs
                new InputConfigurationViewModel(ins, Port.A),
                new InputConfigurationViewModel(ins, Port.B),
                new InputConfigurationViewModel(ins, Port.C),
                new InputConfigurationViewModel(ins, Port.D),
                new InputConfigurationViewModel(ins, Port.E)
            });
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is busy.
        /// </summary>
        /// <value> <c>true</c> if this instance is busy; otherwise, <c>false</c>. </value>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                NotifyOfPropertyChange(() => IsBusy);
            }
        }

        /// <summary>Gets a value indicating whether this instance has state.</summary>
        /// <value> <c>true</c> if this instance has state; otherwise, <c>false</c>. </value>
        public bool HasState
        {
            get
            {
                // The state counts as complete only when all nine interface answers are present.
                // The three USBL beacons are held by key in one dictionary, so each beacon is
                // checked separately.
                return (state != null &&
                        state.GpsInterfaceSentence != null &&
                        state.Gps2InterfaceSentence != null &&
                        state.UsblInterfaceSentences.ContainsKey(UsblBeacon.USBL1) &&
                        state.UsblInterfaceSentences.ContainsKey(UsblBeacon.USBL2) &&
                        state.UsblInterfaceSentences.ContainsKey(UsblBeacon.USBL3) &&
                        state.DvlInterfaceSentence != null &&
                        state.LblInterfaceSentence != null &&
                        state.DepthInterfaceSentence != null &&
                        state.UtcInterfaceSentence != null);
            }
        }

        /// <summary>Gets the has state tool tip.</summary>
        /// <value> The has state tool tip. </value>
        public string HasStateToolTip
        {
            get
            {
                if (HasState)
                {
                    return "Device Interface states are valid";
                }

                var builder = new System.Text.StringBuilder();
                builder.AppendLine("The following states are missing:");
                // With no state object there is nothing to list one by one, so the tooltip reports
                // everything as missing and stops.
                if (state == null)
                {
                    builder.AppendLine("All states.");
                    return builder.ToString();
                }
                // Each missing entry adds its own line, so the tooltip names every interface still
                // unread, not just the first one.
                if (state.GpsInterfaceSentence == null) builder.AppendLine("GPS Port");
                if (state.Gps2InterfaceSentence == null) builder.AppendLine("GPS2 Port");
                if (!state.UsblInterfaceSentences.ContainsKey(UsblBeacon.USBL1)) builder.AppendLine("USBL1 Port");
                if (!state.UsblInterfaceSentences.ContainsKey(UsblBeacon.USBL2)) builder.AppendLine("USBL2 Port");
                if (!state.UsblInterfaceSentences.ContainsKey(UsblBeacon.USBL3)) builder.AppendLine("USBL3 Port");
                if (state.DvlInterfaceSentence == null) builder.AppendLine("DVL Port");
                if (state.LblInterfaceSentence == null) builder.AppendLine("LBL Port");
                if (state.DepthInterfaceSentence == null) builder.AppendLine("Depth Port");
                if (state.UtcInterfaceSentence == null) builder.AppendLine("UTC Port");
                return builder.ToString();
            }
        }

        /// <summary>Available ports based on the device type</summary>
        /// <param name="deviceType">Type of the device.</param>
        /// <returns></returns>
        private IEnumerable<Tuple<Port, string>> AvailablePorts(ProtocolDevices deviceType)
        {
            foreach (Port port in Enum.GetValues(typeof(Port)))
            {
                // NONE is offered for every device type, so any sensor can be left unassigned
                // whatever the port protocols are.
                if (port == Port.None)
                {
                    yield return Tuple.Create(port, "NONE");
                    continue;
                }

                // The protocol comes from the child port view models, not from the device state.
                // The lists only reflect the device after the children have read their own state.
                Protocol protocol = PortProtocol(port);
                ProtocolDevices devices = ConfigSentence.DevicesFromProtocol(protocol);
                // A port is listed for a sensor only when its currently selected protocol includes
                // that device flag. Changing a port's protocol can therefore remove the port from
                // a sensor's list.
                if (devices.HasFlag(deviceType))
                {
                    yield return Tuple.Create(port, string.Format("Port {0} ({1})", port, protocol));
                }
            }
        }
        /// <summary>Gets the available GPS1 ports post-state query</summary>
        /// <value>The available GPS1 ports.</value>
        public IEnumerable<Tuple<Port, string>> AvailableGPS1Ports
        {
            get { return AvailablePorts(ProtocolDevices.GPS1); }
        }

        /// <summary>Gets the available GPS2 ports post-state query</summary>
        /// <value>The available GPS2 ports.</value>
        public IEnumerable<Tuple<Port, string>> AvailableGPS2Ports
        {
            get { return AvailablePorts(ProtocolDevices.GPS2); }
        }

        /// <summary>Gets the available LBL ports post-state query</summary>
        /// <value>The available LBL ports.</value>
        public IEnumerable<Tuple<Port, string>> AvailableLblPorts
        {
            get { return AvailablePorts(ProtocolDevices.LBL); }
        }

        /// <summary>Gets the available DVL ports post-state query</summary>
        /// <value>The available DVL ports.</value>
        public IEnumerable<Tuple<Port, string>> AvailableDvlPorts
        {
            get { return AvailablePorts(ProtocolDevices.DVL); }
        }

        /// <summary>Gets the available depth ports post-state query</summary>
        /// <value>The available depth ports.</value>
        public IEnumerable<Tuple<Port, string>> AvailableDepthPorts
        {
            get { return AvailablePorts(ProtocolDevices.DEPTH); }
        }

        /// <summary>Gets the available USBL1 ports post-state query</summary>
        /// <value>The available USBL1 ports.</value>
        public IEnumerable<Tuple<Port, string>> AvailableUsbl1Ports
        {
            get { return AvailablePorts(ProtocolDevices.USBL1); }
        }

        /// <summary>Gets the available USBL2 ports post-state query</summary>
        /// <value>The available USBL2 ports.</value>
        public IEnumerable<Tuple<Port, string>> AvailableUsbl2Ports
        {
            get { return AvailablePorts(ProtocolDevices.USBL2); }
        }

        /// <summary>Gets the available USBL3 ports post-state query</summary>
        /// <value>The available USBL3 ports.</value>
        public IEnumerable<Tuple<Port, string>> AvailableUsbl3Ports
        {
            get { return AvailablePorts(ProtocolDevices.USBL3); }
        }
        /// <summary>Gets the available UTC ports post-state query</summary>
        /// <value>The available UTC ports.</value>
        public IEnumerable<Tuple<Port, string>> AvailableUtcPorts
        {
            get { return AvailablePorts(ProtocolDevices.UTC); }
        }

        Port gpsPort;
        /// <summary>Gets or sets the GPS port.</summary>
        /// <value>The GPS port.</value>
        public Port GpsPort
        {
            get { return gpsPort; }
            set
            {
                gpsPort = value;
                NotifyOfPropertyChange(() => GpsPort);
            }
        }

        Port gps2Port;
        /// <summary>Gets or sets the GPS2 port.</summary>
        /// <value>The GPS2 port.</value>
        public Port Gps2Port
        {
            get { return gps2Port; }
            set
            {
                gps2Port = value;
                NotifyOfPropertyChange(() => Gps2Port);
            }
        }

        Port depthPort;
        /// <summary>Gets or sets the depth port.</summary>
        /// <value>The depth port.</value>
        public Port DepthPort
        {
            get { return depthPort; }
            set
            {
                depthPort = value;
                NotifyOfPropertyChange(() => DepthPort);
            }
        }

        Port dvlPort;
        /// <summary>Gets or sets the DVL port.</summary>
        /// <value>The DVL port.</value>
        public Port DvlPort
        {
            get { return dvlPort; }
            set
            {
                dvlPort = value;
                NotifyOfPropertyChange(() => DvlPort);
            }
        }

        Port dvl2Port;
        /// <summary>Gets or sets the DVL2 port.</summary>
        /// <value>The DVL2 port.</value>
        public Port Dvl2Port
        {
            get { return dvl2Port; }
            set
            {
                dvl2Port = value;
                NotifyOfPropertyChange(() => Dvl2Port);
            }
        }

        Port lblPort;
        /// <summary>Gets or sets the LBL port.</summary>
        /// <value>The LBL port.</value>
        public Port LblPort
        {
            get { return lblPort; }
            set
            {
                lblPort = value;
                NotifyOfPropertyChange(() => LblPort);
            }
        }

        Port usbl1Port;
        /// <summary>Gets or sets the USBL1 port.</summary>
        /// <value>The USBL1 port.</value>
        public Port Usbl1Port
        {
            get { return usbl1Port; }
            set
            {
                usbl1Port = value;
                NotifyOfPropertyChange(() => Usbl1Port);
            }
        }

        Port usbl2Port;
        /// <summary>Gets or sets the USBL2 port.</summary>
        /// <value>The USBL2 port.</value>
        public Port Usbl2Port
        {
            get { return usbl2Port; }
            set
            {
                usbl2Port = value;
                NotifyOfPropertyChange(() => Usbl2Port);
            }
        }

        Port usbl3Port;
        /// <summary>Gets or sets the USBL3 port.</summary>
        /// <value>The USBL3 port.</value>
        public Port Usbl3Port
        {
            get { return usbl3Port; }
            set
            {
                usbl3Port = value;
                NotifyOfPropertyChange(() => Usbl3Port);
            }
        }

        Port utcPort;
        /// <summary>Gets or sets the UTC port.</summary>
        /// <value>The UTC port.</value>
        public Port UtcPort
        {
            get { return utcPort; }
            set
            {
                utcPort = value;
                NotifyOfPropertyChange(() => UtcPort);
            }
        }

        /// <summary>Gets the protocol for the given port from the active port selections</summary>
        /// <param name="port">The port.</param>
        /// <returns></returns>
        private Protocol PortProtocol(Port port)
        {
            // A port with no child view model reports NONE. Through the NONE check in
            // AvailablePorts, such a port then matches no sensor.
            var result = Items.FirstOrDefault(s => s.Port == port);
            if (result != null)
                return result.SelectedProtocol;
            return Protocol.NONE;
        }

        /// <summary> Gets the Port A protocol.</summary>
        /// <value> The Port A protocol. </value>
        public Protocol PortAProtocol
        {
            get
            {
                var result = Items.FirstOrDefault(s => s.Port == Port.A);
                if (result != null)
                    return result.SelectedProtocol;
                return Protocol.NONE;
            }
        }

        /// <summary> Gets the Port B protocol.</summary>
        /// <value> The Port B protocol. </value>
        public Protocol PortBProtocol
        {
            get
            {
                var result = Items.FirstOrDefault(s => s.Port == Port.B);
                if (result != null)
                    return result.SelectedProtocol;
                return Protocol.NONE;
            }
        }

        /// <summary> Gets the Port C protocol.</summary>
        /// <value> The Port C protocol. </value>
        public Protocol PortCProtocol
        {
            get
            {
                var result = Items.FirstOrDefault(s => s.Port == Port.C);
                if (result != null)
                    return result.SelectedProtocol;
                return Protocol.NONE;
            }
        }

        /// <summary> Gets the Port D protocol.</summary>
        /// <value> The Port D protocol. </value>
        public Protocol PortDProtocol
        {
            get
            {
                var result = Items.FirstOrDefault(s => s.Port == Port.D);
                if (result != null)
                    return result.SelectedProtocol;
                return Protocol.NONE;
            }
        }

        /// <summary> Gets the Port E protocol.</summary>
        /// <value> The Port E protocol. </value>
        public Protocol PortEProtocol
        {
            get
            {
                var result = Items.FirstOrDefault(s => s.Port == Port.E);
                if (result != null)
                    return result.SelectedProtocol;
                return Protocol.NONE;
            }
        }

        protected override async void OnActivate()
        {
            // The handler is added before the first read, so a deactivation during the read
            // removes it, and it is added even when the control port is not ok. The matching
            // removal is in OnDeactivate.
            insDevice.ConfigurationChanged += OnConfigChanged;
            if (insDevice.IsControlPortOk())
            {
                // The children are copied to an array first, so the collection can change while
                // the loop is suspended at an await without breaking the loop.
                foreach (var item in Items.ToArray())
                    await item.GetStateAsync();
                // GetStateAsync asks the children for their state again, then reads the sensor
                // interface assignments from the control port.
                await GetStateAsync();
                UpdateFromModel();
            }

            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            // Removing the handler here stops device configuration events from refreshing a screen
            // that is no longer active.
            insDevice.ConfigurationChanged -= OnConfigChanged;
            base.OnDeactivate(close);
        }

        private async void OnConfigChanged(object sender, EventArgs e)
        {
            if (insDevice.IsControlPortOk())
            {
                foreach (var item in Items)
                    await item.GetStateAsync();
                await GetStateAsync();
                UpdateFromModel();
            }
        }

        /// <summary>Copy the interface states and port configurations to the UI</summary>
        private void UpdateFromModel()
        {
            // Without a state object the UI is left as it is. The port values then keep their
            // previous contents.
            if (state != null)
            {
                // update all child port controls
                foreach (var item in Items.ToArray())
                    item.UpdateFromModel();

                // update available ports
                NotifyOfPropertyChange(() => AvailableGPS1Ports);
                NotifyOfPropertyChange(() => AvailableGPS2Ports);
                NotifyOfPropertyChange(() => AvailableLblPorts);
                NotifyOfPropertyChange(() => AvailableDvlPorts);
                NotifyOfPropertyChange(() => AvailableUsbl1Ports);
                NotifyOfPropertyChange(() => AvailableUsbl2Ports);
                NotifyOfPropertyChange(() => AvailableUsbl3Ports);
                NotifyOfPropertyChange(() => AvailableUtcPorts);
                NotifyOfPropertyChange(() => AvailableDepthPorts);

                // update ports
                GpsPort = state.GpsPort();
                Gps2Port = state.Gps2Port();
                DepthPort = state.DepthPort();
                LblPort = state.LblPort();
                UtcPort = state.UtcPort();
                DvlPort = state.DvlPort();
                Usbl1Port = state.UsblPort(UsblBeacon.USBL1);
                Usbl2Port = state.UsblPort(UsblBeacon.USBL2);
                Usbl3Port = state.UsblPort(UsblBeacon.USBL3);
                UtcPort = state.UtcPort();

                // notify state changes
                NotifyOfPropertyChange(() => HasState);
                NotifyOfPropertyChange(() => HasStateToolTip);
            }
        }

        /// <summary>Gets the get state command.</summary>
        /// <value>The get state command.</value>
        public IAsyncCommand GetStateCommand
        {
            get { return getStateCommand ?? (getStateCommand = new AsyncDelegateCommand(GetStateAsync, CanGetState)); }
        }
        AsyncDelegateCommand getStateCommand;

        /// <summary>Queries the device for the interface states and port configurations</summary>
        async Task GetStateAsync()
        {
            try
            {
                // IsBusy stays true for the whole sequence of awaited queries and is cleared only
                // in the finally block.
                IsBusy = true;

                // query states for all children...
                foreach (var item in Items.ToArray())
                    await item.GetStateAsync();

                // query control port's port/interface states
                await state.GetGpsInterfaceAsync(1000, true);
                await state.GetGps2InterfaceAsync(1000, true);
                await state.GetDepthSensorInterfaceAsync(1000, true);
                await state.GetDvlInterfaceAsync(1000, true);
                await state.GetLblInterfaceAsync(1000, true);
                await state.GetUsblInterfaceAsync(UsblBeacon.USBL1, 1000, true);
                await state.GetUsblInterfaceAsync(UsblBeacon.USBL2, 1000, true);
                await state.GetUsblInterfaceAsync(UsblBeacon.USBL3, 1000, true);
                await state.GetUtcInterfaceAsync(1000, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                IsBusy = false;
                // This runs in the finally block, so the UI is refreshed with whatever was read,
                // even when a query threw partway through the sequence.
                UpdateFromModel();
                // The command requery goes through the dispatcher so that CanExecute for the bound
                // commands is re-evaluated on the UI thread once the busy flag drops.
                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Input.CommandManager.InvalidateRequerySuggested);
            }
        }

        /// <summary>Sets the device state based upon the current ui port/interface selections</summary>
        async Task SetStateAsync()
        {
            try
            {
                // As with the read, the busy flag covers every write and is cleared in the finally
                // block.
                IsBusy = true;

                // don't write a device setting if the port assignment is not changing
                // this prevents corrupting the current IO server session (port selection)
                if (GpsPort != state.GpsPort())
                {
                    await state.SetGpsInterfaceAsync(GpsPort, 1000, true);
                }
                if (Gps2Port != state.Gps2Port())
                {
                    await state.SetGps2InterfaceAsync(Gps2Port, 1000, true);
                }
                if (DvlPort != state.DvlPort())
                {
                    await state.SetDvlInterfaceAsync(DvlPort, 1000, true);
                }
                if (DepthPort != state.DepthPort())
                {
                    await state.SetDepthSensorInterfaceAsync(DepthPort, 1000, true);
                }
                if (LblPort != state.LblPort())
                {
                    await state.SetLblInterfaceAsync(LblPort, 1000, true);
                }
                if (UtcPort != state.UtcPort())
                {
                    await state.SetUtcInterfaceAsync(UtcPort, 1000, true);
                }
                if (Usbl1Port != state.UsblPort(UsblBeacon.USBL1))
                {
                    // The beacon's current code from the device is passed back unchanged, so this
                    // call moves only the USBL port and keeps the code.
                    await state.SetUsblInterfaceAsync(UsblBeacon.USBL1, Usbl1Port, state.UsblCode(UsblBeacon.USBL1), 1000, true);
                }
                if (Usbl2Port != state.UsblPort(UsblBeacon.USBL2))
                {
                    await state.SetUsblInterfaceAsync(UsblBeacon.USBL2, Usbl2Port, state.UsblCode(UsblBeacon.USBL2), 1000, true);
                }
                if (Usbl3Port != state.UsblPort(UsblBeacon.USBL3))
                {
                    await state.SetUsblInterfaceAsync(UsblBeacon.USBL3, Usbl3Port, state.UsblCode(UsblBeacon.USBL3), 1000, true);
                }

                // save changes persists changed port configurations to 
                // non-volatile memory in the IXBlue device
                await state.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                IsBusy = false;
                UpdateFromModel();
                // Same as after the read: the controls are refreshed and the commands requeried
                // whether the writes succeeded or failed.
                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Input.CommandManager.InvalidateRequerySuggested);
            }
        }

        /// <summary>
        /// A read is allowed only when the device has a state object and its control port is ok.
        /// </summary>
        private bool CanGetState()
        {
            // query for a valid state, but not when the device is offline or state not read
            return insDevice.State != null && insDevice.IsControlPortOk();
        }

        /// <summary>
        /// Gets the get state tool tip.
        /// </summary>
        /// <value>The get state tool tip.</value>
        public string GetStateToolTip
        {
            get
            {
                return insDevice.IsControlPortOpen() ? "Get all port configuration states" : "Cannot query state - control port is not open";
            }
        }

        /// <summary>Determines whether this instance is valid.</summary>
        /// <returns><c>true</c> if this instance is valid; otherwise, <c>false</c>.</returns>
        public bool IsValid()
        {
            // The screen counts as valid only when every interface state has been read and the
            // active port, if there is one, is valid as well.
            return HasState &&
                   (ActiveItem == null || ActiveItem.IsValid());
        }

        /// <summary>Determines whether this instance has changes.</summary>
        /// <returns><c>true</c> if this instance has changes; otherwise, <c>false</c>.</returns>
        public bool HasChanges()
        {
            // A change on the active port is enough to report changes. After that, each sensor's
            // selected port is compared with the assignment in the device state.
            if (ActiveItem != null && ActiveItem.HasChanges())
                return true;
            if (state == null)
                return false;
            if (GpsPort != state.GpsPort())
                return true;
            if (Gps2Port != state.Gps2Port())
                return true;
            if (DepthPort != state.DepthPort())
                return true;
            if (LblPort != state.LblPort())
                return true;
            if (UtcPort != state.UtcPort())
                return true;
            if (DvlPort != state.DvlPort())
                return true;
            if (Usbl1Port != state.UsblPort(UsblBeacon.USBL1))
                return true;
            if (Usbl2Port != state.UsblPort(UsblBeacon.USBL2))
                return true;
            if (Usbl3Port != state.UsblPort(UsblBeacon.USBL3))
                return true;
            return false;
        }

        /// <summary>
        /// Saves the changes.
        /// </summary>
        public async void SaveChanges()
        {
            // only query changes when the port is open
            if (insDevice.IsControlPortOpen())
            {
                if (ActiveItem != null && ActiveItem.HasChanges())
                {
                    await ActiveItem.SetStateAsync();
                }
                await SetStateAsync();
            }
            // This refresh runs even when the control port is closed, so the UI shows the device
            // state again.
            UpdateFromModel();
            // Refresh raises a change for every property, so bindings not covered by
            // UpdateFromModel are also re-read.
            Refresh();
        }

        /// <summary>
        /// Reverts the changes.
        /// </summary>
        public async void RevertChanges()
        {
            // only query changes when the port is open
            if (insDevice.IsControlPortOpen())
            {
                // Only the active port is re-read on its own before the full query. GetStateAsync
                // then re-reads all the children anyway.
                if (ActiveItem != null && ActiveItem.HasChanges())
                {
                    await ActiveItem.GetStateAsync();
                }
                await GetStateAsync();
            }
            UpdateFromModel();
            Refresh();
        }
    }
}
