namespace ElleVo.AppCore.License.SoftwareKey.Models
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;

    using com.softwarekey.Client.Licensing;

    /// <summary>
    /// The licence file of a SoftwareKey licence: downloaded after a session opens, saved at the
    /// configured path and loaded once the session has been validated. It grants nothing by
    /// itself: <see cref="LicenseID"/> and <see cref="LicenseCustomData"/> are only set from a
    /// file whose signature has been verified, and the client here has no way to verify one.
    /// </summary>
    internal class SoftwareKeyLicense
    {
        /// <summary>
        /// The ways the machine is identified to the licence server. None are used: a network
        /// session is bound to its certificate, not to machine identifiers.
        /// </summary>
        public static IList<SystemIdentifierAlgorithm> SystemIdentifierAlgorithms { get; } =
            new ReadOnlyCollection<SystemIdentifierAlgorithm>(new List<SystemIdentifierAlgorithm>());

        public SoftwareKeyLicense(ILicenseConfiguration licenseConfiguration)
        {
            LicenseConfiguration = licenseConfiguration ?? throw new ArgumentNullException(nameof(licenseConfiguration));
            WebServiceHelper = new WebServiceHelper();
        }

        public ILicenseConfiguration LicenseConfiguration { get; }

        public WebServiceHelper WebServiceHelper { get; }

        /// <summary>
        /// The licence id read from a verified licence file; 0 while none is loaded.
        /// </summary>
        public int LicenseID { get; private set; }

        /// <summary>
        /// The product's custom data (JSON with the licensed options and features) read from a
        /// verified licence file; null while none is loaded.
        /// </summary>
        public string LicenseCustomData { get; private set; }

        /// <summary>
        /// Saves the downloaded licence file at the configured path, creating its folder. Null
        /// content means the download failed.
        /// </summary>
        public void SaveLicenseFile(string licenseFileContent)
        {
            if (licenseFileContent == null)
            {
                throw new SoftwareKeyException("The license file could not be downloaded.");
            }

            var directory = Path.GetDirectoryName(LicenseConfiguration.LicenseFilePath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            File.WriteAllText(LicenseConfiguration.LicenseFilePath, licenseFileContent);
        }

        /// <summary>
        /// Loads the saved licence file. Its content is accepted only when its signature verifies
        /// against the author's key; the client here cannot verify one, so the file is refused and
        /// the licence stays empty.
        /// </summary>
        public void LoadLicenseFile()
        {
            LicenseID = 0;
            LicenseCustomData = null;

            if (!File.Exists(LicenseConfiguration.LicenseFilePath))
            {
                throw new SoftwareKeyException($"The license file {LicenseConfiguration.LicenseFilePath} was not found.");
            }

            throw new SoftwareKeyException(
                $"The license file {LicenseConfiguration.LicenseFilePath} could not be verified against the author's key.");
        }
    }
}
