/*
 * Keeps a map layer's children in step with a background service, giving each background one child
 * map layer and one view model. The constructor adds a child for every background already listed,
 * then subscribes to the service's add and remove events. Their handlers pass the change to Invoke
 * at Normal dispatcher priority. Dispose unsubscribes, removes each background still listed and
 * then calls the base Dispose.
 */
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Backgrounds.Models;
using System;
using System.Xml.Linq;
using ElleVo.Backgrounds.Views;
using System.Windows.Threading;
using ElleVo.Common.Events;

namespace ElleVo.Backgrounds.ViewModels
{
    public class BackgroundsMapLayerViewModel : MapLayerViewModel
    {
        /// <summary>
        /// Returned as this layer's XName.
        /// </summary>
        internal const string SerializationName = "Backgrounds";

        public BackgroundsMapLayerViewModel(MapLayer mapLayer, IMapBackgroundService mapBackgroundService)
            : base(mapLayer)
        {
            // A null service is rejected before any child layer is created or any event is
            // subscribed.
            if (mapBackgroundService == null)
            {
                throw new ArgumentNullException();
            }
            this.MapBackgroundService = mapBackgroundService;
            foreach (var mapLayerItem in mapBackgroundService.Backgrounds)
            {
                AddBackgroundLayer(mapLayerItem);
            }
            mapBackgroundService.ItemAdded += OnBackgroundAdded;
            mapBackgroundService.ItemRemoved += OnBackgroundRemoved;
        }

        public override XName XName
        {
            get
            {
                return SerializationName;
            }
        }

        public IMapBackgroundService MapBackgroundService { get; }

        private void OnBackgroundAdded(object sender, EventArgs<Background> e)
        {
            Invoke(() =>
            {
                AddBackgroundLayer(e.Value);
            }, DispatcherPriority.Normal);
        }

        private void OnBackgroundRemoved(object sender, EventArgs<Background> e)
        {
            Invoke(() =>
           {
               RemoveBackgroundLayer(e.Value);
           }, DispatcherPriority.Normal);
        }

        private void AddBackgroundLayer(Models.Background background)
        {
            // The background's Id becomes the child layer's key, and removal later finds both the
            // layer and its view model by that key.
            var mapLayer = base.MapLayer.CreateMapLayer(background.Name, background.Id);
            mapLayer.IsHitTestVisible = false;
            var mapLayerViewModel = BackgroundMapLayerViewModelFactory.Create(mapLayer, background);
            // The view model is registered before its layer is added to the parent layer.
            base.AddMapLayerViewModel(mapLayerViewModel);
            base.MapLayer.AddMapLayer(mapLayer);
        }

        private void RemoveBackgroundLayer(Background background)
        {
            // A null background is ignored.
            if (background != null)
            {
                base.MapLayer.RemoveMapLayer(background.Id);
                base.RemoveMapLayerViewModel(background.Id);
            }
        }

        public override void Dispose()
        {
            // Unsubscribing first means no event handler can add or remove children while the loop
            // below removes them.
            MapBackgroundService.ItemAdded -= OnBackgroundAdded;
            MapBackgroundService.ItemRemoved -= OnBackgroundRemoved;
            foreach (var backgroundItem in MapBackgroundService.Backgrounds)
            {
                RemoveBackgroundLayer(backgroundItem);
            }
            base.Dispose();
        }
    }

    static class BackgroundMapLayerViewModelFactory
    {
        public static BackgroundMapLayerViewModel Create(MapLayer maplayer, Background background)
        {
            // Only these two background types are supported; any other type throws, including when
            // the constructor or the added handler runs.
            if (background as AutoCadBackground != null) return new AutoCadBackgroundMapLayerViewModel(maplayer, (AutoCadBackground)background);
            if (background as ShapeFileBackground != null) return new ShapeFileBackgroundMapLayerViewModel(maplayer, (ShapeFileBackground)background);
            throw new NotImplementedException();
        }
    }
}
