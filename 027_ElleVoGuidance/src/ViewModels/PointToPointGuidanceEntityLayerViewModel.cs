/*
 * Draws a point-to-point guidance on a map layer as a labelled From symbol, a labelled To symbol
 * and a line between them carrying distance and direction text. The constructor creates the three
 * entities, which share one selectable wrapper, and applies the guidance's graphics settings and
 * any saved layer configuration. It then draws once and subscribes to the guidance's events.
 * Updated events re-run the geometry and text through the dispatcher, ConfigChanged events reapply
 * graphics and names, and Dispose detaches both handlers.
 */
#region Using Directives

using System.Windows;
using System.Collections.Generic;
using ElleVo.Guidance.Calculations;
using ElleVo.Maps;
using ElleVo.Common.Cad;
using ElleVo.NavViewCore.Routes;
using ElleVo.NavViewCore.Guidance;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using System.ComponentModel.Composition;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.Schema;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Framework;
using System;
using ElleVo.Framework.Services;
using ElleVo.ResourceLibrary;
using System.Windows.Controls;
using ElleVo.Common.Extensions;
using ElleVo.Common.Collections;
using ElleVo.Framework.Views;
using System.Windows.Threading;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.NavViewCore;
using System.Runtime.CompilerServices;
using ElleVo.Modules.Menu.Models;
using System.Windows.Interop;
using ElleVo.Maps.Views;
using ElleVo.Maps.ViewModels;
using ElleVo.Guidance;
using ElleVo.BigTextView.ViewModels;
using Caliburn.Micro;
using ElleVo.NavViewCore.Reports;

#endregion

namespace ElleVo.Guidance.ViewModels
{
    public class PointToPointGuidanceEntityLayerViewModel : GuidanceEntityLayerViewModel
    {
        #region Constructors

        public PointToPointGuidanceEntityLayerViewModel(PointToPointGuidance guidance, MapEntityLayer layer, XElement configElement = null)
            : base(guidance, layer, configElement)
        {
            // One shared wrapper gives all three entities the same context menu and selection
            // target.
            var selectablePointToPointGuidance = new SelectablePointToPointGuidance(guidance);
            fromSymbolEntity = new MapLabeledSymbolEntity(layer.Map)
            {
                Label = guidance.Name + " (From)",
                ISelectable = selectablePointToPointGuidance
            };

            fromSymbolEntity.UpdateConfig(guidance.Graphics.SymbolConfig);
            AddMapEntity(fromSymbolEntity);

            toSymbolEntity = new MapLabeledSymbolEntity(layer.Map)
            {
                Label = guidance.Name + " (To)",
                ISelectable = selectablePointToPointGuidance
            };
            
            toSymbolEntity.UpdateConfig(guidance.Graphics.SymbolConfig);
            AddMapEntity(toSymbolEntity);

            // The line text is placed halfway along the line.
            lineEntity = new MapPolylineEntity(layer.Map)
            {
                UniqueName = guidance,
                TextPositionOnLine = .5,
                TextPosition = PositionOrigin.BottomCenter,
                ISelectable = selectablePointToPointGuidance
            };

            lineEntity.UpdateConfig(guidance.Graphics.LineConfig);
            AddMapEntity(lineEntity);

            FromXElement(configElement);

            // The field must be set before Update runs, because Update reads the field rather than
            // the constructor parameter.
            this.guidance = guidance;
            Update();

            // Handlers are attached only after the first draw, so no event can arrive before the
            // entities have positions.
            guidance.ConfigChanged += OnGuidanceConfigChanged;
            guidance.Updated += OnGuidanceUpdated;
        }

        #endregion

        #region Fields
        
        private PointToPointGuidance guidance;
        private MapLabeledSymbolEntity fromSymbolEntity;
        private MapLabeledSymbolEntity toSymbolEntity;
        private MapPolylineEntity lineEntity;

        #endregion

        #region Methods

        private void OnGuidanceConfigChanged(object sender, EventArgs e)
        {
            UpdateGraphicsConfig();

            // The layer and both labels are renamed only when the guidance name has changed,
            // keeping the From and To labels in step with the layer name.
            if (guidance.Name != EntityLayer.LayerName)
            {
                entityLayer.LayerName = guidance.Name;

                fromSymbolEntity.Label = guidance.Name + " (From)";
                toSymbolEntity.Label = guidance.Name + " (To)";
            }
        }

        private void OnGuidanceUpdated(object sender, EventArgs e)
        {
            // Update is posted to the dispatcher without making the raising thread wait for it.
            currentDispatcher.InvokeWithoutBlocking(Update);
        }

        
        private void UpdateGraphicsConfig()
        {
            // Graphics settings are applied through the dispatcher, directly when the caller is
            // already on its thread.
            currentDispatcher.InvokeIfRequired(new Action(() =>
            {
                fromSymbolEntity.UpdateConfig(guidance.Graphics.SymbolConfig);
                toSymbolEntity.UpdateConfig(guidance.Graphics.SymbolConfig);
                lineEntity.UpdateConfig(guidance.Graphics.LineConfig);
            }));
        }

        private void Update()
        {
            try
            {
                var segment = guidance.GetGuidanceSegment();

                if (segment != null)
                {
                    // The single guidance segment is flattened to polyline nodes in projected 2D
                    // units before each node is projected onto the map.
                    var polyline = new List<ISegment> { segment }.ToPolyline(Length.Projected2DUnit);

                    Point? startPoint = null;
                    Point? endPoint = null;

                    var nodes = new List<PolylineNodeR>(polyline.Count);
                    foreach (var node in polyline)
                    {
                        var mapNode = Projection.ProjectToMap(node);
                        nodes.Add(mapNode);

                        // The first projected node becomes the From position and the last becomes
                        // the To position, so a one-node polyline puts both at the same point.
                        if (startPoint == null)
                            startPoint = (Point)mapNode;

                        endPoint = (Point)mapNode;
                    }

                    lineEntity.Nodes = nodes;
                    // An empty polyline leaves both points null, which sets the line and both
                    // symbols to PositionInvalid.
                    lineEntity.Origin = startPoint ?? MapEntity.PositionInvalid;
                    var text = string.Empty;
                    var ptpt = guidance.PointToPointTracking;
                    if (ptpt != null)
                    {
                        // Grid display shows the grid distance with the bearing marked G;
                        // otherwise the true distance is shown with the azimuth marked T. The
                        // angle has one decimal place, so 45.04 is shown as 45.0.
                        text =
                            EntityLayer.Map.CoordinateDisplayType == MapCoordinateDisplayType.Grid
                                ? string.Format("{0} {1:F1}° G", ptpt.LineData.HorizDistanceGrid.AutoRangeString(), ptpt.LineData.Bearing.DecimalDegrees)
                                : string.Format("{0} {1:F1}° T", ptpt.LineData.HorizDistanceTrue.AutoRangeString(), ptpt.LineData.Azimuth.DecimalDegrees);
                    }

                    lineEntity.Text = text;
                    fromSymbolEntity.Origin = startPoint ?? MapEntity.PositionInvalid;
                    toSymbolEntity.Origin = endPoint ?? MapEntity.PositionInvalid;
                }
                else
                {
                    // Without a segment, the line loses its nodes and all three entities are set
                    // to PositionInvalid.
                    lineEntity.Nodes = null;
                    lineEntity.Origin = MapEntity.PositionInvalid;
                    fromSymbolEntity.Origin = MapEntity.PositionInvalid;
                    toSymbolEntity.Origin = MapEntity.PositionInvalid;
                }
                RenderLayer();
            }
            catch {}
        }

        public override void Dispose()
        {
            // Detaching both handlers stops the guidance from updating a disposed layer.
            guidance.ConfigChanged -= OnGuidanceConfigChanged;
            guidance.Updated -= OnGuidanceUpdated;
            base.Dispose();
        }

        #endregion
    }
}
