/*
 * Holds the license details that the rest of the app reads through ILicenseInfo. Most setters are
 * internal, so only this assembly changes them, while ProductData and AuthorData are publicly
 * settable. A new instance starts with LicenseStatus set to the Unlicensed display string, which
 * is one of the four status texts defined here.
 */
using System;
using ElleVo.Common;
using ElleVo.Configuration.License;

namespace ElleVo.AppCore.License
{
    class LicenseInfo : ILicenseInfo
    {
        public const string UnlicensedDisplayString = "Unlicensed";
        public const string LicenseValidDisplayString = "License Valid";
        public const string LicenseInvalidDisplayString = "License Invalid";
        public const string LicenseErrorDisplayString = "License Error";

        public LicenseInfo()
        {
            LicenseStatus = LicenseInfo.UnlicensedDisplayString;
        }

        /// <summary>
        /// AppConfiguration's warning messages read ProductName from this, so it must be set before
        /// SetAsDemo or a transition tick runs.
        /// </summary>
        public ProductData ProductData
        {
            get;
            set;
        }

        /// <summary>
        /// The SetAsDemo and transition messages both read SupportEmail from this, so it must not
        /// be null when they run.
        /// </summary>
        public AuthorData AuthorData
        {
            get;
            set;
        }

        public CustomerData CustomerData
        {
            get;
            internal set;
        }

        public LicenseType LicenseType
        {
            get;
            internal set;
        }

        public bool IsLicensed
        {
            get;
            internal set;
        }

        public string SerialNumber
        {
            get;
            internal set;
        }

        public string LicenseId
        {
            get;
            internal set;
        }

        /// <summary>
        /// LicenseController copies this into the main window title each time Changed fires.
        /// </summary>
        public string LicenseStatus
        {
            get;
            internal set;
        }

        public string LicenseError
        {
            get;
            internal set;
        }

        /// <summary>
        /// SetAsDemo resets this to null.
        /// </summary>
        public DateTime? LeaseExpirationDate
        {
            get; 
            internal set;
        }

        public string LeaseStatus
        {
            get;
            internal set;
        }

        public bool IsNetworkLicense
        {
            get; 
            internal set;
        }

        public int NetworkSeatsAvailable
        {
            get; 
            internal set;
        }

        public int NetworkSeatsInUse
        {
            get; 
            internal set;
        }

        public DateTime? MaintenanceExpirationDate
        {
            get; 
            internal set;
        }

        public string MaintenanceExpirationStatus
        {
            get; 
            internal set;
        }
    }
}
