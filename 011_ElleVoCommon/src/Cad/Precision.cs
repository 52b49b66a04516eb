/*
 * Stores three decimal-digit counts, for XY coordinates, bulges and angles, and computes each
 * matching scale factor as 10 to that power once in the constructor. For example, an xyPrecision
 * of 3 gives an XYPrecisionFactor of 1000.
 */
using System;

namespace ElleVo.Common.Cad
{
    public class Precision
    {
        public Precision(int xyPrecision, int bulgePrecision, int anglePrecision)
        {
            XYPrecision = xyPrecision;
            BulgePrecision = bulgePrecision;
            AnglePrecision = anglePrecision;

            XYPrecisionFactor = (int)Math.Pow(10, xyPrecision);
            BulgePrecisionFactor = (int)Math.Pow(10, bulgePrecision);
            AnglePrecisionFactor = (int)Math.Pow(10, anglePrecision);
        }

        public int XYPrecision { get; }
        public int BulgePrecision { get; }
        public int AnglePrecision { get; }

        public int XYPrecisionFactor { get; }
        public int BulgePrecisionFactor { get; }
        public int AnglePrecisionFactor { get; }
    }
}
