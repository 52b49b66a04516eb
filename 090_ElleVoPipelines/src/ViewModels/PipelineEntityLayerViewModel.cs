/*
 * Draws one pipeline on a map entity layer as a polyline labelled with the pipeline's name, plus a
 * group of node symbols with text labels. Both entities take their styles from the pipeline's
 * graphics configuration. Their geometry is rebuilt when the pipeline changes or the projection
 * changes, and their styles are reapplied when the graphics change. Pipelines with curves are
 * drawn from labelled forward segments; the others are drawn straight from node positions. Holding
 * Ctrl as the mouse enters the layer thickens the line by 5 until the mouse leaves.
 */
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.NavViewCore.Routes;
using ElleVo.Pipelines.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;

namespace ElleVo.Pipelines.ViewModels
{
    public class PipelineEntityLayerViewModel : MapEntityLayerViewModel
    {
        private readonly MapPolylineEntity lineEntity;
        private readonly MapTextGroupEntity nodeEntity;

        /// <summary>
        /// Order matters: the entities are created and styled first, UpdateNodes then fills their
        /// geometry, FromXElement applies any saved layer settings (configElement may be null), and
        /// one render follows.
        /// </summary>
        public PipelineEntityLayerViewModel(Pipeline pipeline, MapEntityLayer layer, XElement configElement = null)
            : base(layer)
        {
            entityLayer.MouseEnter += OnMouseEnter;
            entityLayer.MouseLeave += OnMouseLeave;

            Pipeline = pipeline;
            Pipeline.Changed += OnPipelinesChanged;
            Pipeline.Graphics.Changed += OnPipelineGraphicsChanged;

            lineEntity = new MapPolylineEntity(layer.Map)
            {
                Text = pipeline.Name,
                TextPosition = PositionOrigin.Center,
                TextMinimumScale = 0.1,
                ShouldReduce = false,
                UniqueName = pipeline,
                ISelectable = new SelectablePipeline(pipeline, layer.Map),
            };
            lineEntity.UpdateConfig(pipeline.Graphics.LineConfig);
            AddMapEntity(lineEntity);

            nodeEntity = new MapTextGroupEntity(layer.Map)
            {
                Symbol = new Symbol()
            };
            nodeEntity.UpdateConfig(pipeline.Graphics.SymbolConfig);
            AddMapEntity(nodeEntity);

            UpdateNodes();

            FromXElement(configElement);
            entityLayer.Render();
        }

        [Browsable(false)]
        public Pipeline Pipeline { get; }

        /// <summary>
        /// Reuses the change handler, because every map point comes from ProjectToMap during the
        /// rebuild.
        /// </summary>
        public override void HandleProjectionChanged()
        {
            OnPipelinesChanged(Pipeline, new EventArgs());
        }

        private void OnPipelineGraphicsChanged(object sender, EventArgs e)
        {
            lineEntity.UpdateConfig(Pipeline.Graphics.LineConfig);
            nodeEntity.UpdateConfig(Pipeline.Graphics.SymbolConfig);
            entityLayer.Render();
        }

        private void OnPipelinesChanged(object sender, EventArgs e)
        {
            // Renaming and rebuilding are queued through currentDispatcher at Background priority.
            currentDispatcher.InvokeIfRequired(() =>
            {
                if (Pipeline.Name != EntityLayer.Name)
                {
                    entityLayer.LayerName = Pipeline.Name;
                    lineEntity.Text = Pipeline.Name;
                }

                UpdateNodes();

                entityLayer.Render();
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// If the pipeline is not valid, nothing is touched and the previous geometry stays. Each
        /// drawn point gets a text label.
        /// </summary>
        private void UpdateNodes()
        {
            if (Pipeline.IsValid)
            {
                var mapTextItems = new List<MapText>();

                if (Pipeline.HasCurves)
                {
                    // Curved pipelines: segments become a labelled polyline in projected units,
                    // and the first projected node becomes the origin, or PositionInvalid when
                    // there are none.
                    var nodes = Pipeline.GetForwardSegments().ToLabelledPolyline(Length.Projected2DUnitOfMeasureCode);
                    Point? origin = null;

                    var points = new List<PolylineNodeR>(nodes.Count);

                    foreach (var item in nodes)
                    {
                        var p = item.ProjectToMap();
                        mapTextItems.Add(new MapText { MapOrigin = (Point)p, Text = item.Label });

                        points.Add(p);
                        if (!origin.HasValue)
                        {
                            origin = (Point)p;
                        }
                    }

                    lineEntity.Nodes = points;

                    lineEntity.Origin = origin ?? MapEntity.PositionInvalid;
                    lineEntity.Render();
                }
                else
                {
                    // Straight pipelines: labels are node names; with no nodes, FirstOrDefault
                    // gives a default Point as the origin.
                    var points = new List<Point>();

                    foreach (var item in Pipeline.Nodes)
                    {
                        var mapPoint = item.Geographic2D.ProjectToMap();
                        points.Add(mapPoint);
                        mapTextItems.Add(new MapText { MapOrigin = mapPoint, Text = item.Name });
                    }

                    lineEntity.Points = points;

                    lineEntity.Origin = points.FirstOrDefault();
                    lineEntity.Render();
                }

                nodeEntity.TextItems = mapTextItems;
                nodeEntity.Render();
            }
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Ctrl is checked only at the moment of entry.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                lineEntity.Thickness = Pipeline.Graphics.LineConfig.Line.Thickness + 5;
                entityLayer.Render();
            }
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the configured thickness, rendering only if it had changed.
            if (lineEntity.Thickness != Pipeline.Graphics.LineConfig.Line.Thickness)
            {
                lineEntity.Thickness = Pipeline.Graphics.LineConfig.Line.Thickness;
                EntityLayer.Render();
            }
        }

        /// <summary>
        /// Unsubscribes from the layer and the pipeline before the base class tears down.
        /// </summary>
        public override void Dispose()
        {
            entityLayer.MouseEnter -= OnMouseEnter;
            entityLayer.MouseLeave -= OnMouseLeave;
            Pipeline.Changed -= OnPipelinesChanged;
            Pipeline.Graphics.Changed -= OnPipelineGraphicsChanged;

            base.Dispose();
        }
    }
}
