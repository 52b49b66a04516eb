/*
 * Offers adding a drawn polyline to one existing watch group: the polyline is turned into a region
 * and added to that group's configuration. Each instance is bound to the one WatchGroup given to
 * its constructor, so one instance serves one group.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Cad;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace ElleVo.WatchRegions.Models
{
    //add a polyline to an existing watch group
    internal class AddPolylineToWatchGroup : IProcessPolyline, IUniqueName
    {
        private static readonly Guid UniqueId = new Guid("{A4E5FBC9-7B75-48E5-8C9B-0CF48EE7510F}");

        private readonly WatchGroup watchGroup;

        [ImportingConstructor]
        public AddPolylineToWatchGroup(WatchGroup watchGroup)
        {
            this.watchGroup = watchGroup;
        }

        public Guid Id => UniqueId;

        /// <summary>
        /// Used as the action's label; a group with no name gives an empty string instead of null.
        /// </summary>
        public string Name => watchGroup.Name ?? "";

        public string Description => string.Empty;

        public IEnumerable<IProcessPolyline> Children
        {
            get { yield break; }
        }

        public bool CanProcess(PolylineEntity polyline)
        {
            return polyline != null && Security.IsSupervisor;
        }

        /// <summary>
        /// The body runs only when the caller enumerates it, and it yields no results; a polyline
        /// that gives no region leaves the group unchanged.
        /// </summary>
        public IEnumerable<IResult> Process(PolylineEntity polyline)
        {
            //create region
            var region = polyline.ToRegionConfig();
            if (region == null)
            {
                yield break;
            }

            //update watch group
            var newConfig = new WatchGroupConfig(watchGroup.Config);
            newConfig.Regions.Add(region);

            watchGroup.UpdateConfig(newConfig);
        }
    }
}
