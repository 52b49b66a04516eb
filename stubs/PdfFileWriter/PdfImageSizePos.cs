// Stand-in for PdfFileWriter: places an image in an area, as large as fits while keeping its
// aspect ratio, aligned inside the area as asked.
using System;
using System.Drawing;

namespace PdfFileWriter;

public static class PdfImageSizePos
{
	/// <summary>
	/// The largest rectangle with the image's aspect ratio that fits in the area, placed by the
	/// alignment (top, middle or bottom; left, centre or right). Coordinates grow upward.
	/// </summary>
	public static PdfRectangle ImageArea(PdfImage image, PdfRectangle area, ContentAlignment alignment)
	{
		if (image == null)
		{
			throw new ArgumentNullException(nameof(image));
		}

		double areaWidth = Math.Max(0, area.Width);
		double areaHeight = Math.Max(0, area.Height);

		double scale = Math.Min(areaWidth / image.WidthPix, areaHeight / image.HeightPix);
		double width = image.WidthPix * scale;
		double height = image.HeightPix * scale;

		double left = alignment switch
		{
			ContentAlignment.TopCenter or ContentAlignment.MiddleCenter or ContentAlignment.BottomCenter => area.Left + (areaWidth - width) / 2,
			ContentAlignment.TopRight or ContentAlignment.MiddleRight or ContentAlignment.BottomRight => area.Left + areaWidth - width,
			_ => area.Left,
		};

		double bottom = alignment switch
		{
			ContentAlignment.TopLeft or ContentAlignment.TopCenter or ContentAlignment.TopRight => area.Bottom + areaHeight - height,
			ContentAlignment.MiddleLeft or ContentAlignment.MiddleCenter or ContentAlignment.MiddleRight => area.Bottom + (areaHeight - height) / 2,
			_ => area.Bottom,
		};

		return new PdfRectangle(left, bottom, left + width, bottom + height);
	}
}
