/*
 * Turns picked coordinates into a brand new watch group. The region dialog builds a region from
 * the point or list, and a config with a fresh Guid holds that single region. The watch group's
 * own config dialog is then shown, after which the group is added to the service and the service
 * config is saved. Cancelling the region dialog stops the process before anything is created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;

namespace ElleVo.WatchRegions.Models
{
    class CreateNewWatchGroup : IAcceptCoordinates
    {
        private readonly IWatchGroupService watchGroupService;
        private readonly IGuidanceObjectService guidanceObjectService;
        private readonly IGuidanceServiceEx guidanceService;

        public CreateNewWatchGroup(IWatchGroupService watchGroupService, IGuidanceObjectService guidanceObjectService, UserGuidanceService guidanceService)
        {
            this.watchGroupService = watchGroupService;
            this.guidanceObjectService = guidanceObjectService;
            this.guidanceService = guidanceService;
            Children = null;
        }

        public string DisplayName => "New WatchGroup";

        public IReadOnlyList<IAcceptCoordinates> Children { get; }

        public bool CanProcess(Projected2D coordinate)
        {
            return true;
        }

        public void Process(Projected2D coordinate)
        {
            var region = coordinate.ToRegionConfig();
            // Null means the region dialog was not confirmed, so no group is created or saved.
            if (region == null)
            {
                return;
            }

            var config = new WatchGroupConfig(Guid.NewGuid()) { Regions = { region } };
            var watchGroup = new WatchGroup(config, guidanceObjectService, guidanceService);
            // The config dialog runs before AddWatchGroup, so the group enters the service with
            // whatever was set in that dialog.
            watchGroup.ShowConfigDialog();
            watchGroupService.AddWatchGroup(watchGroup);
            watchGroupService.SaveConfig();
        }

        public bool CanProcess(IList<Projected2D> coordinates)
        {
            if (coordinates == null)
            {
                return false;
            }
            // A line or polygon here needs at least two points: a list of one gives false, and two
            // or more gives true.
            return coordinates.Count > 1;
        }

        public void Process(IList<Projected2D> coordinates)
        {
            var region = coordinates.ToRegionConfig();
            if (region == null)
            {
                return;
            }

            var config = new WatchGroupConfig(Guid.NewGuid()) { Regions = { region } };
            var watchGroup = new WatchGroup(config, guidanceObjectService, guidanceService);
            watchGroup.ShowConfigDialog();
            watchGroupService.AddWatchGroup(watchGroup);
            watchGroupService.SaveConfig();
        }


        public void Dispose()
        {
            
        }
    }
}
