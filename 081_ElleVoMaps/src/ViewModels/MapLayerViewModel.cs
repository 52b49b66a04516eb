/*
 * Base view model for one node in a tree of map layers. It wraps a MapLayer, stores itself in that
 * layer's Tag, and keeps lists of child layer view models and child entity layer view models.
 * Child layers are created and attached through the wrapped MapLayer, and their view models are
 * registered separately with the Add methods. The Remove methods dispose a view model, and the
 * RemoveAndCleanup variants also detach its layer. Projection changes reach each entity layer view
 * model on the dispatcher captured at construction. Dispose tears down the whole subtree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Maps.ViewModels
{
    public abstract class MapLayerViewModel : BindableObject, IDisposable
    {
        protected Dispatcher currentDispatcher;

        protected List<MapLayerViewModel> mapLayerViewModels;
        protected List<MapEntityLayerViewModel> mapEntityLayerViewModels;

        protected MapLayerViewModel(MapLayer mapLayer)
        {
            if (mapLayer == null)
            {
                throw new ArgumentNullException();
            }

            MapLayer = mapLayer;
            // Lets code that holds only the MapLayer reach this view model through Tag.
            mapLayer.Tag = this;

            // Captures the dispatcher of the constructing thread; Invoke, BeginInvoke and
            // projection handling all run their work on it.
            if (Dispatcher.CurrentDispatcher != null)
                currentDispatcher = Dispatcher.CurrentDispatcher;

            // Unsubscribed in Dispose; until then the map's projection holds a reference to this
            // object through the handler.
            MapLayer.Map.Projection.Changed += OnProjectionChanged;

            mapLayerViewModels = new List<MapLayerViewModel>();
            mapEntityLayerViewModels = new List<MapEntityLayerViewModel>();
        }

        public MapLayer MapLayer { get; }
       
        [Browsable(false)]
        public Guid Id => MapLayer.Id;

        [Browsable(false)]
        public string Name
        {
            get => MapLayer.LayerName;
            set => MapLayer.LayerName = value;
        }

        public bool Visible
        {
            // Only Visibility.Visible reads as true; setting false gives Collapsed, so the layer
            // also takes no layout space.
            get => MapLayer.Visibility == Visibility.Visible;
            set => MapLayer.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }


        public MapLayer CreateMapLayer(string layerName, Guid id)
        {
            // Only the MapLayer is created and attached, with no view model; callers wrap it and
            // register the wrapper with AddMapLayerViewModel.
            var mapLayer = MapLayer.CreateMapLayer(layerName, id);

            MapLayer.AddMapLayer(mapLayer);

            return mapLayer;
        }

        public MapLayer CreateMapLayer(IUniqueName item)
        {
            var mapLayer = MapLayer.CreateMapLayer(item.Name, item.Id);

            MapLayer.AddMapLayer(mapLayer);

            return mapLayer;
        }
        
        public void AddMapLayerViewModel(MapLayerViewModel item)
        {
            // Null is ignored here, whereas the entity layer methods throw ArgumentNullException
            // for null.
            if (item == null)
                return;

            mapLayerViewModels.Add(item);
        }

        public void RemoveMapLayerViewModel(Guid id)
        {
            var mlvm = mapLayerViewModels.FirstOrDefault(i => i.Id == id);
            if (mlvm != null)
                RemoveMapLayerViewModel(mlvm);
        }
        
        public void RemoveMapLayerViewModel(MapLayerViewModel item)
        {
            if (item == null)
                return;

            // The view model is dropped and disposed, but its MapLayer stays attached to this
            // layer; RemoveAndCleanupMapLayerViewModel also detaches it.
            mapLayerViewModels.Remove(item);
            item.Dispose();
        }
        
        public void RemoveAndCleanupMapLayerViewModel(Guid id)
        {
            // An unknown Id does nothing; the MapLayer is detached before its view model is
            // disposed.
            var mlvm = mapLayerViewModels.FirstOrDefault(i => i.Id == id);
            if (mlvm == null)
                return;

            MapLayer.RemoveMapLayer(mlvm.MapLayer);

            mapLayerViewModels.Remove(mlvm);
            mlvm.Dispose();
        }

        public MapEntityLayer CreateEntityLayer(string layerName, Guid id)
        {
            var mapEntityLayer = MapLayer.CreateEntityLayer(layerName, id);

            MapLayer.AddLayer(mapEntityLayer);

            return mapEntityLayer;
        }

        public MapEntityLayerEx CreateEntityLayer(IUniqueName item)
        {
            var mapEntityLayer = MapLayer.CreateEntityLayer(item);

            MapLayer.AddLayer(mapEntityLayer);

            return mapEntityLayer;
        }

        public void AddMapEntityLayerViewModel(MapEntityLayerViewModel item)
        {
            if (item == null)
            {
                throw new ArgumentNullException();
            }

            mapEntityLayerViewModels.Add(item);
        }
        
        public void RemoveMapEntityLayerViewModel(MapEntityLayerViewModel item)
        {
            if (item == null)
            {
                throw new ArgumentNullException();
            }

            mapEntityLayerViewModels.Remove(item);
            item.Dispose();
        }

        public void RemoveAndCleanupMapEntityLayerViewModel(Guid id)
        {
            var melvm = mapEntityLayerViewModels.FirstOrDefault(i => i.Id == id);
            if (melvm == null)
            {
                return;
            }

            // Same order as for map layers: the entity layer is detached, then its view model is
            // removed and disposed.
            MapLayer.RemoveLayer(melvm.EntityLayer, true);

            mapEntityLayerViewModels.Remove(melvm);
            melvm.Dispose();
        }

        // HELPERS

        protected void Invoke(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            // Runs the action through InvokeIfRequired on the captured dispatcher at the given
            // priority.
            currentDispatcher.InvokeIfRequired(action, priority);
        }

        protected void BeginInvoke(Action action)
        {
            // Queues the action on the captured dispatcher and returns at once without waiting.
            currentDispatcher.BeginInvoke(action);
        }

        // EVENT HANDLERS

        protected virtual void OnProjectionChanged(object sender, EventArgs<int> e)
        {
            // The loop is queued rather than run inside the event call, so each entity layer view
            // model's HandleProjectionChanged runs on the captured dispatcher's thread after the
            // event returns.
            BeginInvoke(() =>
            {
                foreach (var melvm in mapEntityLayerViewModels)
                {
                    melvm.HandleProjectionChanged();
                }
            });
        }

        // SERIALIZATION

        public virtual XName XName { get; }

        public virtual XElement ToXElement(XName name)
        {
            // The element name comes from the XName property, which is null unless a subclass
            // overrides it, and XElement throws for a null name. Id and Visible are written as
            // attributes, and children append their own elements.
            var xElement = new XElement(XName,
                new XAttribute("Id", Id),
                new XAttribute("Visible", Visible));

            foreach (var melvm in mapEntityLayerViewModels)
            {
                if (melvm.Visible)
                    continue;

                var xmelvm = melvm.ToXElement(melvm.XName);
                if (xmelvm != null)
                    xElement.Add(xmelvm);
            }

            foreach (var mlvm in mapLayerViewModels)
            {
                // Child map layer view models serialize recursively; a null result adds nothing.
                var xmlvm = mlvm.ToXElement(mlvm.XName);
                if (xmlvm != null)
                    xElement.Add(xmlvm);
            }

            return xElement;
        }
        
        public virtual void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // Only visibility is restored. A missing attribute means visible, and text that is not
            // a valid boolean makes the cast throw FormatException.
            Visible = element.Attribute("Visible") != null ? (bool)element.Attribute("Visible") : true;
        }

        // DISPOSE

        public virtual void Dispose()
        {
            // Unsubscribing first stops new projection handling from being queued for children
            // that are about to be disposed. Children are then disposed depth-first and the lists
            // cleared, so a second call only repeats the unsubscribe.
            MapLayer.Map.Projection.Changed -= OnProjectionChanged;

            foreach (var melvm in mapEntityLayerViewModels)
            {
                melvm.Dispose();
            }

            mapEntityLayerViewModels.Clear();


            foreach (var mlvm in mapLayerViewModels)
            {
                mlvm.Dispose();
            }

            mapLayerViewModels.Clear();
        }
    }
}
