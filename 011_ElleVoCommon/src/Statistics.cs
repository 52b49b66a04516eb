/*
 * Computes simple summary statistics and chi-squared bounds for testing a sample variance against
 * a population variance. ChiSquared snaps a requested probability to the nearest entry of
 * CriticalValues and reads a critical value from one of two tables indexed by degrees of freedom,
 * clamped to 100. ChiSquaredUpperBound and ChiSquaredLowerBound scale those critical values by the
 * population variance over samples − 1. ChiSquaredSampleVarianceTest then places the sample
 * variance below, inside or above the band they form. All members are static, and the only shared
 * state is the static lookup tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Common
{
    public static class Statistics
    {
        /// <summary>
        /// Returns the square root of the mean of the squares; for {3, 4} that is sqrt((9 + 16) /
        /// 2) ≈ 3.536. The sequence is enumerated up to three times, so a lazily generated input is
        /// evaluated repeatedly.
        /// </summary>
        public static double RootMeanSquare(IEnumerable<double> values)
        {
            if (values == null)
            {
                throw new ArgumentException("No values present");
            }
            // An empty sequence or one holding a single value returns 0, so {5} gives 0.
            if (values.Count() <= 1)
            {
                return 0.0;
            }
            return Math.Sqrt(values.Select(s => Math.Pow(s, 2.0)).Sum() / values.Count());
        }

        /// <summary>
        /// The standard deviation of the mean
        /// </summary>
        /// <see cref="http://en.wikipedia.org/wiki/Standard_error_(statistics)"/>
        public static double StandardDeviationOfTheMean(IEnumerable<double> values)
        {
            // The count is taken once and reused as the divisor below. A null input gives a count
            // of 0 and reaches the throw.
            var numberOfValues = values?.Count() ?? 0;
            if (values == null || numberOfValues == 0)
            {
                throw new ArgumentException("No values present");
            }
            // A single value is returned as it is, sign included.
            if (numberOfValues == 1)
            {
                return values.First();
            }
            // Sums the square of each value divided by n, so the result equals sqrt(Σv²) / n. For
            // {3, 4}: 1.5² + 2² = 6.25, and the result is 2.5.
            double variants = 0.0;
            foreach (var value in values)
            {
                variants += Math.Pow(value/numberOfValues, 2.0);
            }

            return Math.Sqrt(variants);
        }

        /// <summary>
        /// Raises the product of all values to the power 1/n; {2, 8} gives 16^(1/2) = 4. Aggregate
        /// without a seed throws on an empty sequence, and a zero anywhere makes the result 0.
        /// </summary>
        private static double GeometricMean(this IEnumerable<double> n)
        {
            return Math.Pow(n.Aggregate((s, i) => s * i), 1.0 / n.Count());
        }

        /// <summary>
        /// Returns the count divided by the sum of reciprocals, computed in one pass; {1, 2, 4}
        /// gives 3 / 1.75 ≈ 1.714. An empty sequence gives 0 / 0, which is NaN. A zero value makes
        /// its reciprocal infinite, so the result is 0.
        /// </summary>
        private static double HarmonicMean(this IEnumerable<double> n)
        {
            int i = 0;
            double s = 0;
            foreach (var d in n)
            {
                i++;
                s += 1 / d;
            }
            return i / s;
        }

        #region X² Distribution values

        // using http://ugrad.stat.ubc.ca/R/shared/tables/table_1.html
        public static readonly double[,] X2UpperTailCriticalValues =
            new[,]
                {
                    {1, 2.706, 3.841, 5.024, 6.635, 10.828},
                    {2, 4.605, 5.991, 7.378, 9.21, 13.816},
                    {3, 6.251, 7.815, 9.348, 11.345, 16.266},
                    {4, 7.779, 9.488, 11.143, 13.277, 18.467},
                    {5, 9.236, 11.07, 12.83, 15.086, 20.515},
                    {6, 10.645, 12.592, 14.449, 16.812, 22.458},
                    {7, 12.017, 14.067, 16.013, 18.475, 24.322},
                    {8, 13.362, 15.507, 17.535, 20.09, 26.125},
                    {9, 14.684, 16.919, 19.023, 21.666, 27.877},
                    {10, 15.987, 18.307, 20.483, 23.209, 29.588},
                    {11, 17.275, 19.675, 21.92, 24.725, 31.264},
                    {12, 18.549, 21.026, 23.337, 26.217, 32.91},
                    {13, 19.812, 22.362, 24.736, 27.688, 34.528},
                    {14, 21.064, 23.685, 26.119, 29.141, 36.123},
                    {15, 22.307, 24.996, 27.488, 30.578, 37.697},
                    {16, 23.542, 26.296, 28.845, 32.0, 39.252},
                    {17, 24.769, 27.587, 30.191, 33.409, 40.79},
                    {18, 25.989, 28.869, 31.526, 34.805, 42.312},
                    {19, 27.204, 30.144, 32.852, 36.191, 43.82},
                    {20, 28.412, 31.41, 34.17, 37.566, 45.315},
                    {21, 29.615, 32.671, 35.479, 38.932, 46.797},
                    {22, 30.813, 33.924, 36.781, 40.289, 48.268},
                    {23, 32.007, 35.172, 38.076, 41.638, 49.728},
                    {24, 33.196, 36.415, 39.364, 42.98, 51.179},
                    {25, 34.382, 37.652, 40.646, 44.314, 52.62},
                    {26, 35.563, 38.885, 41.923, 45.642, 54.052},
                    {27, 36.741, 40.113, 43.195, 46.963, 55.476},
                    {28, 37.916, 41.337, 44.461, 48.278, 56.892},
                    {29, 39.087, 42.557, 45.722, 49.588, 58.301},
                    {30, 40.256, 43.773, 46.979, 50.892, 59.703},
                    {31, 41.422, 44.985, 48.232, 52.191, 61.098},
                    {32, 42.585, 46.194, 49.48, 53.486, 62.487},
                    {33, 43.745, 47.4, 50.725, 54.776, 63.87},
                    {34, 44.903, 48.602, 51.966, 56.061, 65.247},
                    {35, 46.059, 49.802, 53.203, 57.342, 66.619},
                    {36, 47.212, 50.998, 54.437, 58.619, 67.985},
                    {37, 48.363, 52.192, 55.668, 59.893, 69.347},
                    {38, 49.513, 53.384, 56.896, 61.162, 70.703},
                    {39, 50.66, 54.572, 58.12, 62.428, 72.055},
                    {40, 51.805, 55.758, 59.342, 63.691, 73.402},
                    {41, 52.949, 56.942, 60.561, 64.95, 74.745},
                    {42, 54.09, 58.124, 61.777, 66.206, 76.084},
                    {43, 55.23, 59.304, 62.99, 67.459, 77.419},
                    {44, 56.369, 60.481, 64.201, 68.71, 78.75},
                    {45, 57.505, 61.656, 65.41, 69.957, 80.077},
                    {46, 58.641, 62.83, 66.617, 71.201, 81.4},
                    {47, 59.774, 64.001, 67.821, 72.443, 82.72},
                    {48, 60.907, 65.171, 69.023, 73.683, 84.037},
                    {49, 62.038, 66.339, 70.222, 74.919, 85.351},
                    {50, 63.167, 67.505, 71.42, 76.154, 86.661},
                    {51, 64.295, 68.669, 72.616, 77.386, 87.968},
                    {52, 65.422, 69.832, 73.81, 78.616, 89.272},
                    {53, 66.548, 70.993, 75.002, 79.843, 90.573},
                    {54, 67.673, 72.153, 76.192, 81.069, 91.872},
                    {55, 68.796, 73.311, 77.38, 82.292, 93.168},
                    {56, 69.919, 74.468, 78.567, 83.513, 94.461},
                    {57, 71.04, 75.624, 79.752, 84.733, 95.751},
                    {58, 72.16, 76.778, 80.936, 85.95, 97.039},
                    {59, 73.279, 77.931, 82.117, 87.166, 98.324},
                    {60, 74.397, 79.082, 83.298, 88.379, 99.607},
                    {61, 75.514, 80.232, 84.476, 89.591, 100.888},
                    {62, 76.63, 81.381, 85.654, 90.802, 102.166},
                    {63, 77.745, 82.529, 86.83, 92.01, 103.442},
                    {64, 78.86, 83.675, 88.004, 93.217, 104.716},
                    {65, 79.973, 84.821, 89.177, 94.422, 105.988},
                    {66, 81.085, 85.965, 90.349, 95.626, 107.258},
                    {67, 82.197, 87.108, 91.519, 96.828, 108.526},
                    {68, 83.308, 88.25, 92.689, 98.028, 109.791},
                    {69, 84.418, 89.391, 93.856, 99.228, 111.055},
                    {70, 85.527, 90.531, 95.023, 100.425, 112.317},
                    {71, 86.635, 91.67, 96.189, 101.621, 113.577},
                    {72, 87.743, 92.808, 97.353, 102.816, 114.835},
                    {73, 88.85, 93.945, 98.516, 104.01, 116.092},
                    {74, 89.956, 95.081, 99.678, 105.202, 117.346},
                    {75, 91.061, 96.217, 100.839, 106.393, 118.599},
                    {76, 92.166, 97.351, 101.999, 107.583, 119.85},
                    {77, 93.27, 98.484, 103.158, 108.771, 121.1},
                    {78, 94.374, 99.617, 104.316, 109.958, 122.348},
                    {79, 95.476, 100.749, 105.473, 111.144, 123.594},
                    {80, 96.578, 101.879, 106.629, 112.329, 124.839},
                    {81, 97.68, 103.01, 107.783, 113.512, 126.083},
                    {82, 98.78, 104.139, 108.937, 114.695, 127.324},
                    {83, 99.88, 105.267, 110.09, 115.876, 128.565},
                    {84, 100.98, 106.395, 111.242, 117.057, 129.804},
                    {85, 102.079, 107.522, 112.393, 118.236, 131.041},
                    {86, 103.177, 108.648, 113.544, 119.414, 132.277},
                    {87, 104.275, 109.773, 114.693, 120.591, 133.512},
                    {88, 105.372, 110.898, 115.841, 121.767, 134.746},
                    {89, 106.469, 112.022, 116.989, 122.942, 135.978},
                    {90, 107.565, 113.145, 118.136, 124.116, 137.208},
                    {91, 108.661, 114.268, 119.282, 125.289, 138.438},
                    {92, 109.756, 115.39, 120.427, 126.462, 139.666},
                    {93, 110.85, 116.511, 121.571, 127.633, 140.893},
                    {94, 111.944, 117.632, 122.715, 128.803, 142.119},
                    {95, 113.038, 118.752, 123.858, 129.973, 143.344},
                    {96, 114.131, 119.871, 125, 131.141, 144.567},
                    {97, 115.223, 120.99, 126.141, 132.309, 145.789},
                    {98, 116.315, 122.108, 127.282, 133.476, 147.01},
                    {99, 117.407, 123.225, 128.422, 134.642, 148.23},
                    {100, 118.498, 124.342, 129.561, 135.807, 149.449},
                    {100, 118.498, 124.342, 129.561, 135.807, 149.449},
                };

        // using http://ugrad.stat.ubc.ca/R/shared/tables/table_1.html
        public static readonly double[,] X2LowerTailCritical =
            new[,]
                {
                    {1, 0.016, 0.004, 0.001, 0, 0},
                    {2, 0.211, 0.103, 0.051, 0.02, 0.002},
                    {3, 0.584, 0.352, 0.216, 0.115, 0.024},
                    {4, 1.064, 0.711, 0.484, 0.297, 0.091},
                    {5, 1.61, 1.145, 0.831, 0.554, 0.21},
                    {6, 2.204, 1.635, 1.237, 0.872, 0.381},
                    {7, 2.833, 2.167, 1.69, 1.239, 0.598},
                    {8, 3.49, 2.733, 2.18, 1.646, 0.857},
                    {9, 4.168, 3.325, 2.7, 2.088, 1.152},
                    {10, 4.865, 3.94, 3.247, 2.558, 1.479},
                    {11, 5.578, 4.575, 3.816, 3.053, 1.834},
                    {12, 6.304, 5.226, 4.404, 3.571, 2.214},
                    {13, 7.042, 5.892, 5.009, 4.107, 2.617},
                    {14, 7.79, 6.571, 5.629, 4.66, 3.041},
                    {15, 8.547, 7.261, 6.262, 5.229, 3.483},
                    {16, 9.312, 7.962, 6.908, 5.812, 3.942},
                    {17, 10.085, 8.672, 7.564, 6.408, 4.416},
                    {18, 10.865, 9.39, 8.231, 7.015, 4.905},
                    {19, 11.651, 10.117, 8.907, 7.633, 5.407},
                    {20, 12.443, 10.851, 9.591, 8.26, 5.921},
                    {21, 13.24, 11.591, 10.283, 8.897, 6.447},
                    {22, 14.041, 12.338, 10.982, 9.542, 6.983},
                    {23, 14.848, 13.091, 11.689, 10.196, 7.529},
                    {24, 15.659, 13.848, 12.401, 10.856, 8.085},
                    {25, 16.473, 14.611, 13.12, 11.524, 8.649},
                    {26, 17.292, 15.379, 13.844, 12.198, 9.222},
                    {27, 18.114, 16.151, 14.573, 12.879, 9.803},
                    {28, 18.939, 16.928, 15.308, 13.565, 10.391},
                    {29, 19.768, 17.708, 16.047, 14.256, 10.986},
                    {30, 20.599, 18.493, 16.791, 14.953, 11.588},
                    {31, 21.434, 19.281, 17.539, 15.655, 12.196},
                    {32, 22.271, 20.072, 18.291, 16.362, 12.811},
                    {33, 23.11, 20.867, 19.047, 17.074, 13.431},
                    {34, 23.952, 21.664, 19.806, 17.789, 14.057},
                    {35, 24.797, 22.465, 20.569, 18.509, 14.688},
                    {36, 25.643, 23.269, 21.336, 19.233, 15.324},
                    {37, 26.492, 24.075, 22.106, 19.96, 15.965},
                    {38, 27.343, 24.884, 22.878, 20.691, 16.611},
                    {39, 28.196, 25.695, 23.654, 21.426, 17.262},
                    {40, 29.051, 26.509, 24.433, 22.164, 17.916},
                    {41, 29.907, 27.326, 25.215, 22.906, 18.575},
                    {42, 30.765, 28.144, 25.999, 23.65, 19.239},
                    {43, 31.625, 28.965, 26.785, 24.398, 19.906},
                    {44, 32.487, 29.787, 27.575, 25.148, 20.576},
                    {45, 33.35, 30.612, 28.366, 25.901, 21.251},
                    {46, 34.215, 31.439, 29.16, 26.657, 21.929},
                    {47, 35.081, 32.268, 29.956, 27.416, 22.61},
                    {48, 35.949, 33.098, 30.755, 28.177, 23.295},
                    {49, 36.818, 33.93, 31.555, 28.941, 23.983},
                    {50, 37.689, 34.764, 32.357, 29.707, 24.674},
                    {51, 38.56, 35.6, 33.162, 30.475, 25.368},
                    {52, 39.433, 36.437, 33.968, 31.246, 26.065},
                    {53, 40.308, 37.276, 34.776, 32.018, 26.765},
                    {54, 41.183, 38.116, 35.586, 32.793, 27.468},
                    {55, 42.06, 38.958, 36.398, 33.57, 28.173},
                    {56, 42.937, 39.801, 37.212, 34.35, 28.881},
                    {57, 43.816, 40.646, 38.027, 35.131, 29.592},
                    {58, 44.696, 41.492, 38.844, 35.913, 30.305},
                    {59, 45.577, 42.339, 39.662, 36.698, 31.02},
                    {60, 46.459, 43.188, 40.482, 37.485, 31.738},
                    {61, 47.342, 44.038, 41.303, 38.273, 32.459},
                    {62, 48.226, 44.889, 42.126, 39.063, 33.181},
                    {63, 49.111, 45.741, 42.95, 39.855, 33.906},
                    {64, 49.996, 46.595, 43.776, 40.649, 34.633},
                    {65, 50.883, 47.45, 44.603, 41.444, 35.362},
                    {66, 51.77, 48.305, 45.431, 42.24, 36.093},
                    {67, 52.659, 49.162, 46.261, 43.038, 36.826},
                    {68, 53.548, 50.02, 47.092, 43.838, 37.561},
                    {69, 54.438, 50.879, 47.924, 44.639, 38.298},
                    {70, 55.329, 51.739, 48.758, 45.442, 39.036},
                    {71, 56.221, 52.6, 49.592, 46.246, 39.777},
                    {72, 57.113, 53.462, 50.428, 47.051, 40.519},
                    {73, 58.006, 54.325, 51.265, 47.858, 41.264},
                    {74, 58.9, 55.189, 52.103, 48.666, 42.01},
                    {75, 59.795, 56.054, 52.942, 49.475, 42.757},
                    {76, 60.69, 56.92, 53.782, 50.286, 43.507},
                    {77, 61.586, 57.786, 54.623, 51.097, 44.258},
                    {78, 62.483, 58.654, 55.466, 51.91, 45.01},
                    {79, 63.38, 59.522, 56.309, 52.725, 45.764},
                    {80, 64.278, 60.391, 57.153, 53.54, 46.52},
                    {81, 65.176, 61.261, 57.998, 54.357, 47.277},
                    {82, 66.076, 62.132, 58.845, 55.174, 48.036},
                    {83, 66.976, 63.004, 59.692, 55.993, 48.796},
                    {84, 67.876, 63.876, 60.54, 56.813, 49.557},
                    {85, 68.777, 64.749, 61.389, 57.634, 50.32},
                    {86, 69.679, 65.623, 62.239, 58.456, 51.085},
                    {87, 70.581, 66.498, 63.089, 59.279, 51.85},
                    {88, 71.484, 67.373, 63.941, 60.103, 52.617},
                    {89, 72.387, 68.249, 64.793, 60.928, 53.386},
                    {90, 73.291, 69.126, 65.647, 61.754, 54.155},
                    {91, 74.196, 70.003, 66.501, 62.581, 54.926},
                    {92, 75.1, 70.882, 67.356, 63.409, 55.698},
                    {93, 76.006, 71.76, 68.211, 64.238, 56.472},
                    {94, 76.912, 72.64, 69.068, 65.068, 57.246},
                    {95, 77.818, 73.52, 69.925, 65.898, 58.022},
                    {96, 78.725, 74.401, 70.783, 66.73, 58.799},
                    {97, 79.633, 75.282, 71.642, 67.562, 59.577},
                    {98, 80.541, 76.164, 72.501, 68.396, 60.356},
                    {99, 81.449, 77.046, 73.361, 69.23, 61.137},
                    {100, 82.358, 77.929, 74.222, 70.065, 61.918}
                };
        #endregion

        #region Critical values

        /// <summary>
        /// Probabilities that ChiSquared accepts. The first five select columns 1 to 5 of the
        /// upper-tail table, and the last five select columns 1 to 5 of the lower-tail table;
        /// column 0 of each table holds the degrees of freedom.
        /// </summary>
        public static readonly double[] CriticalValues = new[] { .90, .95, .975, .990, .999, .10, .05, .025, .010, .001 };

        /// <summary>
        /// Returns the entry of CriticalValues nearest to value; an exact match returns itself.
        /// Only a strictly smaller distance replaces the current choice, so a tie keeps the entry
        /// met first. For example, 0.995 is 0.004 from 0.999 and 0.005 from 0.99, so it becomes
        /// 0.999; likewise 0.005 becomes 0.001.
        /// </summary>
        private static double ClosestCriticalValue(double value)
        {
            // Sort comes from the ElleVo extensions. The scan below only needs some order to walk,
            // and its first element seeds the search.
            var sortedValues = CriticalValues.Sort();
            var returnValue = sortedValues.First();
            foreach (var d in sortedValues)
            {
                if (Math.Abs(d - value) < Math.Abs(returnValue - value))
                    returnValue = d;
            }
            return returnValue;
        }

        #endregion

        /// <summary>
        /// Looks up a chi-squared critical value. ChiSquared(10, 0.95) reads row 9, column 2 of the
        /// upper-tail table, giving 18.307; ChiSquared(10, 0.05) reads row 9, column 2 of the
        /// lower-tail table, giving 3.94. Any probability is first snapped to a listed one, so
        /// ChiSquared(10, 0.96) returns the 0.95 value.
        /// </summary>
        public static double ChiSquared(int degreesOfFreedom, double criticalValue)
        {
            // Snapping runs before the degrees-of-freedom check. It also makes the exact ==
            // comparisons below work, because the snapped value is one of the CriticalValues
            // doubles, written with the same literals that are compared against.
            criticalValue = ClosestCriticalValue(criticalValue);
            if (degreesOfFreedom < 1)
                throw new ArgumentOutOfRangeException("Degrees of Freedom must be positive");
            // Degrees of freedom above 100 use row 99, the entry for 100, so ChiSquared(250, 0.95)
            // returns 124.342.
            if (degreesOfFreedom > 100)
                degreesOfFreedom = 100; // max supported
            // A snapped value is either at least 0.9 or at most 0.1, so this single test separates
            // the upper-tail table from the lower-tail one.
            if (criticalValue >= 0.9) // upper
            {
                int cv = 0;
                if (criticalValue == 0.9)
                    cv = 1;
                else if (criticalValue == 0.95)
                    cv = 2;
                else if (criticalValue == 0.975)
                    cv = 3;
                else if (criticalValue == 0.99)
                    cv = 4;
                else if (criticalValue == 0.999)
                    cv = 5;
                else
                    throw new ArgumentOutOfRangeException("Invalid critical value");
                // The row is the degrees of freedom minus one, because row 0 holds 1 degree of
                // freedom.
                return X2UpperTailCriticalValues[degreesOfFreedom - 1, cv];
            }
            int cv1 = 0;
            if (criticalValue == 0.1)
                cv1 = 1;
            else if (criticalValue == 0.05)
                cv1 = 2;
            else if (criticalValue == 0.025)
                cv1 = 3;
            else if (criticalValue == 0.01)
                cv1 = 4;
            else if (criticalValue == 0.001)
                cv1 = 5;
            else
                throw new ArgumentOutOfRangeException("Invalid critical value");
            // Lower-tail columns 1 to 5 are 0.1, 0.05, 0.025, 0.01 and 0.001, so smaller
            // probabilities give smaller values; at 10 degrees of freedom these run from 4.865
            // down to 1.479.
            return X2LowerTailCritical[degreesOfFreedom - 1, cv1];
        }

        /// <summary>
        /// Checks the assertion H0: σ² = σ0², Ha: σ² > σ0² where σ0² is the population variance and σ² is the sample variance
        /// </summary>
        /// <see cref="http://en.wikipedia.org/wiki/Chi-squared_test"/>
        public static TestResults ChiSquaredSampleVarianceTest(double populationVariance, double sampleVariance, int samples, ConfidenceLevelOptions confidenceLevel)
        {
            // These are the same guards as in the two bound methods. At least 2 samples keeps
            // samples − 1 a positive degrees of freedom, and neither variance may be negative.
            if (samples < 2)
                throw new ArgumentOutOfRangeException("Must be at least 2 samples");
            if (populationVariance < 0.0 || sampleVariance < 0.0)
                throw new ArgumentOutOfRangeException("Variance must be positive");
            switch (confidenceLevel)
            {
                case ConfidenceLevelOptions.OneD90:
                    ChiSquared(samples - 1, .95);
                    ChiSquared(samples - 1, .05);
                    break;
                case ConfidenceLevelOptions.OneD95:
                    ChiSquared(samples - 1, .975);
                    ChiSquared(samples - 1, .025);
                    break;
                case ConfidenceLevelOptions.OneD99:
                    ChiSquared(samples - 1, .995);
                    ChiSquared(samples - 1, .005);
                    break;
            }
            // Each bound is the population variance times a chi-squared value, divided by samples
            // − 1; the worked numbers are in ChiSquaredUpperBound and ChiSquaredLowerBound.
            var upperBound = ChiSquaredUpperBound(populationVariance, sampleVariance, samples, confidenceLevel);
            var lowerBound = ChiSquaredLowerBound(populationVariance, sampleVariance, samples, confidenceLevel);

            // Both ends are strict, so a sample variance equal to either bound does not pass.
            if (sampleVariance < upperBound && sampleVariance > lowerBound)
                return TestResults.Passed;
            // A variance that failed but is still below the upper bound is reported low.
            // Everything else is reported high, including a variance equal to the upper bound.
            if (sampleVariance < upperBound)
                return TestResults.FailedLow;
            return TestResults.FailedHigh;
        }

        /// <summary>
        /// Upper limit of the acceptance band: alpha × σ0² / (samples − 1). With 11 samples, OneD90
        /// and a population variance of 2, alpha is ChiSquared(10, 0.95) = 18.307 and the bound is
        /// 18.307 × 2 / 10 ≈ 3.661. OneD99 asks for 0.995, which snaps to 0.999 and gives 29.588 at
        /// 10 degrees of freedom.
        /// </summary>
        public static double ChiSquaredUpperBound(double populationVariance, double sampleVariance, int samples, ConfidenceLevelOptions confidenceLevel)
        {
            if (samples < 2)
                throw new ArgumentOutOfRangeException("Must be at least 2 samples");
            if (populationVariance < 0.0 || sampleVariance < 0.0)
                throw new ArgumentOutOfRangeException("Variance must be positive");

            double alpha = 0.0;

            // A confidenceLevel not matched here leaves alpha at 0, so the returned bound is 0.
            switch (confidenceLevel)
            {
                case ConfidenceLevelOptions.OneD90:
                    alpha = ChiSquared(samples - 1, .95);
                    break;
                case ConfidenceLevelOptions.OneD95:
                    alpha = ChiSquared(samples - 1, .975);
                    break;
                case ConfidenceLevelOptions.OneD99:
                    alpha = ChiSquared(samples - 1, .995);
                    break;
            }

            return alpha * populationVariance / (samples - 1);
        }

        /// <summary>
        /// Lower limit of the acceptance band: beta × σ0² / (samples − 1). With 11 samples, OneD90
        /// and a population variance of 2, beta is ChiSquared(10, 0.05) = 3.94 and the bound is
        /// 0.788. OneD99 asks for 0.005, which snaps to 0.001 and gives 1.479 at 10 degrees of
        /// freedom.
        /// </summary>
        public static double ChiSquaredLowerBound(double populationVariance, double sampleVariance, int samples, ConfidenceLevelOptions confidenceLevel)
        {
            if (samples < 2)
                throw new ArgumentOutOfRangeException("Must be at least 2 samples");
            if (populationVariance < 0.0 || sampleVariance < 0.0)
                throw new ArgumentOutOfRangeException("Variance must be positive");

            double beta = 0.0;

            // A confidenceLevel not matched here leaves beta at 0, so the returned bound is 0.
            switch (confidenceLevel)
            {
                case ConfidenceLevelOptions.OneD90:
                    beta = ChiSquared(samples - 1, .05);
                    break;
                case ConfidenceLevelOptions.OneD95:
                    beta = ChiSquared(samples - 1, .025);
                    break;
                case ConfidenceLevelOptions.OneD99:
                    beta = ChiSquared(samples - 1, .005);
                    break;
            }

            return beta * populationVariance / (samples - 1);
        }
    }
}
