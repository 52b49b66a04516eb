// Stand-in for com.softwarekey (SoftwareKey licence client): the error of the last licensing call; here always "service not available".
namespace com.softwarekey.Client.Licensing
{
    /// <summary>
    /// The reason a licensing call failed. Every call of this stand-in fails with
    /// <see cref="NotAvailable"/>.
    /// </summary>
    public class LicenseError
    {
        internal const string NotAvailableMessage =
            "The SoftwareKey licence service is not available here: no licence, session or activation can be obtained.";

        /// <summary>The error number of a call that failed because the licence service is not available.</summary>
        internal const int ServiceNotAvailable = 1;

        internal static readonly LicenseError None = new LicenseError(0, 0, string.Empty);

        internal static readonly LicenseError NotAvailable = new LicenseError(ServiceNotAvailable, 0, NotAvailableMessage);

        private LicenseError(int errorNumber, int extendedErrorNumber, string errorString)
        {
            ErrorNumber = errorNumber;
            ExtendedErrorNumber = extendedErrorNumber;
            ErrorString = errorString;
        }

        public int ErrorNumber { get; }

        public int ExtendedErrorNumber { get; }

        public string ErrorString { get; }

        /// <summary>The message for a licence web service return code; no web service is reachable here.</summary>
        public static string GetWebServiceErrorMessage(int returnCode)
        {
            return $"Licence web service return code {returnCode}. {NotAvailableMessage}";
        }

        public override string ToString()
        {
            return ErrorString;
        }
    }
}
