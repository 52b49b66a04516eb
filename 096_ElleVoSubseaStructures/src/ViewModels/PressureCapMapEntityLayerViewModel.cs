/*
 * Draws one pressure cap on its own map entity layer as a dark cyan cross labelled with the cap's
 * name. The constructor builds and renders the symbol, applies any saved layer settings, then
 * subscribes to the cap's Changed event. Each change copies the name into the label and reprojects
 * the position; Dispose detaches that handler.
 */
using ElleVo.SubseaStructures.Models;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using System;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.SubseaStructures.ViewModels
{
    public class PressureCapMapEntityLayerViewModel : MapEntityLayerViewModel
    {
        private PressureCap pressureCap;
        private MapLabeledSymbolEntity symbolEntity;

        internal const string SerializationName = "PressureCap";
        public PressureCapMapEntityLayerViewModel(PressureCap pressureCap, MapEntityLayer entityLayer, XElement configElement = null)
            : base(entityLayer)
        {
            entityLayer.Opacity = 0.8;

            this.pressureCap = pressureCap;

            // The cross is one foot across in projected units and ScaleSymbol is false; UniqueName
            // holds the cap object itself, not a string.
            symbolEntity = new MapLabeledSymbolEntity(entityLayer.Map) { Origin = Projection.ProjectToMap(pressureCap.Projected2D), SymbolType = EntitySymbolType.Cross, SymbolSize = Length.FromFeet(1).Projected2DValue, ScaleSymbol = false, Stroke = Brushes.DarkCyan, Foreground = Brushes.DarkCyan, Label = pressureCap.Name, LabelBrush = Brushes.Tan, EmSize = 8, MinimumScale = 0.6, UniqueName = pressureCap };
            AddMapEntity(symbolEntity);
            symbolEntity.Render();

            // Settings are applied after the symbol is added and rendered; configElement stays
            // null unless the caller passes one.
            FromXElement(configElement);

            pressureCap.Changed += OnPressureCapChanged;
        }

        private void OnPressureCapChanged(object sender, EventArgs e)
        {
            // Any exception from relabelling or redrawing is swallowed, so the handler never
            // throws back into the cap's Changed event.
            try
            {
                symbolEntity.Label = pressureCap.Name;
                Redraw();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Also called for every cap by the owning layer's Redraw, to reproject the origin from the
        /// cap's current Projected2D.
        /// </summary>
        public void Redraw()
        {
            symbolEntity.Origin = Projection.ProjectToMap(pressureCap.Projected2D);
            symbolEntity.Render();
        }

        public override System.Xml.Linq.XName XName { get { return SerializationName; } }

        public override void Dispose()
        {
            base.Dispose();

            // Unsubscribing stops the cap from keeping this view model alive through its event.
            pressureCap.Changed -= OnPressureCapChanged;
        }
    }
}
