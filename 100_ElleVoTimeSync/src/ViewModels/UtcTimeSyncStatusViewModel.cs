/*
 * Tool pane that shows live time-sync status: the PC clock, the application's system time, jitter
 * and source health, each read from the shared UtcTimeSync whenever it is accessed. Each Updated
 * event refreshes all bindings through the dispatcher captured at construction. The handler is
 * attached on initialize and removed only on close.
 */
using System.ComponentModel.Composition;
using System.Windows.Threading;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.TimeSync.Models;

namespace ElleVo.TimeSync.ViewModels
{
    [Export]
    internal sealed class UtcTimeSyncStatusViewModel : Tool
    {
        private readonly UtcTimeSync utcTimeSync;
        private readonly Dispatcher dispatcher;

        public override PaneLocation PreferredLocation { get; } = PaneLocation.Bottom;

        [ImportingConstructor]
        public UtcTimeSyncStatusViewModel(UtcTimeSync utcTimeSync)
        {
            DisplayName = "Time Sync Status";

            this.utcTimeSync = utcTimeSync;
            dispatcher = Dispatcher.CurrentDispatcher;
        }

        public string ComputerTime => System.DateTime.Now.ToTimeUserString();

        public string SystemTime => TimeController.LocalNow.ToTimeUserString();

        /// <summary>
        /// Shows "--" when there is no jitter value, and otherwise milliseconds with at least two
        /// decimals; for example, 1.5 ms appears as "1.50 ms".
        /// </summary>
        public string JitterAsMilliseconds => utcTimeSync.Jitter?.TotalMilliseconds.ToString("0.00#### ms") ?? "--";

        public bool TimeSyncSourceIsAlive => utcTimeSync.TimeSyncSourceIsAlive;

        public string TimeSyncSourceStatus => utcTimeSync.TimeSyncSourceStatus;

        protected override void OnInitialize()
        {
            utcTimeSync.Updated += OnUtcTimeSyncUpdated;
            base.OnInitialize();
        }

        protected override void OnDeactivate(bool close)
        {
            // Deactivating without closing keeps the subscription, so a hidden pane keeps
            // refreshing.
            if (close)
            {
                utcTimeSync.Updated -= OnUtcTimeSyncUpdated;
            }
            base.OnDeactivate(close);
        }

        private void OnUtcTimeSyncUpdated(object sender, System.EventArgs e)
        {
            // Updated may be raised off the UI thread, so the refresh is queued on the captured
            // dispatcher instead of running on the caller.
            dispatcher.InvokeWithoutBlocking(DoUpdate);
        }

        private void DoUpdate()
        {
            Refresh();
        }
    }
}
