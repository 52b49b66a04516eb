/*
 * Lets a user capture the laser's most recent scan on demand, optionally save it through
 * SickLMS1xx.SaveScanToFile, and show it in the ScanDataProfileViewModel it creates and owns.
 */
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.IO.Sick.Events;
using System;
using System.Windows;

namespace ElleVo.IO.Sick.LMS1xx.ViewModels
{
    class ScanCaptureViewModel : Screen
    {
        public ScanCaptureViewModel(SickLMS1xx laser)
        {
            this.laser = laser;

            ScanDataProfileViewModel = new ScanDataProfileViewModel();
        }
        SickLMS1xx laser;

        /// <summary>
        /// Polls, saves only when SaveToFile is set, then updates the profile; any exception is
        /// discarded, leaving the profile as it was.
        /// </summary>
        public async void CaptureScan()
        {
            try
            {
                var scanData = await laser.PollLastScanDataAsync();

                if (SaveToFile)
                {
                    SickLMS1xx.SaveScanToFile(scanData);
                }

                ScanDataProfileViewModel.Update(scanData);
            }
            catch { }
        }

        public ScanDataProfileViewModel ScanDataProfileViewModel { get; private set; }

        public bool SaveToFile { get; set; }
    }
}
