/*
 * Offline versions of opening and polling a network session: each object builds an encrypted
 * request from the license id, password, certificate path, activation data for this machine's
 * identifiers and the machine name, keeps the library request object, and later processes the
 * response text produced for it. GenerateRequest must run before ProcessResponse on the same
 * instance, or ProcessResponse throws. A successful response replaces the stored certificate and
 * rebuilds the owning CloudNetworkLicense's session through the shared UpdateCertificate step.
 */
using com.softwarekey.Client.Utils;
using com.softwarekey.Client.WebService;
using com.softwarekey.Client.WebService.XmlNetworkFloatingService;
using System;

namespace ElleVo.AppCore.License.SoftwareKey.Models
{
    internal class OpenSessionOffline : SessionOfflineRequest
    {
        private int licenseId;
        private string password;
        private OpenSession openSession;

        /// <summary>
        /// Takes the credentials as arguments, unlike PollSessionOffline, which reads them from the
        /// CloudNetworkLicense.
        /// </summary>
        public OpenSessionOffline(CloudNetworkLicense cloudNetworkLicense, int licenseId, string password)
            : base(cloudNetworkLicense)
        {
            this.licenseId = licenseId;
            this.password = password;
        }

        public override string GenerateRequest()
        {
            openSession = new OpenSession(CloudNetworkLicense.EncryptionKey)
            {
                LicenseID = licenseId,
                Password = password,
                CertificatePath = CloudNetworkLicense.NetworkSession.CertificatePath,
                ActivationData = com.softwarekey.Client.Licensing.SystemIdentifier.GenerateActivationDataXml(CloudNetworkLicense.NetworkSession.CurrentIdentifiers),
                ComputerName = Environment.MachineName,
            };

            return openSession.GenerateEncryptedRequest();
        }

        public override void ProcessResponse(string response)
        {
            if (openSession == null)
                throw new ArgumentException("Check out session has not been initiated");

            // A failed response throws with the library's error and leaves the existing
            // certificate and session as they were.
            if (!openSession.ProcessResponse(ref response))
                throw new SoftwareKeyException($"Open session failed.{Environment.NewLine}{openSession.LastError}");

            UpdateCertificate(openSession.Certificate);
        }
    }

    internal class PollSessionOffline : SessionOfflineRequest
    {
        private PollSession pollSession;

        public PollSessionOffline(CloudNetworkLicense cloudNetworkLicense)
            : base(cloudNetworkLicense)
        {
        }

        /// <summary>
        /// A new request object is built on each call, so a second GenerateRequest replaces the one
        /// the next ProcessResponse uses.
        /// </summary>
        public override string GenerateRequest()
        {
            pollSession = new PollSession(CloudNetworkLicense.EncryptionKey)
            {
                LicenseID = CloudNetworkLicense.LicenseId,
                Password = CloudNetworkLicense.Password,
                CertificatePath = CloudNetworkLicense.NetworkSession.CertificatePath,
                ActivationData = com.softwarekey.Client.Licensing.SystemIdentifier.GenerateActivationDataXml(CloudNetworkLicense.NetworkSession.CurrentIdentifiers),
                ComputerName = Environment.MachineName,
            };

            return pollSession.GenerateEncryptedRequest();
        }

        public override void ProcessResponse(string response)
        {
            if (pollSession == null)
                throw new ArgumentException("Poll session has not been initiated");

            if (!pollSession.ProcessResponse(ref response))
                throw new SoftwareKeyException($"Poll session failed.{Environment.NewLine}{pollSession.LastError}");

            UpdateCertificate(pollSession.Certificate);
        }
    }

    /// <summary>
    /// Base for the offline requests; it holds the license whose session a successful response
    /// rewrites.
    /// </summary>
    internal abstract class SessionOfflineRequest : IOfflineRequest
    {
        protected SessionOfflineRequest(CloudNetworkLicense cloudNetworkLicense)
        {
            CloudNetworkLicense = cloudNetworkLicense;
        }

        public CloudNetworkLicense CloudNetworkLicense { get; }

        /// <summary>
        /// Unlocks the current certificate and saves the new one over the session's certificate
        /// path; CreateNetworkSession then finds that file and builds a new session from it, and
        /// the refresh updates license state, timers and notifications.
        /// </summary>
        protected void UpdateCertificate(com.softwarekey.Client.Licensing.Network.NetworkSessionCertificate certificate)
        {
            CloudNetworkLicense.NetworkSession.UnlockCertificate();
            certificate.Save(CloudNetworkLicense.NetworkSession.CertificatePath);
            CloudNetworkLicense.CreateNetworkSession();
            CloudNetworkLicense.RefreshSessionInformation();
        }

        public abstract string GenerateRequest();
        public abstract void ProcessResponse(string response);
    }
}
