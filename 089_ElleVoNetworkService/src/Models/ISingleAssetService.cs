using System.Collections.Generic;

using ElleVo.NetworkServices.DataService;

namespace ElleVo.NetworkService.Models
{
    /// <summary>
    /// Currently only implemented by SharedAssetService as to support a single asset service cache
    /// </summary>
    public interface ISingleAssetService
    {
        /// <summary>
        /// Both take the configuration text and optional attached files; blobs may be null.
        /// </summary>
        string AddItem(string config, FileBlob[] blobs = null);

        string UpdateItem(string config, FileBlob[] blobs = null);

        IReadOnlyList<IDbBlob> ReadBlobs();

        string GetConfig();
        string GetVersion();
        /// <summary>
        /// Channel on which changes to this asset are announced.
        /// </summary>
        string GetNotificationChannel();
    }
}
