using System;

namespace ElleVo.Configuration.License
{
    /// <summary>
    /// State of the application's licence. Only ProductData and AuthorData are set from outside
    /// the licence manager (by the application that names itself).
    /// </summary>
    public interface ILicenseInfo
    {
        ProductData ProductData { get; set; }

        AuthorData AuthorData { get; set; }

        CustomerData CustomerData { get; }

        LicenseType LicenseType { get; }

        bool IsLicensed { get; }

        string SerialNumber { get; }

        string LicenseId { get; }

        string LicenseStatus { get; }

        string LicenseError { get; }

        DateTime? LeaseExpirationDate { get; }

        string LeaseStatus { get; }

        bool IsNetworkLicense { get; }

        int NetworkSeatsAvailable { get; }

        int NetworkSeatsInUse { get; }

        DateTime? MaintenanceExpirationDate { get; }

        string MaintenanceExpirationStatus { get; }
    }
}
