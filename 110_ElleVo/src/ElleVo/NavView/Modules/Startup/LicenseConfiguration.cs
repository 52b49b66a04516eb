/*
 * Supplies fixed licensing settings to MEF consumers of ILicenseConfiguration: key and envelope
 * bytes, product id and version, three file paths and refresh settings. ProductVersion is the
 * executing assembly's file version read through IOHelper, and all three paths point into one
 * folder under the machine-wide common application data directory. The version and paths are
 * computed once per instance, while the other properties build or return their value on each read.
 */
namespace ElleVo.NavView.Modules.Startup
{
    using System;
    using System.Text;
    using ElleVo.AppCore.License.SoftwareKey.Models;
	using System.Reflection;
    using System.IO;

	[System.ComponentModel.Composition.Export(typeof (ILicenseConfiguration))]
    internal class LicenseConfiguration : ILicenseConfiguration
    {
        /// <summary>
        /// Encoding.GetBytes builds a new array on every read, so a caller changing its copy does
        /// not affect later reads.
        /// </summary>
        public byte[] EnvelopeKey
        {
            get
            {
                return Encoding.ASCII.GetBytes("ENVELOPE_KEY_PLACEHOLDER");
            }
        }

        public byte[] Envelope
        {
            get
            {
                return Encoding.ASCII.GetBytes("ENVELOPE_PLACEHOLDER");
            }
        }

        public int ProductID
        {
            get
            {
                return 0;
            }
        }
        public string ProductVersion { get; } = IOHelper.GetAssemblyFileVersion(Assembly.GetExecutingAssembly());

        public string LicenseFilePath { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder
                    .CommonApplicationData), "Example Vendor", "NavView", "License.xml");

        public string VolumeLicenseFilePath { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder
                    .CommonApplicationData), "Example Vendor", "NavView", "VolumeLicense.xml");

        public string NetworkCertificatePath { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder
                    .CommonApplicationData), "Example Vendor", "NavView", "Session.xml");

        public string NetworkSemaphorePrefix
        {
            get
            {
                return "NavView";
            }
        }

        public bool RefreshLicenseAlwaysRequired
        {
            get
            {
                return false;
            }
        }
        
        public int RefreshLicenseAttemptFrequency
        {
            get
            {
                return 7;
            }
        }
        
        public int RefreshLicenseRequireFrequency
        {
            get
            {
                return 14;
            }
        }
    }
}
