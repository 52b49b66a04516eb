/*
 * Offers creating a new watch group from a drawn polyline, under the fixed label "Create New".
 * Process turns the polyline into a region and wraps it in a new config with a fresh Guid. It
 * shows the new group's config dialog, then registers the group with the watch group service and
 * saves the config. The guidance object service and guidance service are held only to be passed to
 * the new WatchGroup.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Cad;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Guidance;
using ElleVo.Guidance.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace ElleVo.WatchRegions.Models
{
    //create a new watch group from a polyline
    internal class CreateWatchGroupFromPolyline : IProcessPolyline, IUniqueName
    {
        private static readonly Guid UniqueId = new Guid("{CA6BD29C-4038-401D-847D-04D3ADD99CB2}");

        private readonly IWatchGroupService watchGroupService;
        private readonly IGuidanceObjectService guidanceObjectService;
        private readonly IGuidanceServiceEx guidanceService;

        [ImportingConstructor]
        public CreateWatchGroupFromPolyline(IWatchGroupService watchGroupService, IGuidanceObjectService guidanceObjectService, UserGuidanceService guidanceService)
            : base()
        {
            this.watchGroupService = watchGroupService;
            this.guidanceObjectService = guidanceObjectService;
            this.guidanceService = guidanceService;
        }

        public Guid Id => UniqueId;

        public string Name => "Create New";

        public string Description => string.Empty;

        public IEnumerable<IProcessPolyline> Children
        {
            get { yield break; }
        }

        public bool CanProcess(PolylineEntity polyline)
        {
            // Available only to supervisors, and only for a non-null polyline.
            return polyline != null && Security.IsSupervisor;
        }

        public IEnumerable<IResult> Process(PolylineEntity polyline)
        {
            //add region
            var region = polyline.ToRegionConfig();
            if (region == null)
            {
                yield break;
            }

            var config = new WatchGroupConfig(Guid.NewGuid()) { Regions = { region } };
            var newWatchGroup = new WatchGroup(config, guidanceObjectService, guidanceService);

            // Called before AddWatchGroup and SaveConfig, so the group is registered and saved
            // only after this call returns.
            newWatchGroup.ShowConfigDialog();

            watchGroupService.AddWatchGroup(newWatchGroup);
            watchGroupService.SaveConfig();
        }
    }
}
