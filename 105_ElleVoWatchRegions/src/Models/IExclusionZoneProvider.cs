/*
 * Read-only view of an exclusion zone: the watch group it applies to, the items it excludes, and
 * its local config, plus inherited naming and config-change members.
 */
using ElleVo.AppCore.Alerts.Models;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Guidance.Models;
using ElleVo.Maps;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NetworkService.Models;
using ElleVo.ResourceLibrary.Models;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.ComponentModel.Composition;

namespace ElleVo.WatchRegions.Models
{
    internal interface IExclusionZoneProvider : IUniqueName, IConfigChanged
    {
        WatchGroup WatchGroup { get; }

        ExcludedItems ExcludedItems { get; }

        /// <summary>
        /// Returns the LocalExclusionConfig type that the service's second UpdateConfig overload
        /// accepts.
        /// </summary>
        LocalExclusionConfig GetConfig();
    }
}
