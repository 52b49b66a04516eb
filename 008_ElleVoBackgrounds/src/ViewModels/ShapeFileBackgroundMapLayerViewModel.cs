/*
 * The constructor loads once. A file change runs that load again on the dispatcher, while a config
 * change only copies the opacity and queues a render. One entity layer is created per CAD layer
 * id. When the CAD layer is missing or the CRS differs from the map's, nothing is drawn until the
 * next file change.
 */
using System;
using ElleVo.Backgrounds.Models;
using ElleVo.Maps;

namespace ElleVo.Backgrounds.ViewModels
{
    /// <summary>
    /// Draws a shape file background as one entity layer, when the background's CRS is the map's.
    /// </summary>
    public class ShapeFileBackgroundMapLayerViewModel : BackgroundMapLayerViewModel
    {
        public ShapeFileBackgroundMapLayerViewModel(MapLayer mapLayer, ShapeFileBackground background)
            : base(mapLayer, background)
        {
            LoadBackground();
        }

        private ShapeFileBackground ShapeFileBackground => Background as ShapeFileBackground;

        protected override void LoadBackground()
        {
            // Copied before the early returns, so the opacity stays current even when nothing is
            // drawn.
            Opacity = Background.Opacity;

            var cadLayer = ShapeFileBackground.CadLayer;
            if (cadLayer == null || Background.CrsCode != MapLayer.Map.ProjectedCrsCode)
                return;

            // A repeated file change with the same CAD layer id adds no second entity layer.
            if (MapLayer.EntityLayers.ContainsKey(cadLayer.Id))
                return;

            var entityLayer = MapLayer.CreateEntityLayer(cadLayer.Name, cadLayer.Id);
            MapLayer.AddLayer(entityLayer);
            AddMapEntityLayerViewModel(new AutoCadMapEntityLayerViewModel(entityLayer, cadLayer));
            InvokeRender();
        }

        protected override void OnBackgroundFileChanged(object sender, EventArgs e)
        {
            BeginInvoke(LoadBackground);
        }

        protected override void OnBackgroundConfigChanged(object sender, EventArgs e)
        {
            BeginInvoke(() =>
            {
                Opacity = Background.Opacity;
                InvokeRender();
            });
        }
    }
}
