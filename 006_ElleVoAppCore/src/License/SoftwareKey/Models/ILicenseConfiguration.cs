namespace ElleVo.AppCore.License.SoftwareKey.Models
{
    /// <summary>
    /// Settings for software-key licensing.
    /// </summary>
    public interface ILicenseConfiguration
    {
        /// <summary>
        ///     Byte array containing the license envelope.
        /// </summary>
        byte[] Envelope { get; }

        /// <summary>
        ///     Byte array containing the license envelope Key.
        /// </summary>
        byte[] EnvelopeKey { get; }

        /// <summary>
        ///     Licenced Product Id.
        /// </summary>
        int ProductID { get; }

        /// <summary>
        ///     Product version.
        /// </summary>
        string ProductVersion { get; }

        /// <summary>
        ///     File Path to licence file
        /// </summary>
        string LicenseFilePath { get; }

        /// <summary>
        ///     File path to licence file
        /// </summary>
        string VolumeLicenseFilePath { get; }

        /// <summary>
        /// Prefix for network semaphore names.
        /// </summary>
        string NetworkSemaphorePrefix { get; }

        /// <summary>
        /// Path to the certificate used for network licensing.
        /// </summary>
        string NetworkCertificatePath { get; }

        /// <summary>
        ///     True if lease refreshing is enabled (time based licenceS), otherwise Always return False
        /// </summary>
        bool RefreshLicenseAlwaysRequired { get; }


        /// <summary>
        ///     Lease renewal check frequency (hours), Default 1 hour ( > 0)
        /// </summary>
        int RefreshLicenseAttemptFrequency { get; }


        /// <summary>
        ///     Require lease renewal frequency (hours). Default 24 hours ( > 0)
        /// </summary>
        int RefreshLicenseRequireFrequency { get; }
    }
}
