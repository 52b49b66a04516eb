/*
 * Lays out an image sized from its pixel dimensions, converted to points, and from any set width
 * or height. GetBounds and GetAutoWidth supply the width used in layout. CreateArea derives the
 * height from that width and builds an ImageArea, which draws the image fitted into its inner
 * rectangle.
 */
using System;
using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report.Projection;

namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// An image placed in a report. With auto width and height it takes its own size (pixels at 96 an inch); a set
	/// width or height scales it, and with KeepRatio the image keeps its proportions inside the box, centred.
	/// </summary>
	internal class ReportImage : Box, IImage
	{
		private readonly Image _image;

		public ReportImage(Report report, object parent, Image image) :
			base(report, parent)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}

			_image = image;
			KeepRatio = true;
		}

		public bool KeepRatio { get; set; }

		public override ElementType Type
		{
			get { return ElementType.Image; }
		}

		private float NaturalWidth
		{
			// Converts pixels to points: 200 pixels give 200 * 72 / 96 = 150 points.
			get { return _image.Width * 72f / 96f; }
		}

		private float NaturalHeight
		{
			get { return _image.Height * 72f / 96f; }
		}

		public override Bounds GetBounds(Composition composition, IGraphics graphics)
		{
			float width = Width.Resolve(composition.Scene.Width) ?? NaturalWidth + ExtraWidth;
			return new Bounds(width, width);
		}

		protected override float GetAutoWidth(Composition composition, IGraphics graphics, float availableWidth)
		{
			// With KeepRatio and a fixed height, the width follows the image's ratio: height 85
			// with ExtraHeight 10 on a 150x75 point image gives 75 * 150 / 75 = 150, plus
			// ExtraWidth. The pixel check keeps NaturalHeight from being zero.
			if (KeepRatio && Height.Type == HeightType.Fixed && _image.Height > 0)
			{
				return (((FixedHeight)Height).Value - ExtraHeight) * NaturalWidth / NaturalHeight + ExtraWidth;
			}

			return NaturalWidth + ExtraWidth;
		}

		protected override Area CreateArea(float left, float top, float width, float availableHeight, IGraphics graphics)
		{
			float innerWidth = Math.Max(0f, width - ExtraWidth);
			// A non-auto width with KeepRatio scales the height from the inner width: 300 on a
			// 150x75 point image gives 150.
			float naturalHeight = KeepRatio && Width.Type != WidthType.Auto && _image.Width > 0
				? innerWidth * NaturalHeight / NaturalWidth
				: NaturalHeight;
			var area = new ImageArea { Image = _image, KeepRatio = KeepRatio, Left = left, Top = top, Width = width };
			area.Height = ResolveHeight(availableHeight, naturalHeight);
			return area;
		}

		private sealed class ImageArea : Area
		{
			public Image Image;
			public bool KeepRatio;

			protected override void DrawContent(IGraphics graphics)
			{
				Scene inner = Inner;
				float width = inner.Width;
				float height = inner.Height;
				if (KeepRatio && Image.Width > 0 && Image.Height > 0 && width > 0 && height > 0)
				{
					// The smaller ratio makes both sides fit: inner 100x100 with a 200x50 pixel
					// image gives 0.5, so it is drawn 100x25.
					float scale = Math.Min(width / Image.Width, height / Image.Height);
					width = Image.Width * scale;
					height = Image.Height * scale;
				}

				if (width > 0 && height > 0)
				{
					// Splits the leftover space evenly on both sides: 75 spare points put the
					// image 37.5 below the top.
					graphics.DrawImage(Image, inner.Left + ((inner.Width - width) / 2), inner.Top + ((inner.Height - height) / 2), width, height);
				}
			}
		}
	}
}
