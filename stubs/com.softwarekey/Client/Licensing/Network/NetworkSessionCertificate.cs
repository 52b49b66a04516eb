// Stand-in for com.softwarekey (SoftwareKey licence client): the certificate of a floating network session; here always empty (no session).
using System;
using com.softwarekey.Client.Licensing;

namespace com.softwarekey.Client.Licensing.Network
{
    /// <summary>
    /// What the licence server granted for a network session. The stand-in is never granted
    /// anything, so every certificate is empty: no session id, not checked out, no seats, a zero
    /// checkout range, and an allocation that ended at <see cref="DateTime.MinValue"/>.
    /// </summary>
    public class NetworkSessionCertificate
    {
        internal NetworkSessionCertificate()
        {
        }

        public int LicenseID => 0;

        public string SessionID => string.Empty;

        public bool CheckedOut => false;

        public DateTime AllocatedUntilDate => DateTime.MinValue;

        public int SeatsAvailable => 0;

        public int TotalSeats => 0;

        /// <summary>Shortest checkout, in hours.</summary>
        public decimal CheckoutDurationMinimum => 0m;

        /// <summary>Longest checkout, in hours.</summary>
        public decimal CheckoutDurationMaximum => 0m;

        /// <summary>Seconds between polls.</summary>
        public int PollFrequency => 0;

        public int PollRetryCount => 0;

        /// <summary>Seconds between poll retries.</summary>
        public int PollRetryFrequency => 0;

        public LicenseError LastError => LicenseError.NotAvailable;

        /// <summary>There is no granted certificate to save.</summary>
        public void Save(string path)
        {
            throw new InvalidOperationException("No network session certificate can be saved. " + LicenseError.NotAvailableMessage);
        }
    }
}
