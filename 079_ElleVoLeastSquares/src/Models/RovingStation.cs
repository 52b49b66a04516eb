using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.LeastSquares.Models
{
    /// <summary>
    /// A station whose own unknowns are folded out of the normal equations station by station
    /// (see LSQCalculation.AddRovingStationToNormal) and solved afterwards by back-substitution
    /// from the primary shifts.
    /// </summary>
    public class RovingStation : CalcStation
    {
        /// <summary>
        /// Shifts of this station's own unknowns in the last iteration, in local index order.
        /// </summary>
        private Vector<double> lastShifts;

        public RovingStation(String name, IUniqueLocation itemRefernece,
            Length x, Length y, Length z, Length? sigmaX, Length? sigmaY, Length? sigmaZ,
            Boolean calcX, Boolean calcY, Boolean calcZ)
            : base(name, itemRefernece, x, y, z, sigmaX, sigmaY, sigmaZ, calcX, calcY, calcZ)
        {
            Used = true;
        }

        /// <summary>
        /// A station that is not used is left out of the normal equations and of the shifts.
        /// </summary>
        public bool Used { get; set; }

        /// <summary>
        /// Column of each adjusted coordinate in the station's own design matrix A.
        /// </summary>
        public int? ILocalX { get; set; }
        public int? ILocalY { get; set; }
        public int? ILocalZ { get; set; }

        /// <summary>
        /// Q = N22^-1 N12^T of the last normal-equation build; the station's shifts are
        /// Ndotdotc - Q delta_primary.
        /// </summary>
        public Matrix<double> Q { get; set; }

        /// <summary>
        /// N22^-1 c2 of the last normal-equation build.
        /// </summary>
        public Vector<double> Ndotdotc { get; set; }

        /// <summary>
        /// This station's part of r^T P r from the last UpdateObservations.
        /// </summary>
        public double ResidualResult { get; private set; }

        /// <summary>
        /// Largest standardized residual W of the station's used observations.
        /// </summary>
        public double GreatestW { get; private set; }

        public int LocalIndexFromAffectedQuantity(StationCoord affectedQuantity)
        {
            int? index = null;
            switch (affectedQuantity)
            {
                case StationCoord.X:
                    index = ILocalX;
                    break;
                case StationCoord.Y:
                    index = ILocalY;
                    break;
                case StationCoord.Z:
                    index = ILocalZ;
                    break;
            }

            if (!index.HasValue)
            {
                throw new ArgumentOutOfRangeException(nameof(affectedQuantity), affectedQuantity, string.Format("Stn: {0} does not solve {1}", Name, affectedQuantity));
            }
            return index.Value;
        }

        /// <summary>
        /// Adds a range observed from this station to the destination.
        /// </summary>
        public void AddRangeToStation(CalcStation destination, Length range, Length sigma)
        {
            StationObservations.Add(new RangeObs(this, destination, range, sigma, sigma, false));
        }

        /// <summary>
        /// Recomputes the station's observations at the current coordinates and sums the
        /// contributions of the used ones.
        /// </summary>
        public async Task UpdateObservations(IProgress<string> progress, CancellationToken cancellationToken)
        {
            double quadraticForm = 0.0;
            double greatestW = 0.0;
            foreach (CalcObs obs in StationObservations)
            {
                cancellationToken.ThrowIfCancellationRequested();
                double contribution = await obs.Update(progress, cancellationToken);
                if (!obs.Used)
                    continue;
                quadraticForm += contribution;
                greatestW = Math.Max(greatestW, obs.W);
            }
            ResidualResult = quadraticForm;
            GreatestW = greatestW;
        }

        /// <summary>
        /// Back-substitutes this station's shifts from the primary shifts and adds them to the
        /// accumulated deltas, in the same sense as the primary stations (X = OriginalX - DeltaX).
        /// </summary>
        public async Task CalculateAndApplyRovingShift(Vector<double> deltaPrimary, IProgress<string> progress, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            lastShifts = null;
            if (!Used || Q == null || Ndotdotc == null)
                return;

            await Task.Run(() =>
            {
                Vector<double> shifts = Ndotdotc - Q * deltaPrimary;
                if (CalculateX)
                    DeltaX += Length.FromMetres(shifts[ILocalX.Value]);
                if (CalculateY)
                    DeltaY += Length.FromMetres(shifts[ILocalY.Value]);
                if (CalculateZ)
                    DeltaZ += Length.FromMetres(shifts[ILocalZ.Value]);
                lastShifts = shifts;
            });
        }

        /// <summary>
        /// Sum of the absolute shifts of the last iteration; 0 when the station solves nothing.
        /// </summary>
        public double GetSumDeltas()
        {
            return lastShifts == null ? 0.0 : lastShifts.SumMagnitudes();
        }

        public void DanishReweight(double significance)
        {
            foreach (CalcObs obs in StationObservations.Where(o => o.Used))
            {
                obs.DanishReweight(significance);
            }
        }
    }
}
