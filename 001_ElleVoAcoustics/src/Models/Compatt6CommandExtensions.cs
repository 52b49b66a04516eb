/*
 * Extension methods that run single request/response exchanges with a Compatt6 beacon through a G6
 * transceiver, plus one that turns on every diagnostics flag and one that works out a timeout. The
 * three Get methods share one pattern. Each reports progress and returns false if cancellation is
 * already requested. Otherwise it builds a request whose Timeout comes from the transceiver,
 * awaits SendRequestAsync, and counts only a non-null response with ResponseStatus.Good as
 * success, then calls NotifyChanged on the beacon. GetSecureConfiguration needs the UID that
 * GetFixedStatus stores, so fixed status must be fetched first.
 */
namespace ElleVo.Acoustics.Models
{
    using ElleVo.Acoustics.IO.G6Transceiver;
    using ElleVo.Acoustics.IO.G6Transceiver.ViewModels;
    using ElleVo.Framework;
    using System;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public static class Compatt6CommandExtensions
    {
        /// <summary>
        /// Returns true only when a Good fixed-status reply arrives; that status is then copied
        /// onto the beacon, which is what later lets GetSecureConfiguration run.
        /// </summary>
        public static async Task<bool> GetFixedStatus(this Compatt6 compatt,
                                                      G6TransceiverController transceiverController,
                                                      IProgress<string> progress,
                                                      CancellationToken cancellation)
        {
            progress.Report($"Getting fixed Status for beacon {compatt.Name} ({compatt.Address})");

            // Cancellation is checked once, after the first progress report and before the request
            // is built; the token is not handed to SendRequestAsync.
            if (cancellation.IsCancellationRequested)
            {
                return false;
            }
           
            RequestFixedStatus request = new RequestFixedStatus(compatt)
            {
                Timeout = transceiverController.Transceiver.TransceiverCommandTimeout()
            };

            await transceiverController.SendRequestAsync(request);

            // A missing response and a non-Good status both count as failure and leave the
            // beacon's FixedStatus as it was.
            if (request.FixedStatusResponse != null && request.FixedStatusResponse.ResponseStatus == ResponseStatus.Good)
            {
                progress.Report($"Received fixed Status for beacon {compatt.Name} ({compatt.Address})");
                compatt.FixedStatus = request.FixedStatusResponse.FixedStatus;
                compatt.NotifyChanged();
                return true;
            }
            else
            {
                progress.Report($"Failed to receive fixed Status for beacon {compatt.Name} ({compatt.Address})");
                return false;
            }
        }

        /// <summary>
        /// The power, gain and timing values from pg and the cis value travel with the request; the
        /// beacon's ConfigurationStatus is overwritten only on a Good reply.
        /// </summary>
        public static async Task<bool> GetConfigurationStatus(this Compatt6 compatt,
                                                              G6TransceiverController transceiverController,
                                                              PowerGain pg,
                                                              CIS cis,
                                                              IProgress<string> progress,
                                                              CancellationToken cancellation)
        {
            progress.Report($"Getting configuration Status for beacon {compatt.Name} ({compatt.Address})");

            if (cancellation.IsCancellationRequested)
            {
                return false;
            }

            RequestConfigurationStatus request = new RequestConfigurationStatus(compatt)
            {
                CIS = cis,
                NavigationPowerLevel = pg.NavigationPowerLevel,
                BlockingDelay = pg.BlockingPeriod,
                TelemetryDataPowerLevel = pg.TelemetryDataPowerLevel,
                TelemetryStartPowerLevel = pg.TelemetryStartPowerLevel,
                LinearGain = pg.LinearGain,
                ReceiverWait = pg.ReceiveWaitTime,
                Timeout = transceiverController.Transceiver.TransceiverCommandTimeout()
            };

            await transceiverController.SendRequestAsync(request);

            if (request.ConfigurationStatusResponse != null && request.ConfigurationStatusResponse.ResponseStatus == ResponseStatus.Good)
            {
                progress.Report($"Received configuration Status for beacon {compatt.Name} ({compatt.Address})");
                compatt.ConfigurationStatus = request.ConfigurationStatusResponse.ConfigurationStatus;
                compatt.NotifyChanged();
                return true;
            }
            else
            {
                progress.Report($"Failed to receive configuration Status for beacon {compatt.Name} ({compatt.Address})");
                return false;
            }
        }

        public static async Task<bool> GetSecureConfiguration(this Compatt6 compatt,
                                                      G6TransceiverController transceiverController,
                                                      IProgress<string> progress,
                                                      CancellationToken cancellation)
        {
            // HasFixedStatus is checked before anything else, so without it there is no progress
            // line naming the beacon and no cancellation check; the UID passed to the request is
            // read from that stored status.
            if (!compatt.HasFixedStatus)
            {
                progress.Report($"Fixed status is required in order to query Secure Configuration");
                return false;
            }

            progress.Report($"Getting secure configuration for beacon {compatt.Name} ({compatt.Address})");

            if (cancellation.IsCancellationRequested)
            {
                return false;
            }

            RequestSecureConfiguration request = new RequestSecureConfiguration(compatt, compatt.FixedStatus.UID)
            {
                Timeout = transceiverController.Transceiver.TransceiverCommandTimeout()
            };

            await transceiverController.SendRequestAsync(request);

            if (request.SecureConfigurationResponse != null && request.SecureConfigurationResponse.ResponseStatus == ResponseStatus.Good)
            {
                progress.Report($"Received configuration Status for beacon {compatt.Name} ({compatt.Address})");
                compatt.NotifyChanged();
                return true;
            }
            else
            {
                progress.Report($"Failed to receive configuration Status for beacon {compatt.Name} ({compatt.Address})");
                return false;
            }
        }

        /// <summary>
        /// Sends a diagnostics request with every Diag6GFlags flag set, going through the progress
        /// view model rather than the controller, and reports failure to the user with a message
        /// box instead of an IProgress report.
        /// </summary>
        public static async Task<bool> SetAllDiagnostics( this IG6TransceiverControl transceiver, G6RequestProgressViewModel requestProgressVM)
        {
            RequestDiagnostics request = null;
            try
            {
                request = new RequestDiagnostics() { Diag6GFlags = Diag6GFlags.All };

                request.Timeout = transceiver.TransceiverCommandTimeout();

                await requestProgressVM.SendRequestAsync(transceiver, request, true);

                if (request.DiagnosticsResponse.ResponseStatus == ResponseStatus.Good)
                {
                    return true;
                }

                MessageBox.Show("Failed to set Diagnostics Status");
                return false;
            }
            catch (Exception E)
            {
                // Any exception thrown while building, sending or reading the response ends here:
                // its message is appended to the failure text and shown, and the method returns
                // false instead of rethrowing.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Failed to set Diagnostics Status");
                sb.AppendLine(E.Message);

                MessageBox.Show(sb.ToString());
                return false;
            }
        }

        /// <summary>
        /// For each cycle it adds the transceiver's receiver wait, then the beacon blocking time,
        /// then one beaconRxw per target beacon, and finally a fixed 5 seconds. The receiver wait
        /// is skipped when the controller or its ConfigurationStatus is null, and a null controller
        /// is allowed because an extension method can be called on null.
        /// </summary>
        public static TimeSpan GetTimeOutSI(this G6TransceiverController transceiverController,
                                                   TimeSpan beaconRxw,
                                                      TimeSpan beaconBlocking,
                                                      int interrogationCycles,
                                                      int numberOfTargetBeacons)
        {
            TimeSpan messageSIDuration = new TimeSpan();

            for (int i = 0; i < interrogationCycles; i++)
            {
                if (transceiverController != null && transceiverController.ConfigurationStatus != null)
                {
                    messageSIDuration = messageSIDuration.Add(transceiverController.ConfigurationStatus.ReceiverWait);
                }
                messageSIDuration = messageSIDuration.Add(beaconBlocking);
                for (int j = 0; j < numberOfTargetBeacons; j++)
                {
                    messageSIDuration = messageSIDuration.Add(beaconRxw);
                }
            }

            // Example: 2 cycles, 3 beacons, receiver wait 1 s, blocking 0.5 s and rxw 0.2 s give 2
            // × (1 + 0.5 + 0.6) = 4.2 s, plus 5 s = 9.2 s; zero cycles still return 5 s.
            messageSIDuration = messageSIDuration.Add(TimeSpan.FromSeconds(5));

            return messageSIDuration;
        }
    }

}
