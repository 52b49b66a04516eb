// Stand-in for PdfFileWriter: a raster image to draw on pages. The image is written into the PDF
// at no more than Resolution pixels per inch of the area it is drawn into; larger images are
// scaled down first. PDFsharp embeds it from a PNG copy.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;

namespace PdfFileWriter;

public class PdfImage
{
	private Image image;

	public PdfImage(PdfDocument document)
	{
		Document = document ?? throw new ArgumentNullException(nameof(document));
	}

	internal PdfDocument Document { get; }

	/// <summary>Highest resolution, in pixels per inch, written into the PDF. 0 keeps every pixel.</summary>
	public double Resolution { get; set; }

	internal int WidthPix => image?.Width ?? throw new InvalidOperationException("No image was loaded.");

	internal int HeightPix => image?.Height ?? throw new InvalidOperationException("No image was loaded.");

	public void LoadImage(Image image)
	{
		this.image = image ?? throw new ArgumentNullException(nameof(image));
	}

	/// <summary>
	/// The image for PDFsharp, at no more pixels than Resolution asks for over the drawn size in points.
	/// </summary>
	internal XImage ToXImage(double widthPoints, double heightPoints)
	{
		if (image == null)
		{
			throw new InvalidOperationException("No image was loaded.");
		}

		int width = image.Width;
		int height = image.Height;

		if (Resolution > 0)
		{
			int maxWidth = Math.Max(1, (int)Math.Ceiling(widthPoints / 72.0 * Resolution));
			int maxHeight = Math.Max(1, (int)Math.Ceiling(heightPoints / 72.0 * Resolution));

			if (width > maxWidth || height > maxHeight)
			{
				double factor = Math.Min((double)maxWidth / width, (double)maxHeight / height);
				width = Math.Max(1, (int)Math.Round(width * factor));
				height = Math.Max(1, (int)Math.Round(height * factor));
			}
		}

		var stream = new MemoryStream();

		if (width == image.Width && height == image.Height)
		{
			image.Save(stream, ImageFormat.Png);
		}
		else
		{
			using var resized = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			using (var graphics = Graphics.FromImage(resized))
			{
				graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
				graphics.DrawImage(image, 0, 0, width, height);
			}

			resized.Save(stream, ImageFormat.Png);
		}

		stream.Position = 0;

		// PDFsharp reads the stream when the document is saved, so it is left open.
		return XImage.FromStream(stream);
	}
}
