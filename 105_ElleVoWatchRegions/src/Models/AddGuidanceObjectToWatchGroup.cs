/*
 * Adds a line region, built from a selected guidance line, to the one watch group given at
 * construction. It builds a new config from the group's current config, appends the region and
 * hands the config back to the group. Only supervisors may use it. Process is an iterator, so its
 * work runs only when its result is enumerated.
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
    class AddGuidanceObjectToWatchGroup : IProcessGuidanceObject, IUniqueName
    {
        /// <summary>
        /// Fixed identifier returned by Id and shared by every instance of this class.
        /// </summary>
        private static readonly Guid UniqueId = new Guid("15489F04-C655-4FED-B919-EA5AB9A919EB");
        readonly WatchGroup watchGroup;

        [ImportingConstructor]
        public AddGuidanceObjectToWatchGroup(WatchGroup watchGroup)
        {
            this.watchGroup = watchGroup;
        }
        public Guid Id { get { return UniqueId; } }

        public string Name { get { return watchGroup.Name + ": "; } }

        public string Description { get { return string.Empty; } }

        public IEnumerable<IProcessGuidanceObject> Children { get { yield break; } }

        public bool CanProcess(IGuidanceObject polyline)
        {
            // Supervisors get any non-null object through here, including non-lines, for which
            // Process then yields nothing.
            return polyline != null && Security.IsSupervisor;
        }

        public IEnumerable<IResult> Process(IGuidanceObject guidanceObject)
        {
            var line = guidanceObject as Guidance3DLine;
            if (line == null)
                yield break;
            // The region gets a fresh id, stores the source object's id as its data source, and
            // has a buffer of Length.FromProjected2D(50).
            var region = new RegionConfig
            {
                Id = Guid.NewGuid(),
                BufferDistance = Length.FromProjected2D(50),
                DataSourceId = guidanceObject.Id,
                GeometrySource = GeometrySource.Line,
                IsEnabled = true,
                Name = line.Name
            };
            if (region == null)
                yield break;
            var config = new WatchGroupConfig(watchGroup.Config);
            config.Regions.Add(region);
            watchGroup.UpdateConfig(config);
            yield break;
        }
    }
}
