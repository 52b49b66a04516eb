/*
 * Stores one iteration's values for four calibration parameters: the X0 and Y0 offsets, a
 * ScaleFactor and a rotation Alpha. Each has a shift and a sigma, and the class also holds a unit
 * variance and a root mean square; it only stores values and computes nothing.
 */
using ElleVo.Common;
using ElleVo.Common.Units;

namespace ElleVo.DataArchive.VelocityHorizontalCalibration.Models
{
    public class DvlIterationResult
    {
        public int Iteration { get; set; }

        public Length X0 { get; set; }

        public Length Y0 { get; set; }

        public double ScaleFactor { get; set; }

        public Angle Alpha { get; set; }

        public Length X0Shift { get; set; }

        public Length Y0Shift { get; set; }

        public double ScaleFactorShift { get; set; }

        public Angle AlphaShift { get; set; }

        public Length SigmaX0 { get; set; }

        public Length SigmaY0 { get; set; }

        public double SigmaScaleFactor { get; set; }

        public Angle SigmaAlpha { get; set; }

        public double UnitVariance { get; set; }

        public Length RootMeanSquare { get; set; }
    }
}
