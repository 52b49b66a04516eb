using System;

namespace ElleVo.AutoCAD
{
	/// <summary>
	/// The AutoCAD Color Index (ACI) palette.
	/// </summary>
	internal static class AutoCadIndexToRgb
	{
		// Brightness of the five shades of each hue, indices 10-19, 20-29, ... 240-249.
		private static readonly double[] ShadeValues = { 1.0, 0.8, 0.6, 0.5, 0.3 };

		// Greys 250-255.
		private static readonly int[] Greys = { 51, 91, 132, 173, 214, 255 };

		/// <summary>
		/// Red, green and blue (0-255) of an ACI index 0-255. 1-9 are the named colours (red,
		/// yellow, green, cyan, blue, magenta, white, dark and light grey); 10-249 are 24 hues 15°
		/// apart, each in five shades, every shade full and half saturated; 250-255 are greys; 0
		/// (by block) is black.
		/// </summary>
		public static int[] IndexToRgb(int index)
		{
			switch (index)
			{
				case 0: return new[] { 0, 0, 0 };
				case 1: return new[] { 255, 0, 0 };
				case 2: return new[] { 255, 255, 0 };
				case 3: return new[] { 0, 255, 0 };
				case 4: return new[] { 0, 255, 255 };
				case 5: return new[] { 0, 0, 255 };
				case 6: return new[] { 255, 0, 255 };
				case 7: return new[] { 255, 255, 255 };
				case 8: return new[] { 128, 128, 128 };
				case 9: return new[] { 192, 192, 192 };
			}

			if (index >= 250 && index <= 255)
			{
				var grey = Greys[index - 250];
				return new[] { grey, grey, grey };
			}

			if (index < 10 || index > 255)
			{
				throw new ArgumentOutOfRangeException(nameof(index), index, "ACI colours run from 0 to 255.");
			}

			var hue = (index - 10) / 10 * 15.0;
			var shade = (index % 10) / 2;
			var halfSaturated = index % 2 == 1;

			var rgb = HueToRgb(hue);
			var result = new int[3];
			for (var i = 0; i < 3; i++)
			{
				// Half saturation moves each channel halfway towards full.
				var channel = halfSaturated ? 1.0 - (1.0 - rgb[i]) * 0.5 : rgb[i];
				result[i] = (int)Math.Floor(255 * channel * ShadeValues[shade] + 1e-9);
			}

			return result;
		}

		/// <summary>
		/// Fully saturated, full brightness colour of a hue in degrees, channels 0-1.
		/// </summary>
		private static double[] HueToRgb(double hue)
		{
			var sector = (int)(hue / 60) % 6;
			var f = (hue - sector * 60) / 60;
			switch (sector)
			{
				case 0: return new[] { 1.0, f, 0.0 };
				case 1: return new[] { 1.0 - f, 1.0, 0.0 };
				case 2: return new[] { 0.0, 1.0, f };
				case 3: return new[] { 0.0, 1.0 - f, 1.0 };
				case 4: return new[] { f, 0.0, 1.0 };
				default: return new[] { 1.0, 0.0, 1.0 - f };
			}
		}
	}
}
