using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Xceed.Wpf.Toolkit;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.Time;
using System.Windows;
using System.Windows.Threading;
using ElleVo.Acoustics.IO.G6Transceiver;
using WindowState = Xceed.Wpf.Toolkit.WindowState;

namespace ElleVo.Acoustics.IO.G6Transceiver.ViewModels
{
    /// <summary>
    /// A single progress window is shared by any number of overlapping requests. It opens on the
    /// first request and closes when the count of active requests returns to zero.
    /// </summary>
    public class G6RequestProgressViewModel : Screen
    {
        /// <summary>
        /// Created lazily by the first request and shared by all of them. It is disposed and set to
        /// null after a cancellation, so the next request starts with a fresh one.
        /// </summary>
        private CancellationTokenSource cts;

        /// <summary>
        /// Progress&lt;T&gt; posts ReportProgress back to the context that created it, so the view
        /// model should be built on the UI thread.
        /// </summary>
        Progress<CommandProgress> progress;

        /// <summary>
        /// Current message to the user
        /// </summary>
        string message;

        /// <summary>
        /// keeps track of multiple calls to method DeviceCollector since
        /// only one wait window is shared.
        /// </summary>
        int requestCount;

        /// <summary>
        /// Keeps track of the window so we know to show it only once
        /// when multiple calls to method occur.
        /// </summary>
        WindowState requestWindowState;

        /// <summary>
        /// When true we will show the window as a dialog box.  For some calls
        /// when we know it will take very little time, then we won't show it.
        /// </summary>
        bool showWindow;

        /// <summary>
        /// When were we able to connect
        /// </summary>
        DateTime startTime;

        /// <summary>
        /// Advanced by one second on each timer tick, and overwritten whenever a progress report
        /// arrives.
        /// </summary>
        double elapsedTime;

        #region Binding Properties

        public WindowState RequestWindowState
        {
            get { return requestWindowState; }
            set
            {
                if (requestWindowState != value)
                {
                    requestWindowState = value;
                    NotifyOfPropertyChange(() => RequestWindowState);
                }
            }
        }

        /// <summary>
        /// Current message to the user decribing the current operation
        /// </summary>
        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                NotifyOfPropertyChange(() => Message);
            }
        }

        string requestTime;

        public string RequestTime
        {
            get { return requestTime; }
            set
            {
                requestTime = value;
                NotifyOfPropertyChange(() => RequestTime);
            }
        }

        string requestTimeout;

        public string RequestTimeout
        {
            get { return requestTimeout; }
            set
            {
                requestTimeout = value;
                NotifyOfPropertyChange(() => RequestTimeout);
            }
        }

        #endregion Binding Properties

        /// <summary>
        /// Ctor
        /// </summary>
        public G6RequestProgressViewModel(bool showWindow = true)
        {
            this.progress = new Progress<CommandProgress>(this.ReportProgress);

            this.requestCount = 0;

            this.DisplayName = "Command Status";

            this.showWindow = showWindow;
        }

        /// <summary>
        /// Sends one request while showing the shared progress window. It initializes the
        /// transceiver first if needed. OperationCanceledException is rethrown to the caller after
        /// the token source is reset.
        /// </summary>
        public async Task SendRequestAsync(IG6TransceiverControl transceiver, G6TransceiverRequest request, bool forceSend = true) 
        {

            startTime = DateTime.Now;

            // Ticks every 1000 ms from now on to refresh the elapsed-time text. It is stopped only
            // when the last overlapping request finishes.
            System.Threading.Timer messageTimer = new System.Threading.Timer((Action) => TimerTick(), null, 0, 1000);

            try
            {
                var windowMgr = IoC.Get<Caliburn.Micro.IWindowManager>();

                // Only the call that raises the count from 0 to 1 opens the window. Later
                // concurrent calls reuse it.
                if (Interlocked.Increment(ref this.requestCount) == 1 && this.showWindow)
                {
                    this.RequestWindowState = WindowState.Open;
                    // Async show of the Wait window, so that the number of method calls can be counted
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Action(
                        delegate ()
                        {
                            // ShowDialog blocks until the window closes, which is why it runs
                            // through BeginInvoke instead of being awaited here.
                            windowMgr.ShowDialog(this, null, new Dictionary<string, object>() { { "WindowStyle", WindowStyle.ToolWindow }, { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.CanResize }, { "SizeToContent", SizeToContent.WidthAndHeight } });
                        }
                    ));
                }

                // Requests that overlap share one token source, so Cancel stops all of them
                // together.
                if (cts == null)
                {
                    cts = new CancellationTokenSource();
                    // Cancelling is possible only while a token source exists, so the bound
                    // button's state must be refreshed.
                    if (this.cancelCommand != null)
                        this.cancelCommand.RaiseCanExecuteChanged();
                }

                // update the request progress
                request.CancellationToken = this.cts.Token;
                request.Progress = this.progress;


                // Initialization uses its own timeout text and the same cancellation source as the
                // request.
                if (!transceiver.IsInitialized & forceSend)
                {
                    // Initialize the transceiver - requires a longer timeout
                    this.ReportProgress(new CommandProgress() { Text = "Initializing transceiver" });

                    this.RequestTimeout = transceiver.InitTimeout.ToString();

                    await transceiver.InitializeTransceiver(progress, cts);
                }

                // The clock is reset so that initialization time is not counted against the
                // request.
                startTime = DateTime.Now;

                this.RequestTimeout = request.Timeout.ToAgeSecondsString(1);

                // some commands would take longer, ex. BL? - which get all beacons status and can take some time

                await transceiver.SendRequestAsync(request);

                // Cancellation is checked here as well, in case the transceiver call returned
                // normally after Cancel was pressed.
                if (this.cts == null || this.cts.IsCancellationRequested)
                    throw new OperationCanceledException();

            }
            catch (OperationCanceledException)
            {
                if (this.cts != null)
                {
                    this.cts.Dispose();
                    this.cts = null;
                }

                throw;
            }
            finally
            {
                // Only the last outstanding request stops the timer and closes the window.
                if(Interlocked.Decrement(ref this.requestCount) == 0)
                {
                    messageTimer.Change(-1, -1);  // Disable the timer
                    messageTimer = null;

                    if (this.showWindow)
                    {
                        this.RequestWindowState = WindowState.Closed;
                        this.TryClose();
                    }
                }
            }

            if (this.showWindow && Volatile.Read(ref this.requestCount) == 0)
            {
                this.RequestWindowState = WindowState.Closed;
                this.TryClose();
            }

        }

        void TimerTick()
        {
            //  Update the elapsed time every second
            elapsedTime = elapsedTime + 1.0;

            // The timer callback runs on a thread-pool thread. The bound property is therefore set
            // through the UI dispatcher.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.RequestTime = $"Request Time: {elapsedTime.ToString("0.0")} s of {this.RequestTimeout}";
            });
        }

        /// <summary>
        /// Called when the progress has progressed
        /// </summary>
        /// <param name="progress"></param>
        private void ReportProgress(CommandProgress progress)
        {
            this.Message = progress.Text;

            // Elapsed time from the device replaces the local one-second count.
            elapsedTime = progress.ElapsedTime;
        }

        #region Cancel Command

        /// <summary>
        /// Backing field for the cancel command
        /// </summary>
        DelegateCommand cancelCommand;

        /// <summary>
        /// Command that should be bound to a user Cancel control
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (this.cancelCommand == null)
                    this.cancelCommand = new DelegateCommand(this.Cancel, this.CanCancel);
                return this.cancelCommand;
            }
        }

        /// <summary>
        /// Cancel the progress window and any requests that are in progress.
        /// </summary>
        public void Cancel()
        {
            try
            {
                this.cts.Cancel();
            }
            catch { }

        }

        /// <summary>
        /// Determines if the user can cancel this window.
        /// </summary>
        /// <returns>True</returns>
        public bool CanCancel()
        {
            // Cancelling is allowed only while a request owns a token source that has not yet been
            // cancelled, and the window is showing.
            return this.cts != null &&
                   !this.cts.IsCancellationRequested &&
                   this.showWindow &&
                   this.RequestWindowState == WindowState.Open;
        }

        #endregion Cancel Command


    }
}
