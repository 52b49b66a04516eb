/*
 * Shows a point-to-3D-line guidance on a 2D map layer as a polyline with a labelled symbol at each
 * end. The constructor creates the three entities, reads layer settings from the optional XML
 * element, draws once, then subscribes to the guidance's ConfigChanged and Updated events, which
 * Dispose removes again. Each update is queued on the stored dispatcher, where Update rebuilds the
 * geometry from the guidance segment and re-renders the layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.Maps;
using ElleVo.NavViewCore.Routes;
using System.Windows;

namespace ElleVo.Guidance.ViewModels
{
	class Point3DToLine3DGuidanceEntityLayerViewModel : GuidanceEntityLayerViewModel
	{
		private Point3DToLine3DGuidance guidance;
		private MapLabeledSymbolEntity fromSymbolEntity;
		private MapLabeledSymbolEntity toSymbolEntity;
		private MapPolylineEntity lineEntity;

		public Point3DToLine3DGuidanceEntityLayerViewModel(Point3DToLine3DGuidance guidance, MapEntityLayer layer, XElement configElement = null)
			: base(guidance, layer, configElement)
		{
			fromSymbolEntity = new MapLabeledSymbolEntity(layer.Map);
			fromSymbolEntity.Label = guidance.Name + " (From)";
			fromSymbolEntity.UpdateConfig(guidance.Graphics.SymbolConfig);
			AddMapEntity(fromSymbolEntity);

			toSymbolEntity = new MapLabeledSymbolEntity(layer.Map);
			toSymbolEntity.Label = guidance.Name + " (To)";
			toSymbolEntity.UpdateConfig(guidance.Graphics.SymbolConfig);
			AddMapEntity(toSymbolEntity);

			lineEntity = new MapPolylineEntity(layer.Map) { UniqueName = guidance };
			lineEntity.UpdateConfig(guidance.Graphics.LineConfig);
			AddMapEntity(lineEntity);

			FromXElement(configElement);

			// The field is set only after the entities exist, because Update reads it and writes
			// to those entities.
			this.guidance = guidance;
			Update();
			guidance.ConfigChanged += OnGuidanceConfigChanged;
			guidance.Updated += OnGuidanceUpdated;
		}

		private void OnGuidanceConfigChanged(object sender, EventArgs e)
		{
			UpdateGraphicsConfig();
			// A rename renames the layer and relabels all three entities: the line shows the bare
			// name, the symbols add (From) and (To).
			if (guidance.Name != EntityLayer.LayerName)
			{
				entityLayer.LayerName = guidance.Name;
				fromSymbolEntity.Label = guidance.Name + " (From)";
				toSymbolEntity.Label = guidance.Name + " (To)";
				lineEntity.Text = guidance.Name;
			}
		}

		private void OnGuidanceUpdated(object sender, EventArgs e)
		{
			// Update is queued without waiting, so the thread raising Updated does not block on
			// redrawing.
			currentDispatcher.InvokeWithoutBlocking(this.Update);
		}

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
				var segment = guidance.GetGuidanceSegment();
				if (segment != null)
				{
					// The single segment becomes a polyline in projected 2D units and each node is
					// projected to map coordinates; origin keeps the first projected node, and end
					// is overwritten on every pass, leaving the last one.
					var nodes = new List<ISegment>() { segment }.ToPolyline(Length.Projected2DUnit);
					Point? origin = null;
					Point? end = null;
					var mapNodes = new List<PolylineNodeR>(nodes.Count);
					foreach (PolylineNodeR node in nodes)
					{
						var mapNode = node.ProjectToMap();
						mapNodes.Add(mapNode);
						end = (Point)mapNode;
						if (origin == null)
						{
							origin = (Point)mapNode;
						}
					}
					lineEntity.Nodes = mapNodes;

					lineEntity.Origin = origin ?? MapEntity.PositionInvalid;
					// The line and the from symbol take the first node; the to symbol takes
					// the last node, at the end of the segment.
					fromSymbolEntity.Origin = origin ?? MapEntity.PositionInvalid;
					toSymbolEntity.Origin = end ?? MapEntity.PositionInvalid;
				}
				else
				{
					// With no segment, nothing is drawn and every origin becomes invalid.
					lineEntity.Nodes = null;
					lineEntity.Origin = MapEntity.PositionInvalid;
					fromSymbolEntity.Origin = MapEntity.PositionInvalid;
					toSymbolEntity.Origin = MapEntity.PositionInvalid;
				}

				RenderLayer();
			}
			catch
			{
			}
		}

		public override void Dispose()
		{
			guidance.ConfigChanged -= OnGuidanceConfigChanged;
			guidance.Updated -= OnGuidanceUpdated;
			base.Dispose();
		}
	}
}
