/*
 * Puts an Exclusion Zones layer on every map: maps already in MapCollection.Instance get one at
 * construction, and maps added later get one through OnMapAdded. Each layer is drawn at ZIndex 50
 * and owned by an ExclusionZonesMapLayerViewModel, which adds a child layer for the service's
 * watch group.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.WatchRegions.Models;
using System;
using System.Linq;
using System.Windows.Threading;
using System.Xml.Linq;

namespace ElleVo.WatchRegions.ViewModels
{
    class ExclusionZonesMapCollectionViewModel : MapCollectionViewModel
    {
        private readonly IExclusionZoneService watchGroupService;

        public ExclusionZonesMapCollectionViewModel(IExclusionZoneService watchGroupService)
        {
            this.watchGroupService = watchGroupService;
            // ToArray takes a snapshot, so the loop runs over a fixed list while layers are being
            // added.
            foreach (var map in MapCollection.Instance.ToArray())
                AddMap(map);
        }

        protected override void OnMapAdded(Map map)
        {
            AddMap(map);
        }

        private void AddMap(Map map)
        {
            var mapLayer = map.CreateMapLayer("Exclusion Zones", null);
            mapLayer.ZIndex = 50;
            map.AddLayer(mapLayer);
            ViewModels.Add(new ExclusionZonesMapLayerViewModel(mapLayer, watchGroupService));
        }
    }

    class ExclusionZonesMapLayerViewModel : MapLayerViewModel
    {
        public const string SerializationName = "ExclusionZones";
        private IExclusionZoneService ExclusionZoneService { get; }
        /// <summary>
        /// Throws ArgumentNullException for a null service before using it.
        /// </summary>
        public ExclusionZonesMapLayerViewModel(MapLayer mapLayer, IExclusionZoneService exclusionZoneService)
            : base(mapLayer)
        {
            ExclusionZoneService = exclusionZoneService ?? throw new ArgumentNullException();
            var watchGroup = exclusionZoneService.WatchGroup;
            AddWatchGroupEntity(watchGroup);
        }

        /// <summary>
        /// The child layer is created on the dispatcher at Background priority without blocking the
        /// caller, so it can appear after the constructor returns. It is named after the watch
        /// group and carries its Id.
        /// </summary>
        private void AddWatchGroupEntity(WatchGroup watchGroup)
        {
            currentDispatcher.InvokeWithoutBlocking(() =>
            {
                var newLayer = CreateMapLayer(watchGroup.Name, watchGroup.Id);
                AddMapLayerViewModel(new WatchGroupLayerViewModel(watchGroup, newLayer));
            }, DispatcherPriority.Background);
        }

        private void RemoveWatchGroupEntity(WatchGroup watchGroup)
        {
            currentDispatcher.InvokeWithoutBlocking(() =>
            {
                var toRemove = mapLayerViewModels.FirstOrDefault(i => i.Id == watchGroup.Id);
                if (toRemove != null)
                {
                    MapLayer.RemoveMapLayer(toRemove.MapLayer);
                    RemoveMapLayerViewModel(toRemove);
                }
            }, DispatcherPriority.Background);
        }

        /// <summary>
        /// Element name used when this layer is serialized to XML.
        /// </summary>
        public override XName XName => SerializationName;

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
