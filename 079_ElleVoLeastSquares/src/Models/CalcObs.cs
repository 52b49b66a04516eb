/*
 * Base class for one least-squares observation, holding the statistics derived from its residual
 * and its input standard deviation. UpdateStats sets the outlier flag, the redundancy number and
 * the MDB. UpdateExternalReliability then reads that MDB to compute the shift ER, so it must run
 * after UpdateStats. Setting Used (on change) or IsHighlighted (on every set) raises UsedChanged.
 * DanishReweight can inflate SigmaInputDouble, which in turn changes W and the later statistics.
 */
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Geodetics;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using MathNet.Numerics.Distributions;
using System.Threading;
using System.Threading.Tasks;
using MathNet.Numerics.LinearAlgebra.Double;

namespace ElleVo.LeastSquares.Models
{
    public abstract class CalcObs
    {
        #region Constructor 

        public CalcObs()
        {
            // The list starts empty rather than null, so callers can add effects straight away.
            StationEffects = new List<StationEffect>();
            // The field is set directly, so construction raises no UsedChanged event.
            used = true;
        }

        #endregion

        #region Properties 

        public Guid Id { get; set; }

        public List<StationEffect> StationEffects { get; set; }

        public string DataSet { get; set; }

        /// <summary>
        /// W is the absolute standardized residual; e.g. residual -0.03 with sigma 0.01 gives W =
        /// 3.
        /// </summary>
        public double W => Math.Abs(ResidualDouble / SigmaInputDouble);

        public double MDB { get; protected set; }

        public Vector<double> ER { get;  protected set; }

        public  double SumER { get; private set; }

        public double RedundancyNumber  { get; protected set; }

        #endregion

        public abstract double ResidualDouble { get; }

        public abstract double SigmaInputDouble { get; set; }

        public abstract double SigmaCalcDouble { get; set; }

        public async Task UpdateStats(double significanceLevel, double varianceResidual, double nonCentrality)
        {
            // Detect Outliers
            await Task.Run(() =>
            {
                // The flag uses the W from the current residual and sigma, so a later
                // DanishReweight changes what a rerun would give.
                FlaggedForRejection = OutlierTest(this, W, significance: significanceLevel);
                SigmaCalcDouble = Math.Sqrt(varianceResidual);
                var denom = Math.Pow(SigmaInputDouble, 2);

                // This is the residual variance divided by the input variance. For example, sigma
                // 0.01 (variance 0.0001) and residual variance 0.00005 give 0.5.
                RedundancyNumber = varianceResidual / denom;

                // Continuing that example with nonCentrality 17 gives 0.01 * sqrt(17 / 0.5) ≈
                // 0.0583.
                MDB = SigmaInputDouble * Math.Sqrt(nonCentrality / RedundancyNumber);
            });
        }

        public async Task UpdateExternalReliability(Matrix<double> normalMatrix, Matrix<double> Bdesign,  Matrix<double> globalWeight, int indexOfThisItem)
        {
            await Task.Run(() =>
            {
                // indexOfThisItem must lie below globalWeight.RowCount; only that slot is non-zero
                // and it holds the current MDB.
                Vector<double> RedundancyVector = Vector<double>.Build.Sparse(globalWeight.RowCount);
                RedundancyVector[indexOfThisItem] = MDB;

                var PV = globalWeight * RedundancyVector;

                var v_e = Bdesign.TransposeThisAndMultiply(PV);
               
              // Because of the leading minus sign, ER is the negated product of normalMatrix with
              // B transposed times P times the MDB vector.
              var xpos = -normalMatrix * v_e;
                ER = xpos;

                // SumMagnitudes adds the absolute values of the entries, so shifts of opposite
                // sign do not cancel.
                SumER = ER.SumMagnitudes();
            });
        }

        public abstract Task<double> Update(IProgress<string> progress, CancellationToken cancellationToken);

        public bool FlaggedForRejection { get; set; }

        public event EventHandler<EventArgs> UsedChanged;

        private bool used;
        private bool isHighlighted;

        public bool Used
        {
            get => used;
            set
            {
                // The event is raised only on a real change; assigning the same value is silent.
                if (used != value)
                {
                    used = value;
                    NotifyUsedChanged();
                }
            }
        }

        public bool IsHighlighted
        {
            get => isHighlighted;
            set
            {
                // Unlike Used, every assignment raises UsedChanged, even when the value is the
                // same.
                isHighlighted = value;
                NotifyUsedChanged();
            }
        }

        public void WriteTestResult(double significance)
        {
            Console.WriteLine(this.ToString() + $" Outlier Test: {(FlaggedForRejection?"FAILED":"PASSED")} at {significance:F3} Significance, MDB:{MDB:F3},ER:{ER},r_i:{RedundancyNumber:F3}");
        }


        protected void NotifyUsedChanged()
        {
            this.UsedChanged?.Invoke(this, EventArgs.Empty);
        }

        public static bool OutlierTest(CalcObs obs, double w, double significance)
        {
            // The flag is set when the standard normal density at w is at most significance / 2.
            // With significance 0.05 the limit is 0.025: w = 3 gives density ≈ 0.0044 and is
            // flagged, while w = 2 gives ≈ 0.054 and is not.
            return Normal.PDF(0.0, 1.0, w) <= significance / 2.0;
        }

        public double GetQuadraticFormContribution()
        {
            return ResidualDouble * ResidualDouble / (SigmaInputDouble * SigmaInputDouble);
        }

        public void DanishReweight(double significance)
        {
            double W_i = Normal.PDF(0.0, 1.0, W);
            if (W_i <= (significance / 2.0))
            {
                // This uses the same density condition as OutlierTest. The variance is multiplied
                // by e raised to W / W_i, and the new sigma is the square root of that.
                SigmaInputDouble = Math.Sqrt(Math.Pow(SigmaInputDouble, 2) * Math.Pow(2.718281828459045,W /W_i));
            }
        }
    }
}
