/*
 * Read-only source of watch groups, with events raised when a group is added or removed.
 */
using ElleVo.AppCore.Alerts.Models;
using ElleVo.Common.Interfaces;
using System.Collections.Generic;

namespace ElleVo.WatchRegions.Models
{
    internal interface IWatchGroupProvider : IUniqueName
    {
        IList<WatchGroup> WatchGroups { get; }

        event System.EventHandler<WatchGroupEventArgs> WatchGroupAdded;

        event System.EventHandler<WatchGroupEventArgs> WatchGroupRemoved;
    }
}
