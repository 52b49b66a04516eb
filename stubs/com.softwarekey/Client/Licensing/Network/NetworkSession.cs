// Stand-in for com.softwarekey (SoftwareKey licence client): a floating network licence session; every session call fails, as the licence service is not available here.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using com.softwarekey.Client.Licensing;
using com.softwarekey.Client.Utils;
using com.softwarekey.Client.WebService.XmlNetworkFloatingService;

namespace com.softwarekey.Client.Licensing.Network
{
    /// <summary>
    /// A floating licence session with the licence server. The stand-in reaches no server and loads
    /// no certificate from disk: opening, polling, checking out, checking in and closing all return
    /// false with <see cref="LastError"/> saying that the service is not available, and
    /// <see cref="Certificate"/> stays empty.
    /// </summary>
    public class NetworkSession
    {
        private static readonly IList<SystemIdentifier> NoIdentifiers = new ReadOnlyCollection<SystemIdentifier>(new List<SystemIdentifier>());

        /// <param name="encryptionKey">The author's key; not used, nothing is encrypted.</param>
        /// <param name="option1">Handed on by the callers; no session is opened, so it changes nothing.</param>
        /// <param name="option2">Handed on by the callers; no session is opened, so it changes nothing.</param>
        /// <param name="systemIdentifierAlgorithms">Not run: the stand-in computes no identifiers.</param>
        /// <param name="certificatePath">Where the session certificate would be kept.</param>
        /// <param name="loadCertificate">A certificate file is never read: the stand-in could not verify it.</param>
        public NetworkSession(AuthorEncryptionKey encryptionKey, bool option1, bool option2,
            IList<SystemIdentifierAlgorithm> systemIdentifierAlgorithms, string certificatePath, bool loadCertificate)
        {
            CertificatePath = certificatePath;
            Certificate = new NetworkSessionCertificate();
            LastError = loadCertificate ? LicenseError.NotAvailable : LicenseError.None;
        }

        public bool AlwaysSaveCertificate { get; set; }

        public string CertificatePath { get; }

        /// <summary>Always an empty certificate: no session is ever granted.</summary>
        public NetworkSessionCertificate Certificate { get; private set; }

        /// <summary>No identifiers: the stand-in does not compute any.</summary>
        public IList<SystemIdentifier> CurrentIdentifiers => NoIdentifiers;

        public LicenseError LastError { get; private set; }

        public bool OpenSession(int licenseId, string password, XmlNetworkFloatingService service) => Refuse();

        public bool PollSession(XmlNetworkFloatingService service) => Refuse();

        public bool CheckoutSession(decimal requestedDurationHours, XmlNetworkFloatingService service) => Refuse();

        public bool CheckinSession(XmlNetworkFloatingService service) => Refuse();

        public bool CloseSession(XmlNetworkFloatingService service) => Refuse();

        /// <summary>Drops the local session: the certificate is empty again.</summary>
        public void ClearSession()
        {
            Certificate = new NetworkSessionCertificate();
        }

        /// <summary>The stand-in holds no lock on a certificate file, so there is nothing to release.</summary>
        public void UnlockCertificate()
        {
        }

        private bool Refuse()
        {
            LastError = LicenseError.NotAvailable;
            return false;
        }
    }
}
