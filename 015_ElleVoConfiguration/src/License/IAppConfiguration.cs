using System;

namespace ElleVo.Configuration.License
{
    /// <summary>
    /// The application's licence state and licensed features, shared by the whole program
    /// (exported by the application's configuration).
    /// </summary>
    public interface IAppConfiguration
    {
        ILicenseInfo LicenseInfo { get; }

        IAppFeatures AppFeatures { get; }

        ProductType ProductType { get; }

        /// <summary>
        /// Raised when the licence state or the licensed features change.
        /// </summary>
        event EventHandler<EventArgs> Changed;
    }
}
