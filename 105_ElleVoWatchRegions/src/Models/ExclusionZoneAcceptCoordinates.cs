/*
 * Exposes the exclusion zone service's watch group as a coordinate target. Each call is forwarded
 * to a WatchGroupAcceptCoordinates that wraps that group. Each Process then pushes the service's
 * config back through the service, marks it updated and saves it. Children is an empty list rather
 * than null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using Object = System.Object;

namespace ElleVo.WatchRegions.Models
{
    [Export(typeof(IAcceptCoordinates))]
    class ExclusionZoneAcceptCoordinates : IAcceptCoordinates
    {
        private readonly IExclusionZoneService exclusionZoneService;
        private readonly WatchGroupAcceptCoordinates watchGroupAcceptCoordinates;

        [ImportingConstructor]
        public ExclusionZoneAcceptCoordinates(IExclusionZoneService exclusionZoneService)
        {
            this.exclusionZoneService = exclusionZoneService;
            watchGroupAcceptCoordinates = new WatchGroupAcceptCoordinates(exclusionZoneService.WatchGroup);
            Children = new List<IAcceptCoordinates>();
        }
        public string DisplayName => "Exclusion Zones";
        public IReadOnlyList<IAcceptCoordinates> Children { get; }

        public bool CanProcess(Projected2D coordinate)
        {
            return watchGroupAcceptCoordinates.CanProcess(coordinate);
        }

        public void Process(Projected2D coordinate)
        {
            watchGroupAcceptCoordinates.Process(coordinate);
            UpdateConfig();
        }
        public bool CanProcess(IList<Projected2D> coordinates)
        {
            return watchGroupAcceptCoordinates.CanProcess(coordinates);
        }

        /// <summary>
        /// Reads the current config, sets IsUpdated, feeds the config back through UpdateConfig and
        /// then saves. It runs after the forwarded Process returns, including when that call added
        /// no region.
        /// </summary>
        private void UpdateConfig()
        {
            var config = exclusionZoneService.GetConfig();
            exclusionZoneService.IsUpdated = true;
            exclusionZoneService.UpdateConfig(config);
            exclusionZoneService.SaveConfig();
        }

        public void Process(IList<Projected2D> coordinates)
        {
            watchGroupAcceptCoordinates.Process(coordinates);
            UpdateConfig();
        }

        public void Dispose()
        {
            // Disposes the inner wrapper, which this object created itself.
            watchGroupAcceptCoordinates.Dispose();
        }
    }
}
