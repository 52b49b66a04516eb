/*
 * Draws a DTM clearance guidance on a 2D map layer as a line between two labelled symbols placed
 * at the start and end of the guidance segment, with the clearance value as text on the line. The
 * constructor builds and styles the three entities, draws once, then listens to the guidance.
 * Config changes restyle and relabel at once, while updates are marshalled to the dispatcher and
 * rebuild positions, nodes and text. Dispose detaches both handlers before the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Guidance.Calculations;
using ElleVo.Maps;
using ElleVo.NavViewCore.Routes;

namespace ElleVo.Guidance.ViewModels
{
	internal class DtmClearanceGuidanceEntityLayerViewModel : GuidanceEntityLayerViewModel
	{
		private readonly DtmClearanceGuidance guidance;
		private readonly MapLabeledSymbolEntity fromSymbolEntity;
		private readonly MapLabeledSymbolEntity toSymbolEntity;
		private readonly MapPolylineEntity lineEntity;

		public DtmClearanceGuidanceEntityLayerViewModel(DtmClearanceGuidance guidance, MapEntityLayer layer)
			: base(guidance, layer)
		{
			fromSymbolEntity = new MapLabeledSymbolEntity(layer.Map)
			{
				Label = guidance.Name + " (From)"
			};
			fromSymbolEntity.UpdateConfig(guidance.Graphics.SymbolConfig);
			AddMapEntity(fromSymbolEntity);

			toSymbolEntity = new MapLabeledSymbolEntity(layer.Map)
			{
				Label = guidance.Name + " (To)"
			};
			toSymbolEntity.UpdateConfig(guidance.Graphics.SymbolConfig);
			AddMapEntity(toSymbolEntity);

			// A TextPositionOnLine of .5 with a centred text position puts the clearance text at
			// the middle of the line.
			lineEntity = new MapPolylineEntity(layer.Map) { UniqueName = guidance, TextPositionOnLine = .5, TextPosition = PositionOrigin.Center };
			lineEntity.UpdateConfig(guidance.Graphics.LineConfig);
			AddMapEntity(lineEntity);

			// This must be set before the first Update, which reads the field. Otherwise that call
			// would fail inside Update's catch, and nothing would be drawn until the next Updated
			// event.
			this.guidance = guidance;

			Update();

			guidance.ConfigChanged += OnGuidanceConfigChanged;
			guidance.Updated += OnGuidanceUpdated;
		}

		private void OnGuidanceConfigChanged(object sender, EventArgs e)
		{
			UpdateGraphicsConfig();

			// The layer and both symbol labels are renamed only when the name has actually
			// changed, so pure style changes leave them alone.
			if (guidance.Name != EntityLayer.LayerName)
			{
				entityLayer.LayerName = guidance.Name;

				fromSymbolEntity.Label = guidance.Name + " (From)";
				toSymbolEntity.Label = guidance.Name + " (To)";
			}
		}

		private void OnGuidanceUpdated(object sender, EventArgs e)
		{
			currentDispatcher.InvokeWithoutBlocking(Update);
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
				var guidanceSegment = guidance.GetGuidanceSegment();
				if (guidanceSegment != null)
				{
					var polyLine = RouteHelpers.ToPolyline(new List<ElleVo.NavViewCore.Routes.ISegment>() { guidanceSegment }, Length.Projected2DUnit);
					Point? startPoint = null;
					Point? endPoint = null;
					var projectedPolyline = new List<PolylineNodeR>(polyLine.Count);
					foreach (var node in polyLine)
					{
						var pNode = Projection.ProjectToMap(node);
						projectedPolyline.Add(pNode);
						// The first projected node becomes the origin for the line and the from
						// symbol; the last one places the to symbol.
						if (startPoint is null)
							startPoint = (Point)pNode;
						endPoint = (Point)pNode;
					}

					lineEntity.Nodes = projectedPolyline;
					// If the polyline has no nodes, startPoint and endPoint stay null and the
					// entities fall back to PositionInvalid.
					lineEntity.Origin = startPoint ?? MapEntity.PositionInvalid;
					var text = string.Empty;
					var clearance = guidance.CalculationState.Clearance;
					// The line text stays empty unless the clearance is valid, and a null display
					// string also becomes empty.
					if (clearance.IsValid)
					{
						text = clearance.ToDisplayElevationString() ?? string.Empty;
					}
					lineEntity.Text = text;

					fromSymbolEntity.Origin = startPoint ?? MapEntity.PositionInvalid;

					toSymbolEntity.Origin = endPoint ?? MapEntity.PositionInvalid;
				}
				else
				{
					// Without a segment, the line loses its nodes and every entity is moved to
					// PositionInvalid, so nothing from an earlier update stays visible.
					lineEntity.Nodes = null;
					lineEntity.Origin = MapEntity.PositionInvalid;

					fromSymbolEntity.Origin = MapEntity.PositionInvalid;

					toSymbolEntity.Origin = MapEntity.PositionInvalid;
				}

				RenderLayer();
			}
			catch
			{
				// Prevent errors from propagating to background thread.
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
