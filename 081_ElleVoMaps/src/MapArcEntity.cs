/*
 * Draws a circular arc between two map points in WPF and stores its brushes in XML. MapStart and
 * MapEnd set the entity's bounds from the chord and re-run culling. Render clears the visual when
 * the arc is hidden, culled, below MinimumScale or has an invalid end. Otherwise it draws the arc
 * through the view-space ends and can add a direction arrow and a label. Both extras find the
 * arc's midpoint the same way: they offset the chord midpoint by the arc's height above the chord.
 * UpdateConfig and FromXElement restyle the arc between renders.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common;
using ElleVo.Common.Cad;
using ElleVo.Common.Units;
using ElleVo.Common.Extensions;
using System.Xml.Linq;

namespace ElleVo.Maps
{
	public class MapArcEntity : MapEntity
	{
		private Point mapStart;
		private Point mapEnd;
		private double radius;
		/// <summary>
		/// Spacing state for direction arrows. Render sets it to null before each arrow call, so
		/// that call always draws. When it is non-null, squared chord lengths accumulate and arrows
		/// are skipped until the total reaches MinArrowDistancePixSquared / scale.
		/// </summary>
		private double? cummulativeArrowDistance;
		/// <summary>
		/// Squared distance, so 10000 corresponds to 100 units of spacing at scale 1.
		/// </summary>
		private const double MinArrowDistancePixSquared = 10000;
		
		
		public MapArcEntity(Map map, Helpers loadHelper = null, object tag = null)
			: base(map, tag)
		{
			Stroke = Brushes.Red;
			Thickness = 1;
			DashStyle = DashStyles.Solid;
			DashCap = PenLineCap.Flat;
			DirectionSizePix = 10;
			LabelPosition = PositionOrigin.TopCenter;
			TextPosition = PositionOrigin.TopCenter;
			IsTextVisible = true;
			Typeface = DefaultTypeFace;
			LabelBrush = Brushes.LimeGreen;
			LabelBackground = null;
			EmSize = 10;
		}

		public SolidColorBrush Foreground { get; set; }

		public SolidColorBrush Stroke { get; set; }

		public DashStyle DashStyle { get; set; }

		public PenLineCap DashCap { get; set; }

		public double Thickness { get; set; }

		public Point MapStart
		{
			get { return mapStart; }
			// WorldRect is the chord's bounding box, and Rect orders the corners itself. An
			// unchanged value skips the re-cull.
			set
			{
				if (mapStart != value)
				{
					mapStart = value;
					WorldRect = new Rect(mapStart, mapEnd);
					Cull(CullRect);
				}
			}
		}

		public Point MapEnd
		{
			get { return mapEnd; }
			set
			{
				if (mapEnd != value)
				{
					mapEnd = value;
					WorldRect = new Rect(mapStart, mapEnd);
					Cull(CullRect);
				}
			}
		}

		/// <summary>
		/// Unlike the end points, this setter leaves WorldRect and culling as they are.
		/// </summary>
		public double Radius
		{
			get { return radius; }
			set
			{
				radius = value;
			}
		}

		public SweepDirection SweepDirection { get; set; }


		public bool ShowDirection { get; set; }

		public int DirectionSizePix { get; set; }

		public bool IsTextVisible { get; set; }

		public string Label { get; set; }

		public double LabelMinimumScale{ get; set; }

		public SolidColorBrush LabelBrush { get; set; }

		public SolidColorBrush LabelBackground { get; set; }

		public TextAlignment TextAlignment { get; set; }

		public Typeface Typeface { get; set; }

		/// <summary>
		/// Text height in metres
		/// </summary>
		public double EmSize { get; set; }

		public PositionOrigin LabelPosition { get; set; }

		public PositionOrigin TextPosition { get; set; }

		/// <summary>
		/// Every path ends with RenderOpen, so a skipped frame replaces the previous drawing
		/// instead of leaving it on screen.
		/// </summary>
		public override void Render(double scale)
		{
			if (Visibility != Visibility.Visible || IsCulled || scale < MinimumScale || MapStart.Equals(PositionInvalid) || MapEnd.Equals(PositionInvalid))
			{
				// Opening and closing an empty context wipes whatever this visual drew last time.
				using (RenderOpen())
				{
				}
				return;
			}
			var pt1 = MapStart;
			var pt2 = MapEnd;
			// The chord is clipped only to test visibility; the arc is always drawn between the
			// true ends.
			if (CohenSutherland.LineClip(CullRect, ref pt1, ref pt2))
			{
				// The pen width is divided by scale; for example, Thickness 2 at scale 4 gives a
				// pen 0.5 wide.
				var thickness = Thickness / scale;
				var pen = new Pen(Stroke, thickness) { DashCap = DashCap };
				if (DashStyle != null)
					pen.DashStyle = DashStyle;

				using (var dc = RenderOpen())
				{
					var p1 = MapToView(MapStart);
					var p2 = MapToView(MapEnd);

					// The transparent brush gives the arc no fill, and the radius is used
					// unsigned. SweepDirection alone picks the side of the chord the arc bulges
					// to.
					dc.DrawArc(Brushes.Transparent, pen, p1, p2, SweepDirection, Math.Abs(Radius), Math.Abs(Radius));

					// draw arrow head
					cummulativeArrowDistance = null;
					if (ShowDirection)
						DrawDirectionArrow(dc, scale, pen, p1, p2);

					// draw Label
					if (IsTextVisible) DrawLabel(dc, scale, pen, p1, p2);
				}
			}
			else
			{
				using (RenderOpen())
				{
				}
			}
		}

		/// <summary>
		/// Draws a two-barbed arrowhead at the arc's midpoint. The barbs lean back along the chord
		/// from point1 toward point0, so the arrow points toward the end point.
		/// </summary>
		private void DrawDirectionArrow(DrawingContext dc, double scale, Pen pen, Point point0, Point point1)
		{
			Vector vecChord = Point.Subtract(point0, point1);
			Point midChord = point1 + vecChord / 2;
			double chordLength = vecChord.Length;
			// baseAngle is the central angle, and h = (c/2)·tan(θ/4) is the arc's height above the
			// chord midpoint. For chord 10 and radius 5, θ = π and h = 5·tan(π/4) = 5, which is a
			// semicircle whose top is one radius from the chord.
			double baseAngle = 2 * Math.Asin(chordLength / (2 * Radius));
			double h = chordLength / 2 * Math.Tan(baseAngle / 4);

			Vector vec = vecChord;
			vec.Normalize();
			Vector back = vec * h;

			// perpendicular vector to chord
			Vector per = SweepDirection == SweepDirection.Counterclockwise ? back.PerpendicularClockwise() : back.PerpendicularCounterClockwise();

			Point arrowTip = midChord + per;

			// Only a non-null value counts toward spacing. After that check the counter restarts
			// at 0 for the arrow about to be drawn.
			if (cummulativeArrowDistance != null)
			{
				cummulativeArrowDistance = cummulativeArrowDistance + vecChord.LengthSquared;
				if (cummulativeArrowDistance < MinArrowDistancePixSquared / scale)
					return;
			}
			cummulativeArrowDistance = 0;


			vecChord.Normalize();

			// make arrow


			// scale appropriately
			double size = DirectionSizePix / scale;
			vecChord = vecChord * size;

			double cos30 = 0.866;
			double sin30 = 0.5;

			// The backward chord direction, scaled to DirectionSizePix / scale, is rotated by +30°
			// for the first barb and by −30° for the second. At scale 1 each barb is 10 long and
			// opens 60° wide.
			double x1 = cos30 * vecChord.X - sin30 * vecChord.Y;
			double y1 = sin30 * vecChord.X + cos30 * vecChord.Y;
			double x2 = cos30 * vecChord.X + vecChord.Y * sin30;
			double y2 = cos30 * vecChord.Y - vecChord.X * sin30;

			dc.DrawLine(pen, new Point(arrowTip.X + x1, arrowTip.Y + y1), arrowTip); // draw arrow head 1
			dc.DrawLine(pen, new Point(arrowTip.X + x2, arrowTip.Y + y2), arrowTip); // draw arrow head 2
		}

		private void DrawLabel(DrawingContext dc, double scale, Pen pen, Point point0, Point point1)
		{
			Vector vecChord = Point.Subtract(point0, point1);
			Point midChord = point1 + vecChord / 2;
			double chordLength = vecChord.Length;
			double baseAngle = 2 * Math.Asin(chordLength / (2 * Radius));
			double h = chordLength / 2 * Math.Tan(baseAngle / 4);

			Vector vec = vecChord;
			vec.Normalize();
			Vector back = vec * h;

			// perpendicular vector to chord
			Vector per = SweepDirection == SweepDirection.Counterclockwise ? back.PerpendicularClockwise() : back.PerpendicularCounterClockwise();

			// The 1.05 factor places the text 5% beyond the arc's midpoint, just outside the
			// curve.
			Point point = midChord + per * 1.05;
			double rotation = - Angle.Bearing(vec.Y, vec.X).DecimalDegrees;  // https://www.codeproject.com/articles/5890/creating-a-rotated-text-using-graphics-class

			// Draw String
			if (IsTextVisible && Label != null && scale > LabelMinimumScale)
			{
				// text size
				var emSize = EmSize / scale;
				MapEntity.DrawText(dc, point, Label, emSize, rotation, TextPosition, Typeface, LabelBrush, Map.Viewport.DpiScale.PixelsPerDip, 0, TextAlignment, LabelBackground);
			}
		}

		/// <summary>
		/// Only the two brushes and Opacity are added to what the base writes. Null brushes are
		/// omitted.
		/// </summary>
		public override XElement ToXElement(XName name)
		{
			var xElement = base.ToXElement(name);
			if (Foreground != null) xElement.Add(new XAttribute("Foreground", Foreground.ToBrushString()));
			if (Stroke != null) xElement.Add(new XAttribute("Stroke", Stroke.ToBrushString()));
			xElement.Add(new XAttribute("Opacity", Opacity.ToString()));
			return xElement;
		}

		public override bool FromXElement(XElement xElement)
		{
			if (base.FromXElement(xElement))
			{
				string s = xElement.GetAttributeValue<string>("Foreground", null);
				if (s != null)
				{
					try
					{
						// Frozen brushes, such as the shared Brushes.Red set in the constructor,
						// cannot change colour, so they are replaced. An unfrozen brush is
						// recoloured in place. A string that fails to parse is ignored and keeps
						// the current brush.
						if (Foreground == null || Foreground.IsFrozen)
							Foreground = s.FromBrushString();
						else
							Foreground.Color = s.FromColorString();
					}
					catch { }
				}
				s = xElement.GetAttributeValue<string>("Stroke", null);
				if (s != null)
				{
					try
					{
						if (Stroke == null || Stroke.IsFrozen)
							Stroke = s.FromBrushString();
						else
							Stroke.Color = s.FromColorString();
					}
					catch { }
				}
				// A missing Opacity attribute resets opacity to 1 rather than keeping the current
				// value.
				Opacity = xElement.GetAttributeValue<double>("Opacity", 1);

				return true;
			}
			return false;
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
				// A zero-length dash draws nothing with a flat cap, so round caps are chosen to
				// turn those dashes into dots.
				DashCap = DashStyle.Dashes.Contains(0) ? PenLineCap.Round : PenLineCap.Flat;
			}
		}
	}
}
