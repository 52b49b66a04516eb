using ElleVo.NetworkService.Models;
using System;
using System.Collections.Generic;

namespace ElleVo.NetworkService.Models
{
    /// <summary>
    /// Works on items of one asset type, identified by AssetTypeId and AssetTypeNamespace.
    /// </summary>
    public interface IAssetSyncService
    {
        Guid AssetTypeId { get; }
        string AssetTypeNamespace { get; }

        Guid LocalServiceId { get; }
        /// <summary>
        /// Read as ISharedAsset here, while AddItem and UpdateItem take the SharedAsset class.
        /// </summary>
        IEnumerable<ISharedAsset> LocalItems { get; }
        IEnumerable<Guid> ItemsToRemove { get; }

        void NotifyItemRemoved(Guid id);

        void NotifyItemUpdating(Guid id);

        void NotifyItemUpdated(Guid id, string version);

        /// <summary>
        /// Can the service currently upload the local item.
        /// </summary>
        /// <returns>True if upload will succeed</returns>
        bool CanAddItem(Guid id);

        /// <summary>
        /// Callers are expected to check CanAddItem first, since that method reports whether the
        /// upload will succeed.
        /// </summary>
        void AddItem(SharedAsset item);

        /// <summary>
        /// Can the service currently remove the local item.
        /// </summary>
        /// <returns>True if removal will succeed</returns>
        bool CanRemoveItem(Guid id);

        void RemoveItem(Guid id);

        void UpdateItem(SharedAsset item);

        bool UploadsLicensed { get; }
    }
}
