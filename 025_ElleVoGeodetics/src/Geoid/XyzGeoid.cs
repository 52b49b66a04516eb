/*
 * Reads a plain x y z point file into a sparse geoid model whose bounds come from the extremes of
 * the points actually read. Each accepted line adds one point to a two-dimensional k-d tree, and
 * the resulting SparseGeoidModel is exposed through GeoidModel.
 */
using System;
using System.Globalization;
using System.IO;
using ElleVo.Common.Coordinates;
using ElleVo.Common.KdTree;
using ElleVo.Common.Units;

namespace ElleVo.Geodetics.Geoid
{
    public class XyzGeoid
    {
        public XyzGeoid(string fileName)
                : this(new StreamReader(fileName))
        {
        }

        public XyzGeoid(StreamReader sr)
        {
            if (sr == null)
            {
                throw new ArgumentNullException();
            }

            GeoidModel = ParseData(sr);
        }

        public GeoidModelBase GeoidModel
        {
            get;
            private set;
        }

        private SparseGeoidModel ParseData(StreamReader sr)
        {
            KdTree<double> kdTree = new KdTree<double>(2);

            // The extremes start inverted so that the first point sets them. With no valid lines
            // they stay inverted, with minX above maxX, so no x can lie between them.
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;

            string line;
            while ((line = sr.ReadLine()) != null)
            {
                // Fields may be separated by spaces, commas or tabs in any mix. A line with other
                // than exactly three fields, or with any field that fails to parse, is skipped
                // silently.
                string[] temp = line.Split(new char[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries);

                if (temp.Length == 3)
                {
                    if (double.TryParse(temp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double x))
                    {
                        if (double.TryParse(temp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double y))
                        {
                            if (double.TryParse(temp[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double z))
                            {
                                if (x < minX)
                                {
                                    minX = x;
                                }

                                if (x > maxX)
                                {
                                    maxX = x;
                                }

                                if (y < minY)
                                {
                                    minY = y;
                                }

                                if (y > maxY)
                                {
                                    maxY = y;
                                }

                                kdTree.AddPoint(new double[] { x, y }, z);
                            }
                        }
                    }
                }
            }

            // NaN is passed as the no-data value; the file format read here has no sentinel field.
            return new SparseGeoidModel(minX, maxX, minY, maxY, double.NaN, kdTree);
        }
    }
}
