/*
 * Base class that subscribes to the shared Map3DxCollection singleton and forwards each added map
 * to the abstract OnMapAdded and each removed map, through RemoveMap, to the overridable
 * OnMapRemoved. The subscription is made in the constructor and detached in Dispose, so an
 * override of Dispose that skips the base call leaves the handler on the singleton. Other
 * collection actions, such as Reset or Replace, are ignored.
 */
using System;
using System.Collections.Specialized;

namespace ElleVo.Maps3DX.ViewModels
{
    public abstract class Map3DxCollectionViewModel : IDisposable
    {
        protected static TimeSpan DefaultUiUpdateInterval = TimeSpan.FromSeconds(0.5);
        readonly bool handlerRegistered;

        protected abstract void OnMapAdded(MapControlModel map);

        protected Map3DxCollectionViewModel() {
            if (!handlerRegistered) {
                handlerRegistered = true;
                Map3DxCollection.Instance.CollectionChanged += OnMapCollectionChanged;
            }
        }

        protected virtual void OnMapCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.Action == NotifyCollectionChangedAction.Add)
                foreach (MapControlModel map in e.NewItems) {
                    // Exceptions thrown for one map are swallowed, so the remaining maps in the
                    // same notification are still handled.
                    try { OnMapAdded(map); } catch { }
                }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
                foreach (MapControlModel map in e.OldItems) {
                    try { RemoveMap(map); } catch { }
                }
        }
        protected virtual void OnMapRemoved(MapControlModel map) {
        }

        protected void RemoveMap(MapControlModel map) => OnMapRemoved(map);

        public virtual void Dispose() {
            Map3DxCollection.Instance.CollectionChanged -= OnMapCollectionChanged;
        }
    }
}
