/*
 * Adds two explorer entries, one for exclusion zones and one for watch groups, each with a title,
 * an icon and a factory that builds a new configuration screen from the given services.
 */
using ElleVo.Modules.Explorer.Models;
using ElleVo.ResourceLibrary.fa;
using ElleVo.WatchRegions.Models;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;

namespace ElleVo.WatchRegions.ViewModels
{
    class ExclusionZoneServiceExplorerItem :ExplorerItem
    {
        private readonly IExclusionZoneService _exclusionZoneService;
        /// <summary>
        /// The lambda captures the services, so each time the base class invokes it a new
        /// ExclusionZonesConfigViewModel is built that loads the current settings.
        /// </summary>
        public ExclusionZoneServiceExplorerItem(IExclusionZoneService exclusionZoneService, IGuidanceObjectService guidanceObjectService, IGuidanceServiceEx guidanceService) : base("Exclusion Zones", () => new ExclusionZonesConfigViewModel(exclusionZoneService, guidanceObjectService, guidanceService))
        {
            _exclusionZoneService = exclusionZoneService;
            SymbolContent = new FontAwesome { Icon = FontAwesomeIcon.FaAnchorSolid };
        }
    }

    class WatchGroupServiceExplorerItem : ExplorerItem
    {
        private readonly IWatchGroupService _watchGroupService;
        /// <summary>
        /// Same pattern as the exclusion zone entry, building a WatchGroupsConfigViewModel from the
        /// watch group service instead.
        /// </summary>
        public WatchGroupServiceExplorerItem(IWatchGroupService watchGroupService, IGuidanceObjectService guidanceObjectService, IGuidanceServiceEx guidanceService) : base("Watch Groups", () => new WatchGroupsConfigViewModel(watchGroupService, guidanceObjectService, guidanceService))
        {
            _watchGroupService = watchGroupService;
            SymbolContent = new FontAwesome { Icon = FontAwesomeIcon.FaBullseyeSolid };
        }

    }
}
