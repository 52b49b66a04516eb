/*
 * Draws a single straight segment between two map points and exports it as a CAD line or an XML
 * element. Setting either end rebuilds the bounding box and re-culls. Render clips the segment to
 * CullRect and draws only the visible part. It clears the visual when the line is hidden, culled,
 * below MinimumScale, has an invalid end or falls fully outside.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;

namespace ElleVo.Maps
{
	public class MapLineEntity : MapEntity
	{
		private Point mapStart;
		private Point mapEnd;

		public MapLineEntity(Map map, Helpers loadHelper = null, object tag = null)
			: base(map, tag)
		{
			Stroke = Brushes.Red;
			Thickness = 1;
			DashStyle = DashStyles.Solid;
			DashCap = PenLineCap.Flat;
		}

		public SolidColorBrush Foreground { get; set; }

		public SolidColorBrush Stroke { get; set; }

		public DashStyle DashStyle { get; set; }

		public PenLineCap DashCap { get; set; }

		public double Thickness { get; set; }

		/// <summary>
		/// Either end can be set first. The box is rebuilt from the current pair each time, and an
		/// unchanged value skips the re-cull.
		/// </summary>
		public Point MapStart 
		{ 
			get { return mapStart; }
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
		/// Each branch ends in RenderOpen, so the old drawing is always replaced, even by nothing.
		/// </summary>
		public override void Render(double scale)
		{
			if (Visibility != Visibility.Visible || IsCulled || scale < MinimumScale || MapStart.Equals(PositionInvalid) || MapEnd.Equals(PositionInvalid))
			{
				using (RenderOpen())
				{
				}
				return;
			}
			var pt1 = MapStart;
			var pt2 = MapEnd;
			if (CohenSutherland.LineClip(CullRect, ref pt1, ref pt2))
			{
				var thickness = Thickness / scale;
				var pen = new Pen(Stroke, thickness) { DashCap = DashCap };
				if (DashStyle != null)
					pen.DashStyle = DashStyle;

				using (var dc = RenderOpen())
				{
					// Unlike the arc, the line is drawn between the clipped points, so the
					// off-view part is never sent to WPF.
					dc.DrawLine(pen, MapToView(pt1), MapToView(pt2));
				}
			}
			else
			{
				using (RenderOpen())
				{
				}
			}
		}

		public override IEnumerable<AutoCadEntity> RenderToCadEntities()
		{
			if (Visibility != Visibility.Visible || IsCulled || MapStart.Equals(PositionInvalid) || MapEnd.Equals(PositionInvalid))
				yield break;

			// Y is negated for CAD, and the full unclipped segment is exported.
			var line = LineEntity.Create(MapStart.X, -MapStart.Y, MapEnd.X, -MapEnd.Y);
			line.Brush = Stroke;

			yield return line;
		}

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
						// Frozen or missing brushes are replaced, and unfrozen ones are recoloured
						// in place. Parse errors are ignored and keep the old brush.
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
				// Any zero dash length switches to round caps so that those dashes appear as dots.
				DashCap = DashStyle.Dashes.Contains(0) ? PenLineCap.Round : PenLineCap.Flat;
			}
		}
	}
}
