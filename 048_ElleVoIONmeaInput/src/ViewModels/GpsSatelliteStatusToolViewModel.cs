using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

using Caliburn.Micro;

using ElleVo.Common;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Events;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.IODevice;

namespace ElleVo.IO.NmeaInput.ViewModels
{
    /// <summary>
    /// Each panel serves one device, so MEF creates a new instance for every request.
    /// </summary>
    [Export(typeof(GpsSatelliteStatusToolViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]        // needed to create new instances
    public class GpsSatelliteStatusToolViewModel : DispatchPeriodicTool
    {
        #region Private Fields
        
        private NmeaInput nmeaInputDevice;
        private List<SatelliteInfo> newData;

        #endregion

        #region Construction

        public GpsSatelliteStatusToolViewModel()
        {
            SatelliteBarChartVM = new SatelliteBarChartViewModel();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Called when the view is loaded.
        /// </summary>
        /// <param name="view">The view.</param>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            // Periodic updates start only once the view exists and stop only when the panel
            // closes, not when it is just deactivated.
            base.Start();
        }

        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                base.Stop();
            }

            base.OnDeactivate(close);
        }

        #endregion

        #region Public Properties

        public override PaneLocation PreferredLocation => PaneLocation.Bottom;

        public override double PreferredWidth => 400;

        public override double PreferredHeight => 300;

        /// <summary>
        /// The "update data" method is executed on a background dispatcher thread when the panel is open.
        /// Override this to update the data that is bound to the panel's UI.
        /// </summary>
        protected override void UpdateData()
        {
            // Takes the latest list and clears the slot in one step, so each list is charted once
            // and a tick with no new data does nothing.
            var data = Interlocked.Exchange(ref this.newData, null);

            if (data != null)
            {
                SatelliteBarChartVM.UpdateData(data);
            }
        }

        public Guid DeviceId { get; private set; }
        public SatelliteBarChartViewModel SatelliteBarChartVM { get; set; }

        public NmeaInput NmeaInputDevice
        {
            get => this.nmeaInputDevice;

            set
            {
                // Handlers are removed from the previous device before the new one is wired up, so
                // events are never handled twice.
                if (this.nmeaInputDevice != null)
                {
                    this.nmeaInputDevice.ConfigurationChanged -= OnNmeaInputDeviceConfigurationChanged;

                    try
                    {
                        // CombinedStrategy can be null or can throw while being read, and neither
                        // case may stop the device change.
                        if (this.nmeaInputDevice.CombinedStrategy != null)
                        this.nmeaInputDevice.CombinedStrategy.NewData -= OnNewData;
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.Write(ex.Message);
                    }
                }

                this.nmeaInputDevice = value;

                if (this.nmeaInputDevice != null)
                {
                    this.DeviceId = nmeaInputDevice.Id;
                    DisplayName = "Satellite Data Charts " + nmeaInputDevice.Name;

                    this.nmeaInputDevice.ConfigurationChanged += OnNmeaInputDeviceConfigurationChanged;

                    try
                    {
                        if (this.nmeaInputDevice.CombinedStrategy != null)
                            this.nmeaInputDevice.CombinedStrategy.NewData += OnNewData;
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.Write(ex.Message);
                    }
                }
            }
        }


        private void OnNewData(object sender, EventArgs<List<SatelliteInfo>> e)
        {
            // Only the newest list is kept; lists that arrive between ticks replace each other and
            // are never charted.
            Interlocked.Exchange(ref this.newData, e.Value );
        }
        private void OnNmeaInputDeviceConfigurationChanged(object sender, EventArgs e)
            {
                // Assigning the same device again detaches and reattaches the handlers, which
                // picks up a CombinedStrategy created by the new configuration.
                NmeaInputDevice = nmeaInputDevice;
            }

            #endregion

            #region Persistent State

            /// <summary>
            /// Saves the state of the panel.
            /// </summary>
            /// <returns>An xml element containing the panel state.</returns>
            /// <param name="name">The name of the xml element.</param>
            public override XElement SaveState(XName name)
        {
            // Only the device id is stored; LoadState uses it to find the device again.
            return new XElement(name, new XAttribute("DeviceId", this.DeviceId));
        }

        /// <summary>
        /// Loads the state of the panel.
        /// </summary>
        /// <param name="state">An xml element containing the panel state.</param>
        public override void LoadState(XElement state)
        {
            if (state == null)
                return;

            // The cast throws if the attribute is missing.
            var id = (Guid)state.Attribute("DeviceId");

            var deviceService = IoC.Get<IDeviceService>();
            // Becomes null when no device has this id or it is not an NmeaInput.
            NmeaInputDevice = deviceService.Devices.FirstOrDefault(i => i.Id == id) as NmeaInput;
        }

        #endregion
    }
}
