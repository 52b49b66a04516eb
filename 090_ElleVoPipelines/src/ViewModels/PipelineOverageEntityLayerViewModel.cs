/*
 * Shows one pipeline's overage as a map layer: a polyline through the projected vertices of the
 * pipeline's forward overage segments, plus a text group that labels each vertex.
 * UpdateOverageNodes clears and rebuilds both entities from the pipeline; it runs once in the
 * constructor and again on every pipeline change. Style changes only reapply configs to the
 * existing entities. Entity rendering is sent to the dispatcher captured at construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ElleVo.Common.Cad;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.NavViewCore.Routes;
using ElleVo.NavViewCore.Routes.ViewModels;
using ElleVo.Pipelines.Models;
using System.Windows.Threading;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.Pipelines.ViewModels
{
	public class PipelineOverageEntityLayerViewModel : MapEntityLayerViewModel
	{
		/// <summary>
		/// Captured in the constructor so later event handlers, whatever thread raises them, render
		/// on this one.
		/// </summary>
		private readonly Dispatcher dispatcher;

		private MapPolylineEntity overageLineEntity;
		private MapTextGroupEntity overageNodeEntity;

		public PipelineOverageEntityLayerViewModel(Pipeline pipeline, MapEntityLayer layer, XElement configElement = null) : base(layer)
		{
			// Must be set before UpdateOverageNodes runs, because the rebuild invokes on it.
			dispatcher = currentDispatcher;

			this.Pipeline = pipeline;
			this.UpdateOverageNodes();
			this.FromXElement(configElement);
			layer.Render();
			// Handlers are attached only after the first build, so the rebuild above is not
			// repeated by an event.
			pipeline.Changed += OnPipelinesChanged;
			pipeline.OverageGraphics.Changed += OnPipelineGraphicsChanged;
		}

		[Browsable(false)]
		public Pipeline Pipeline { get; }

		/// <summary>
		/// Drops every entity on the layer and recreates both entities; when the pipeline is
		/// invalid or has no overages the layer is left empty.
		/// </summary>
		private void UpdateOverageNodes()
		{
			this.entityLayer.Clear();

			if (Pipeline.IsValid && Pipeline.Overages != null)
			{
				this.overageLineEntity = new MapPolylineEntity(this.entityLayer.Map)
				{
					Text = Pipeline.Name + " Overage",
					TextPosition = PositionOrigin.LeftCenter,
					TextMinimumScale = 0.5,
					ShouldReduce = false
				};
				// The pipeline object itself serves as the unique key of the line entity.
				overageLineEntity.UniqueName = Pipeline;
				overageLineEntity.ISelectable = new SelectablePipeline(Pipeline, this.entityLayer.Map);
				overageLineEntity.UpdateConfig(Pipeline.OverageGraphics.LineConfig);

				this.AddMapEntity(this.overageLineEntity);

				this.overageNodeEntity = new MapTextGroupEntity(this.entityLayer.Map)
				{
					Symbol = new Symbol()
				};
				overageNodeEntity.UpdateConfig(Pipeline.OverageGraphics.SymbolConfig);
				this.AddMapEntity(overageNodeEntity);

				var mapTextItems = new List<MapText>();
				// Returning here leaves both entities on the layer with no nodes, text items or
				// render call.
				var segments = Pipeline.GetForwardSegmentsWithOverage(false);
				if (segments == null || !segments.Any())
					return;

				// Segments become vertices measured in the projected 2D unit, each carrying a
				// label that becomes its map text.
				var lnVertices = segments.ToLabelledPolyline(Length.Projected2DUnitOfMeasureCode);

				// Anchors the line at its first projected vertex; it stays null only when there
				// are no vertices, giving PositionInvalid.
				Point? origin = null;

				var lnNodes = new List<PolylineNodeR>(lnVertices.Count);
				foreach (var polylineNode in lnVertices)
				{
					var mapPoint = Projection.ProjectToMap(polylineNode);
					mapTextItems.Add(new MapText { MapOrigin = (Point)mapPoint, Text = polylineNode.Label });
					lnNodes.Add(mapPoint);

					if (!origin.HasValue)
						origin = (Point)mapPoint;
				}
				this.overageLineEntity.Nodes = lnNodes;
				this.overageLineEntity.Origin = origin ?? MapEntity.PositionInvalid;

				this.dispatcher.Invoke(new Action(() =>
				{
					this.overageLineEntity.Render();
					this.overageNodeEntity.TextItems = mapTextItems;
					this.overageNodeEntity.Render();
				}));
			}
		}

		private void OnPipelineGraphicsChanged(object sender, EventArgs e)
		{
			// Touches the entities from the last rebuild; they stay null while UpdateOverageNodes
			// has not created them, as when the pipeline was invalid at construction.
			this.overageLineEntity?.UpdateConfig(this.Pipeline.OverageGraphics.LineConfig);
			this.overageNodeEntity?.UpdateConfig(this.Pipeline.OverageGraphics.SymbolConfig);

			this.dispatcher.Invoke(new Action(() => { this.entityLayer.Render(); }));
		}
		/// <summary>
		/// Rebuilds first, then renames the layer and the line caption when the pipeline name no
		/// longer matches the layer name.
		/// </summary>
		private void OnPipelinesChanged(object sender, EventArgs e)
		{
			this.UpdateOverageNodes();

			this.dispatcher.Invoke(new Action(() =>
			{
				if (this.Pipeline.Name != this.EntityLayer.Name)
				{
					entityLayer.LayerName = this.Pipeline.Name;
					if (overageLineEntity != null)
						overageLineEntity.Text = this.Pipeline.Name + " Overage";
				}
				this.entityLayer.Render();
			}));
		}
		/// <summary>
		/// Unsubscribes both handlers so the pipeline stops calling back into this layer after
		/// disposal.
		/// </summary>
		public override void Dispose()
		{
			Pipeline.Changed -= OnPipelinesChanged;
			Pipeline.OverageGraphics.Changed -= OnPipelineGraphicsChanged;

			base.Dispose();
		}
	}
}
