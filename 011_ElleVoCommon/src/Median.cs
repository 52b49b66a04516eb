/*
 * Robust fits for point sets. MedianLineFit finds intercept a and slope b of y = a + b·x by
 * minimising total absolute deviation. It starts from the least-squares line, brackets a slope
 * where rofunc changes sign, then bisects, and returns abdev as the mean absolute residual.
 * MedianPointFit takes the medians of X and Y separately.
 */
using System;
using System.Windows;
using System.Linq;

namespace ElleVo.Common
{
    public static class Median
    {
        public static void MedianLineFit(System.Collections.Generic.IList<Point> xy, out double a, out double b, out double abdev)
        {
            double sigb, chi2, sumx = 0.0, sumy = 0.0, sumxy = 0.0, sumx2 = 0.0, del, bb, btmp;
            int i, j;
            for (j = 0; j < xy.Count(); j++)
            {
                sumx += xy[j].X;
                sumy += xy[j].Y;
                sumxy += xy[j].X * xy[j].Y;
                sumx2 += xy[j].X * xy[j].X;
            }
            del = xy.Count * sumx2 - (sumx * sumx);
            a = (sumx2 * sumy - sumx * sumxy) / del;
            b = (xy.Count * sumxy - sumx * sumy) / del;
            chi2 = 0.0;
            for (j = 0; j < xy.Count; j++)
            {
                double temp = xy[j].Y - (a + b * xy[j].X);
                chi2 += temp * temp;
            }
            // Least-squares slope uncertainty; it sets the bracketing step and, scaled to 1% with
            // a floor of 0.001, the bisection tolerance.
            sigb = Math.Sqrt(chi2 / del);
            bb = b;
            btmp = rofunc(bb, xy, out a, out abdev);
            double b1 = b + (btmp > 0.0 ? Math.Abs(3.0 * sigb) : -Math.Abs(3.0 * sigb));
            double f1 = rofunc(b1, xy, out a, out abdev);
            i = 0;
            // Steps outward, at most 10 times, until rofunc has opposite signs at bb and b1, so
            // the best slope lies between them.
            while (btmp * f1 > 0.0 && i++ < 10)
            {
                b = 2.0 * b1 - bb;
                bb = b1;
                btmp = f1;
                b1 = b;
                f1 = rofunc(b1, xy, out a, out abdev);
            }
            sigb = 0.01 * sigb;
            sigb = sigb < 0.001 ? 0.001 : sigb;
            i = 0;
            // Halves the bracket while keeping opposite signs at its ends; stops when it is
            // narrower than sigb, after 10 halvings, or when the midpoint equals an end in
            // floating point.
            while (Math.Abs(b1 - bb) > sigb && i++ < 10)
            {
                b = 0.5 * (bb + b1);
                if (b == bb || b == b1)
                {
                    break;
                }
                double f = rofunc(b, xy, out a, out abdev);
                if (f * btmp >= 0.0)
                {
                    btmp = f;
                    bb = b;
                }
                else
                {
                    f1 = f;
                    b1 = b;
                }
                if (i > 10)
                {
                    break;
                }
            }
            abdev = abdev / xy.Count;
            return;
        }

        /// <summary>
        /// For a trial slope b, sets aa to the median of y - b·x and abdevt to the total absolute
        /// residual. It returns the sum of x signed by each residual's sign, which crosses zero at
        /// the best slope.
        /// </summary>
        private static double rofunc(double b, System.Collections.Generic.IList<Point> xy, out double aa, out double abdevt)
        {
            double[] arr = new double[xy.Count];
            int n = xy.Count;
            // nh and nl select the middle element for odd n and the two middle ones for even n: n
            // = 5 gives 2 and 2, while n = 4 gives 2 and 1.
            int nh = n / 2;
            int nl = n - nh - 1;
            for (int j = 0; j < xy.Count; j++)
            {
                arr[j] = xy[j].Y - b * xy[j].X;
            }
            var foo = arr.OrderBy(a => a).ToArray();

            aa = 0.5 * (foo[nh] + foo[nl]);
            abdevt = 0.0;
            double d = 0.0;
            for (int j = 0; j < xy.Count; j++)
            {
                double xcap = xy[j].Y - (b * xy[j].X + aa);
                abdevt += Math.Abs(xcap);
                d += (xcap > 0.0 ? xy[j].X : -xy[j].X);
            }
            return d;
        }

        /// <summary>
        /// Pairs the median X with the median Y, so the result need not be one of the input points.
        /// </summary>
        public static Point MedianPointFit(System.Collections.Generic.IList<Point> xy)
        {
            int n = xy.Count;
            int nh = n / 2;
            int nl = n - nh - 1;
            var foo = xy.OrderBy(p => p.X).Select(p=> p.X).ToArray();
            double xMedian = 0.5 * (foo[nh] + foo[nl]);
            foo = xy.OrderBy(p => p.Y).Select(p => p.Y).ToArray();
            double yMedian = 0.5 * (foo[nh] + foo[nl]);
            return new Point(xMedian, yMedian);
        }
    }
}
