// Stand-in for com.softwarekey (SoftwareKey licence client): the offline (manual) request that opens a network session; it cannot be made here.
using com.softwarekey.Client.Licensing;
using com.softwarekey.Client.Licensing.Network;
using com.softwarekey.Client.Utils;

namespace com.softwarekey.Client.WebService.XmlNetworkFloatingService
{
    /// <summary>
    /// A request that opens a network session, for a machine without network access: an encrypted request to
    /// hand to the licence server and the response to read back. The licence service is not
    /// available here, so no request is generated (the text is empty), every response is
    /// refused, and no certificate is issued.
    /// </summary>
    public class OpenSession
    {
        public OpenSession(AuthorEncryptionKey encryptionKey)
        {
        }

        public int LicenseID { get; set; }

        public string Password { get; set; }

        public string CertificatePath { get; set; }

        public string ActivationData { get; set; }

        public string ComputerName { get; set; }

        public LicenseError LastError { get; private set; } = LicenseError.None;

        /// <summary>Never issued: always null.</summary>
        public NetworkSessionCertificate Certificate => null;

        /// <summary>Empty: no request can be encrypted without the licence service.</summary>
        public string GenerateEncryptedRequest()
        {
            LastError = LicenseError.NotAvailable;
            return string.Empty;
        }

        /// <summary>Always false: no response can be verified without the licence service.</summary>
        public bool ProcessResponse(ref string response)
        {
            LastError = LicenseError.NotAvailable;
            return false;
        }
    }
}
