/*
 * Builds an encrypted offline checkout request that asks for the session to be held for a chosen
 * number of hours, then applies the reply. GenerateRequest creates and keeps the CheckoutSession,
 * and ProcessResponse uses that same object, so ProcessResponse throws ArgumentException until
 * GenerateRequest has run.
 */
namespace ElleVo.AppCore.License.SoftwareKey.Models
{
    using System;

    using com.softwarekey.Client.Licensing;
    using com.softwarekey.Client.WebService.XmlNetworkFloatingService;

    internal class CheckOutSessionOffline : SessionOfflineRequest
    {
        private CheckoutSession checkoutSession;

        public CheckOutSessionOffline(CloudNetworkLicense cloudNetworkLicense, TimeSpan checkoutDuration)
            : base(cloudNetworkLicense)
        {
            this.CheckoutDuration = checkoutDuration;
        }

        /// <summary>
        /// Read only when GenerateRequest runs, so changing it afterwards does not alter a request
        /// already produced.
        /// </summary>
        public TimeSpan CheckoutDuration { get; set; }

        public override string GenerateRequest()
        {
            // The duration is sent as decimal hours: 36 hours gives 36, and 90 minutes gives 1.5.
            this.checkoutSession = new CheckoutSession(this.CloudNetworkLicense.EncryptionKey)
                                         {
                                             SessionID = this.CloudNetworkLicense.NetworkSession.Certificate.SessionID,
                                             CertificatePath = this.CloudNetworkLicense.NetworkSession.CertificatePath,
                                             ActivationData =
                                                 SystemIdentifier.GenerateActivationDataXml(
                                                     this.CloudNetworkLicense.NetworkSession.CurrentIdentifiers),
                                             RequestedCheckoutDuration = (decimal)this.CheckoutDuration.TotalHours,
                                             ComputerName = Environment.MachineName
                                         };

            return this.checkoutSession.GenerateEncryptedRequest();
        }

        public override void ProcessResponse(string response)
        {
            if (this.checkoutSession == null)
            {
                throw new ArgumentException("Check out session has not been initiated");
            }

            if (!this.checkoutSession.ProcessResponse(ref response))
            {
                // A rejected or unreadable reply raises SoftwareKeyException carrying the
                // library's LastError text.
                throw new SoftwareKeyException($"Checkout session failed.{Environment.NewLine}{this.checkoutSession.LastError}");
            }

            // Only a successful reply reaches the certificate update.
            UpdateCertificate(this.checkoutSession.Certificate);
        }
    }
}
