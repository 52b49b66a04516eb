/*
 * Draws one survey line on a map entity layer as a polyline labelled with the line's name, plus a
 * text group labelling its nodes. The constructor builds both entities from the line's graphics
 * settings, draws them once and subscribes to the line's Changed and Graphics.Changed events.
 * Handlers run on the dispatcher at Background priority. A geometry change or a projection change
 * redraws everything through DrawVisual, while a graphics change only reapplies the settings and
 * renders. Dispose undoes the subscriptions and removes both entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.NavViewCore.Routes;
using ElleVo.SurveyLines.Models;

namespace ElleVo.SurveyLines.ViewModels
{
	public class SurveyLineEntityLayerViewModel : MapEntityLayerViewModel
	{
		private readonly MapPolylineEntity lineEntity;

		private readonly MapTextGroupEntity nodeEntity;

		public SurveyLine SurveyLine { get; }

		public SurveyLineEntityLayerViewModel(SurveyLine surveyLine, MapEntityLayer layer)
			: base(layer)
		{
			SurveyLine = surveyLine;
			lineEntity = new MapPolylineEntity(layer.Map)
			{
				Text = surveyLine.Name,
				TextPosition = PositionOrigin.TopLeft,
				TextMinimumScale = surveyLine.Graphics.LineConfig.Text.MinimumScale,
				UniqueName = surveyLine,
				ISelectable = new SelectableSurveyLine(surveyLine, layer.Map)
			};
			lineEntity.UpdateConfig(surveyLine.Graphics.LineConfig);
			AddMapEntity(lineEntity);
			nodeEntity = new MapTextGroupEntity(layer.Map)
			{
				Symbol = new Symbol()
			};
			nodeEntity.UpdateConfig(surveyLine.Graphics.SymbolConfig);
			AddMapEntity(nodeEntity);
			DrawVisual();
			surveyLine.Changed += OnSurveyLinesChanged;
			surveyLine.Graphics.Changed += OnSurveyLineGraphicsChanged;
		}

		/// <summary>
		/// A new projection reuses the change handler, so every point is projected again.
		/// </summary>
		public override void HandleProjectionChanged()
		{
			OnSurveyLinesChanged(SurveyLine, EventArgs.Empty);
		}

		private void OnSurveyLineGraphicsChanged(object sender, EventArgs e)
		{
			currentDispatcher.InvokeIfRequired(delegate
			{
				lineEntity.UpdateConfig(SurveyLine.Graphics.LineConfig);
				nodeEntity.UpdateConfig(SurveyLine.Graphics.SymbolConfig);
				lineEntity.Render();
				nodeEntity.Render();
			}, System.Windows.Threading.DispatcherPriority.Background);
		}

		private void OnSurveyLinesChanged(object sender, EventArgs e)
		{
			currentDispatcher.InvokeIfRequired(delegate
			{
				// The layer name and polyline label are updated only when the name differs.
				if (SurveyLine.Name != base.EntityLayer.Name)
				{
					entityLayer.LayerName = SurveyLine.Name;
					lineEntity.Text = SurveyLine.Name;
				}
				DrawVisual();
			}, System.Windows.Threading.DispatcherPriority.Background);
		}

		private void DrawVisual()
		{
			// An invalid line leaves whatever was drawn before in place.
			if (!SurveyLine.IsValid)
			{
				return;
			}
			var textItems = new List<MapText>();
			// For curved lines, the forward segments become a labelled polyline in projected
			// units. Each node is projected to the map and labelled, and the first node is the
			// origin, or PositionInvalid when there are no nodes.
			if (SurveyLine.HasCurves)
			{
				IList<PolylineNodeRLabel> forwardSegments = SurveyLine.GetForwardSegments(includeContainers: false, expandContainers: false).ToLabelledPolyline(Length.Projected2DUnitOfMeasureCode);
				Point? origin = null;
				List<PolylineNodeR> nodes = new List<PolylineNodeR>(forwardSegments.Count);
				foreach (PolylineNodeRLabel item in forwardSegments)
				{
					PolylineNodeR mapNode = Projection.ProjectToMap(item);
					textItems.Add(new MapText
					{
						MapOrigin = (Point)mapNode,
						Text = item.Label
					});
					nodes.Add(mapNode);
					if (!origin.HasValue)
					{
						origin = (Point)mapNode;
					}
				}
				lineEntity.Nodes = nodes;
				lineEntity.Origin = origin ?? MapEntity.PositionInvalid;
			}
			else
			{
				// For straight lines, node positions are projected directly and labelled with node
				// names; an empty node list gives a default (0,0) origin.
				List<Point> points = new List<Point>();
				foreach (Node node in SurveyLine.Nodes)
				{
					Point mapPoint = Projection.ProjectToMap(node.Geographic2D);
					points.Add(mapPoint);
					textItems.Add(new MapText
					{
						MapOrigin = mapPoint,
						Text = node.Name
					});
				}
				lineEntity.Points = points;
				lineEntity.Origin = points.FirstOrDefault();
			}
			// Text items and geometry are replaced as a whole before both entities are rendered.
			nodeEntity.TextItems = textItems;
			lineEntity.Render();
			nodeEntity.Render();
		}

		public override void Dispose()
		{
			SurveyLine.Changed -= OnSurveyLinesChanged;
			SurveyLine.Graphics.Changed -= OnSurveyLineGraphicsChanged;
			RemoveMapEntity(lineEntity);
			RemoveMapEntity(nodeEntity);
			base.Dispose();
		}
	}
}
