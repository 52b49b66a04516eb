/*
 * View model for the SICK laser device. Its status page shows the data transport's traffic in hex,
 * and the configure action opens the LMS1xx settings dialog as a modal window.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.IO.Sick.Core;
using ElleVo.IO.Sick.LMS1xx;
using ElleVo.IO.Sick.LMS1xx.ViewModels;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;

namespace ElleVo.IO.Sick.ViewModels
{
    class MainViewModel : DeviceViewModel
    {
        private readonly SickLaser sickLaser;

        public MainViewModel(SickLaser item)
            : base(item)
        {
            sickLaser = item;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // The transport is read when the page models are created, so that transport instance
            // is the one the status page displays.
            return new List<RealTimeViewModelBase> { new StreamDataTransportViewModel(sickLaser.IoStrategy.DataTransport) { DataEncoding = DataEncoding.Hex } };
        }

        public override void ConfigureDeviceSettings()
        {
            try
            {
                var windowManager = IoC.Get<IWindowManager>();
                // The as cast yields null when the specialization is not SickLMS1xx; any exception
                // raised while creating or showing the dialog is caught and ignored.
                var dialogModel = new LMS1xxViewModel(sickLaser.SickLaserSpecialization as SickLMS1xx);
                // ShowInTaskbar set to false is applied to the dialog window as a settings entry.
                windowManager.ShowDialog(dialogModel, null,
                    new Dictionary<string, object> { { "ShowInTaskbar", false } });
            }
            catch
            {
            }
        }

        public override bool CanConfigureDeviceSettings
        {
            get
            {
                // Returns the base value unchanged.
                return base.CanConfigureDeviceSettings;
            }
        }
    }
}
