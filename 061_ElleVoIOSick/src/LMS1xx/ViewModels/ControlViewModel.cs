/*
 * Shows the scanner's measurement state and lets the user choose On, Off or Standby, then sends
 * that choice to the device on save. On activation it subscribes to the SickLMS1xx state and
 * status events and seeds its properties from the laser; on deactivation it unsubscribes. Reported
 * statuses pass through CurrentDeviceStatus, which maps each new status onto the selectable
 * control state, so a pending selection is replaced whenever the reported status differs from the
 * previous one. HasChanges compares the selection with the state mapped from the last status, and
 * RevertChanges restores that mapping.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.IO.Sick.LMS1xx.Events;

namespace ElleVo.IO.Sick.LMS1xx.ViewModels
{
    internal class ControlViewModel : SaveableScreen
    {
        #region Fields

        /// <summary>
        /// Source of the current state and counters and target of the save commands; the handlers
        /// are attached to its events only while the screen is active.
        /// </summary>
        private SickLMS1xx laser;
        /// <summary>
        /// Last status reported by the device; its mapped control state serves as the saved value
        /// for HasChanges and RevertChanges.
        /// </summary>
        private DeviceStatus currentDeviceStatus;

        /// <summary>
        /// User's chosen target state, which may differ from the device until SaveChanges runs.
        /// </summary>
        private MeasurmentControlState currentControlState;
        private string measurementState;
        private string deviceState;

        private ushort scanCounter;
        private ushort telegramCounter;

        #endregion

        #region Constructors

        public ControlViewModel(SickLMS1xx laser, DialogButtons buttons = DialogButtons.Save | DialogButtons.Revert)
            : base(buttons)
        {
            this.laser = laser;

            // The three selectable states, in the order listed.
            MeasurmentControlStateOptions = new Caliburn.Micro.BindableCollection<MeasurmentControlState>
            {
                MeasurmentControlState.On,
                MeasurmentControlState.Off,
                MeasurmentControlState.Standby
            };
        }

        #endregion

        #region Properties

        public Caliburn.Micro.BindableCollection<MeasurmentControlState> MeasurmentControlStateOptions { get; private set; }

        public MeasurmentControlState CurrentControlState
        {
            get { return currentControlState; }
            set
            {
                if (currentControlState != value)
                {
                    currentControlState = value;
                    NotifyOfPropertyChange("CurrentControlState");
                }
            }
        }

        /// <summary>
        /// Only a status different from the stored one resyncs CurrentControlState, so repeated
        /// events with the same status leave a pending user selection untouched.
        /// </summary>
        private DeviceStatus CurrentDeviceStatus
        {
            get { return currentDeviceStatus; }
            set
            {
                if (currentDeviceStatus != value)
                {
                    currentDeviceStatus = value;
                    CurrentControlState = ToControlState(currentDeviceStatus);
                }
            }
        }

        public string MeasurementState
        {
            get { return measurementState; }
            set
            {
                if (measurementState != value)
                {
                    measurementState = value;
                    NotifyOfPropertyChange("MeasurementState");
                }
            }
        }

        public string DeviceState
        {
            get { return deviceState; }
            set
            {
                if (deviceState != value)
                {
                    deviceState = value;
                    NotifyOfPropertyChange("DeviceState");
                }
            }
        }

        public ushort ScanCounter
        {
            get { return scanCounter; }
            set
            {
                if (scanCounter != value)
                {
                    scanCounter = value;
                    NotifyOfPropertyChange("ScanCounter");
                }
            }
        }

        public ushort TelegramCounter
        {
            get { return telegramCounter; }
            set
            {
                if (telegramCounter != value)
                {
                    telegramCounter = value;
                    NotifyOfPropertyChange("TelegramCounter");
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The counters are read from the laser itself on each status event, not from the event
        /// arguments.
        /// </summary>
        private void OnDeviceStatusChanged(object sender, DeviceStatusEventArgs e)
        {
            UpdateFromModel(e.DeviceStatus);
            ScanCounter = laser.ScanCounter;
            TelegramCounter = laser.TelegramCounter;
        }

        private void OnDeviceStateChanged(object sender, DeviceStateEventArgs e)
        {
            UpdateFromModel(e.DeviceState);
        }

        #endregion

        #region Implement SaveableScreen

        protected override void OnActivate()
        {
            // Subscribing before the initial reads means a change raised in between still reaches
            // the handlers.
            laser.DeviceStateChanged += OnDeviceStateChanged;
            laser.DeviceStatusChanged += OnDeviceStatusChanged;

            DeviceState = laser.DeviceState.ToStringEx();
            CurrentDeviceStatus = laser.DeviceStatus.DeviceStatus;
            MeasurementState = laser.DeviceStatus.DeviceStatus.ToStringEx();
            
            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            laser.DeviceStateChanged -= OnDeviceStateChanged;
            laser.DeviceStatusChanged -= OnDeviceStatusChanged;

            base.OnDeactivate(close);
        }

        /// <summary>
        /// The argument is not used; the display text is re-read from laser.DeviceState.
        /// </summary>
        private void UpdateFromModel(DeviceState value)
        {
            DeviceState = laser.DeviceState.ToStringEx();
        }

        private void UpdateFromModel(DeviceStatusInfo value)
        {
            // A null status info is ignored and the previous values stay.
            if (value == null)
                return;

            CurrentDeviceStatus = value.DeviceStatus;
            MeasurementState = value.DeviceStatus.ToStringEx();
        }

        /// <summary>
        /// Maps a device status to a selectable state: MeasurementActive gives On, Rotating,
        /// InPreparation or Ready give Standby, and Undefined or any unlisted status gives Off.
        /// </summary>
        private MeasurmentControlState ToControlState(DeviceStatus status)
        {
            switch (status)
            {
                case DeviceStatus.MeasurementActive:
                    return MeasurmentControlState.On;
                case DeviceStatus.Rotating:
                case DeviceStatus.InPreparation:
                case DeviceStatus.Ready:
                    return MeasurmentControlState.Standby;
                case DeviceStatus.Undefined:
                default:
                    return MeasurmentControlState.Off;
            }
        }
        /// <summary>
        /// True when the selection differs from the state mapped from the last status, e.g. status
        /// Ready maps to Standby, so a selection of On counts as a change.
        /// </summary>
        public override bool HasChanges()
        {
            return ToControlState(currentDeviceStatus) != currentControlState;
        }

        /// <summary>
        /// Enters authorized client access mode, sends the commands for the selected state, then
        /// calls RunAsync. For Off, streaming stops before measurement; for On, measurement starts
        /// before streaming. Any exception ends the remaining commands and is shown in a message
        /// box. Being async void, the method returns to its caller before the commands finish.
        /// </summary>
        public override async void SaveChanges()
        {
            try
            {
                await laser.SetAuthorizedClientAccessModeAsync();

                switch (currentControlState)
                {
                    case MeasurmentControlState.Off:
                        await laser.StopStreamingAsync();
                        await laser.StopMeasurementsAsync();
                        break;
                    case MeasurmentControlState.On:
                        await laser.StartMeasurementsAsync();
                        await laser.StartStreamingAsync();
                        break;
                    case MeasurmentControlState.Standby:
                        await laser.StandbyAsync();
                        break;
                }

                await laser.RunAsync();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Discards the selection by re-deriving it from the last reported status.
        /// </summary>
        public override void RevertChanges()
        {
            CurrentControlState = ToControlState(currentDeviceStatus);
        }
        #endregion
    }
}
