/*
 * Shows a point-to-route guidance on a 2D map layer with several entities: the route segment being
 * tracked, a reference-to-PCA line whose text is the off-segment distance, labelled From and To
 * symbols at that line's ends, and an optional corridor polyline. The constructor builds the
 * entities, draws once and subscribes to ConfigChanged and Updated, which Dispose removes again.
 * Each update is queued on the stored dispatcher and rebuilds all the geometry before re-rendering
 * the layer.
 */
using System;
using System.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Guidance.Calculations;
using ElleVo.Maps;
using ElleVo.NavViewCore.Routes;
using System.Windows;
using System.Collections.Generic;
using ElleVo.Common.Cad;
using ElleVo.Common.Interfaces;

namespace ElleVo.Guidance.ViewModels
{
	class PointToRouteGuidanceEntityLayerViewModel : GuidanceEntityLayerViewModel
	{
		private PointToRouteGuidance guidance;
		private MapLabeledSymbolEntity fromSymbolEntity;
		private MapLabeledSymbolEntity toSymbolEntity;
		private MapPolylineEntity trackedSegmentEntity;
		private MapPolylineEntity refToPcaLineEntity;
		private MapPolylineEntity corridorEntity;
		/// <summary>
		/// Remembers the guidance corridor list that was last projected, so UpdateCorridor can skip
		/// reprojecting an unchanged list; null forces the next pass to rebuild it.
		/// </summary>
		private IList<PolylineNodeR> corridorNodes;

		public PointToRouteGuidanceEntityLayerViewModel(PointToRouteGuidance guidance, MapEntityLayer layer)
			: base(guidance, layer)
		{
			fromSymbolEntity = new MapLabeledSymbolEntity(layer.Map);
			fromSymbolEntity.Label = guidance.Name + " (From)";
			fromSymbolEntity.UpdateConfig(guidance.Graphics.SymbolConfig);
			AddMapEntity(fromSymbolEntity);

			toSymbolEntity = new MapLabeledSymbolEntity(layer.Map);
			toSymbolEntity.Label = guidance.Name + " (To)";
			toSymbolEntity.UpdateConfig(guidance.Graphics.SymbolConfig);
			AddMapEntity(toSymbolEntity);

			trackedSegmentEntity = new MapPolylineEntity(layer.Map) { UniqueName = guidance };
			trackedSegmentEntity.UpdateConfig(guidance.Graphics.LineConfig);
			AddMapEntity(trackedSegmentEntity);

			corridorEntity = new MapPolylineEntity(layer.Map);
			corridorEntity.UpdateConfig(guidance.Graphics.CorridorLineConfig);
			AddMapEntity(corridorEntity);

			refToPcaLineEntity = new MapPolylineEntity(layer.Map) { UniqueName = guidance };
			// The distance text sits halfway along the reference line, anchored at its bottom
			// centre.
			refToPcaLineEntity.TextPositionOnLine = 0.5;
			refToPcaLineEntity.TextPosition = PositionOrigin.BottomCenter;
			refToPcaLineEntity.UpdateConfig(guidance.Graphics.ReferenceToPCALineConfig);
			AddMapEntity(refToPcaLineEntity);

			this.guidance = guidance;
			Update();
			guidance.ConfigChanged += OnGuidanceConfigChanged;
			guidance.Updated += OnGuidanceUpdated;
		}

		private void OnGuidanceConfigChanged(object sender, EventArgs e)
		{
			UpdateGraphicsConfig();
			// A rename relabels the layer, both symbols and the tracked segment; the reference
			// line keeps its distance text.
			if (guidance.Name != EntityLayer.LayerName)
			{
				entityLayer.LayerName = guidance.Name;
				fromSymbolEntity.Label = guidance.Name + " (From)";
				toSymbolEntity.Label = guidance.Name + " (To)";
				trackedSegmentEntity.Text = guidance.Name;
			}
		}

		private void OnGuidanceUpdated(object sender, EventArgs e)
		{
			currentDispatcher.InvokeWithoutBlocking(this.Update);
		}

		private void UpdateGraphicsConfig()
		{
			fromSymbolEntity.UpdateConfig(guidance.Graphics.SymbolConfig);
			toSymbolEntity.UpdateConfig(guidance.Graphics.SymbolConfig);
			trackedSegmentEntity.UpdateConfig(guidance.Graphics.LineConfig);
			refToPcaLineEntity.UpdateConfig(guidance.Graphics.ReferenceToPCALineConfig);
			corridorEntity.UpdateConfig(guidance.Graphics.CorridorLineConfig);
			// Clearing the cache makes the next UpdateCorridor reproject the corridor even if the
			// guidance still holds the same node list.
			corridorNodes = null;
		}

		private void Update()
		{
			try
			{
				ISegment trackedSegment = guidance.GetCurrentTrackedSegment();
				if (trackedSegment != null)
				{
					var trackedSegments = new List<ISegment>();
					trackedSegments.Add(trackedSegment);

					Point? origin = null;
					var nodes = trackedSegments.ToPolyline(Length.Projected2DUnit);
					List<PolylineNodeR> mapNodes = new List<PolylineNodeR>(nodes.Count);
					foreach (PolylineNodeR node in nodes)
					{
						var mapNode = node.ProjectToMap();
						mapNodes.Add(mapNode);
						if (origin == null)
						{
							origin = (Point)mapNode;
						}
					}
					trackedSegmentEntity.Nodes = mapNodes;
					trackedSegmentEntity.Origin = origin ?? MapEntity.PositionInvalid;
				}
				else
				{
					// Resetting the cache forces UpdateCorridor, later in this same pass, to
					// rebuild from the guidance's current corridor list if a corridor still
					// applies.
					trackedSegmentEntity.Nodes = null;
					corridorEntity.Nodes = null;
					corridorNodes = null;
				}

				ISegment refToPCASegment = guidance.GetReferenceToCPASegment();
				if (refToPCASegment != null)
				{
					var nodes = new List<ISegment>() { refToPCASegment }.ToPolyline(Length.Projected2DUnit);
					Point? origin = null;
					Point? midPoint = null;
					List<PolylineNodeR> mapNodes = new List<PolylineNodeR>(nodes.Count);
					foreach (PolylineNodeR node in nodes)
					{
						var mapNode = node.ProjectToMap();
						mapNodes.Add(mapNode);
						if (origin == null)
						{
							origin = (Point)mapNode;
						}
						// midPoint is overwritten on every pass, so after the loop it holds the
						// last projected node, which is where the To symbol goes.
						midPoint = (Point)mapNode;
					}
					refToPcaLineEntity.Nodes = mapNodes;
					refToPcaLineEntity.Origin = origin ?? MapEntity.PositionInvalid;

					string distance = "";
					{
						var pointToRoute = this.guidance.PointToRouteTracking;
						if (pointToRoute != null)
						{
							// The true distance, tagged (T), is used only when the map shows
							// geographic coordinates and true tracking data exists; otherwise the
							// grid off-segment distance is tagged (G). With no tracking object,
							// the text stays empty.
							if (this.EntityLayer.Map.CoordinateDisplayType == MapCoordinateDisplayType.Geographic && pointToRoute.SegmentTrackingData.TrueTrackingData != null)
							{
								distance = pointToRoute.SegmentTrackingData.TrueTrackingData.OffSegmentDistance.ToDistanceString() + " (T)";
							}
							else
							{
								distance = pointToRoute.SegmentTrackingData.OffSegmentDistance.ToDistanceString() + " (G)";
							}
						}
					}
					refToPcaLineEntity.Text = distance;

					fromSymbolEntity.Origin = origin ?? MapEntity.PositionInvalid;
					toSymbolEntity.Origin = midPoint ?? MapEntity.PositionInvalid;
				}
				else
				{
					refToPcaLineEntity.Nodes = null;
					refToPcaLineEntity.Origin = MapEntity.PositionInvalid;
					fromSymbolEntity.Origin = MapEntity.PositionInvalid;
					toSymbolEntity.Origin = MapEntity.PositionInvalid;
				}

				UpdateCorridor();
				RenderLayer();
			}
			catch
			{
			}
		}

		private void UpdateCorridor()
		{
			if (guidance.Graphics.CorridorLineConfig.IsVisible)
			{
				// A corridor is drawn only if its line is visible and its width is valid and not
				// empty; in every other case the corridor nodes are cleared.
				if (guidance.Graphics.CorridorWidth.IsValid && guidance.Graphics.CorridorWidth != Length.Empty)
				{
					// This is a reference comparison: the same list instance means the projected
					// nodes are already current, so nothing more is done.
					if (corridorNodes == guidance.CorridorNodes)
					{
						return;
					}

					corridorNodes = guidance.CorridorNodes;
					corridorEntity.Nodes = corridorNodes.Select(i => i.ProjectToMap()).ToList();
					return;
				}
			}

			corridorEntity.Nodes = null;
		}

		public override void Dispose()
		{
			guidance.ConfigChanged -= OnGuidanceConfigChanged;
			guidance.Updated -= OnGuidanceUpdated;
			base.Dispose();
		}
	}
}
