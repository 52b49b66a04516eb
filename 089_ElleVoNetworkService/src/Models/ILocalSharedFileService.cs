/*
 * Local side of shared files for one file type id: lists local SharedFile items, adds, updates and
 * removes them, and takes removal and sync-complete notifications.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.NetworkService.Models
{
    public interface ILocalSharedFileService
    {
        Guid FileTypeId { get; }

        IEnumerable<SharedFile> LocalFiles { get; }

        void NotifySharedFileRemoved(Guid id);

        void NotifySharedFileSyncComplete();

        void AddLocalSharedFile(SharedFile item);

        void RemoveLocalSharedFile(SharedFile item);

        void UpdateLocalSharedFile(SharedFile item);
    }
}
