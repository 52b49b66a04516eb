/*
 * Draws many straight segments as one visual with one shared pen, and can label each segment.
 * Assigning a new Lines list recomputes the union bounding box and re-culls. Render draws every
 * segment directly when the whole group lies in CullRect; otherwise it clips each segment. The pen
 * is cached per scale. UpdateConfig invalidates that cache so style changes take effect.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using ElleVo.Common;
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;

using CadTextEntity = ElleVo.Common.Cad.TextEntity;
using System.Xml.Linq;


namespace ElleVo.Maps
{
	public class MapLineGroupEntity : MapEntity
	{
		/// <summary>
		/// Labels[i] belongs to lines[i]. A shorter Labels list leaves the remaining segments
		/// without labels.
		/// </summary>
		private IList<MapLine> lines;
		private Pen cachedPen;
		/// <summary>
		/// NaN marks the cached pen as unbuilt.
		/// </summary>
		private double cachedPenScale = double.NaN;
		
		public MapLineGroupEntity(Map map, object tag = null)
			: base(map, tag)
		{
			Stroke = Brushes.Red;
			Thickness = 1;
			DashStyle = DashStyles.Solid;
			DashCap = PenLineCap.Flat;
			Typeface = DefaultTypeFace;
			EmSize = 10;
			TextMinimumScale = 0.01;
			TextPosition = PositionOrigin.BottomLeft;
		}

		public SolidColorBrush Stroke { get; set; }

		public DashStyle DashStyle { get; set; }

		public PenLineCap DashCap { get; set; }

		public double Thickness { get; set; }

		public double TextMinimumScale { get; set; }

		public double EmSize { get; set; }

		public Typeface Typeface { get; set; }

		public PositionOrigin TextPosition { get; set; }

		/// <summary>
		/// Bounds are computed only when a different list is assigned. Editing the same list or its
		/// MapLine points does not update WorldRect.
		/// </summary>
		public IList<MapLine> Lines 
		{ 
			get { return lines; }
			set
			{
				if (lines != value)
				{
					lines = value;
					WorldRect = GetWorldRect(lines);
					Cull(CullRect);
				}
			}
		}

		public IList<string> Labels { get; set; }

		/// <summary>
		/// Returns the union of all endpoints, or Rect.Empty for null or empty input. For segments
		/// (0,0)-(2,1) and (5,−3)-(1,1), the result runs from 0 to 5 in X and from −3 to 1 in Y.
		/// </summary>
		private static Rect GetWorldRect(IList<MapLine> items)
		{
			if (items == null || items.Count == 0)
				return Rect.Empty;

			Rect rect = new Rect(items[0].Start, items[0].End);

			for (int i = 1; i < items.Count; i++)
			{
				rect.Union(items[i].Start);
				rect.Union(items[i].End);
			}

			return rect;
		}

		/// <summary>
		/// The pen is rebuilt only when the scale differs from the last build. Changing Stroke or
		/// Thickness directly therefore goes unseen until the scale changes or UpdateConfig runs.
		/// </summary>
		private Pen GetPen(double scale)
		{
			if (scale.EQ(cachedPenScale))
				return cachedPen;

			// dash caps
			cachedPen = new Pen(Stroke, Thickness / scale) { DashCap = DashCap };

			// optional parameters
			if (DashStyle != null)
				cachedPen.DashStyle = DashStyle;

			cachedPenScale = scale;

			return cachedPen;
		}

		public override void Render(double scale)
		{
			if (Visibility != Visibility.Visible || lines == null || IsCulled || scale < MinimumScale)
			{
				using (RenderOpen())
				{
				}
				return;
			}

			using (var dc = RenderOpen())
			{
				// determine thickness and caps
				Pen cachedPen = GetPen(scale);
				// When the whole group is inside the view, per-segment clipping is skipped.
				if (CullRect.Contains(WorldRect))
				{
					// render all lines
					for (int i = 0; i < lines.Count; i++)
					{
						MapLine item = lines[i];
						Point v0 = MapToView(item.Start);
						Point v1 = MapToView(item.End);
						dc.DrawLine(cachedPen, v0, v1);

						// Draw text
						if (Labels != null && Labels.Count > i)
							DrawLabel(dc, scale, Labels[i], v0, v1);
					}
				}
				else
				{
					// render a selection
					for (int i = 0; i < lines.Count; i++)
					{
						MapLine item = lines[i];
						var pt1 = item.Start;
						var pt2 = item.End;
						// Segments outside the view are skipped. A clipped segment draws and
						// labels only its visible part, so the label starts at the clipped start
						// point.
						if (CohenSutherland.LineClip(CullRect, ref pt1, ref pt2))
						{
							pt1 = MapToView(pt1);
							pt2 = MapToView(pt2);

							dc.DrawLine(cachedPen, pt1, pt2);

							// Draw text
							if (Labels != null && Labels.Count > i)
								DrawLabel(dc, scale, Labels[i], pt1, pt2);
						}
					}
				}
			}
		}
		
		private void DrawLabel(DrawingContext dc, double scale, string text, Point pt1, Point pt2)
		{
			if (string.IsNullOrEmpty(text) || scale < TextMinimumScale)
				return;

			Vector vector = Point.Subtract(pt2, pt1);
			// The angle is measured in degrees from the +X axis to the segment, and the text is
			// turned by its negative. A segment from (0,0) to (0,10) gives 90°, so the text is
			// rotated −90°.
			double angle = Vector.AngleBetween(new Vector(1, 0), vector);

			// Draw String
			Point point = pt1;
			double emSize = EmSize / scale;
			double strokeWidth = 2 / scale;
			MapEntity.DrawText(dc, point, text, emSize, -angle, TextPosition, Typeface, Stroke, strokeWidth);
		}

		public override IEnumerable<AutoCadEntity> RenderToCadEntities()
		{
			if (Visibility != Visibility.Visible || IsCulled)
				yield break;

			// The export is skipped only when the bounds miss CullRect entirely. A partial overlap
			// still exports every segment unclipped.
			if (!CullRect.Contains(WorldRect))
			{
				if (!CullRect.IntersectsWith(WorldRect))
				{
					// cull exit
					yield break;
				}
			}
			for (int i = 0; i < lines.Count; i++)
			{
				// main lines
				MapLine item = lines[i];
				// Coordinates are passed as stored, without the Y negation used by the single-line
				// entity.
				var line = LineEntity.Create(item.Start.X, item.Start.Y, item.End.X, item.End.Y);
				line.Brush = Stroke;
				yield return line;

				// Draw text
				if (Labels != null && Labels.Count > i && !string.IsNullOrWhiteSpace(Labels[i]))
				{
					Vector vector = Point.Subtract(item.End, item.Start);
					double angle = Vector.AngleBetween(Vector2DExtensions.XAxis, vector);

					// Draw labels
					var textEntity = new CadTextEntity()
					{
						TextString = Labels[i],
						Origin = item.Start,
						Rotation = angle / 180 * Math.PI
					};
					textEntity.Brush = Stroke;
					// Text height uses the map's current scale at export time, so the same EmSize
					// gives different CAD heights at different zooms.
					textEntity.Height = EmSize / Map.Scale;
					textEntity.AttachmentPoint = TextPosition.ToAttachmentPoint();
					yield return textEntity;
				}
			}
		}

		public void UpdateConfig(LineEntityConfig config)
		{
			if (config != null)
			{
				Visibility = config.IsVisible ? Visibility.Visible : Visibility.Collapsed;
				Opacity = config.Opacity;
				Stroke = new SolidColorBrush(config.Line.Color);
				Thickness = config.Line.Thickness;
				DashStyle = new DashStyle(config.Line.DashArray, 0);
				DashCap = DashStyle.Dashes.Contains(0) ? PenLineCap.Round : PenLineCap.Flat;

				// invalidate cache to recompute
				cachedPenScale = double.NaN;
			}
		}
	}

	/// <summary>
	/// A plain pair of points. The owning group holds no link to its points, so editing a MapLine
	/// does not update the group's bounds.
	/// </summary>
	public class MapLine
	{
		public Point Start { get; set; }

		public Point End { get; set; }
	}
}
