/*
 * Builds a "Waypoints" group layer on one map and a child layer for each waypoint category.
 * Collection events from the waypoint service, and changes to single waypoints reported through
 * Handle, first bring the category layers in line with the service's current category list.
 * Collection events are then forwarded to every category view model. Entries are keyed by a GUID
 * derived from the service Id and the category name, so a category can be found again when it is
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ElleVo.Common.Helpers;
using ElleVo.Maps3DX;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Waypoints.Events;

namespace ElleVo.Waypoints.ViewModels
{
    public class WaypointsMap3DxViewModel : IDisposable, IHandleWaypointChanges
    {
        public MapControlModel Map3Dx { get; }
        private readonly IWaypointService waypointService;
        private readonly GroupLayer layer;
        private List<string> categoryList;

        private readonly Dictionary<Guid, WaypointsCategoryMap3DxViewModel> vmDictionary = new Dictionary<Guid, WaypointsCategoryMap3DxViewModel>();

        public WaypointsMap3DxViewModel(MapControlModel map3Dx, IWaypointService waypointService)
        {
            // The constructor and the handlers must run on the UI thread when an Application
            // exists; VerifyAccess throws otherwise.
            Application.Current?.Dispatcher.VerifyAccess();

            Map3Dx = map3Dx;
            this.waypointService = waypointService;
            layer = map3Dx.AddLayer(waypointService.Id, "Waypoints");
            waypointService.CollectionChanged += OnWaypointCollectionChanged;

            categoryList = new List<string>();
            categoryList.AddRange(waypointService.Categories.ToList());
            foreach (var category in categoryList)
            {
                AddCategoryLayer(category);
            }
        }

        private void OnWaypointCollectionChanged(object sender, WaypointCollectionChangedEventArgs e)
        {
            Application.Current?.Dispatcher?.VerifyAccess();
            // Categories are synchronised first, so the event below also reaches any newly created
            // category layers.
            CheckCategoryLayers(waypointService.Categories.ToList());

            foreach (var map3DxViewModel in vmDictionary.Values)
            {
                map3DxViewModel.HandleWaypointCollectionChanged(e);
            }
        }

        /// <summary>
        /// SequenceEqual is order-sensitive, so a reorder also triggers a rebuild; for example,
        /// going from A,B to A,B,C removes A and B and then adds A, B and C again.
        /// </summary>
        private void CheckCategoryLayers(List<string> newList)
        {
            if (categoryList.SequenceEqual(newList))
            {
                // nothing has changed
                return;
            }

            foreach (var category in categoryList)
            {
                RemoveCategoryLayer(category);
            }
            foreach (var category in newList)
            {
                AddCategoryLayer(category);
            }

            categoryList.Clear();
            categoryList.AddRange(newList);

        }

        private void AddCategoryLayer(string category)
        {
            // The same derived GUID names the child layer and keys the dictionary, which is how
            // RemoveCategoryLayer finds it.
            var mapLayer = layer.AddChildGroupLayer(GuidUtility.Create(waypointService.Id,category), category);
            vmDictionary.Add(GuidUtility.Create(waypointService.Id,category), new WaypointsCategoryMap3DxViewModel(mapLayer, this, waypointService, waypointService.FileSyncService, category));  
        }

        private void RemoveCategoryLayer(string category)
        {
            var id = GuidUtility.Create(waypointService.Id, category);
            if (vmDictionary.TryGetValue(id, out var map3DxViewModel))
            {
                map3DxViewModel.Dispose();
                vmDictionary.Remove(id);
            }
        }

        public void Dispose()
        {
            waypointService.CollectionChanged -= OnWaypointCollectionChanged;

            foreach (var map3DxViewModel in vmDictionary.Values)
            {
                map3DxViewModel.Dispose();
            }
            vmDictionary.Clear();
        }

        /// <summary>
        /// Called by each waypoint entry when its waypoint changes, since an edited category can
        /// change the category list.
        /// </summary>
        public void Handle(Waypoint waypoint)
        {
            Application.Current?.Dispatcher?.VerifyAccess();
            CheckCategoryLayers(waypointService.Categories.ToList());
        }
    }
}
