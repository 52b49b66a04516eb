/*
 * Offers an "Add To" polyline action that does no processing of its own: CanProcess always returns
 * false and Process yields nothing. Its Children property maps every watch group from the injected
 * IWatchGroupService to an AddPolylineToWatchGroup, which carries the per-group action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using System.ComponentModel.Composition;

using Caliburn.Micro;
using ElleVo.Common.Cad;
using ElleVo.Common.Interfaces;
using ElleVo.WatchRegions.ViewModels;
using ElleVo.NavViewCore;





namespace ElleVo.WatchRegions.Models
{
    class AddPolylineToExisting : IProcessPolyline, IUniqueName
    {
        private readonly IWatchGroupService watchGroupService;
        static readonly Guid UniqueId = new Guid("{04500949-1D65-4DB6-A0C0-E1B5F78A90C3}");
        [ImportingConstructor]
        public AddPolylineToExisting(IWatchGroupService watchGroupService)
        {
            this.watchGroupService = watchGroupService;
        }
        public Guid Id => UniqueId;

        public string Name => "Add To";



        /// <summary>
        /// Evaluated lazily on each enumeration, so the child list follows the service's current
        /// watch groups and builds new wrapper objects every time.
        /// </summary>
        public IEnumerable<IProcessPolyline> Children => watchGroupService.WatchGroups.Select(watchGroup => new AddPolylineToWatchGroup(watchGroup));


        public string Description => string.Empty;

        public IEnumerable<IResult> Process(PolylineEntity polyline)
        {
            yield break;
        }

        public bool CanProcess(PolylineEntity polyline)
        {
            return false;
        }
    }
}
