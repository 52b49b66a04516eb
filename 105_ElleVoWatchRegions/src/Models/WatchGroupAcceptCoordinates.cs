/*
 * Adds regions to one existing watch group. Each Process asks for a region through the dialog. If
 * one is returned, it applies a config built from the group's current config plus that region.
 */
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;

namespace ElleVo.WatchRegions.Models
{
    class WatchGroupAcceptCoordinates : IAcceptCoordinates
    {
        private readonly WatchGroup watchGroup;

        public WatchGroupAcceptCoordinates(WatchGroup watchGroup)
        {
            this.watchGroup = watchGroup;
            Children = null;
        }

        /// <summary>
        /// Falls back to an empty string when the group has no name.
        /// </summary>
        public string DisplayName => watchGroup.Name ?? "";

        public WatchGroup WatchGroup => watchGroup;

        public IReadOnlyList<IAcceptCoordinates> Children { get; }

        public bool CanProcess(Projected2D coordinate)
        {
            return true;
        }

        public void Process(Projected2D coordinate)
        {
            var region = coordinate.ToRegionConfig();
            if (region == null)
            {
                return;
            }

            // A new config is built from the current one and handed to UpdateConfig, rather than
            // the region being added to watchGroup.Config directly.
            var config = new WatchGroupConfig(watchGroup.Config);
            config.Regions.Add(region);
            watchGroup.UpdateConfig(config);
        }

        public bool CanProcess(IList<Projected2D> coordinates)
        {
            // Accepts any list, unlike the create-new target, which needs two or more points.
            return true;
        }

        public void Process(IList<Projected2D> coordinates)
        {
            var region = coordinates.ToRegionConfig();
            if (region == null)
            {
                return;
            }

            var config = new WatchGroupConfig(watchGroup.Config);
            config.Regions.Add(region);
            watchGroup.UpdateConfig(config);
        }


        public void Dispose()
        {
            
        }
    }
}
