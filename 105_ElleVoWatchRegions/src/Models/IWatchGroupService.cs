/*
 * Adds editing and lifecycle to the watch group provider: adding and removing groups, replacing
 * the service config, loading, unloading and saving.
 */
using ElleVo.AppCore.Alerts.Models;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NetworkService.Models;
using ElleVo.ResourceLibrary.Models;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.ComponentModel.Composition;
using System.Windows;

namespace ElleVo.WatchRegions.Models
{
    internal interface IWatchGroupService : IWatchGroupProvider
    {
        WatchGroupServiceConfig Config { get; }

        void AddWatchGroup(WatchGroup watchGroup);

        void RemoveWatchGroup(WatchGroup watchGroup);

        void UpdateConfig(WatchGroupServiceConfig config);

        /// <summary>
        /// In WatchGroupService, Load first clears existing groups and then starts periodic
        /// evaluation; Unload stops it.
        /// </summary>
        void Load();

        void Unload();

        void SaveConfig();
    }
}
