/*
 * Draws a 3D line-to-line guidance on a map: a polyline along the guidance segment, plus a
 * labelled symbol at each end. The constructor creates the three entities from the guidance's
 * graphics config and applies any XML config. It then draws once and subscribes to the guidance's
 * ConfigChanged and Updated events, which Dispose detaches. ConfigChanged reapplies styles and
 * names at once, while Updated queues a redraw on the layer's dispatcher.
 */
using System.Xml.Linq;
using System;
using ElleVo.Maps;
using ElleVo.Guidance.Calculations;
using ElleVo.Common.Extensions;
using ElleVo.NavViewCore.Routes;
using ElleVo.Common.Units;
using ElleVo.Maps.ViewModels;
using System.Collections.Generic;
using ElleVo.Common.Cad;

namespace ElleVo.Guidance.ViewModels
{
    class Line3DToLine3DGuidanceEntityLayerViewModel : GuidanceEntityLayerViewModel
    {
        #region FIELDS
        private Line3DToLine3DGuidance guidance;
        private MapLabeledSymbolEntity fromSymbolEntity;
        private MapLabeledSymbolEntity toSymbolEntity;
        private MapPolylineEntity lineEntity;
        #endregion

        #region CTORS
        public Line3DToLine3DGuidanceEntityLayerViewModel(Line3DToLine3DGuidance guidance, MapEntityLayer layer, XElement configElement = null) : base(guidance, layer, configElement)
        {
            // Both end symbols share the guidance's symbol config and differ only by the From or
            // To suffix on their labels.
            fromSymbolEntity = new MapLabeledSymbolEntity(layer.Map, null, null);
            fromSymbolEntity.Label = guidance.Name + " (From)";
            fromSymbolEntity.UpdateConfig(guidance.Graphics.SymbolConfig);
            AddMapEntity(fromSymbolEntity);

            toSymbolEntity = new MapLabeledSymbolEntity(layer.Map, null, null);
            toSymbolEntity.Label = guidance.Name + " (To)";
            toSymbolEntity.UpdateConfig(guidance.Graphics.SymbolConfig);
            AddMapEntity(toSymbolEntity);

            lineEntity = new MapPolylineEntity(layer.Map, null, null);
            lineEntity.UniqueName = guidance;
            lineEntity.UpdateConfig(guidance.Graphics.LineConfig);
            AddMapEntity(lineEntity);

            FromXElement(configElement);

            this.guidance = guidance;

            // The first draw happens here; later ones come from the Updated event subscribed just
            // below.
            Update();

            guidance.ConfigChanged += this.OnGuidanceConfigChanged;
            guidance.Updated += this.OnGuidanceUpdated;
        }

        private void OnGuidanceConfigChanged(object sender, EventArgs e)
        {
            this.UpdateGraphicsConfig();
            // Names are rewritten only when the guidance name differs from the layer name;
            // renaming to Tow gives labels Tow (From) and Tow (To) and line text Tow until the
            // next Update replaces that text.
            if (guidance.Name != this.EntityLayer.LayerName)
            {
                this.entityLayer.LayerName = guidance.Name;
                fromSymbolEntity.Label = guidance.Name + " (From)";
                toSymbolEntity.Label = guidance.Name + " (To)";
                lineEntity.Text = guidance.Name;
            }
        }

        private void OnGuidanceUpdated(object sender, EventArgs e)
        {
            // Update is queued on the layer's dispatcher instead of running on the raising thread,
            // and the handler does not wait for it.
            this.currentDispatcher.InvokeWithoutBlocking(this.Update);
        }
        #endregion

        #region METHODS
        private void UpdateGraphicsConfig()
        {
            fromSymbolEntity.UpdateConfig(guidance.Graphics.SymbolConfig);
            toSymbolEntity.UpdateConfig(guidance.Graphics.SymbolConfig);
            lineEntity.UpdateConfig(guidance.Graphics.LineConfig);
        }

        private void Update()
        {
            try
            {
                ISegment segment = guidance.GetGuidanceSegment();

                // With no segment, the line is emptied and all three entities are moved to the
                // invalid position.
                if (null == segment)
                {
                    lineEntity.Nodes = null;
                    lineEntity.Text = string.Empty;
                    lineEntity.Origin = MapEntity.PositionInvalid;
                    fromSymbolEntity.Origin = MapEntity.PositionInvalid;
                    toSymbolEntity.Origin = MapEntity.PositionInvalid;
                }
                else
                {
                    // The single segment becomes polyline nodes in the projected 2D unit, and each
                    // node is then projected to map coordinates.
                    var polyline = RouteHelpers.ToPolyline(new List<ISegment> { segment }, Length.Projected2DUnit);
                    System.Windows.Point? first = null;
                    System.Windows.Point? last = null;
                    List<PolylineNodeR> childNodes = new List<PolylineNodeR>(polyline.Count);
                    foreach (PolylineNodeR node in polyline)
                    {
                        PolylineNodeR projNode = Projection.ProjectToMap(node);
                        childNodes.Add(projNode);

                        // first is set only by the first node, while last is overwritten on every
                        // pass and ends as the final node.
                        if (null == first)
                            first = (System.Windows.Point)projNode;
                        last = (System.Windows.Point)projNode;
                    }
                    // Render it.
                    lineEntity.Nodes = childNodes;
                    // The line and the from symbol are anchored at the first projected node, the to
                    // symbol at the last; with no nodes they fall back to an invalid position.
                    lineEntity.Origin = first ?? MapEntity.PositionInvalid;
                    fromSymbolEntity.Origin = first ?? MapEntity.PositionInvalid;
                    toSymbolEntity.Origin = last ?? MapEntity.PositionInvalid;

                    // The line text shows the range through AutoRangeString and the azimuth to one
                    // decimal with a T suffix, so an azimuth of 45.678 degrees appears as 45.7° T.
                    string text = string.Format("{0} {1:F1}° T", guidance.TrackingData.Range.AutoRangeString(), guidance.TrackingData.Azimuth.DecimalDegrees);

                    lineEntity.Text = text;
                }
                // Runs after either branch, so a guidance with no segment is also redrawn, empty.
                base.RenderLayer();
            }
            catch (Exception)
            {
            }
        }

        
        public override void Dispose()
        {
            guidance.ConfigChanged -= this.OnGuidanceConfigChanged;
            guidance.Updated -= this.OnGuidanceUpdated;

            base.Dispose();
        }
        #endregion
    }
}
