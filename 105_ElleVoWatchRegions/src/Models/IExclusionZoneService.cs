/*
 * Extends the exclusion zone provider with lifecycle and persistence: a service config, a settable
 * row version string and updated flag, and load, unload and save operations. It also has two
 * UpdateConfig overloads.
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
    internal interface IExclusionZoneService : IExclusionZoneProvider
    {
        ExclusionZoneServiceConfig Config { get; }

        string RowVersion { get; set; }

        bool IsUpdated { get; set; }

        void UpdateConfig(ExclusionZoneServiceConfig config);

        void Load();

        void Unload();

        void SaveConfig();

        /// <summary>
        /// Takes the local config type returned by GetConfig, unlike the service-wide overload
        /// above.
        /// </summary>
        void UpdateConfig(LocalExclusionConfig assetConfig);
    }
}
