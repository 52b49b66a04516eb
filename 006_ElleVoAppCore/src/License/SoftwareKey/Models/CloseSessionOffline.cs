/*
 * Builds an encrypted offline request to close the current cloud network session and applies the
 * reply entered by the user. GenerateRequest fills a CloseSession with the session ID, certificate
 * path, activation data from the current system identifiers and the machine name, keeps it and
 * returns its encrypted text. ProcessResponse needs that kept object, checks the reply with it and
 * passes the resulting certificate to UpdateCertificate.
 */
namespace ElleVo.AppCore.License.SoftwareKey.Models
{
    using System;

    using com.softwarekey.Client.Licensing;
    using com.softwarekey.Client.WebService.XmlNetworkFloatingService;

    internal class CloseSessionOffline : SessionOfflineRequest
    {
        private CloseSession closeSession;

        public CloseSessionOffline(CloudNetworkLicense cloudNetworkLicense)
            : base(cloudNetworkLicense)
        {
        }

        public override string GenerateRequest()
        {
            this.closeSession = new CloseSession(this.CloudNetworkLicense.EncryptionKey)
                             {
                                 SessionID = this.CloudNetworkLicense.NetworkSession.Certificate.SessionID,
                                 CertificatePath = this.CloudNetworkLicense.NetworkSession.CertificatePath,
                                 ActivationData =
                                                 SystemIdentifier.GenerateActivationDataXml(
                                                     this.CloudNetworkLicense.NetworkSession.CurrentIdentifiers),
                                 ComputerName = Environment.MachineName
                             };
            return this.closeSession.GenerateEncryptedRequest();
        }

        public override void ProcessResponse(string response)
        {
            if (this.closeSession == null)
            {
                throw new ArgumentException("Close session has not been initiated");
            }

            // A false result leaves the certificate unchanged and raises SoftwareKeyException with
            // LastError.
            if (!this.closeSession.ProcessResponse(ref response))
            {
                throw new SoftwareKeyException($"Close session failed.{Environment.NewLine}{this.closeSession.LastError}");
            }

            UpdateCertificate(this.closeSession.Certificate);
        }
    }
}
