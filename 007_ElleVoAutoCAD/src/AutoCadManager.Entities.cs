using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Autodesk.AutoCAD.DatabaseServices;
using ElleVo.Common.Cad;

namespace ElleVo.AutoCAD
{
	/// <summary>
	/// Conversion of the drawing's entities into display entities of their layer.
	/// </summary>
	partial class AutoCadDwg
	{
		/// <summary>
		/// Converts one entity and adds the result to the layer. Block references are expanded
		/// into their block's entities, drawn on the reference's layer; an entity of any other
		/// unhandled type is only counted for DumpUnsupportedEntities.
		/// </summary>
		private void ListEntities2(Transaction tr, Entity ent, Layer layer, BlockReference blockReference)
		{
			entCount++;
			switch (ent)
			{
				case BlockReference br:
					numBlocks++;
					ProcessBlockReference(tr, br, layer);
					break;

				case Circle circle:
					ProcessCircle(circle, layer);
					break;

				case Arc arc:
					ProcessArc(arc, layer);
					break;

				case Ellipse ellipse:
					ProcessEllipse(ellipse, layer);
					break;

				case Line line:
					ProcessLine(line, layer);
					break;

				case Polyline polyline:
					ProcessPolyline(polyline, layer);
					break;

				case DBPoint point:
					ProcessPoint(point, layer);
					break;

				case DBText text:
					ProcessText(text, layer);
					break;

				case MText mText:
					ProcessMText(mText, layer);
					break;

				case Hatch hatch:
					ProcessHatch(hatch, layer);
					break;

				default:
					var type = ent.GetType();
					unsupportedEntities.TryGetValue(type, out int count);
					unsupportedEntities[type] = count + 1;
					break;
			}
		}

		private void ProcessLine(Line line, Layer layer)
		{
			var start = GetPoint(line.StartPoint);
			var end = GetPoint(line.EndPoint);
			var line2 = LineEntity.Create(start.X, start.Y, end.X, end.Y);
			line2.Brush = line.Color.ToMediaBrush(layer);
			layer.AddLineEntity(line2);
		}

		private void ProcessPoint(DBPoint point, Layer layer)
		{
			var position = GetPoint(point.Position);
			var point2 = PointEntity.Create(position.X, position.Y);
			point2.Brush = point.Color.ToMediaBrush(layer);
			layer.AddPointEntity(point2);
		}

		/// <summary>
		/// Each vertex keeps the bulge of the segment it starts. A polyline of fewer than two
		/// vertices draws nothing and is skipped.
		/// </summary>
		private void ProcessPolyline(Polyline polyline, Layer layer)
		{
			if (polyline.NumberOfVertices < 2)
			{
				return;
			}

			var nodes = new List<PolylineNode>(polyline.NumberOfVertices);
			for (var i = 0; i < polyline.NumberOfVertices; i++)
			{
				var p = GetPoint(polyline.GetPoint2dAt(i));
				nodes.Add(new PolylineNode { X = p.X, Y = p.Y, Bulge = polyline.GetBulgeAt(i) });
			}

			var polyline2 = new PolylineEntity(nodes, polyline.Closed)
			{
				Brush = polyline.Color.ToMediaBrush(layer),
			};
			layer.AddPolylineEntity(polyline2);
		}

		/// <summary>
		/// Single-line text is anchored at its position when base-left justified, otherwise at its
		/// alignment point. The rotation is handed on in degrees.
		/// </summary>
		private void ProcessText(DBText text, Layer layer)
		{
			if (string.IsNullOrWhiteSpace(text.TextString))
			{
				return;
			}

			var anchor = text.Justify == Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BaseLeft ? text.Position : text.AlignmentPoint;
			var text2 = TextEntity.Create(text.TextString, GetPoint(anchor), text.Justify.ToCadAttachmentPoint(),
				GetRotationX(text.Rotation, Autodesk.AutoCAD.Geometry.Vector3d.ZAxis) * 180 / Math.PI,
				GetScaledDistance(text.Height), text.TextStyleId.ToTypeface(TextStyleList));
			text2.Brush = text.Color.ToMediaBrush(layer);
			layer.AddTextEntity(text2);
		}

		private void ProcessMText(MText mText, Layer layer)
		{
			if (string.IsNullOrWhiteSpace(mText.Contents))
			{
				return;
			}

			var text2 = TextEntity.Create(mText.Contents, GetPoint(mText.Location), mText.Attachment.ToCadAttachmentPoint(),
				GetRotationX(mText.Rotation, Autodesk.AutoCAD.Geometry.Vector3d.ZAxis) * 180 / Math.PI,
				GetScaledDistance(mText.TextHeight), mText.TextStyleId.ToTypeface(TextStyleList));
			text2.Brush = mText.Color.ToMediaBrush(layer);
			layer.AddTextEntity(text2);
		}

		/// <summary>
		/// The first loop is the outline, the others are holes. A solid hatch is filled with its
		/// colour, a pattern hatch with a brush drawn from its pattern lines. Loop points are
		/// given without the layer origin, as ReadHatchLoop reads them.
		/// </summary>
		private void ProcessHatch(Hatch hatch, Layer layer)
		{
			var rings = new List<IList<PolylineNode>>();
			for (var i = 0; i < hatch.NumberOfLoops; i++)
			{
				var ring = ReadHatchLoop(hatch, i);
				if (ring != null && ring.Count > 1)
				{
					rings.Add(ring);
				}
			}

			if (rings.Count == 0)
			{
				return;
			}

			var polygon = PolygonEntity.Create(rings[0], rings.GetRange(1, rings.Count - 1));
			polygon.Brush = hatch.Color.ToMediaBrush(layer);

			var foreColor = hatch.Color.ToNullableMediaColor() ?? layer.Color;
			if (hatch.IsSolidFill)
			{
				var fill = new SolidColorBrush(foreColor);
				fill.Freeze();
				polygon.Fill = fill;
			}
			else if (hatch.NumberOfPatternDefinitions > 0)
			{
				var patterns = new List<PatternDefinition>();
				for (var i = 0; i < hatch.NumberOfPatternDefinitions; i++)
				{
					patterns.Add(hatch.GetPatternDefinitionAt(i));
				}

				polygon.Fill = CreateHatchBrush(patterns, foreColor, Colors.Transparent);
			}

			layer.AddPolygonEntity(polygon);
		}
	}
}
