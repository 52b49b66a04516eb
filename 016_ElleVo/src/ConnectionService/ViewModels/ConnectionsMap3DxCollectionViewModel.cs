/*
 * Keeps one Connections3DxMap3DxItem for each 3DX map. One is built for every map in the shared
 * collection at construction and one for each map added later. When a map is removed, its item is
 * found by map reference, disposed and dropped, which releases that map's connection items and
 * subscription.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Maps3DX;
using ElleVo.Maps3DX.ViewModels;

namespace ElleVo.ConnectionService.ViewModels
{
    using System;
    using System.Diagnostics;

    internal class ConnectionsMap3DxCollectionViewModel : Map3DxCollectionViewModel
    {
        IConnectionService connectionService;

        List<Connections3DxMap3DxItem> mapModels;

        public ConnectionsMap3DxCollectionViewModel(IConnectionService connectionService)
        {
            this.connectionService = connectionService;

            this.mapModels = new List<Connections3DxMap3DxItem>();

            foreach (var map in Map3DxCollection.Instance)
            {
                AddMap(map);
            }
        }

        protected override void OnMapAdded(MapControlModel map3D)
        {
            AddMap(map3D);
        }

        protected override void OnMapRemoved(MapControlModel map3D)
        {
            // The item is matched to the removed map by reference.
            var vm = this.mapModels.FirstOrDefault(i => i.Map3D == map3D);
            if (vm != null)
            {
                vm.Dispose();
                this.mapModels.Remove(vm);
            }
        }

        private void AddMap(MapControlModel map3D)
        {
            try
            {
                var item = new Connections3DxMap3DxItem(map3D, connectionService);
                mapModels.Add(item);
            }
            catch (Exception ex)
            {
                // A map whose item fails to build is traced and left without a connections group.
                Trace.WriteLine("Error loading connections map 3dx" + ex);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
