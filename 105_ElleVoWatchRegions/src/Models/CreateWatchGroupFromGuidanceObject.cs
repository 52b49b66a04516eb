/*
 * Builds a new watch group around a single line region made from a selected guidance line. The
 * group's config dialog is shown, then the group is registered with the watch group service and
 * the service config is saved. Supervisors can pass any non-null object to CanProcess, but Process
 * yields nothing unless the object is a Guidance3DLine. All of this runs only when the sequence
 * returned by Process is enumerated.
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
    class CreateWatchGroupFromGuidanceObject : IProcessGuidanceObject, IUniqueName
    {
        /// <summary>
        /// Fixed identifier returned by Id and shared by every instance of this class.
        /// </summary>
        private static readonly Guid UniqueId = new Guid("A1B368D4-5F1B-4FEF-98A2-C4E9C24A4E5A");
        readonly IWatchGroupService watchGroupService;
        readonly IGuidanceObjectService guidanceObjectService;
        readonly IGuidanceServiceEx guidanceService;

        [ImportingConstructor]
        public CreateWatchGroupFromGuidanceObject(IWatchGroupService watchGroupService, IGuidanceObjectService guidanceObjectService, UserGuidanceService guidanceService)
        {
            this.watchGroupService = watchGroupService;
            this.guidanceObjectService = guidanceObjectService;
            this.guidanceService = guidanceService;
        }

        public Guid Id { get { return UniqueId; } }

        public string Name { get { return "Create New Watch Group with: "; } }

        public string Description { get { return string.Empty; } }

        public IEnumerable<IProcessGuidanceObject> Children { get { yield break; } }

        public bool CanProcess(IGuidanceObject polyline)
        {
            return polyline != null && Security.IsSupervisor;
        }

        public IEnumerable<IResult> Process(IGuidanceObject guidanceObject)
        {
            var line = guidanceObject as Guidance3DLine;
            if (line == null)
                yield break;
            var region = new RegionConfig
            {
                Id = Guid.NewGuid(),
                BufferDistance = Length.FromProjected2D(50),
                DataSourceId = guidanceObject.Id,
                GeometrySource = GeometrySource.Line,
                IsEnabled = true,
                Name = line.Name
            };
            // The new group's config gets its own fresh Guid, separate from the region's Id.
            var config = new WatchGroupConfig(Guid.NewGuid());
            config.Regions.Add(region);

            // The group receives the imported guidance services. Its dialog is shown before the
            // group is registered with the service and saved.
            var watchGroup = new WatchGroup(config, guidanceObjectService, guidanceService);
            watchGroup.ShowConfigDialog();
            watchGroupService.AddWatchGroup(watchGroup);
            watchGroupService.SaveConfig();
            yield break;
        }
    }
}
