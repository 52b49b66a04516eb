/*
 * Offers a polyline processing step, exported through MEF as an IProcessPolyline, that adds a
 * drawn polyline to the exclusion zone service's watch group. Process hands the polyline to an
 * AddPolylineToWatchGroup built once in the constructor and passes on its results. After the
 * caller has enumerated all of them, it marks the exclusion config as updated, re-applies it and
 * saves it.
 */
using Caliburn.Micro;
using ElleVo.Common.Cad;
using ElleVo.Common.Interfaces;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Guidance;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace ElleVo.WatchRegions.Models
{
    [Export(typeof(IProcessPolyline))]
    class ExclusionZoneProcessPolyline : IProcessPolyline, IUniqueName
    {
        private static readonly Guid UniqueId = new Guid("2AE53008-4E88-4244-BE67-01738E54DDE6");
        private readonly IExclusionZoneService exclusionZoneService;
        private readonly IGuidanceObjectService guidanceObjectService;
        private readonly UserGuidanceService guidanceService;
        private readonly AddPolylineToWatchGroup watchGroupReference;

        [ImportingConstructor]
        public ExclusionZoneProcessPolyline(IExclusionZoneService exclusionZoneService,
            IGuidanceObjectService guidanceObjectService, 
            UserGuidanceService guidanceService)
        {
            this.exclusionZoneService = exclusionZoneService;
            this.guidanceObjectService = guidanceObjectService;
            this.guidanceService = guidanceService;
            // Captures the watch group the service exposes at construction, and every later
            // Process call uses that same step.
            watchGroupReference = new AddPolylineToWatchGroup(exclusionZoneService.WatchGroup);
        }

        public Guid Id => UniqueId;

        public string Name => "Exclusion Zone";

        public string Description => String.Empty;

        /// <summary>
        /// Yields nothing, so this step has no sub-steps.
        /// </summary>
        public IEnumerable<IProcessPolyline> Children { get { yield break; } }

        public IEnumerable<IResult> Process(PolylineEntity polyline)
        {
            foreach (var result in watchGroupReference.Process(polyline))
            {
                yield return result;
            }

            // As for picked coordinates, the exclusion config is then flagged, re-applied and saved.
            var config = exclusionZoneService.GetConfig();
            // Because Process is an iterator, these three calls run only if the caller keeps
            // enumerating past the last yielded result; a caller that stops early skips the save.
            exclusionZoneService.IsUpdated = true;
            exclusionZoneService.UpdateConfig(config);
            exclusionZoneService.SaveConfig();
        }

        public bool CanProcess(PolylineEntity polyline)
        {
            // Accepts exactly the polylines the watch group step accepts.
            return watchGroupReference.CanProcess(polyline);
        }
    }
}
