/*
 * Holds how a map polygon is drawn (visibility, opacity, fill and stroke colours, line thickness,
 * dash pattern, text size and a scale range), and copies, compares and round-trips these settings
 * through XML. The constructors and AssignFrom copy every setting and give the dash pattern its
 * own new array, so no two instances share it. ToXElement writes visibility and opacity as
 * attributes and the rest as child elements. FromXElement reads the same names back and keeps the
 * current value for any that are missing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;

using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;

namespace ElleVo.Maps {
	
	public class PolygonEntityConfig : IEquatable<PolygonEntityConfig> {

		public PolygonEntityConfig() {
			IsVisible = true;
			Opacity = 1f;

			Fill = Colors.Transparent;
			Stroke = Colors.LawnGreen;
			Thickness = 1f;
			// The dash pattern is copied into a plain array that this instance owns, so later
			// edits to it stay local.
			DashArray = (from f in DashStyles.Solid.Dashes select f).ToArray();

			EmSize = 12;
			MinimumScale = MapScaleDisplay.DefaultMinScale;
			MaximumScale = MapScaleDisplay.DefaultMaxScale;
		}
		/// <summary>
		/// other and other.DashArray must both be non-null, or the copy throws.
		/// </summary>
		public PolygonEntityConfig(PolygonEntityConfig other) {
			IsVisible = other.IsVisible;
			Opacity = other.Opacity;

			Fill = other.Fill;
			Stroke = other.Stroke;
			Thickness = other.Thickness;
			DashArray = (from f in other.DashArray select f).ToArray();

			EmSize = other.EmSize;
			MinimumScale = other.MinimumScale;
			MaximumScale = other.MaximumScale;
		}

		/// <summary>
		/// Returns this so calls can be chained.
		/// </summary>
		public PolygonEntityConfig AssignFrom(PolygonEntityConfig other) {
			IsVisible = other.IsVisible;
			Opacity = other.Opacity;

			Fill = other.Fill;
			Stroke = other.Stroke;
			Thickness = other.Thickness;
			DashArray = (from f in other.DashArray select f).ToArray();

			EmSize = other.EmSize;
			MinimumScale = other.MinimumScale;
			MaximumScale = other.MaximumScale;

			return this;
		}

		public virtual XElement ToXElement(XName name) {
			var element = new XElement(name,
				new XAttribute(XName.Get(nameof(IsVisible)), IsVisible),
				new XAttribute(XName.Get(nameof(Opacity)), Opacity),

				new XElement(XName.Get(nameof(Fill)), Fill.ToColorString()),
				new XElement(XName.Get(nameof(Stroke)), Stroke.ToColorString()),
				new XElement(XName.Get(nameof(Thickness)), Thickness),
				new XElement(XName.Get(nameof(EmSize)), EmSize),
				new XElement(XName.Get(nameof(MinimumScale)), MinimumScale),
				new XElement(XName.Get(nameof(MaximumScale)), MaximumScale)
			);

			// When there is no dash pattern, no element is written, and reading the XML back
			// leaves the reader's current pattern in place.
			if (this.DashArray != null) {
				element.Add(new XElement(XName.Get(nameof(DashArray)), DashArray.ToCsvString(" ")));
			}

			return element;
		}

		public virtual void FromXElement(XElement element) {
			if (element == null) {
				return;
			}

			// Casting a missing attribute or element to a nullable type gives null, so ?? keeps
			// the current value. A value that is present but unparseable throws instead.
			IsVisible = (bool?)element.Attribute(XName.Get(nameof(IsVisible))) ?? IsVisible;
			Opacity = (double?)element.Attribute(XName.Get(nameof(Opacity))) ?? Opacity;

			Fill = element.Element(XName.Get(nameof(Fill))).FromColorString(Fill);
			Stroke = element.Element(XName.Get(nameof(Stroke))).FromColorString(Stroke);
			Thickness = (double?)element.Element(XName.Get(nameof(Thickness))) ?? Thickness;
			EmSize = (double?)element.Element(XName.Get(nameof(EmSize))) ?? EmSize;
			MinimumScale = (double?)element.Element(XName.Get(nameof(MinimumScale))) ?? MinimumScale;
			MaximumScale = (double?)element.Element(XName.Get(nameof(MaximumScale))) ?? MaximumScale;

			var dashArray = element.Element(XName.Get(nameof(DashArray)));
			// A missing element keeps the current pattern. A null parse result or a parse error
			// falls back to a copy of the solid pattern.
			if (dashArray != null) {
				try {
					DashArray = dashArray.Value.DoubleArrayFromCsvString(' ') ?? (from f in DashStyles.Solid.Dashes select f).ToArray();
				}
				catch {
					DashArray = (from f in DashStyles.Solid.Dashes select f).ToArray();
				}
			}
		}

		#region Properties

		[DefaultValue(true)]
		public bool IsVisible { get; set; }
		private double opacity;
		[DefaultValue(1d)]
		public double Opacity {
			get { return opacity; }
			set { opacity = value.Clamp(0, 1.0); }
		}
		public Color Stroke { get; set; }
		[DefaultValue(1d)]
		public double Thickness { get; set; }
		public double[] DashArray { get; set; }
		public Color Fill { get; set; }
		private double emSize;
		[DefaultValue(12)]
		public double EmSize {
			get { return emSize; }
			set { emSize = value.Clamp(0, 50); }
		}
		[DefaultValue(0d)]
		public double MinimumScale { get; set; }
		[DefaultValue(double.PositiveInfinity)]
		public double MaximumScale { get; set; }

		#endregion

		public bool Equals(PolygonEntityConfig other) {
			if (other == null) {
				return false;
			}
			if (ReferenceEquals(this, other)) {
				return true;
			}

			// Compares the stored opacity and the dash patterns element by element, so separate
			// arrays with equal values count as equal. A null DashArray on either side throws.
			return (
				opacity.Equals(other.opacity) &&
				DashArray.SequenceEqual(other.DashArray) &&
				IsVisible == other.IsVisible &&
				Stroke.Equals(other.Stroke) &&
				Thickness.Equals(other.Thickness) &&
				Fill.Equals(other.Fill) &&
				EmSize.Equals(other.EmSize) &&
				MinimumScale.Equals(other.MinimumScale) &&
				MaximumScale.Equals(other.MaximumScale)
			);
		}

	}

}
