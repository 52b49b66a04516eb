/*
 * Keeps one ConnectionsMap3DViewModel per 3D map. One is created for every map in the shared
 * collection at construction and one for each map added later. When a map is removed, its view
 * model is found, disposed and dropped from the list.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.ViewModels;

namespace ElleVo.ConnectionService.ViewModels
{
    internal class ConnectionsMap3DCollectionViewModel : Map3DCollectionViewModel
    {
        IConnectionService connectionService;

        List<ConnectionsMap3DViewModel> mapModels;

        public ConnectionsMap3DCollectionViewModel(IConnectionService connectionService)
        {
            this.connectionService = connectionService;

            this.mapModels = new List<ConnectionsMap3DViewModel>();

            foreach (var map in Maps3D.Map3DCollection.Instance)
            {
                AddMap(map);
            }
        }

        protected override void OnMapAdded(Map3D map3D)
        {
            AddMap(map3D);
        }

        protected override void OnMapRemoved(Map3D map3D)
        {
            // The view model is matched to the removed map by its Map3D reference.
            var vm = this.mapModels.FirstOrDefault(i => i.Map3D == map3D);
            if (vm != null)
            {
                vm.Dispose();
                this.mapModels.Remove(vm);
            }
        }

        private void AddMap(Map3D map3D)
        {
            try
            {
                var item = new ConnectionsMap3DViewModel(map3D, connectionService);
                mapModels.Add(item);
            }
            catch
            {
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
