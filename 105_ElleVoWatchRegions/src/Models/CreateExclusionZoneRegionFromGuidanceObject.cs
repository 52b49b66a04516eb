/*
 * Creates a line region from a selected guidance line and adds it to the watch group held by the
 * exclusion zone service. It then refreshes that service's config and saves it. Only supervisors
 * may use it, and only on Guidance3DLine objects. Process is an iterator, so nothing happens until
 * its result is enumerated, and it yields no results.
 */
using System;


using Caliburn.Micro;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Guidance;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using ElleVo.Guidance.Models;
using ElleVo.Common.Interfaces;
using ElleVo.Common;
using ElleVo.Common.Units;

namespace ElleVo.WatchRegions.Models
{
    class CreateExclusionZoneRegionFromGuidanceObject : IProcessGuidanceObject, IUniqueName
    {
        private static readonly Guid UniqueId = new Guid("DD6B5680-C99B-4A03-8CEE-9B3A2D1CA3CB");
        readonly IExclusionZoneService exclusionZoneService;
        readonly IGuidanceObjectService guidanceObjectService;
        readonly IGuidanceServiceEx guidanceService;

        [ImportingConstructor]
        public CreateExclusionZoneRegionFromGuidanceObject(IExclusionZoneService exclusionZoneService, IGuidanceObjectService guidanceObjectService, UserGuidanceService guidanceService)
        {
            this.exclusionZoneService = exclusionZoneService;
            this.guidanceObjectService = guidanceObjectService;
            this.guidanceService = guidanceService;
        }

        public Guid Id { get { return UniqueId; } }

        public string Name { get { return "Create New Exclusion Zone with: "; } }

        public string Description { get { return string.Empty; } }

        public IEnumerable<IProcessGuidanceObject> Children { get { yield break; } }

        public bool CanProcess(IGuidanceObject guidanceObject)
        {
            // Only a Guidance3DLine passes this check. Process depends on that, because it casts
            // without a null check and then reads line.Name.
            return guidanceObject is Guidance3DLine && Security.IsSupervisor;
        }

        public IEnumerable<IResult> Process(IGuidanceObject guidanceObject)
        {
            var line = guidanceObject as Guidance3DLine;
            // The region settings match the other two actions: a fresh id, the source object's id
            // as data source, line geometry, enabled, and a buffer of Length.FromProjected2D(50).
            var region = new RegionConfig
            {
                Id = Guid.NewGuid(),
                BufferDistance = Length.FromProjected2D(50),
                DataSourceId = guidanceObject.Id,
                GeometrySource = GeometrySource.Line,
                IsEnabled = true,
                Name = line.Name
            };
            // The region reaches the group through UpdateConfig, which receives a new
            // WatchGroupConfig built from the group's current config.
            var newConfig = new WatchGroupConfig(exclusionZoneService.WatchGroup.Config);
            newConfig.Regions.Add(region);
            exclusionZoneService.WatchGroup.UpdateConfig(newConfig);
            // After the group change, the service config is read back, flagged, applied to the
            // service and saved.
            var newconfig = exclusionZoneService.GetConfig();
            exclusionZoneService.IsUpdated = true;
            exclusionZoneService.UpdateConfig(newconfig);
            exclusionZoneService.SaveConfig();
            yield break;
        }
    }
}
