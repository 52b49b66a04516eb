/*
 * Stores asset records keyed by Guid, each with a config string, a version and optional blobs. It
 * also offers summary listing, deletion that IsDeleted reports and UnDeleteItem reverses, a
 * notification channel name, and a connection check bounded by a timeout.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.GridFS;
using ElleVo.NetworkServices.DataService;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace ElleVo.NetworkService.Models
{
    public interface IAssetCollectionService
    {
        AssetSummaryDTO[] GetAssetSummary();

        string AddItem(Guid id, string config, IDbBlob[] blobs = null);

        string UpdateItem(Guid id, string config, IDbBlob[] blobs = null);

        IReadOnlyList<IDbBlob> ReadBlobs(Guid id);

        void GetItem(Guid id, out string config, out string version);

        bool IsDeleted(Guid id);

        void DeleteItem(Guid id);

        bool UnDeleteItem(Guid id, out string version);

        string GetNotificationChannel();

        void ThrowIfNotConnected(int timeout);
    }

}
