/*
 * Shows a live dashboard for one IxBlue INS device by periodically reading its decoded state and
 * real-time data sentences and passing each one to a set of child view models. Assigning InsDevice
 * subscribes to configuration changes, hands the device to the system-status and USBL children,
 * and sets the title. LoadState restores that device by the id that SaveState stored. On each
 * tick, if any lever-arm sentence is missing and the control port is open, a guarded background
 * fetch requests them. Three selection flags each enable one residual monitor and turn the other
 * two off.
 */
using System;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.IO.IxBlueIns.DataSentences;
using ElleVo.IO.IxBlueIns.LocalizedResources;
using ElleVo.IO.IxBlueIns.Models;
using Strings = ElleVo.IO.IxBlueIns.LocalizedResources.Strings;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using Framework;
    using ElleVo.IODevice;

    /// <summary>
    /// NonShared creation means every MEF import of this type gets its own instance, each with its
    /// own children and timer.
    /// </summary>
    [Export(typeof (DashboardViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DashboardViewModel : BackgroundPeriodicTool
    {
        public DashboardViewModel()
        {
            // No device is assigned yet, so this yields the plain title.
            DisplayName = GetDisplayName();


            SystemStatusVM = new SystemStatusViewModel();
            InsCalculationsVM = new InsCalculationsViewModel();
            // CalculationResultsVM is given InsCalculationsVM, so that one must exist first; the
            // residual monitors below likewise take the GPS, USBL, depth and DVL children, which
            // is why those are built before them.
            CalculationResultsVM = new CalculationResultsViewModel(InsCalculationsVM);

            PortStatusVm = new PortStatusViewModel();

            GpsVM = new GpsViewModel();
            UsblVM = new UsblViewModel();
            DepthVM = new DepthViewModel();
            DvlVM = new DvlViewModel();
            TimeVM = new TimeViewModel();
            ResidualMonitoringVM = new ResidualMonitoringViewModel(UsblVM, GpsVM);
            DepthResidualMonitoringVM = new DepthResidualMonitoringViewModel(GpsVM, DepthVM);
            VelocityResidualMonitoringVM = new VelocityResidualMonitoringViewModel(DvlVM);
            StatusViewModel = new InsStatusViewModel();
        }


        public override PaneLocation PreferredLocation
        {
            get { return PaneLocation.Bottom; }
        }

        public override double PreferredWidth
        {
            get { return 400; }
        }

        public override double PreferredHeight
        {
            get { return 300; }
        }


        /// <summary>
        /// Set only when a non-null device is assigned, so it keeps the last device's id after
        /// InsDevice is cleared; SaveState persists it.
        /// </summary>
        public Guid DeviceId { get; private set; }

        private IxBlueIns insDevice;

        public IxBlueIns InsDevice
        {
            get { return insDevice; }
            set
            {
                // Detach from the previous device first, so it no longer renames this dashboard
                // and the children drop their reference to it.
                if (insDevice != null)
                {
                    insDevice.ConfigurationChanged -= OnConfigurationChanged;
                    SystemStatusVM.InsDevice = null;
                    UsblVM.InsDevice = null;
                }


                insDevice = value;

                if (insDevice != null)
                {
                    insDevice.ConfigurationChanged += OnConfigurationChanged;
                    DeviceId = insDevice.Id;

                    SystemStatusVM.InsDevice = insDevice;
                    UsblVM.InsDevice = insDevice;


                    // Assigning null skips this block, so DisplayName and DeviceId keep their
                    // previous values.
                    DisplayName = GetDisplayName();
                }
            }
        }


        public InsStatusViewModel StatusViewModel { get; private set; }

        public SystemStatusViewModel SystemStatusVM { get; set; }
        public PortStatusViewModel PortStatusVm { get; set; }

        public CalculationResultsViewModel CalculationResultsVM { get; set; }


        public ResidualMonitoringViewModel ResidualMonitoringVM { get; set; }

        public DepthResidualMonitoringViewModel DepthResidualMonitoringVM { get; set; }

        public VelocityResidualMonitoringViewModel VelocityResidualMonitoringVM { get; set; }
        public InsCalculationsViewModel InsCalculationsVM { get; set; }
        public GpsViewModel GpsVM { get; set; }
        public UsblViewModel UsblVM { get; set; }
        public DepthViewModel DepthVM { get; set; }
        public DvlViewModel DvlVM { get; set; }

        public TimeViewModel TimeVM { get; set; }

        #region Display Name

        /// <summary>
        /// Raised by the device when its configuration changes, so a renamed device retitles the
        /// dashboard.
        /// </summary>
        private void OnConfigurationChanged(object sender, EventArgs e)
        {
            DisplayName = GetDisplayName();
        }

        private string GetDisplayName()
        {
            // With a title T and a device named N, this returns "T (N)"; with no device it returns
            // just T.
            return InsDevice != null
                ? $"{Strings.DashboardTitle} ({InsDevice.Name})"
                : Strings.DashboardTitle;
        }

        #endregion


        protected override void OnInitialize()
        {
            Start(1000, 1000);

            base.OnInitialize();
        }


        /// <summary>
        /// True only when the main, GPS and depth lever-arm sentences are present and the USBL
        /// dictionary holds all three beacons; if any one is missing, UpdateData requests them all
        /// again.
        /// </summary>
        private static bool HasState(InsState state)
        {
            var hasState = state.GpsLeverArmSentence != null && state.MainLeverArmSentence != null
                           && state.DepthLeverArmSentence != null &&
                           state.UsblLeverArmSentences.ContainsKey(UsblBeacon.USBL1) &&
                           state.UsblLeverArmSentences.ContainsKey(UsblBeacon.USBL2) &&
                           state.UsblLeverArmSentences.ContainsKey(UsblBeacon.USBL3);
            return hasState;
        }


        /// <summary>
        /// 0 means idle and 1 means a lever-arm fetch is running; it is changed only through
        /// Interlocked, so overlapping ticks cannot start a second fetch.
        /// </summary>
        private int isGettingLeverStates;




        /// <summary>
        /// Async void: UpdateData does not wait for it and continues at once, so every exception
        /// must be caught here. CompareExchange stores 1 only if the value was 0 and returns the
        /// old value, so only the caller that sees 0 runs the fetch.
        /// </summary>
        private async void GetLeverArmStates(InsState state)
        {
            if (Interlocked.CompareExchange(ref isGettingLeverStates, 1, 0) == 0)
            {

                try
                {
                    // The requests run one after another, each with arguments 1000 and true. If
                    // one throws, the rest are skipped, the error is logged, and a later tick
                    // retries because HasState is still false.
                    await state.GetMainLeverArmAsync(1000, true);
                    await state.GetGpsLeverArmAsync(1000, true);
                    await state.GetDepthLeverArmAsync(1000, true);
                    await state.GetUsblLeverArmAsync(UsblBeacon.USBL1, 1000, true);
                    await state.GetUsblLeverArmAsync(UsblBeacon.USBL2, 1000, true);
                    await state.GetUsblLeverArmAsync(UsblBeacon.USBL3, 1000, true);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Dashboard Get Lever Arms: " + e.Message);
                }
                finally
                {
                    // Reset in finally so that a failed fetch does not block every later attempt.
                    Interlocked.Exchange(ref isGettingLeverStates, 0);
                }
            }
        }

        protected override void UpdateData()
        {
            // Without a device there is nothing to read, so the tick does nothing.
            if (InsDevice == null)
                return;

            try
            {
                var state = InsDevice.State;

                // Fetch only while the control port is open; this tick goes on with whatever
                // sentences the state already holds.
                if (!HasState(state) && InsDevice.IsControlPortOpen())

                    GetLeverArmStates(state);


                UsblVM.CheckData();

                // Passes the control and AUV port health flags along with the decoded state and
                // data.
                CalculationResultsVM.Update(InsDevice.IsControlPortOk(),
                    InsDevice.IsIxSeaAuvPortOk(),
                    InsDevice.IxBlueInsDecodeStrategy.InsState,
                    InsDevice.IxBlueInsDecodeStrategy.RealTimeData, 
                    InsDevice);

                UpdateInsState(InsDevice.IxBlueInsDecodeStrategy.InsState);
                UpdateSystem(InsDevice.IxBlueInsDecodeStrategy.RealTimeData);
                UpdateSensors(InsDevice.IxBlueInsDecodeStrategy.RealTimeData);
                ResidualMonitoringVM.Update(InsDevice.IxBlueInsDecodeStrategy.RealTimeData,InsDevice);
                DepthResidualMonitoringVM.Update(InsDevice.IxBlueInsDecodeStrategy.RealTimeData, InsDevice);
                VelocityResidualMonitoringVM.Update(InsDevice.IxBlueInsDecodeStrategy.RealTimeData, InsDevice);

                StatusViewModel.Update(InsDevice.IxBlueInsDecodeStrategy.RealTimeData);

                SystemStatusVM.Update();
            }
            catch (Exception e)
            {
                // Any exception skips the rest of this tick's updates; it is logged with its stack
                // trace and the next tick starts over.
                Trace.WriteLine("Error updating Ins Dashboard: " + e.Message + e.StackTrace);
            }
        }


        private void UpdateInsState(InsState insState)
        {
            DepthVM.Update(insState.DepthSensorFilterSentence);
            // DVL and USBL receive the whole InsState, while depth and GPS receive only their
            // filter sentence.
            DvlVM.Update(insState);
            GpsVM.Update(insState.GpsFilterSentence);
            UsblVM.Update(insState);
        }

        private void UpdateSystem(RealTimeData realTimeData)
        {
            // Update is overloaded, and the compiler picks the overload from each sentence's
            // declared type.
            InsCalculationsVM.Update(realTimeData.IxSeaPositionDataSentence);


            InsCalculationsVM.Update(realTimeData.HdtDataSentence);
            InsCalculationsVM.Update(realTimeData.IxSeaAttitudeDataSentence);
            InsCalculationsVM.Update(realTimeData.IxSeaHeaveDataSentence);
            InsCalculationsVM.Update(realTimeData.IxSeaSpeedDataSentence);
            // The three sigma sentences also take the device, unlike the other sentences.
            InsCalculationsVM.Update(realTimeData.IxSeaSigmaSpeedDataSentence, InsDevice);
            InsCalculationsVM.Update(realTimeData.IxSeaSigmaPositionDataSentence, InsDevice);
            InsCalculationsVM.Update(realTimeData.IxSeaSigmaHRPDataSentence, InsDevice);
            InsCalculationsVM.Update(realTimeData.IxSeaTimeDataSentence);
            TimeVM.Update(realTimeData.IxSeaTimeDataSentence);


            SystemStatusVM.Update(
                realTimeData.AlgStsDataSentence,
                realTimeData.SorStsDataSentence);

            PortStatusVm.Update(realTimeData.StatusDataSentence);
        }

        private void UpdateSensors(RealTimeData realTimeData)
        {
            DvlVM.Update(realTimeData.IxSeaLogDataDataSentence);
            DvlVM.Update(realTimeData.IxSeaRawLogDataSentence);
            DvlVM.Update(realTimeData.IxSeaLogWaterDataDataSentence);
            // The same AlgSts sentence goes to each sensor child, as well as to SystemStatusVM in
            // UpdateSystem.
            DvlVM.Update(realTimeData.AlgStsDataSentence);
            GpsVM.Update(realTimeData.IxSeaGps1DataSentence);
            GpsVM.Update(realTimeData.AlgStsDataSentence);
            UsblVM.Update(realTimeData.IxSeaUsblDataSentence);
            UsblVM.Update(realTimeData.AlgStsDataSentence);
            DepthVM.Update(realTimeData.IxSeaDepthDataDataSentence);
            DepthVM.Update(realTimeData.AlgStsDataSentence);
            TimeVM.Update(realTimeData.IxSeaUtcDataSentence);
            TimeVM.Update(realTimeData.StatusDataSentence);
        }

        #region Dashboard Filter Commands

        private bool xySelected;

        public bool XYSelected
        {
            get { return xySelected; }
            set
            {
                // Setting the same value does nothing and raises no change notification.
                if (value == xySelected)
                    return;

                // Selecting XY enables its monitor and disables the depth and DVL monitors. The Z
                // and DVL flags keep their values; only IsEnabled on the children changes.
                if (value)
                {
                    ResidualMonitoringVM.IsEnabled = true;
                    DepthResidualMonitoringVM.IsEnabled = false;
                    VelocityResidualMonitoringVM.IsEnabled = false;
                }
                else
                    ResidualMonitoringVM.IsEnabled = false;

                xySelected = value;
                NotifyOfPropertyChange(nameof(XYSelected));
            }
        }

        private bool zSelected;

        public bool ZSelected
        {
            get { return zSelected; }
            set
            {
                // Same pattern as XYSelected, with the depth monitor as the one enabled.
                if (value == zSelected)
                    return;

                zSelected = value;
                if (value)
                {
                    ResidualMonitoringVM.IsEnabled = false;
                    DepthResidualMonitoringVM.IsEnabled = true;
                    VelocityResidualMonitoringVM.IsEnabled = false;
                }
                else
                    DepthResidualMonitoringVM.IsEnabled = false;

                NotifyOfPropertyChange(nameof(ZSelected));
            }
        }

        private bool dvlSelected;

        public bool DvlSelected
        {
            get { return dvlSelected; }
            set
            {
                // Same pattern as XYSelected, with the velocity monitor as the one enabled.
                if (value == dvlSelected)
                    return;

                if (value)
                {
                    ResidualMonitoringVM.IsEnabled = false;
                    DepthResidualMonitoringVM.IsEnabled = false;
                    VelocityResidualMonitoringVM.IsEnabled = true;
                }
                else
                    VelocityResidualMonitoringVM.IsEnabled = false;

                dvlSelected = value;
                NotifyOfPropertyChange(nameof(DvlSelected));
            }
        }

        #endregion

        /// <summary>
        /// Only the device id is persisted; the filter selections and child state are not.
        /// </summary>
        public override XElement SaveState(XName name)
        {
            return new XElement(name,
                new XAttribute(nameof(DeviceId), DeviceId));
        }

        public override void LoadState(XElement state)
        {
            if (state == null)
                return;

            // The explicit XAttribute-to-Guid conversion throws if the attribute is missing or not
            // a valid Guid.
            var id = (Guid) state.Attribute(nameof(DeviceId));

            var deviceservice = IoC.Get<IDeviceService>();
            // First throws if no device has this id; if the matching device is not an IxBlueIns,
            // the cast yields null and the setter leaves the dashboard without a device.
            InsDevice = deviceservice.Devices.First(i => i.Id == id) as IxBlueIns;
        }
    }
}
