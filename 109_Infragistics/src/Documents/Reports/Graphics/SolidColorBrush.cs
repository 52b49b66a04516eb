/*
 * Holds one non-null colour as a brush of type SolidColor. The constructor and the setter both
 * reject null. Clone makes a new brush with the same colour, and ToNative wraps that colour in a
 * System.Drawing solid brush.
 */
using System;
using SDrawing = System.Drawing;

namespace Infragistics.Documents.Reports.Graphics
{
	/// <summary>
	/// Fills with one colour.
	/// </summary>
	internal class SolidColorBrush : DirectBrush
	{
		private Color _color;

		public SolidColorBrush(Color color)
		{
			if (color == null)
			{
				throw new ArgumentNullException("color");
			}

			_color = color;
		}

		public Color Color
		{
			get { return _color; }
			set
			{
				// The seal check runs before the null test, so a sealed brush throws even when
				// given null.
				SealableBase.VerifyNotSealed(this);
				if (value == null)
				{
					throw new ArgumentNullException();
				}

				_color = value;
			}
		}

		public override BrushType Type
		{
			get { return BrushType.SolidColor; }
		}

		public override Brush Clone()
		{
			return new SolidColorBrush(_color);
		}

		internal override SDrawing.Brush ToNative()
		{
			return new SDrawing.SolidBrush(_color.ToNative());
		}
	}
}
