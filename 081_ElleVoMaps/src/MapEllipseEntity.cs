/*
 * Draws an ellipse, such as a scaled error ellipse, around a centre point and exports it as a CAD
 * ellipse. Both axes are multiplied by scaleFactor when drawing and exporting. Changes to Centre,
 * SemiMajorAxis or ScaleFactor rebuild the bounds and re-cull. SemiMinorAxis and Rotation only
 * take effect at the next Render.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Common.Cad;
using ElleVo.Common.Extensions;


namespace ElleVo.Maps
{
	public class MapEllipseEntity : MapEntity
	{
		private Point centre;
		private double semiMajorAxis;
		/// <summary>
		/// Multiplier on both axes. It starts at 1 and is set from the confidence level by
		/// UpdateConfig.
		/// </summary>
		private double scaleFactor;

		public MapEllipseEntity(Map map, Helpers loadHelper = null, object tag = null)
			: base(map, tag)
		{
			Stroke = Brushes.Red;
			Foreground = null;
			Thickness = 1;
			DashStyle = DashStyles.Solid;
			DashCap = PenLineCap.Flat;
			scaleFactor = 1;
		}
		
		public SolidColorBrush Foreground { get; set; }

		public SolidColorBrush Stroke { get; set; }

		public DashStyle DashStyle { get; set; }

		public PenLineCap DashCap { get; set; }

		public double Thickness { get; set; }

		public double ScaleFactor
		{
			get { return scaleFactor; }
			set
			{
				if (scaleFactor != value)
				{
					scaleFactor = value;
					UpdateWorldRect();
					Cull(CullRect);
				}
			}
		}

		/// <summary>
		/// The bounds are a square with a half-side of SemiMajorAxis·scaleFactor, which holds the
		/// ellipse at any Rotation. For centre (100,50), axis 4 and factor 2.45, the square runs
		/// from 90.2 to 109.8 in X and from 40.2 to 59.8 in Y.
		/// </summary>
		private void UpdateWorldRect()
		{
			WorldRect = new Rect(new Point(centre.X - SemiMajorAxis * scaleFactor, centre.Y - SemiMajorAxis * scaleFactor),
				new Point(centre.X + SemiMajorAxis * scaleFactor, centre.Y + SemiMajorAxis * scaleFactor));
		}

		public Point Centre
		{
			get { return centre; }
			set
			{
				if (centre != value)
				{
					centre = value;
					UpdateWorldRect();
					Cull(CullRect);
				}
			}
		}

		public double SemiMajorAxis
		{
			get { return semiMajorAxis; }
			set
			{
				if (semiMajorAxis != value)
				{
					semiMajorAxis = value;
					UpdateWorldRect();
					Cull(CullRect);
				}
			}
		}

		public double SemiMinorAxis { get; set; }

		public double Rotation { get; set; }  // East is 0, North is 90

		public virtual void SetErrorEllipse(Common.ErrorEllipse el)
		{
			// For example, an azimuth of 30° gives a Rotation of 60°, and an azimuth of 0° (north)
			// gives 90°.
			SemiMajorAxis = el.SemiMajorAxis.Projected2DValue;	
			SemiMinorAxis = el.SemiMinorAxis.Projected2DValue;

			// Error ellipse angle is the azimuth, clockwise from north...
			// Whereas the ellipse rotation is counter-clockwise, starting from East.
			Rotation = - el.Azimuth.DecimalDegrees + 90;
		}

		public override void Render(double scale)
		{
			if (Visibility != Visibility.Visible || IsCulled || scale < MinimumScale)
			{
				using (RenderOpen())
				{
				}
				return;
			}

			Point cempVector = MapToView(centre);
			// The rotation pivots on the centre's view point. It is pushed and then popped, so it
			// applies only to this ellipse.
			var transform = new MatrixTransform(CreateRotationMatrix(Angle.FromDegrees(-Rotation), cempVector.X, cempVector.Y));
			double thickness = Thickness / scale;
			Pen cachedPen = new Pen(Stroke, thickness);

			// optional parameters
			if (DashStyle != null)
				cachedPen.DashStyle = DashStyle;

			using (DrawingContext dc = RenderOpen())
			{
				dc.PushTransform(transform);
				dc.DrawEllipse(Foreground, cachedPen, cempVector, semiMajorAxis * scaleFactor, SemiMinorAxis * scaleFactor);
				dc.Pop();
			}
		}
		
		public override IEnumerable<AutoCadEntity> RenderToCadEntities()
		{
			if (Visibility != Visibility.Visible || IsCulled)
				yield break;

			// Y is negated for the CAD coordinate system, and Rotation is converted from degrees
			// to radians. Stroke becomes the entity's colour, and the fill is not exported.
			var ellipse = new EllipseEntity()
			{
				Center = new Point(centre.X, -centre.Y),
				MajorRadius = semiMajorAxis * scaleFactor,
				MinorRadius = SemiMinorAxis * scaleFactor,
				// Convert from ellipse degrees to radians.
				Rotation = Rotation * Math.PI / 180,
			};
			ellipse.Brush = Stroke;
			yield return  ellipse;
		}

		public void UpdateConfig(EntityConfig config)
		{
			if (config != null)
			{
				Visibility = config.IsVisible ? Visibility.Visible : Visibility.Collapsed;
				Opacity = config.Opacity;
				// This overload leaves the colours as they are and only recomputes the cap from
				// the current DashStyle.
				DashCap = DashStyle.Dashes.Contains(0) ? PenLineCap.Round : PenLineCap.Flat;
			}
		}

		public void UpdateConfig(EllipseEntityConfig config)
		{
			if (config != null)
			{
				Visibility = config.IsVisible ? Visibility.Visible : Visibility.Collapsed;
				Opacity = config.Opacity;
				Stroke = new SolidColorBrush(config.Ellipse.Color);
				Foreground = new SolidColorBrush(config.Ellipse.Fill);
				Thickness = config.Ellipse.Thickness;
				// Setting ScaleFactor through the property rebuilds WorldRect and re-culls for the
				// new size.
				ScaleFactor = config.Ellipse.ConfidenceLevel.ScaleFactor;
				DashCap = DashStyle.Dashes.Contains(0) ? PenLineCap.Round : PenLineCap.Flat;
			}
		}
	}
}
