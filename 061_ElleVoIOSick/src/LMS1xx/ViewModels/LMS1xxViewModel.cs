/*
 * Top-level configuration view for one SickLMS1xx, a Caliburn.Micro conductor holding seven
 * screens of which at most one is active at a time.
 */
using Caliburn.Micro;
using ElleVo.Framework;

namespace ElleVo.IO.Sick.LMS1xx.ViewModels
{
    internal class LMS1xxViewModel : Conductor<Screen>.Collection.OneActive
    {
        #region Fields

        private readonly SickLMS1xx laser;
        #endregion

        public LMS1xxViewModel(SickLMS1xx laser)
        {
            this.laser = laser;
            DisplayName = "LMS 1xx Configuration";

            // Every screen shares the same laser instance; the order of adding is the order of
            // Items.
            Items.Add(new ControlViewModel(laser) { DisplayName = "Measurent Control" });
            Items.Add(new ScanConfigViewModel(laser) { DisplayName = "Scan Configuration" });
            Items.Add(new OutputDataFormatViewModel(laser) { DisplayName = "Scan Output Format" });
            Items.Add(new FilterViewModel(laser) { DisplayName = "Filters" });
            Items.Add(new ScanCaptureViewModel(laser) { DisplayName = "Capture" });
            Items.Add(new SystemViewModel(laser) { DisplayName = "System" });
            Items.Add(new TestViewModel(laser) { DisplayName = "Test" });
        }
    }
}
