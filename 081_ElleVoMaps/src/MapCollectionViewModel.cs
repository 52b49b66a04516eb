/*
 * Keeps a list of map-layer view models in step with the shared MapCollection. The constructor
 * subscribes to its CollectionChanged event. Added maps are handed to the subclass through
 * OnMapAdded, and removed maps have their view models disposed and dropped. Dispose unsubscribes
 * and disposes every view model still held.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Maps
{
    public abstract class MapCollectionViewModel : IDisposable
    {
        private readonly bool handlerRegistered;

        protected MapCollectionViewModel()
        {
            if (!handlerRegistered)
            {
                handlerRegistered = true;
                MapCollection.Instance.CollectionChanged += OnMapCollectionChanged;
            }
            ViewModels = new List<MapLayerViewModel>();
        }

        protected virtual void OnMapCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled; Replace, Move and Reset notifications do nothing.
            // An exception for one map is caught and discarded, so the remaining maps in the same
            // notification are still processed.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (Map map in e.NewItems)
                    {
                        try
                        {
                            OnMapAdded(map);
                        }
                        catch
                        {
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (Map map in e.OldItems)
                    {
                        try
                        {
                            RemoveMap(map);
                        }
                        catch
                        {
                        }
                    }
                    break;
            }
        }

        protected abstract void OnMapAdded(Map map);

        protected virtual void OnMapRemoved(Map map) { }

        protected void RemoveMap(Map map)
        {
            // ToList takes a snapshot, so matching view models can be removed from ViewModels
            // during the loop. Matching is by map Id, not by reference.
            foreach (var vm in ViewModels.Where(vm => vm.MapLayer.Map.Id == map.Id).ToList())
            {
                vm.Dispose();
                ViewModels.Remove(vm);
            }
            OnMapRemoved(map);
        }

        public List<MapLayerViewModel> ViewModels { get; private set; }

        public virtual void Dispose()
        {
            MapCollection.Instance.CollectionChanged -= OnMapCollectionChanged;

            foreach (var mapLayerViewModel in ViewModels)
            {
                mapLayerViewModel.Dispose();
            }
            ViewModels.Clear();
        }
    }
}
