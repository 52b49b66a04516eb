/*
 * Inverse hyperbolic functions written with logarithms. ATanH needs |x| < 1 and ACosH needs x ≥ 1
 * for a finite result; for example, ASinH(0) = ln 1 = 0.
 */
using System;

namespace ElleVo.Common.Catenary
{
    /// <summary>
    ///     https://en.wikipedia.org/wiki/Inverse_hyperbolic_functions#Logarithmic_representation
    /// </summary>
    public static class Hyperbolic
    {
        public static double ATanH(double x)
        {
            return 0.5 * Math.Log((1 + x) / (1 - x));
        }

        public static double ASinH(double x)
        {
            return Math.Log(x + Math.Sqrt(x * x + 1));
        }

        public static double ACosH(double x)
        {
            return Math.Log(x + Math.Sqrt(x * x - 1));
        }
    }
}
