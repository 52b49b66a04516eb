/*
 * Manages a cloud-controlled floating network license session: it opens, polls, checks out, checks
 * in and closes a session through the SoftwareKey NetworkSession and web service, and mirrors the
 * outcome into AppConfiguration's license info or demo mode. Nearly every state-changing call ends
 * in RefreshSessionInformation, which validates the certificate, reloads the license file, applies
 * its custom data and re-arms two timers. The poll timer calls PollSession, whose success or
 * failure decides the next schedule, while the checkout timer re-runs the refresh while a session
 * is checked out. The license id and password come from local storage at construction and are
 * stored again by SaveLicenseIdAndPassword.
 */
using Caliburn.Micro;
using com.softwarekey.Client.Licensing.Network;
using ElleVo.AppCore.License.KeyLok.Models;
using ElleVo.AppCore.License.SoftwareKey.ViewModels;
using ElleVo.Common.Time;
using ElleVo.Framework.LocalStorage;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace ElleVo.AppCore.License.SoftwareKey.Models
{
    /// <summary>
    /// Callers construct it, call Initialize to apply any certificate already on disk, and Dispose
    /// it to release both timers and the certificate.
    /// </summary>
    internal class CloudNetworkLicense : ILicenseManager, IDisposable
    {
        private const string CheckedOutStatus = "Checked out";
        private const string NotCheckedOutStatus = "Not Checked out";
        private readonly SoftwareKeyServiceHttp httpDownloadService;
        /// <summary>
        /// Starts false, so until a poll succeeds, scheduling takes the retry branch; with a
        /// certificate retry count of zero, that branch stops polling at once.
        /// </summary>
        private bool wasLastPollSuccessful;
        /// <summary>
        /// Counts consecutive failed polls; any successful poll resets it to zero, and it is
        /// compared with the certificate's PollRetryCount.
        /// </summary>
        private int pollRetryCount;
        /// <summary>
        /// Both timers are created without a due time, so nothing fires until
        /// RefreshSessionInformation calls Change; their callbacks run on thread-pool threads, not
        /// the UI thread.
        /// </summary>
        private readonly Timer pollTimer;
        private readonly Timer checkoutExpiredTimer;
        private readonly ILocalStorageProvider storageProvider;

        public CloudNetworkLicense(ILicenseConfiguration licenseConfiguration, AppConfiguration appConfiguration, ILocalStorageProvider storageProvider)
        {
            LicenseConfiguration = licenseConfiguration;
            AppConfiguration = appConfiguration;
            this.storageProvider = storageProvider;

            // The key is built from the configured byte arrays, decoded as UTF-8 text.
            EncryptionKey = new com.softwarekey.Client.Utils.AuthorEncryptionKey(
                System.Text.Encoding.UTF8.GetString(LicenseConfiguration.EnvelopeKey),
                System.Text.Encoding.UTF8.GetString(LicenseConfiguration.Envelope));

            httpDownloadService = new SoftwareKeyServiceHttp();

            License = new SoftwareKeyLicense(licenseConfiguration);
            // The session must exist before any refresh, because the certificate-based properties
            // dereference NetworkSession without a null check.
            CreateNetworkSession();

            pollTimer = new Timer(OnPollTimerTick);
            checkoutExpiredTimer = new Timer(OnCheckoutExpiredTick);

            // A stored record replaces the current id and password; if the record reads back as
            // null, both keep their current values, and a null stored password keeps the current
            // one.
            if (storageProvider.ApplicationLocalStorage.Exists("SoftwareKeyInfo"))
            {
                SoftwareKeyInfo swInfo = storageProvider.ApplicationLocalStorage.Get<SoftwareKeyInfo>("SoftwareKeyInfo");
                LicenseId = swInfo?.LicenseId ?? LicenseId;
                Password = swInfo?.Password ?? Password;
            }
        }

        /// <summary>
        /// RefreshSessionInformation already catches its own errors; this guard only traces
        /// anything that still escapes.
        /// </summary>
        public void Initialize()
        {
            try
            {
                RefreshSessionInformation();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Used at construction and again by SessionOfflineRequest after it writes a new
        /// certificate file; AlwaysSaveCertificate is set on each new instance.
        /// </summary>
        internal void CreateNetworkSession()
        {
            NetworkSession = CreateNetworkSessionImpl();
            NetworkSession.AlwaysSaveCertificate = true;
        }

        private NetworkSession CreateNetworkSessionImpl()
        {
            try
            {
                // When a certificate file exists, the session is built with the final argument
                // true; if the file is missing or that constructor throws, the fallback below
                // makes the same call with false.
                if (File.Exists(LicenseConfiguration.NetworkCertificatePath))
                {
                    NetworkSession networkSession = new NetworkSession(EncryptionKey, true, true, SoftwareKeyLicense.SystemIdentifierAlgorithms, LicenseConfiguration.NetworkCertificatePath, true);
                    System.Diagnostics.Trace.WriteLine("Loaded CCNFL session from file.");

                    return networkSession;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Err creating network session Impl: " + ex.Message);
            }

            return new NetworkSession(EncryptionKey, true, true, SoftwareKeyLicense.SystemIdentifierAlgorithms, LicenseConfiguration.NetworkCertificatePath, false);
        }

        public ILicenseConfiguration LicenseConfiguration { get; }
        public AppConfiguration AppConfiguration { get; }
        public SoftwareKeyLicense License { get; }
        internal com.softwarekey.Client.Utils.AuthorEncryptionKey EncryptionKey { get; }
        internal NetworkSession NetworkSession { get; private set; }
        public int LicenseId { get; private set; }
        internal string Password { get; set; }
        public bool IsSessionValid { get; private set; }
        /// <summary>
        /// These read the current certificate and give false or an empty string when there is none.
        /// </summary>
        public bool IsCheckedOut => NetworkSession.Certificate?.CheckedOut == true;
        /// <summary>
        /// Checkout is offered only when the session is valid and the certificate gives positive
        /// minimum and maximum durations; with no certificate both are null and the comparisons are
        /// false.
        /// </summary>
        public bool CanCheckoutSession => IsSessionValid && CheckOutDurationMinimum > TimeSpan.Zero && CheckOutDurationMaximum > TimeSpan.Zero;
        public string SessionId => NetworkSession.Certificate?.SessionID ?? "";

        /// <summary>
        /// The certificate date is marked as UTC, then converted to local time before it is
        /// formatted in the current culture.
        /// </summary>
        public string AllocatedUntilDate => NetworkSession.Certificate?.AllocatedUntilDate
            .SpecifyKind(DateTimeKind.Utc)
            .ToLocalTime()
            .ToString(CultureInfo.CurrentCulture) ?? "";

        public string SeatsAvailable => NetworkSession.Certificate?.SeatsAvailable.ToString() ?? "";
        public string TotalSeats => NetworkSession.Certificate?.TotalSeats.ToString() ?? "";
        public TimeSpan? CheckOutDurationMinimum => NetworkSession.Certificate?.CheckoutDurationMinimum.ToTimeSpanFromHours();
        public TimeSpan? CheckOutDurationMaximum => NetworkSession.Certificate?.CheckoutDurationMaximum.ToTimeSpanFromHours();
        public string CheckOutStatus { get; private set; }
        public string LastError => NetworkSession?.Certificate?.LastError.ErrorString;
        public event EventHandler<EventArgs> SessionChanged;
        private void NotifySessionChanged() => SessionChanged?.Invoke(this, EventArgs.Empty);

        public Screen CreateManageLicenseViewModel()
        {
            return new CloudControlledNetworkFloatingLicenseViewModel(this);
        }

        /// <summary>
        /// While checked out, this fires after the poll frequency or at expiry, and the refresh
        /// then either re-arms it or clears an expired session.
        /// </summary>
        private void OnCheckoutExpiredTick(object state)
        {
            RefreshSessionInformation();
        }

        /// <summary>
        /// Errors are traced and swallowed here, because PollSession has already rescheduled the
        /// timer through RefreshSessionInformation before rethrowing.
        /// </summary>
        private void OnPollTimerTick(object state)
        {
            try
            {
                PollSession();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Error polling session: " + ex.Message);
            }
        }

        /// <summary>
        /// Stores the id and password first, so they stay set even when opening fails; persisting
        /// them is left to SaveLicenseIdAndPassword.
        /// </summary>
        public void OpenSession(int licenseId, string password)
        {
            LicenseId = licenseId;
            Password = password;

            var networkFloatingService = License.WebServiceHelper.CreateXmlNetworkFloatingServiceObject();
            if (networkFloatingService == null)
                throw new SoftwareKeyException($"Open session failed. {License.WebServiceHelper.LastError}");

            // On failure the session is cleared before throwing, so the next refresh finds no
            // partly opened session.
            if (!NetworkSession.OpenSession(LicenseId, password, networkFloatingService))
            {
                NetworkSession.ClearSession();
                throw new SoftwareKeyException($"An error occurred while trying to open the session. {NetworkSession.LastError}");
            }

            // The certificate is saved and the license file is downloaded and saved before the
            // refresh, because RefreshSessionInformation reloads that file and compares its
            // license id with the certificate.
            NetworkSession.Certificate.Save(NetworkSession.CertificatePath);

            string downloadLicense = httpDownloadService.DownloadLicenseFile(LicenseId, password);
            License.SaveLicenseFile(downloadLicense);

            System.Diagnostics.Trace.WriteLine($"Open network license session {NetworkSession.Certificate.SessionID}. Allocated until {NetworkSession.Certificate.AllocatedUntilDate.SpecifyKind(DateTimeKind.Utc):G}");

            RefreshSessionInformation();
        }

        /// <summary>
        /// Errors are only traced, so a failure to persist does not undo an opened session.
        /// </summary>
        public void SaveLicenseIdAndPassword(int licenseId, string password)
        {
            try
            {
                storageProvider.ApplicationLocalStorage.Store("SoftwareKeyInfo", new SoftwareKeyInfo { LicenseId = licenseId, Password = password });
                storageProvider.ApplicationLocalStorage.Persist();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Both paths refresh, which picks the next poll delay from the updated success flag and
        /// counter; the failure path then rethrows to the caller.
        /// </summary>
        public void PollSession()
        {
            try
            {
                DoPoll();
                wasLastPollSuccessful = true;
                pollRetryCount = 0;
                RefreshSessionInformation();
            }
            catch (Exception)
            {
                wasLastPollSuccessful = false;
                pollRetryCount++;
                RefreshSessionInformation();
                throw;
            }
        }

        private void DoPoll()
        {
            // Checked-out sessions are not polled, and this early return counts as a successful
            // poll.
            if (NetworkSession.Certificate.CheckedOut)
                return;

            var networkFloatingService = License.WebServiceHelper.CreateXmlNetworkFloatingServiceObject();
            if (networkFloatingService == null)
                throw new SoftwareKeyException($"Poll Session Failed. Failed to create XmlNetworkFloatingServiceObject.{Environment.NewLine}{License.WebServiceHelper.LastError}");

            if (!NetworkSession.PollSession(networkFloatingService))
                throw new SoftwareKeyException($"Poll Session Failed.{Environment.NewLine}{NetworkSession.LastError}");
        }

        public void CloseSession()
        {
            var networkFloatingService = License.WebServiceHelper.CreateXmlNetworkFloatingServiceObject();
            if (networkFloatingService == null)
                throw new SoftwareKeyException($"Close Session Failed.{Environment.NewLine}{License.WebServiceHelper.LastError}");

            if (!NetworkSession.CloseSession(networkFloatingService))
                throw new SoftwareKeyException($"Close Session Failed.{Environment.NewLine}{NetworkSession.LastError}");

            NetworkSession.ClearSession();
            RefreshSessionInformation();
        }

        /// <summary>
        /// The request is compared in decimal hours: 90 minutes gives 1.5, accepted when the
        /// certificate allows 1 to 8; when minimum equals maximum, the message names that single
        /// value.
        /// </summary>
        public void CheckOutSession(TimeSpan requestedDuration)
        {
            var totalHours = (decimal)requestedDuration.TotalHours;
            if (totalHours < NetworkSession.Certificate.CheckoutDurationMinimum ||
                totalHours > NetworkSession.Certificate.CheckoutDurationMaximum)
            {
                if (NetworkSession.Certificate.CheckoutDurationMinimum == NetworkSession.Certificate.CheckoutDurationMaximum)
                {
                    throw new SoftwareKeyException($"You may only request to check out the session for {NetworkSession.Certificate.CheckoutDurationMinimum} hours.{Environment.NewLine}Contact your license administrator to change.");
                }
                throw new SoftwareKeyException($"You may only request to check out the session for between {NetworkSession.Certificate.CheckoutDurationMinimum} and {NetworkSession.Certificate.CheckoutDurationMaximum} hours.{Environment.NewLine}Contact your license administrator to change.");
            }

            var networkFloatingService = License.WebServiceHelper.CreateXmlNetworkFloatingServiceObject();
            if (networkFloatingService == null)
                throw new SoftwareKeyException($"Checkout Failed.{Environment.NewLine}{License.WebServiceHelper.LastError}");

            NetworkSession.UnlockCertificate();
            if (!NetworkSession.CheckoutSession(totalHours, networkFloatingService))
            {
                // Only for the error combinations listed in ShouldLastResponseRevokeSession is the
                // session closed before throwing; for any other failure it stays open.
                if (ShouldLastResponseRevokeSession())
                {
                    CloseSession();
                    string errorMessage = com.softwarekey.Client.Licensing.LicenseError.GetWebServiceErrorMessage(NetworkSession.LastError.ExtendedErrorNumber);
                    throw new SoftwareKeyException($"The session will be closed.{Environment.NewLine}{errorMessage}");
                }

                throw new SoftwareKeyException($"The session could not be checked out.{Environment.NewLine}{NetworkSession.LastError}");
            }
            RefreshSessionInformation();
        }

        public void CheckInSession()
        {
            // Check-in applies only to a session that is currently checked out.
            if (!NetworkSession.Certificate.CheckedOut)
                throw new SoftwareKeyException("Your network session must be checked out before you can check it back in.");

            var networkFloatingService = License.WebServiceHelper.CreateXmlNetworkFloatingServiceObject();
            if (networkFloatingService == null)
                throw new SoftwareKeyException($"Check in Failed. {License.WebServiceHelper.LastError}");

            if (!NetworkSession.CheckinSession(networkFloatingService))
            {
                if (ShouldLastResponseRevokeSession())
                {
                    CloseSession();
                    string errorMessage = com.softwarekey.Client.Licensing.LicenseError.GetWebServiceErrorMessage(NetworkSession.LastError.ExtendedErrorNumber);
                    throw new SoftwareKeyException($"The session will be closed.{Environment.NewLine}{errorMessage}");
                }

                throw new SoftwareKeyException($"The session could not be checked in.{Environment.NewLine}{NetworkSession.LastError}");
            }

            RefreshSessionInformation();
        }

        public void ConfigureProxy()
        {
            License.WebServiceHelper.ShowProxyAuthenticationCredentialsDialog();
        }

        /// <summary>
        /// True only for error number 9102 together with one of the three extended numbers below;
        /// every other combination returns false.
        /// </summary>
        private bool ShouldLastResponseRevokeSession()
        {
            bool shouldRevoke = false;
            if (NetworkSession.LastError.ErrorNumber == 9102)
            {
                switch (NetworkSession.LastError.ExtendedErrorNumber)
                {
                    case 5017:
                    case 5022:
                    case 5027:
                        shouldRevoke = true;
                        break;
                }
            }

            return shouldRevoke;
        }

        /// <summary>
        /// Clears validity and checkout status and switches the application to demo mode; the
        /// timers are not touched, so a scheduled poll can still fire.
        /// </summary>
        private void InvalidateSession(string reason)
        {
            IsSessionValid = false;
            CheckOutStatus = NotCheckedOutStatus;
            AppConfiguration.LicenseInfoClass.LicenseStatus = "Unlicensed";
            AppConfiguration.SetAsDemo();
            System.Diagnostics.Trace.WriteLine("Invalidate CCNFL session: " + reason);
        }

        /// <summary>
        /// Rebuilds all derived state from the current certificate: validation runs first, then
        /// expiry handling, then the license file and custom data, and the poll timer is armed
        /// last. The invalid paths call CloseSession, which clears the session and re-enters this
        /// method, so the second pass lands in the missing-certificate branch.
        /// </summary>
        internal void RefreshSessionInformation()
        {
            try
            {
                var certificate = NetworkSession.Certificate;
                if (certificate == null || string.IsNullOrEmpty(certificate.SessionID))
                {
                    InvalidateSession("Certificate or certificate session id is not present.");
                }
                else
                {
                    var sessionValidationHelper = new NetworkSessionValidation(NetworkSession);
                    if (!sessionValidationHelper.Validate())
                    {
                        InvalidateSession("Unlicensed " + sessionValidationHelper.LastError.ErrorString);
                        CloseSession();
                        return;
                    }

                    // Time left on the allocation by TimeController's clock; it is negative once
                    // the allocation date has passed.
                    var expiration = certificate.AllocatedUntilDate.SpecifyKind(DateTimeKind.Utc);
                    var ttl = expiration.Subtract(TimeController.UtcNow);

                    // While checked out, the checkout timer waits for the poll frequency or the
                    // time left, whichever is shorter: a 300 s frequency with 120 s left gives a
                    // 120 s wait.
                    if (certificate.CheckedOut)
                    {
                        if (ttl > TimeSpan.Zero)
                        {
                            var ttr = TimeSpan.FromSeconds(certificate.PollFrequency);
                            if(ttr > ttl)
                            {
                                ttr = ttl;
                            }

                            checkoutExpiredTimer.Change(ttr, Constants.Never);
                            CheckOutStatus = CheckedOutStatus;
                        }
                        else
                        {
                            // Once the allocation date has passed, the session is cleared and this
                            // method runs again, ending in the missing-certificate branch and demo
                            // mode.
                            NetworkSession.UnlockCertificate();
                            if (ttl < TimeSpan.Zero)
                            {
                                System.Diagnostics.Trace.WriteLine($"Network license session {NetworkSession.Certificate.SessionID} has expired.");
                                NetworkSession.ClearSession();
                                RefreshSessionInformation();
                                return;
                            }
                        }
                    }
                    else
                    {
                        CheckOutStatus = NotCheckedOutStatus;
                    }

                    IsSessionValid = true;
                    License.LoadLicenseFile();

                    // If the certificate's license id differs from the license file's, the session
                    // is closed, and CloseSession's refresh then invalidates it.
                    if (License.LicenseID != certificate.LicenseID)
                    {
                        // Session is not for this license
                        IsSessionValid = false;
                        CloseSession();
                        return;
                    }
                    
                    LicenseId = License.LicenseID;

                    // LicenseStatus is cleared first and set to License Valid only after the other
                    // fields; the custom-data step below can still replace it with License Error.
                    AppConfiguration.LicenseInfoClass.LicenseStatus = string.Empty;
                    AppConfiguration.LicenseInfoClass.LicenseError = string.Empty;
                    AppConfiguration.LicenseInfoClass.SerialNumber = "";
                    AppConfiguration.LicenseInfoClass.LicenseId = License.LicenseID.ToString();
                    AppConfiguration.LicenseInfoClass.IsNetworkLicense = true;
                    AppConfiguration.LicenseInfoClass.NetworkSeatsInUse = certificate.TotalSeats;
                    AppConfiguration.LicenseInfoClass.NetworkSeatsAvailable = certificate.SeatsAvailable;
                    AppConfiguration.LicenseInfoClass.LicenseStatus = "License Valid";

                    try
                    {
                        // The license custom data is JSON holding the enum flags, vehicle limit
                        // and maintenance end date. A parse failure marks License Error but leaves
                        // IsSessionValid true and polling scheduled.
                        var json = JObject.Parse(License.LicenseCustomData);
                        var product = new NavViewProduct(string.Empty, 0)
                        {
                            Options = (ProductOptions)json.EnumFromJson<ProductOptions>(),
                            Features1 = (Features1)json.EnumFromJson<Features1>(),
                            Features2 = (Features2)json.EnumFromJson<Features2>(),
                            Features3 = (Features3)json.EnumFromJson<Features3>(),
                            VehicleLimit = json.PropertyValueFromJson<ushort>(nameof(NavViewProduct.VehicleLimit)),
                            MaintenanceEndDate = (DateTime?)json.PropertyValueFromJson(nameof(NavViewProduct.MaintenanceEndDate), typeof(DateTime?))
                        };

                        RegisterMapMapVersion1.ApplyLicense(AppConfiguration, product);
                    }
                    catch (Exception ex)
                    {
                        AppConfiguration.LicenseInfoClass.LicenseStatus = "License Error";
                        AppConfiguration.LicenseInfoClass.LicenseError = ex.Message;

                        System.Diagnostics.Trace.WriteLine("Failed to parse license: " + ex.Message);
                    }

                    if (!certificate.CheckedOut)
                    {
                        // no auto poll if checked out
                        if (wasLastPollSuccessful)
                        {
                            // The next poll follows the poll frequency, shortened to the time
                            // left: a 600 s frequency with 45 s left polls in 45 s.
                            var ttp = TimeSpan.FromSeconds(certificate.PollFrequency);
                            if (ttl < ttp)
                            {
                                ttp = TimeSpan.FromTicks(ttl.Ticks);
                            }

                            pollTimer.Change(ttp, Constants.Never);
                        }
                        else
                        {
                            // After PollRetryCount consecutive failures the poll timer is stopped,
                            // and it stays stopped until a direct PollSession call succeeds.
                            if (pollRetryCount >= certificate.PollRetryCount)
                            {
                                pollTimer.Change(Timeout.Infinite, Timeout.Infinite);
                            }
                            else
                            {
                                var ttpr = TimeSpan.FromSeconds(certificate.PollRetryFrequency);
                                if (ttl < ttpr)
                                {
                                    ttpr = TimeSpan.FromTicks(ttl.Ticks);
                                }

                                pollTimer.Change(ttpr, Constants.Never);
                            }
                        }
                    }
                    else
                    {
                        pollTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    }
                }
                // Reached by the missing-certificate branch and the normal path; the early returns
                // skip this, and their nested refresh notifies instead.
                NotifySessionChanged();
                AppConfiguration.NotifyChanged();
            }
            catch (Exception ex)
            {
                // Any exception here, including a failing CloseSession, ends in License Error and
                // demo mode without changing either timer.
                AppConfiguration.LicenseInfoClass.LicenseStatus = "License Error";
                AppConfiguration.SetAsDemo();
                System.Diagnostics.Trace.WriteLine("Error Refreshing License Session Info: " + ex.Message);
            }
        }

        /// <summary>
        /// Disposes both timers and unlocks the certificate held by the current session.
        /// </summary>
        public void Dispose()
        {
            pollTimer.Dispose();
            checkoutExpiredTimer.Dispose();

            NetworkSession.UnlockCertificate();
        }

        /// <summary>
        /// The record stored under the SoftwareKeyInfo key: SaveLicenseIdAndPassword writes it and
        /// the constructor reads it back.
        /// </summary>
        public class SoftwareKeyInfo
        {
            public int LicenseId { get; set; }
            public string Password { get; set; }
        }
    }
}
