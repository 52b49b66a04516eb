/*
 * Builds colour tables for heatmaps and turns them into WPF brushes. CreateColormap fills a table
 * of ARGB bytes for a chosen scheme. Create then turns each table entry into a frozen
 * SolidColorBrush, and GetBrush picks one by scaling a value between YMin and YMax.
 * GetGradientBrush spreads the same table as evenly spaced stops of a horizontal
 * LinearGradientBrush. ColormapBrushTypeOptions pairs each scheme with a display label.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common
{
    public class ColormapBrush
    {
        /// <summary>
        /// One frozen brush per division, ordered from the YMin end to the YMax end of the scale.
        /// </summary>
        private readonly SolidColorBrush[] brushes;

        /// <summary>
        /// Yields the 14 schemes in a fixed order; each enumeration produces fresh tuples.
        /// </summary>
        public static IEnumerable<Tuple<ColormapBrushType, string>> ColormapBrushTypeOptions
        {
            get
            {

                yield return Tuple.Create(ColormapBrushType.Spring, "Spring");
                yield return Tuple.Create(ColormapBrushType.Summer, "Summer");
                yield return Tuple.Create(ColormapBrushType.Autumn, "Autumn");
                yield return Tuple.Create(ColormapBrushType.Winter, "Winter");
                yield return Tuple.Create(ColormapBrushType.Gray, "Gray");
                yield return Tuple.Create(ColormapBrushType.Jet, "Jet");
                yield return Tuple.Create(ColormapBrushType.Hot, "Hot");
                yield return Tuple.Create(ColormapBrushType.Cool, "Cool");
                yield return Tuple.Create(ColormapBrushType.Red, "Red");
                yield return Tuple.Create(ColormapBrushType.Aqua, "Aqua");
                yield return Tuple.Create(ColormapBrushType.Blue, "Blue");
                yield return Tuple.Create(ColormapBrushType.Orange, "Orange");
                yield return Tuple.Create(ColormapBrushType.Yellow, "Yellow");
                yield return Tuple.Create(ColormapBrushType.Sand, "Sand");
            }
        }

/// <summary>
/// Factory method to create a new ColormapBrush.  The set of SolidColorBrushes is created immediately.  
/// The Freezable make the Brushes immutable and improves performance.
/// </summary>
/// <param name="colorMapType">Type of colormap for the heatmap.</param>
        public static ColormapBrush Create(ColormapBrushType colorMapType, double yMin, double yMax, int divisions = 64, byte alphaValue = 255)
        {
            // The table length equals the number of divisions, so brush i takes table entry i
            // directly.
            var cmap = CreateColormap(colorMapType, divisions, alphaValue);

            return new ColormapBrush(CreateBrushes(cmap, yMin, yMax, divisions, divisions), yMin, yMax, divisions);
        }

        public static LinearGradientBrush GetGradientBrush(ColormapBrushType type, int divisions = 64, byte alphaValue = 255)
        {
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush();

            linearGradientBrush.MappingMode = BrushMappingMode.RelativeToBoundingBox;
            // From the middle of the left edge to the middle of the right edge, so the first
            // colour is on the left.
            linearGradientBrush.StartPoint = new Point(0,0.5);
            linearGradientBrush.EndPoint = new Point(1, 0.5);

            var cmap = CreateColormap(type, divisions, alphaValue);

            var yMin = 0;
            var yMax = 1;

            // Uses a unit scale, 0 to 1, so that the stop offsets and table positions line up.
            var colors = CreateColors(cmap, yMin, yMax, divisions, divisions);

            for(int count = 0; count < colors.Length; count++)
            {
                // Stops are evenly spaced: with 64 colours, stop i sits at offset i/63, from 0 at
                // the left to 1 at the right.
                linearGradientBrush.GradientStops.Add(new GradientStop(colors[count], colors.Length == 1 ? 1 : count / (double)(colors.Length - 1)));
            }

            // Freezing makes the brush immutable, so it can be shared across threads.
            linearGradientBrush.Freeze();
            return linearGradientBrush;
        }


        private ColormapBrush(SolidColorBrush[] brushes, double yMin, double yMax, int divisions)
        {
            this.brushes = brushes;
            YMin = yMin;
            YMax = yMax;
            Divisions = divisions;
        }

        public double YMin
        {
            get;
        }

        public double YMax
        {
            get;
        }

        public int Divisions
        {
            get;
        }

        /// <summary>
        /// Returns a Brush from the brushes array, based on the value of y and the scale yMin and yMax.
        /// </summary>
        public SolidColorBrush GetBrush(double y)
        {
            return brushes[GetIndex(y)];
        }

        /// <summary>
        /// Maps y linearly onto 0..Divisions-1 and truncates. With YMin 0, YMax 100 and 64
        /// divisions, y=50 gives 63*50/100=31.5, which becomes 31. Values outside the range clamp
        /// to the first or last brush.
        /// </summary>
        private int GetIndex(double y)
        {
            if (y >= YMin && y <= YMax)
            {
                return (int)((Divisions - 1) * (y - YMin) / (YMax - YMin));
            }
            else if (y < YMin)
            {
                return 0;
            }
            else
            {
                return Divisions - 1;
            }
        }

        /// <summary>
        /// Each row is [alpha, red, green, blue] as bytes, matching the argument order of
        /// Color.FromArgb. Any scheme not listed in the switch leaves every byte 0, including
        /// alpha, so it is fully transparent. The ramp schemes divide by colormapLength-1 and need
        /// at least two entries.
        /// </summary>
        public static byte[,] CreateColormap(ColormapBrushType colorMapType, int colormapLength = 64, byte alphaValue = 255)
        {
            byte[,] colormap = new byte[colormapLength, 4];
            double[] rgbX = new double[colormapLength];

            switch (colorMapType)
            {
                case ColormapBrushType.Spring:
                    // Red stays at 255, green ramps from 0 to 255, and blue falls as 255 minus
                    // green, going from magenta to yellow.
                    for (int dim = 0; dim < colormapLength; dim++)
                    {
                        rgbX[dim] = 1.0 * dim / (colormapLength - 1);
                        colormap[dim, 0] = alphaValue;
                        colormap[dim, 1] = 255;
                        colormap[dim, 2] = (byte)(255.0 * rgbX[dim]);
                        colormap[dim, 3] = (byte)(255 - colormap[dim, 2]);
                    }

                    break;

                case ColormapBrushType.Summer:
                    // Red ramps from 0 to 255, green goes from 127 to 255 and blue holds at 102.
                    for (int dim = 0; dim < colormapLength; dim++)
                    {
                        rgbX[dim] = 1.0 * dim / (colormapLength - 1);
                        colormap[dim, 0] = alphaValue;
                        colormap[dim, 1] = (byte)(255.0 * rgbX[dim]);
                        colormap[dim, 2] = (byte)(127.5 * (1 + rgbX[dim]));
                        colormap[dim, 3] = 102;
                    }

                    break;

                case ColormapBrushType.Autumn:
                    // Red at 255 and green ramping, with no blue, goes from red to yellow.
                    for (int dim = 0; dim < colormapLength; dim++)
                    {
                        rgbX[dim] = 1.0 * dim / (colormapLength - 1);
                        colormap[dim, 0] = alphaValue;
                        colormap[dim, 1] = 255;
                        colormap[dim, 2] = (byte)(255.0 * rgbX[dim]);
                        colormap[dim, 3] = 0;
                    }

                    break;

                case ColormapBrushType.Winter:
                    // No red; green ramps up while blue falls from 255 to about half.
                    for (int dim = 0; dim < colormapLength; dim++)
                    {
                        rgbX[dim] = 1.0 * dim / (colormapLength - 1);
                        colormap[dim, 0] = alphaValue;
                        colormap[dim, 1] = 0;
                        colormap[dim, 2] = (byte)(255.0 * rgbX[dim]);
                        colormap[dim, 3] = (byte)(255.0 * (1 - 0.5 * rgbX[dim]));
                    }

                    break;

                case ColormapBrushType.Gray:
                    // All three channels share the same ramp, going from black to white.
                    for (int dim = 0; dim < colormapLength; dim++)
                    {
                        rgbX[dim] = 1.0 * dim / (colormapLength - 1);
                        colormap[dim, 0] = alphaValue;
                        colormap[dim, 1] = (byte)(255.0 * rgbX[dim]);
                        colormap[dim, 2] = (byte)(255.0 * rgbX[dim]);
                        colormap[dim, 3] = (byte)(255.0 * rgbX[dim]);
                    }

                    break;

                case ColormapBrushType.Jet:
                    // Jet builds one curve, cfun, that rises, holds at 1 and falls, and reads it
                    // at shifted positions for each channel. For 64 entries, n=16 and cfun has 47
                    // values: 1/16..1 over the first 16, 1 for the next 15, then down to 1/16.
                    int n = (int)Math.Ceiling(colormapLength / 4.0);
                    double[,] rgb = new double[colormapLength, 3];
                    int off = 0;
                    double[] cfun = new double[3 * n - 1];
                    int[] tmpArray = new int[cfun.Length];
                    int[] BindexArray = new int[cfun.Length];
                    int[] RindexArray = new int[cfun.Length];
                    // When the length leaves remainder 1 modulo 4, every channel shifts one entry
                    // toward the start.
                    if (colormapLength % 4 == 1)
                    {
                        off = 1;
                    }
                    for (int dim = 0; dim < cfun.Length; dim++)
                    {
                        if (dim < n)
                        {
                            cfun[dim] = (dim + 1.0) / n;
                        }
                        else if (dim >= n && dim < 2 * n - 1)
                        {
                            cfun[dim] = 1;
                        }
                        else if (dim >= 2 * n - 1)
                        {
                            cfun[dim] = (3.0 * n - 1.0 - dim) / n;
                        }
                        // The three index arrays are the same run of positions offset by 0, +n and
                        // -n. For 64 entries they are 8..54, 24..70 and -8..38.
                        BindexArray[dim] = (int)Math.Ceiling(n / 2.0) - off + dim;
                        tmpArray[dim] = BindexArray[dim] + n;
                        RindexArray[dim] = BindexArray[dim] - n;
                    }
                    // Counts the positive entries of the -n offset run; for 64 entries this is 38.
                    int iLength = 0;
                    for (int dim = 0; dim < RindexArray.Length; dim++)
                    {
                        if (RindexArray[dim] > 0)
                            iLength = iLength + 1;
                    }
                    for (int dim = 0; dim < colormapLength; dim++)
                    {
                        for (int i = 0; i < tmpArray.Length; i++)
                        {
                            // Red takes cfun from the +n run: for 64 entries, red starts at entry
                            // 24 and reaches 0.5 at entry 63, because positions past the end are
                            // ignored.
                            if (dim == tmpArray[i] && tmpArray[i] < colormapLength)
                            { rgb[dim, 0] = cfun[dim - tmpArray[0]]; }
                        }
                        for (int i = 0; i < BindexArray.Length; i++)
                        {
                            // Green follows the base run: for 64 entries it rises from entry 8,
                            // holds, and falls to 1/16 at entry 54.
                            if (dim == BindexArray[i] && BindexArray[i] < colormapLength)
                            { rgb[dim, 1] = cfun[dim - BindexArray[0]]; }
                        }
                        for (int i = 0; i < RindexArray.Length; i++)
                        {
                            // Blue uses the -n run, shifted by the count above: for 64 entries,
                            // entry dim reads cfun[8+dim]. It starts at 9/16, peaks, and fades to
                            // 1/16 at entry 38, then stays 0.
                            if (dim == RindexArray[i] && RindexArray[i] >= 0)
                            { rgb[dim, 2] = cfun[cfun.Length - 1 - iLength + dim]; }
                        }
                    }
                    for (int dim = 0; dim < colormapLength; dim++)
                    {
                        colormap[dim, 0] = alphaValue;
                        for (int pp = 0; pp < 3; pp++)
                        {
                            // Converts the 0..1 channel values to bytes; the alpha column is set
                            // separately just above.
                            colormap[dim, pp + 1] = (byte)(rgb[dim, pp] * 255);
                        }
                    }
                    break;

                case ColormapBrushType.Hot:
                    // With 64 entries, firstThird is 24: red ramps over entries 0..23, green over
                    // 24..47 and blue over 48..63. Each ramp reaches 1.0 at the end of its span,
                    // going from black through red and yellow to white.
                    int firstThird = 3 * colormapLength / 8;
                    double[] rgb1 = new double[colormapLength];
                    double[] rgb2 = new double[colormapLength];
                    double[] rgb3 = new double[colormapLength];
                    for (int dim = 0; dim < colormapLength; dim++)
                    {
                        if (dim < firstThird)
                            rgb1[dim] = 1.0 * (dim + 1) / firstThird;
                        else
                            rgb1[dim] = 1.0;
                        if (dim < firstThird)
                            rgb2[dim] = 0;
                        else if (dim >= firstThird && dim < 2 * firstThird)
                            rgb2[dim] = 1.0 * (dim + 1 - firstThird) / firstThird;
                        else
                            rgb2[dim] = 1.0;
                        if (dim < 2 * firstThird)
                            rgb3[dim] = 0;
                        else
                            rgb3[dim] = 1.0 * (dim + 1 - (2 * firstThird)) / (colormapLength - 2 * firstThird);
                        colormap[dim, 0] = alphaValue;
                        colormap[dim, 1] = (byte)(255 * rgb1[dim]);
                        colormap[dim, 2] = (byte)(255 * rgb2[dim]);
                        colormap[dim, 3] = (byte)(255 * rgb3[dim]);
                    }

                    break;

                case ColormapBrushType.Cool:
                    // Red ramps up while green falls, with blue fixed at 255, going from cyan to
                    // magenta.
                    for (int dim = 0; dim < colormapLength; dim++)
                    {
                        rgbX[dim] = 1.0 * dim / (colormapLength - 1);
                        colormap[dim, 0] = alphaValue;
                        colormap[dim, 1] = (byte)(255.0 * rgbX[dim]);
                        colormap[dim, 2] = (byte)(255.0 * (1 - rgbX[dim]));
                        colormap[dim, 3] = 255;
                    }

                    break;

                case ColormapBrushType.Red:
                    // This scheme and the ones below are single colours: every entry is identical,
                    // and rgbX of 1.0 leaves the constants unchanged.
                    for (int dim = 0; dim < colormapLength; dim++)
                    {
                        rgbX[dim] = 1.0;
                        colormap[dim, 0] = alphaValue;
                        colormap[dim, 1] = (byte)(245.0 * rgbX[dim]);
                        colormap[dim, 2] = (byte)(0.0 * rgbX[dim]);
                        colormap[dim, 3] = (byte)(0.0 * rgbX[dim]);
                    }
                    break;

                case ColormapBrushType.Blue:
                    for (int dim = 0; dim < colormapLength; dim++)
                    {
                        rgbX[dim] = 1.0;
                        colormap[dim, 0] = alphaValue;
                        colormap[dim, 1] = (byte)(51.0 * rgbX[dim]);
                        colormap[dim, 2] = (byte)(153.0 * rgbX[dim]);
                        colormap[dim, 3] = (byte)(255.0 * rgbX[dim]);
                    }
                    break;
                case ColormapBrushType.Orange:
                    for (int dim = 0; dim < colormapLength; dim++)
                    {
                        rgbX[dim] = 1.0;
                        colormap[dim, 0] = alphaValue;
                        colormap[dim, 1] = (byte)(245.0 * rgbX[dim]);
                        colormap[dim, 2] = (byte)(128.0 * rgbX[dim]);
                        colormap[dim, 3] = (byte)(0.0 * rgbX[dim]);
                    }
                    break;
                case ColormapBrushType.Yellow:
                    for (int dim = 0; dim < colormapLength; dim++)
                    {
                        rgbX[dim] = 1.0;
                        colormap[dim, 0] = alphaValue;
                        colormap[dim, 1] = (byte)(245.0 * rgbX[dim]);
                        colormap[dim, 2] = (byte)(255.0 * rgbX[dim]);
                        colormap[dim, 3] = (byte)(0.0 * rgbX[dim]);
                    }
                    break;
                case ColormapBrushType.Sand:
                    for (int dim = 0; dim < colormapLength; dim++)
                    {
                        rgbX[dim] = 1.0;
                        colormap[dim, 0] = alphaValue;
                        // Uses the WPF named colour Tan for every entry.
                        colormap[dim, 1] = Colors.Tan.R;
                        colormap[dim, 2] = Colors.Tan.G;
                        colormap[dim, 3] = Colors.Tan.B;
                    }
                    break;
                case ColormapBrushType.Aqua:
                    for (int dim = 0; dim < colormapLength; dim++)
                    {
                        rgbX[dim] = 1.0;
                        colormap[dim, 0] = alphaValue;
                        colormap[dim, 1] = (byte)(0.0 * rgbX[dim]);
                        colormap[dim, 2] = (byte)(255.0 * rgbX[dim]);
                        colormap[dim, 3] = (byte)(255.0 * rgbX[dim]);
                    }
                    break;
            }

            return colormap;
        }


        private static SolidColorBrush[] CreateBrushes(byte[,] cmap, double yMin, double yMax, int divisions, int colormapLength)
        {
            // At least two brushes are always built, so the divisor divisions-1 below never
            // reaches zero.
            if (divisions < 2)
            {
                divisions = 2;
            }

            SolidColorBrush[] brushes = new SolidColorBrush[divisions];

            double inc = (yMax - yMin) / (divisions - 1);

            for (int i = 0; i < divisions; i++)
            {
                // Spreads the brushes evenly over the table with integer division. Create passes
                // equal lengths, so index equals i.
                var index = (colormapLength - 1) * i / (divisions - 1);

                brushes[i] = new SolidColorBrush(Color.FromArgb(cmap[index, 0], cmap[index, 1], cmap[index, 2], cmap[index, 3]));
                // Frozen so that the shared brushes are immutable and can be used across threads.
                brushes[i].Freeze();
            }
            return brushes;
        }
        private static Color[] CreateColors(byte[,] cmap, double yMin, double yMax, int divisions, int colormapLength)
        {
            if (divisions < 2)
            {
                divisions = 2;
            }

            Color[] colors = new Color[divisions];

            double inc = (yMax - yMin) / (divisions - 1);

            for (int i = 0; i < divisions; i++)
            {
                // Converts the brush's scale position, i*inc, back to a table position. On the
                // 0..1 scale that GetGradientBrush uses, this comes to about i/(divisions-1) of
                // the table.
                var index = (int)((colormapLength - 1) * (i * inc) / (yMax - yMin));

                colors[i] = Color.FromArgb(cmap[index, 0], cmap[index, 1], cmap[index, 2], cmap[index, 3]);
            }
            return colors;
        }
    }
}
