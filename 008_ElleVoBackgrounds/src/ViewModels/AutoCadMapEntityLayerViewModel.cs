/*
 * Wraps one CAD layer as a map entity layer whose color, opacity and visibility follow that CAD
 * layer. The constructor creates one brush from the layer color and uses it both as the layer's
 * default brush and as the foreground of the single entity that holds all the CAD entities, then
 * renders. Reset later copies any changed values across and renders again only when something
 * differed.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Cad;
using ElleVo.Common.Helpers;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;

namespace ElleVo.Backgrounds.ViewModels
{
    // a class to support changing the color of entities
    internal class AutoCadMapEntityLayerViewModel : MapEntityLayerViewModel
    {
        public static string SerializationName = "AutoCadMapEntityLayerVM";

        /// <summary>
        /// Shared by the entity layer and the CAD entity, so setting its Color in Reset recolors
        /// both without replacing either object.
        /// </summary>
        private readonly SolidColorBrush layerBrush;

        public AutoCadMapEntityLayerViewModel(MapEntityLayer layer, CadLayer acLayer) : base(layer)
        {
            CadLayer = acLayer;

            layerBrush = new SolidColorBrush(acLayer.Color);
            layer.DefaultBrush = layerBrush;
            entityLayer.Opacity = acLayer.Opacity;

            Name = acLayer.Name;

            // A layer with no entities gets no map entity but is still rendered.
            if (acLayer.Entities.Count > 0)
            {
                // Each construction draws a new GUID for the unique name, so two view models for
                // the same CAD layer get different names.
                var cadEntityLayerAsync = 
                    new CadLayerEntity(
                        layer.Map,
                        acLayer.Entities, acLayer)
                    {
                        Foreground = layerBrush,
                        UniqueName = UniqueName.CreateForNamespace(
                            Guid.NewGuid(), acLayer.Name)
                    };
                AddMapEntity(cadEntityLayerAsync);
            }

            RenderLayer();
        }

        public string Name { get; protected set; }

        public CadLayer CadLayer { get; }

        #region Serialization

        /// <summary>
        /// Serialized under the element name held in SerializationName.
        /// </summary>
        public override XName XName => SerializationName;

        #endregion

        /// <summary>
        /// Compares visibility, opacity and color with the CAD layer and sets one flag for any
        /// difference. Several changes therefore cost a single RenderLayer call, and no change
        /// costs none.
        /// </summary>
        public void Reset()
        {
            var redraw = false;

            // check to see if the visibility has changed
            var newVisibility = CadLayer.Visibility ? Visibility.Visible : Visibility.Collapsed;
            if (entityLayer.Visibility != newVisibility)
            {
                entityLayer.Visibility = newVisibility;
                redraw = true;
            }

            // has the opacity changed?
            if (entityLayer.Opacity != CadLayer.Opacity)
            {
                entityLayer.Opacity = CadLayer.Opacity;
                redraw = true;
            }

            // finally check the color
            if (layerBrush.Color != CadLayer.Color)
            {
                layerBrush.Color = CadLayer.Color;
                redraw = true;
            }

            if (redraw)
                RenderLayer();
        }
    }
}
