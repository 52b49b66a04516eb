// Stand-in for com.softwarekey (SoftwareKey licence client): validation of a network session certificate; it never passes.
namespace com.softwarekey.Client.Licensing.Network
{
    /// <summary>Checks a network session; with no licence service there is no valid session, so it always fails.</summary>
    public class NetworkSessionValidation
    {
        public NetworkSessionValidation(NetworkSession session)
        {
        }

        public LicenseError LastError { get; private set; } = LicenseError.None;

        public bool Validate()
        {
            LastError = LicenseError.NotAvailable;
            return false;
        }
    }
}
