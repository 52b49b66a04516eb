using ElleVo.Common;
using ElleVo.Common.Units;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.LeastSquares.Models
{
    /// <summary>
    /// A plan bearing observation between two stations; only X and Y take part, so heights get no
    /// effects.
    /// </summary>
    public class BearingObs : CalcObs
    {
        private CalcStation from;
        private CalcStation to;
        /// <summary>
        /// Initializes a new instance of the <see cref="BearingObs"/> class.
        /// </summary>
        /// <param name="from">CalcPoint from.</param>
        /// <param name="to">CalcPoint to.</param>
        /// <param name="bearing">Bearing, expressed in the desired angle units (degrees or radians).</param>
        /// <param name="sigma">Sigma Bearing, expressed in the desired angle units (degrees or radians).</param>
        public BearingObs(CalcStation from, CalcStation to, Angle bearing, Angle sigma)
        {
            DataSet = "Bearings";

            this.from = from;
            this.to = to;

            var diffX = CalculationMethods.BearingDiffX(from, to);
            // As for ranges, the from-station derivatives are the negation of the to-station ones.
            var diffY = CalculationMethods.BearingDiffY(from, to);

            if (from.CalculateX)
                StationEffects.Add(new StationEffect() { CalcStation = from, AffectedQuantity = StationCoord.X, DiffValue = -diffX });
            if (from.CalculateY)
                StationEffects.Add(new StationEffect() { CalcStation = from, AffectedQuantity = StationCoord.Y, DiffValue = -diffY });
            if (to.CalculateX)
                StationEffects.Add(new StationEffect() { CalcStation = to, AffectedQuantity = StationCoord.X, DiffValue = diffX });
            if (to.CalculateY)
                StationEffects.Add(new StationEffect() { CalcStation = to, AffectedQuantity = StationCoord.Y, DiffValue = diffY });

            Observation = bearing;
            SigmaInput = sigma;

            CalcValue = CalculationMethods.Bearing(from, to);
            // The residual is the angle difference, wrapped into the range of minus to plus half a turn.
            Residual = (CalcValue - Observation).Normalize();
        }

        /// <summary>
        /// Gets the observation used for the least-squares adjustment.
        /// </summary>
        /// <value>The observation used for the least-squares adjustment.</value>
        public Angle Observation { get; private set; }

        /// <summary>
        /// Gets the calculated bearing between the two points..
        /// </summary>
        /// <value> The calculated bearing between the two points.</value>
        public Angle CalcValue { get; private set; }

        /// <summary>
        /// Gets the residual (calculated bearing between the two points. - observed bearing between the two points).
        /// </summary>
        /// <value> The residual.</value>
        public Angle Residual { get; private set; }

        public Angle SigmaInput { get; private set; }

        public Angle SigmaCalc { get; private set; }

        public override double ResidualDouble
        {
            get
            {
                // The residual is given to the solver in radians, so sigmas must also be in
                // radians for the weights to match.
                return Residual.Radians;
            }
        }

        public override double SigmaCalcDouble
        {
            get
            {
                return SigmaCalc.Radians;
            }

            set
            {
                SigmaCalc = Angle.FromRadians(value);
            }
        }

        public override double SigmaInputDouble
        {
            get
            {
                return SigmaInput.Radians;
            }
            set
            {
                SigmaInput = Angle.FromRadians(value);
            }
        }

        public CalcStation FromStation { get { return from; } }
        public CalcStation ToStation { get { return to; } }

        public string FromName { get { return from.Name; } }
        public string ToName { get { return to.Name; } }
        public async override Task<double> Update(IProgress<String> progress, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            {
                await Task.Run(() =>
                {
                    CalcValue = CalculationMethods.Bearing(from, to);

                    Residual = (CalcValue - Observation).Normalize();

                    var diffX = CalculationMethods.BearingDiffX(from, to);
                    var diffY = CalculationMethods.BearingDiffY(from, to);
                    if (from.CalculateX)
                        StationEffects.First(s => s.CalcStation == from && s.AffectedQuantity == StationCoord.X).DiffValue = -diffX;
                    if (from.CalculateY)
                        StationEffects.First(s => s.CalcStation == from && s.AffectedQuantity == StationCoord.Y).DiffValue = -diffY;
                    if (to.CalculateX)
                        StationEffects.First(s => s.CalcStation == to && s.AffectedQuantity == StationCoord.X).DiffValue = diffX;
                    if (to.CalculateY)
                        StationEffects.First(s => s.CalcStation == to && s.AffectedQuantity == StationCoord.Y).DiffValue = diffY;
                }); // Run Task

                return GetQuadraticFormContribution();
            }
        }

        public override string ToString()
        {
            return string.Format("Brg: {0}-{1}\t obs:{2}\tcalc:{3}\tres:{4}\tstdev:{5}\tw:{6}",
                from.Name, to.Name,
                Observation.ToDisplayAngleString(), CalcValue.ToDisplayAngleString(), Residual.ToDisplayAngleValueString(), SigmaInputDouble.ToString("0.000"), W.ToString("0.000"));
        }
    }
}
