/*
 * Builds an encrypted offline check-in request for the current cloud network session and applies
 * the reply the user brings back. GenerateRequest must run first on the same instance, because it
 * creates and keeps the CheckinSession that ProcessResponse later reads the reply with.
 * OfflineRequestViewModel calls GenerateRequest in its constructor and ProcessResponse when the
 * user submits the pasted reply.
 */
namespace ElleVo.AppCore.License.SoftwareKey.Models
{
    using System;

    using com.softwarekey.Client.Licensing;
    using com.softwarekey.Client.WebService.XmlNetworkFloatingService;

    internal class CheckInSessionOffline : SessionOfflineRequest
    {
        /// <summary>
        /// Set only by GenerateRequest; null means no request has been generated yet.
        /// </summary>
        private CheckinSession checkinSession;
        
        public CheckInSessionOffline(CloudNetworkLicense cloudNetworkLicense)
            : base(cloudNetworkLicense)
        {
        }

        public override string GenerateRequest()
        {
            this.checkinSession = new CheckinSession(this.CloudNetworkLicense.EncryptionKey)
                                        {
                                            SessionID = this.CloudNetworkLicense.NetworkSession.Certificate.SessionID,
                                            CertificatePath = this.CloudNetworkLicense.NetworkSession.CertificatePath,
                                            ActivationData =
                                                SystemIdentifier.GenerateActivationDataXml(
                                                    this.CloudNetworkLicense.NetworkSession.CurrentIdentifiers),
                                            ComputerName = Environment.MachineName
                                        };
            return this.checkinSession.GenerateEncryptedRequest();
        }

        public override void ProcessResponse(string response)
        {
            if (this.checkinSession == null)
            {
                throw new ArgumentException("Check in session has not been initiated");
            }

            if (!this.checkinSession.ProcessResponse(ref response))
            {
                throw new SoftwareKeyException($"Check in session failed.{Environment.NewLine}{this.checkinSession.LastError}");
            }

            // Only a reply the session accepted gets here, and its certificate is handed to the
            // base class to replace the stored one.
            UpdateCertificate(this.checkinSession.Certificate);
        }
    }
}
