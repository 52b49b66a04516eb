/*
 * Exposes single laser calls as user actions for manual testing, each awaited without handling
 * errors, so as async void methods any failure escapes to the synchronization context. GetLastScan
 * also polls the last scan and writes each 16-bit output channel to its own CSV file of raw value,
 * scaled angle and Cartesian coordinates.
 */
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.IO.Sick.Events;
using System.Text;
using System.Windows;

namespace ElleVo.IO.Sick.LMS1xx.ViewModels
{
    class TestViewModel : Screen
    {
        public TestViewModel(SickLMS1xx laser)
        {
            this.laser = laser;
        }
        SickLMS1xx laser;

        /// <summary>
        /// The returned value is discarded; any effect is whatever the laser does with the reply.
        /// </summary>
        public async void GetScanConfig()
        {
            await laser.GetScanConfigAsync();
        }

        public async void GetOutputRange()
        {
            await laser.GetOutputRangeAsync();
        }

        public async void GetScanDataFormat()
        {
            await laser.GetScanDataFormatAsync();
        }

        public async void SetAuthorizedClientAccessMode()
        {
            await laser.SetAuthorizedClientAccessModeAsync();
        }

        public async void GetDeviceState()
        {
            await laser.GetDeviceStateAsync();
        }

        public async void GetTimeAndStatus()
        {
            await laser.GetTimeAndStatusAsync();
        }

        public async void Run()
        {
            await laser.RunAsync();
        }

        public async void StartMeasurements()
        {
            await laser.StartMeasurementsAsync();
        }

        public async void Standby()
        {
            await laser.StandbyAsync();
        }

        public async void StopMeasurements()
        {
            await laser.StopMeasurementsAsync();
        }

        /// <summary>
        /// One CSV file is written for every channel in ChannelData16Bit; the StringBuilder summary
        /// is assembled alongside.
        /// </summary>
        public async void GetLastScan()
        {
            var scanData = await laser.PollLastScanDataAsync();

            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("Count: {0}  ", scanData.ScanCounter);
            foreach (var outputChannel in scanData.ChannelData16Bit)
            {
                builder.AppendFormat(" {0}:  ", outputChannel.Content);
                builder.AppendFormat("Start Angle: {0} ", outputChannel.StartAngle);
                builder.AppendFormat("Steps: {0} ", outputChannel.Steps);
                builder.AppendFormat("Data Count: {0} ", outputChannel.Data.Count);

                // For example a DIST1 channel at 14:03:07.4 gives DIST1-140307.4.csv, a relative
                // path resolved against the current directory.
                var outFileName = outputChannel.Content + "-" + System.DateTime.Now.ToString("HHmmss.f") + ".csv";
                using (var fileBuffer = new System.IO.StreamWriter(outFileName))
                {
                    // Angles are scaled by 1/10000; a StartAngle of -450000 with Steps of 5000
                    // gives -45.0, then -44.5, -44.0 and so on.
                    double currentAngle = outputChannel.StartAngle / 10000.0;

                    foreach (var polar in outputChannel.Data)
                    {
                        // Each raw value is scaled by 1/1000 before conversion, so 2500 becomes
                        // 2.5 at the current angle.
                        var cart = SickUtilities.PolarToCartesian(polar / 1000.0, currentAngle);
                        // Columns are raw value, scaled angle, X and Y.
                        fileBuffer.WriteLine(string.Format("{0},{1},{2},{3}", polar, currentAngle, cart.X, cart.Y));
                        currentAngle += outputChannel.Steps / 10000.0;
                    }
                }
            }
        }

        public async void StartStreaming()
        {
            await laser.StartStreamingAsync();
        }

        public async void StopStreaming() 
        {
            await laser.StopStreamingAsync();
        }
    }
}
