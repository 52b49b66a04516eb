using System;

namespace ElleVo.Common.Conrec
{
    /// <summary>
    /// Contouring of a regular grid by the CONREC method (P. Bourke, 1987): each grid cell is split
    /// into four triangles about its centre, and each contour level crossing a triangle gives one
    /// straight segment, handed to the renderer.
    /// </summary>
    public static class Conrec
    {
        /// <summary>
        /// Receives one contour segment from (x1, y1) to (x2, y2) at level z.
        /// </summary>
        public delegate void RendererDelegate(double x1, double y1, double x2, double y2, double z);

        // Vertex offsets of the cell corners 1 to 4 (counter-clockwise from the lower left).
        private static readonly int[] im = { 0, 1, 1, 0 };
        private static readonly int[] jm = { 0, 0, 1, 1 };

        // Case of a triangle from the signs (-1, 0, +1, offset by one) of its three vertices
        // relative to the level; 0 means no segment.
        private static readonly int[,,] castab =
        {
            { { 0, 0, 8 }, { 0, 2, 5 }, { 7, 6, 9 } },
            { { 0, 3, 4 }, { 1, 3, 1 }, { 4, 3, 0 } },
            { { 9, 6, 7 }, { 5, 2, 0 }, { 8, 0, 0 } }
        };

        /// <summary>
        /// Contours the grid d, where d[i, j] is the value at (x[i], y[j]), at the levels z (in
        /// ascending order), calling the renderer once for each segment found.
        /// </summary>
        public static void Contour(double[,] d, double[] x, double[] y, double[] z, RendererDelegate renderer)
        {
            if (d == null || x == null || y == null || z == null || renderer == null)
            {
                throw new ArgumentNullException();
            }

            int iub = x.Length - 1;
            int jub = y.Length - 1;
            int nc = z.Length;
            if (nc == 0)
            {
                return;
            }

            var h = new double[5];
            var sh = new int[5];
            var xh = new double[5];
            var yh = new double[5];

            for (int j = jub - 1; j >= 0; j--)
            {
                for (int i = 0; i <= iub - 1; i++)
                {
                    double dmin = Math.Min(Math.Min(d[i, j], d[i, j + 1]), Math.Min(d[i + 1, j], d[i + 1, j + 1]));
                    double dmax = Math.Max(Math.Max(d[i, j], d[i, j + 1]), Math.Max(d[i + 1, j], d[i + 1, j + 1]));

                    if (dmax < z[0] || dmin > z[nc - 1])
                    {
                        continue;
                    }

                    for (int k = 0; k < nc; k++)
                    {
                        if (z[k] < dmin || z[k] > dmax)
                        {
                            continue;
                        }

                        for (int m = 4; m >= 0; m--)
                        {
                            if (m > 0)
                            {
                                h[m] = d[i + im[m - 1], j + jm[m - 1]] - z[k];
                                xh[m] = x[i + im[m - 1]];
                                yh[m] = y[j + jm[m - 1]];
                            }
                            else
                            {
                                // The cell centre takes the mean of the four corners.
                                h[0] = 0.25 * (h[1] + h[2] + h[3] + h[4]);
                                xh[0] = 0.5 * (x[i] + x[i + 1]);
                                yh[0] = 0.5 * (y[j] + y[j + 1]);
                            }

                            sh[m] = h[m] > 0.0 ? 1 : h[m] < 0.0 ? -1 : 0;
                        }

                        // The four triangles: corner m, the centre (0) and the next corner.
                        for (int m = 1; m <= 4; m++)
                        {
                            int m1 = m;
                            int m2 = 0;
                            int m3 = m != 4 ? m + 1 : 1;

                            int caseValue = castab[sh[m1] + 1, sh[m2] + 1, sh[m3] + 1];
                            if (caseValue == 0)
                            {
                                continue;
                            }

                            double x1, y1, x2, y2;
                            switch (caseValue)
                            {
                                case 1: // Line between vertices 1 and 2
                                    x1 = xh[m1]; y1 = yh[m1]; x2 = xh[m2]; y2 = yh[m2];
                                    break;
                                case 2: // Line between vertices 2 and 3
                                    x1 = xh[m2]; y1 = yh[m2]; x2 = xh[m3]; y2 = yh[m3];
                                    break;
                                case 3: // Line between vertices 3 and 1
                                    x1 = xh[m3]; y1 = yh[m3]; x2 = xh[m1]; y2 = yh[m1];
                                    break;
                                case 4: // Line between vertex 1 and side 2-3
                                    x1 = xh[m1]; y1 = yh[m1];
                                    x2 = XSect(h, xh, m2, m3); y2 = XSect(h, yh, m2, m3);
                                    break;
                                case 5: // Line between vertex 2 and side 3-1
                                    x1 = xh[m2]; y1 = yh[m2];
                                    x2 = XSect(h, xh, m3, m1); y2 = XSect(h, yh, m3, m1);
                                    break;
                                case 6: // Line between vertex 3 and side 1-2
                                    x1 = xh[m3]; y1 = yh[m3];
                                    x2 = XSect(h, xh, m1, m2); y2 = XSect(h, yh, m1, m2);
                                    break;
                                case 7: // Line between sides 1-2 and 2-3
                                    x1 = XSect(h, xh, m1, m2); y1 = XSect(h, yh, m1, m2);
                                    x2 = XSect(h, xh, m2, m3); y2 = XSect(h, yh, m2, m3);
                                    break;
                                case 8: // Line between sides 2-3 and 3-1
                                    x1 = XSect(h, xh, m2, m3); y1 = XSect(h, yh, m2, m3);
                                    x2 = XSect(h, xh, m3, m1); y2 = XSect(h, yh, m3, m1);
                                    break;
                                default: // 9: Line between sides 3-1 and 1-2
                                    x1 = XSect(h, xh, m3, m1); y1 = XSect(h, yh, m3, m1);
                                    x2 = XSect(h, xh, m1, m2); y2 = XSect(h, yh, m1, m2);
                                    break;
                            }

                            renderer(x1, y1, x2, y2, z[k]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Where the level crosses the side from vertex p1 to vertex p2 (linear in the heights).
        /// </summary>
        private static double XSect(double[] h, double[] c, int p1, int p2)
        {
            return (h[p2] * c[p1] - h[p1] * c[p2]) / (h[p2] - h[p1]);
        }
    }
}
