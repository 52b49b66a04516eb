using System;

namespace ElleVo.LeastSquares
{
    /// <summary>
    /// Timings and global statistics of one iteration of the adjustment.
    /// </summary>
    public class IterationResult
    {
        public int Iteration { get; set; }

        public TimeSpan TimeSetupNormalMatrices { get; set; }

        public TimeSpan TimeProcessPrimaryObservations { get; set; }

        public TimeSpan TimeCalcualtePrimaryShifts { get; set; }

        public TimeSpan TimeApplyShiftsToStations { get; set; }

        public TimeSpan TimeUpdateResiduals { get; set; }

        /// <summary>
        /// r^T P r divided by the redundancy.
        /// </summary>
        public double APosterioriVarianceFactor { get; set; }

        /// <summary>
        /// r^T P r over all used observations.
        /// </summary>
        public double QuadraticFormResiduals { get; set; }

        public bool GlobalTestPassed { get; set; }
    }
}
