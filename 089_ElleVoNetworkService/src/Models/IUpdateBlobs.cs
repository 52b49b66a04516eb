/*
 * A contract for a component that is given a read-only list of database blob records and asked to
 * download their files.
 */
using System.Collections.Generic;

using ElleVo.Common.Interfaces;
using ElleVo.Framework.Services;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkServices.DataService;

using Newtonsoft.Json;

#pragma warning disable 1591

namespace ElleVo.NetworkService.Models
{
    // tracking blobs for ship projects shared assets
    public interface IUpdateBlobs
    {
        void DownloadFiles(IReadOnlyList<IDbBlob> blobs);
    }
}
