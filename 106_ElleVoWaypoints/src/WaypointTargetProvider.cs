/*
 * Offers the active waypoints of the imported waypoint service as targets, under the localized
 * Waypoints name and a fixed id, with an empty description.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ElleVo.Common.Interfaces;

namespace ElleVo.Waypoints
{
    [Export(typeof(ITargetProvider))]
    internal class WaypointTargetProvider : ITargetProvider, IUniqueName
    {
        private static readonly Guid UniqueId = new Guid("2628CDEF-3DCC-4838-9EBE-FDA0F2102E18");
        private readonly IWaypointService waypointService;

        [ImportingConstructor]
        public WaypointTargetProvider(IWaypointService waypointService)
        {
            this.waypointService = waypointService;
        }

        #region ITargetProvider Members

        public Guid Id => UniqueId;
        public string Name => LocalizedResources.Strings.Waypoints;
        public string Description => string.Empty;
        /// <summary>
        /// Where is lazy, so each enumeration takes a fresh snapshot and reflects current Active
        /// flags.
        /// </summary>
        public IEnumerable<ITarget> Targets => waypointService.Waypoints.Where(s => s.Active);

        #endregion
    }
}
