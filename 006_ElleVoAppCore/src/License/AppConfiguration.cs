/*
 * Holds the license state shared by the whole application: one LicenseInfo and one AppFeatures
 * that license managers fill in. Listeners learn of updates through Changed. SetAsDemo switches to
 * unlicensed mode at once: it clears the feature flags, raises Changed and warns the user.
 * TransitionToDemo instead starts a grace countdown on a thread-pool timer that keeps a single
 * warning box up to date and calls SetAsDemo after fifteen minutes. CancelTransitionToDemo stops
 * that countdown and closes the box. Subclasses supply only ProductType, and MEF exports each of
 * them as both IAppConfiguration and AppConfiguration.
 */
using System;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Configuration.License;
using ElleVo.Framework;
using Action = System.Action;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;
using IClose = Caliburn.Micro.IClose;

namespace ElleVo.AppCore.License
{
    /*
     * This class provides the gateway between License Manager
     * components and products that use the License Manager.
     * It allows the licensing classes to configure settings
     * shared by the Entire Application.
     */
    [InheritedExport(typeof(IAppConfiguration))]
    [InheritedExport(typeof(AppConfiguration))]
    public abstract class AppConfiguration : IAppConfiguration, IDisposable
    {
        /// <summary>
        /// Null while no countdown runs. StartTransitionToDemoTimer relies on this to ignore
        /// repeated starts, and CleanupTimer sets it back to null.
        /// </summary>
        private Timer transitionTimer;
        /// <summary>
        /// Restarted with each countdown. Every tick subtracts its Elapsed from transitionPeriod to
        /// find the time left.
        /// </summary>
        private Stopwatch transitionStopwatch;
        /// <summary>
        /// One warning box is reused across ticks. Its close callback sets this back to null, so
        /// after the user closes it the next tick opens a new box instead of updating the closed
        /// one.
        /// </summary>
        private IMessageBox transitionMessageBox;
        /// <summary>
        /// With a 15-minute period and a 5-minute interval, ticks land at about 0, 5, 10 and 15
        /// minutes, and the fourth tick switches to unlicensed mode.
        /// </summary>
        private readonly TimeSpan transitionPeriod = TimeSpan.FromMinutes(15);
        private readonly TimeSpan transitionNagInterval = TimeSpan.FromMinutes(5);
        private readonly LicenseInfo licenseInfo;
        private readonly AppFeatures appFeatures;

        protected AppConfiguration()
        {
            licenseInfo = new LicenseInfo();
            appFeatures = new AppFeatures();
        }

        internal LicenseInfo LicenseInfoClass => licenseInfo;

        public ILicenseInfo LicenseInfo => licenseInfo;

        internal AppFeatures AppFeaturesClass => appFeatures;

        public IAppFeatures AppFeatures => appFeatures;

        public abstract ProductType ProductType { get; }

        public event EventHandler<EventArgs> Changed;

        /// <summary>
        /// Exceptions from subscribers are swallowed so a failing listener cannot break license
        /// handling. A handler that throws still stops the handlers after it in the invocation
        /// list. When reached from OnTransitionTick, this runs on a timer thread.
        /// </summary>
        public void NotifyChanged()
        {
            try { Changed?.Invoke(this, EventArgs.Empty); }
            catch (Exception) { }
        }

        /// <summary>
        /// HasVehicleCountRestriction and VehicleRestrictionCount are not touched here. Changed is
        /// raised before the warning is shown, so listeners already see the demo state. The message
        /// reads ProductData and AuthorData, so both must be set before this runs.
        /// </summary>
        public void SetAsDemo()
        {
            licenseInfo.LicenseType = Configuration.License.LicenseType.Demo;
            licenseInfo.SerialNumber = "--";
            licenseInfo.LeaseExpirationDate = null;
            licenseInfo.IsLicensed = false;

            appFeatures.HasRealTimeIO = false;
            appFeatures.HasNetworkServices = false;

            appFeatures.HasAnchorManagement = false;
            appFeatures.HasAHV = false;
            appFeatures.HasIxmebex6G = false;
            appFeatures.HasUsblCalibration = false;
            appFeatures.HasDvlCalibration = false;
            appFeatures.HasOrcaFlex = false;
            appFeatures.HasCableExitMonitoring = false;
            appFeatures.HasPipeExitMonitoring = false;
            appFeatures.HasAdcpProfiling = false;
            appFeatures.HasLaserProfiling = false;
            appFeatures.HasPipelay = false;
            appFeatures.HasNodeDashboard = false;
            appFeatures.HasMissionPlanning = false;
            appFeatures.HasMissionControl = false;
            appFeatures.HasLazyWaveRiserMonitoring = false;
            appFeatures.HasAuv = false;
            appFeatures.HasAdjustmentQc = false;
            appFeatures.HasUsblCalibration = false;
            appFeatures.HasDvlCalibration = false;
            appFeatures.HasGnssQc = false;
            appFeatures.HasDepthMonitoring = false;
            appFeatures.HasPoseEstimation = false;
            appFeatures.HasSeismicQC = false;
            appFeatures.HasAssetManagement = false;
            appFeatures.HasSubseaStructures = false;
            appFeatures.HasSimOps = false;
            appFeatures.HasWanNetworkServices = false;
            appFeatures.HasFlowit = false;
            appFeatures.HasVisualPosition = false;

            appFeatures.ConnectFeatures.SetAsDemo();
            NotifyChanged();

            MessageBox.ShowAsync(
                "A " + licenseInfo.ProductData.ProductName + " license is not present.\n\n" +
                licenseInfo.ProductData.ProductName + " will run in unlicensed mode.\n\n" +
                "Please contact " + licenseInfo.AuthorData.SupportEmail + " to acquire a license.",
                "Security Warning",
                MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxButton.OK, o => { });
        }

        /// <summary>
        /// Calling this again while a countdown runs does nothing, so the fifteen minutes are not
        /// restarted.
        /// </summary>
        public void TransitionToDemo()
        {
            StartTransitionToDemoTimer();
        }

        /// <summary>
        /// The "valid license" message is shown even when no countdown was running.
        /// </summary>
        public void CancelTransitionToDemo()
        {
            CancelTransitionTimer();
            MessageBox.ShowAsync(
                "A valid license has been found.",
                "Security Information",
                MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxButton.OK, o => { });
        }

        private void StartTransitionToDemoTimer()
        {
            if (transitionTimer != null)
            {
                return;
            }

            transitionStopwatch = Stopwatch.StartNew();
            // A due time of zero makes the first tick fire at once, so the user is warned right
            // away. Ticks run on thread-pool threads.
            transitionTimer = new Timer(OnTransitionTick, null, TimeSpan.Zero, transitionNagInterval);
        }

        private void CancelTransitionTimer()
        {
            // CleanupTimer sets the field to null, so a later TransitionToDemo can start a fresh
            // countdown with a new stopwatch.
            CleanupTimer(ref this.transitionTimer);

            transitionStopwatch?.Stop();

            // Must execute on Dispatcher thread in order to ensure
            // window is set to null on Dispatcher thread
            Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                transitionMessageBox?.TryClose();
            });
        }

        private void OnTransitionTick(object state)
        {
            // This can be negative when a tick fires late.
            var remainingDuration = transitionPeriod - transitionStopwatch.Elapsed;
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("A " + this.LicenseInfo.ProductData.ProductName + " license is no longer available.");

            // The 5-second margin lets the tick due at 15 minutes make the switch even if it fires
            // a little early. For example, at 14:57 elapsed 3 s remain, which is below the margin,
            // so SetAsDemo runs now instead of five minutes later.
            if (remainingDuration < TimeSpan.FromSeconds(5))
            {
                SetAsDemo();
                CancelTransitionTimer();

                stringBuilder.AppendLine("Transitioning to unlicensed mode.");
            }
            else
            {
                stringBuilder.AppendLine("Transitioning to unlicensed mode in " + remainingDuration.ToReadableString() + ".");
            }

            // The fallback covers a null SupportEmail, but AuthorData itself must not be null.
            stringBuilder.AppendLine("Contact " + (this.LicenseInfo.AuthorData.SupportEmail ?? "support@licensing.example") + " to acquire a license.");
            string informationString = stringBuilder.ToString();

            // On the first tick, or after the user closed the box, a new box is shown; otherwise
            // the open box's text is replaced in place.
            if (transitionMessageBox == null)
            {
                transitionMessageBox = MessageBox.ShowAsync(informationString,
                    "Security Warning", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxButton.OK,
                    (box) => { transitionMessageBox = null; });
            }
            else
            {
                transitionMessageBox.Message = informationString;
            }
        }

        /// <summary>
        /// Only the countdown timer is released; any open warning box is left as it is.
        /// </summary>
        public void Dispose()
        {
            CleanupTimer(ref this.transitionTimer);
        }

        /// <summary>
        /// CompareExchange clears the field only if it still holds the timer read above. When
        /// Dispose and a tick-triggered cancel race, only the caller that wins the swap disposes
        /// the timer, so it is disposed once.
        /// </summary>
        private static void CleanupTimer(ref Timer timer)
        {
            var nowTimer = timer;
            if (nowTimer == null)
            {
                return;
            }

            var previousTimer = Interlocked.CompareExchange(ref timer, null, nowTimer);
            if (previousTimer == nowTimer)
            {
                previousTimer.Dispose();
            }
        }
    }
}
