namespace ElleVo.AppCore.License.SoftwareKey.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using Caliburn.Micro;

    using global::ElleVo.Common.Helpers;
    using global::ElleVo.Framework;
    using global::ElleVo.Framework.Results;

    using AggregateException = System.AggregateException;
    using ElleVo.AppCore.License.SoftwareKey.Models;
    using System.Threading.Tasks;
    using System.Windows.Input;

    /// <summary>
    /// Cloud network Licensing ViewModel.
    /// </summary>
    internal sealed class CloudControlledNetworkFloatingLicenseViewModel : Screen
    {
        /// <summary>
        /// The cloud network license.
        /// </summary>
        private readonly CloudNetworkLicense cloudNetworkLicense;

        /// <summary>
        /// The license id.
        /// </summary>
        private int licenseId;

        /// <summary>
        /// The password.
        /// </summary>
        private string password;

        /// <summary>
        /// The check out duration hrs.
        /// </summary>
        private double checkOutDurationHrs;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudControlledNetworkFloatingLicenseViewModel"/> class.
        /// </summary>
        /// <param name="cloudNetworkLicense">
        /// The cloud network license.
        /// </param>
        public CloudControlledNetworkFloatingLicenseViewModel(CloudNetworkLicense cloudNetworkLicense)
        {
            this.cloudNetworkLicense = cloudNetworkLicense;
            this.DisplayName = "4D Nav Cloud License";
        }

        /// <summary>
        /// Gets or sets the license id.
        /// </summary>
        public int LicenseId
        {
            get
            {
                return this.licenseId;
            }

            set
            {
                if (this.licenseId == value)
                {
                    return;
                }

                this.licenseId = value;
                this.NotifyOfPropertyChange("LicenseId");
            }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public string Password
        {
            get
            {
                return this.password;
            }

            set
            {
                if (this.password == value)
                {
                    return;
                }

                this.password = value;
                this.NotifyOfPropertyChange("Password");
            }
        }
        /// <summary>
        /// Gets or sets the check out duration in hours.
        /// </summary>
        public double CheckOutDurationHrs
        {
            get
            {
                return this.checkOutDurationHrs;
            }
            set
            {
                if (this.checkOutDurationHrs == value)
                {
                    return;
                }

                this.checkOutDurationHrs = value;
                // The field is assigned before the clamp, so the early return above compares
                // against the clamped value, not the raw input.
                if (this.cloudNetworkLicense.CheckOutDurationMinimum != null)
                {
                    if (this.cloudNetworkLicense.CheckOutDurationMaximum != null)
                    {
                        // The clamp applies only when both minimum and maximum are set; with
                        // either missing the entered value stands. For example, with limits of 1
                        // and 72 hours, an entry of 100 is stored as 72.
                        this.checkOutDurationHrs = MathHelpers.Clamp(
                            this.checkOutDurationHrs,
                            this.cloudNetworkLicense.CheckOutDurationMinimum.Value.TotalHours,
                            this.cloudNetworkLicense.CheckOutDurationMaximum.Value.TotalHours);
                    }
                }

                // The notification fires even when the clamp changed the value, so the field shows
                // the stored value rather than the typed one.
                this.NotifyOfPropertyChange("CheckOutDurationHrs");
            }
        }

        /// <summary>
        /// Gets the session id.
        /// </summary>
        public string SessionId
        {
            get
            {
                return this.cloudNetworkLicense.SessionId;
            }
        }

        /// <summary>
        /// Gets the allocated until date.
        /// </summary>
        public string AllocatedUntilDate
        {
            get
            {
                return this.cloudNetworkLicense.AllocatedUntilDate;
            }
        }

        /// <summary>
        /// Gets the seats available.
        /// </summary>
        public string SeatsAvailable
        {
            get
            {
                return this.cloudNetworkLicense.SeatsAvailable;
            }
        }

        /// <summary>
        /// Gets the total seats.
        /// </summary>
        public string TotalSeats
        {
            get
            {
                return this.cloudNetworkLicense.TotalSeats;
            }
        }

        /// <summary>
        /// Gets the check out status.
        /// </summary>
        public string CheckOutStatus
        {
            get
            {
                return this.cloudNetworkLicense.CheckOutStatus;
            }
        }

        /// <summary>
        /// The on view attached.
        /// </summary>
        /// <param name="view">
        /// The view.
        /// </param>
        /// <param name="context">
        /// The context.
        /// </param>
        protected override void OnViewAttached(object view, object context)
        {
            // Subscribe to network content updates
            this.cloudNetworkLicense.SessionChanged += this.OnNetworkSessionChanged;

            // Initialize the view model
            this.LicenseId = this.cloudNetworkLicense.LicenseId;
            this.Password = this.cloudNetworkLicense.Password;

            // Allow the base to call OnViewLoaded
            base.OnViewAttached(view, context);
        }

        /// <summary>
        /// The on deactivate.
        /// </summary>
        /// <param name="close">
        /// True if the closing event should proceed, false otherwise.
        /// </param>
        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                // The handler is detached only on a real close. A screen that is merely
                // deactivated stays subscribed and keeps refreshing.
                this.cloudNetworkLicense.SessionChanged -= this.OnNetworkSessionChanged;
            }

            base.OnDeactivate(close);
        }

        /// <summary>
        /// The on network content changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnNetworkSessionChanged(object sender, EventArgs e)
        {
            // Refresh raises change notifications for every property, which also re-evaluates the
            // Can* guards that read session state.
            this.Refresh();
        }

        /// <summary>
        /// The general rescue.
        /// </summary>
        /// <param name="exception">
        /// The exception.
        /// </param>
        /// <returns>
        /// The <see cref="IResult"/>.
        /// </returns>
        public IResult GeneralRescue(Exception exception)
        {
            // Shows only the top-level message, with no inner exceptions.
            return Show.MessageBox(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxButton.OK);
        }

        /// <summary>
        /// The aggregate rescue.
        /// </summary>
        /// <param name="ae">
        /// The AggregateException.
        /// </param>
        /// <returns>
        /// The <see cref="IResult"/>.
        /// </returns>
        public IResult AggregateRescue(AggregateException ae)
        {
            // The outer message comes first, then a blank line, then one line per inner exception.
            var message = new StringBuilder(ae.Message);
            message.AppendLine();
            message.AppendLine();
            foreach (var exception in ae.InnerExceptions)
            {
                message.AppendLine(exception.Message);
            }

            return Show.MessageBox(message.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxButton.OK);
        }
        /// <summary>
        /// Open a server session.
        /// </summary>
        public ICommand OpenSessionCommand => new DelegateResultCommand<bool>(this.OpenSession, b => this.CanOpenSession);

        /// <summary>
        /// Open a server session.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/>.
        /// </returns>
        public IEnumerable<IResult> OpenSession(bool offline = false)
        {
            // Zero means no ID has been entered. The check is made before anything is saved or
            // sent.
            if (this.LicenseId == 0)
            {
                yield return Show.MessageBox("Please enter a License ID.", "Activation", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxButton.OK);
                yield break;
            }

            if (string.IsNullOrWhiteSpace(this.Password))
            {
                yield return Show.MessageBox("Enter your password.", "Activation", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxButton.OK);
                yield break;
            }

            // The ID and password are saved before either path runs, so they persist even when the
            // open later fails.
            this.cloudNetworkLicense.SaveLicenseIdAndPassword(this.LicenseId, this.Password);

            if (offline)
            {
                yield return this.ProcessOfflineRequest(new OpenSessionOffline(this.cloudNetworkLicense, this.LicenseId, this.Password));
            }
            else
            {
                // The call runs on a worker thread to keep the UI responsive. Faults come back
                // wrapped, so the AggregateException rescue is chained first.
                var task = Task.Run(() => this.cloudNetworkLicense.OpenSession(this.LicenseId, this.Password));
                yield return task.AsResult()
                    .Rescue<AggregateException>(this.AggregateRescue)
                    .Rescue(this.GeneralRescue);
            }
        }

        /// <summary>
        /// Gets a value indicating whether can open session.
        /// </summary>
        public bool CanOpenSession
        {
            get
            {
                // Opening is allowed only while no valid session exists.
                return !this.cloudNetworkLicense.IsSessionValid;
            }
        }

        /// <summary>
        /// Poll the server for an existing session.
        /// </summary>
        public ICommand PollSessionCommand => new DelegateResultCommand<bool>(this.PollSession, b => this.CanPollSession);

        /// <summary>
        /// Poll the server for an existing session.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/>.
        /// </returns>
        public IEnumerable<IResult> PollSession(bool offline)
        {
            if (offline)
            {
                yield return this.ProcessOfflineRequest(new PollSessionOffline(this.cloudNetworkLicense));
            }
            else
            {
                var task = Task.Run(() => this.cloudNetworkLicense.PollSession());
                yield return task.AsResult()
                    .Rescue<AggregateException>(this.AggregateRescue)
                    .Rescue(this.GeneralRescue);
            }
        }

        /// <summary>
        /// Gets a value indicating whether can poll session.
        /// </summary>
        public bool CanPollSession
        {
            get
            {
                // A checked out session can no longer be polled or closed.
                return this.cloudNetworkLicense.IsSessionValid && !this.cloudNetworkLicense.IsCheckedOut;
            }
        }

        /// <summary>
        /// Close the current server session.
        /// </summary>
        public ICommand CloseSessionCommand => new DelegateResultCommand<bool>(this.CloseSession, b => this.CanCloseSession);

        /// <summary>
        /// Close the current server session.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/>.
        /// </returns>
        public IEnumerable<IResult> CloseSession(bool offline)
        {
            if (offline)
            {
                yield return this.ProcessOfflineRequest(new CloseSessionOffline(this.cloudNetworkLicense));
            }
            else
            {
                var task = Task.Run(() => this.cloudNetworkLicense.CloseSession());
                yield return task.AsResult()
                    .Rescue<AggregateException>(this.AggregateRescue)
                    .Rescue(this.GeneralRescue);
            }
        }

        /// <summary>
        /// Gets a value indicating whether can close session.
        /// </summary>
        public bool CanCloseSession
        {
            get
            {
                return this.cloudNetworkLicense.IsSessionValid && !this.cloudNetworkLicense.IsCheckedOut;
            }
        }
        
        public void ProxySettings()
        {
            try
            {
                this.cloudNetworkLicense.ConfigureProxy();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Proxy settings Error");
            }
        }
        /// <summary>
        /// Checkout the current session.
        /// </summary>
        public ICommand CheckOutSessionCommand => new DelegateResultCommand<bool>(this.CheckOutSession, b => this.CanCheckOutSession);

        /// <summary>
        /// Checkout the current session.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/>.
        /// </returns>
        public IEnumerable<IResult> CheckOutSession(bool offline = false)
        {
            // This is derived from the clamped hours, e.g. 8 hours gives a span of 8:00:00 and a
            // prompt ending now plus 8 hours.
            var duration = TimeSpan.FromHours(this.CheckOutDurationHrs);

            var sb = new StringBuilder($"Check out session for {duration.TotalHours} hours until {DateTime.Now + duration}?");
            sb.AppendLine("\n\nNote: Checked out sessions cannot be checked back in.");
            // The default button is No, and any answer other than Yes ends the sequence before any
            // request is made.
            if (MessageBox.Show(sb.ToString(), "Confirm Checkout", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxButton.No) != MessageBoxResult.Yes)
            {
                yield break;
            }

            if (offline)
            {
                yield return this.ProcessOfflineRequest(new CheckOutSessionOffline(this.cloudNetworkLicense, duration));
            }
            else
            {
                var task = Task.Run(() => this.cloudNetworkLicense.CheckOutSession(duration));
                yield return task.AsResult()
                    .Rescue<AggregateException>(this.AggregateRescue)
                    .Rescue(this.GeneralRescue);
            }
        }

        /// <summary>
        /// Gets a value indicating whether can checkout session.
        /// </summary>
        public bool CanCheckOutSession
        {
            get
            {
                return this.cloudNetworkLicense.CanCheckoutSession;
            }
        }
        /// <summary>
        /// Checkin the current session.
        /// </summary>
        public ICommand CheckInSessionCommand => new DelegateResultCommand<bool>(this.CheckInSession, b => this.CanCheckInSession);

        /// <summary>
        /// Checkin the current session.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/>.
        /// </returns>
        public IEnumerable<IResult> CheckInSession(bool offline)
        {
            if (offline)
            {
                yield return this.ProcessOfflineRequest(new CheckInSessionOffline(this.cloudNetworkLicense));
            }
            else
            {
                var task = Task.Run(() => this.cloudNetworkLicense.CheckInSession());
                yield return task.AsResult()
                    .Rescue<AggregateException>(this.AggregateRescue)
                    .Rescue(this.GeneralRescue);
            }
        }

        /// <summary>
        /// Gets a value indicating whether can checkin session.
        /// </summary>
        public bool CanCheckInSession
        {
            get
            {
                // This guard is constant, so the check-in command is never enabled from this
                // screen.
                return false;
            }
        }

        private IResult ProcessOfflineRequest(IOfflineRequest request)
        {
            // Opens a resizable 1000x800 child window owned by the main window and kept out of the
            // taskbar.
            var settings = new Dictionary<string, object>
                               {
                                   { "ShowInTaskbar", false },
                                   { "ResizeMode", System.Windows.ResizeMode.CanResize },
                                   { "SizeToContent", System.Windows.SizeToContent.Manual },
                                   { "Width", 1000 },
                                   { "Height", 800 },
                                   { "Owner", System.Windows.Application.Current.MainWindow }
                               };
            return new ShowScreenResult<OfflineRequestViewModel>(new OfflineRequestViewModel(request), null, settings);
        }
    }
}
