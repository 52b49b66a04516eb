using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.LeastSquares.Models
{
    /// <summary>
    /// A class to represent a range observation between two points, each having a relationship of each coordinate. 
    /// This class has the partial derivatives of distance with respect to all three coordinates of each point.
    /// </summary>
    public class RangeObs : CalcObs
    {
        private CalcStation from, to;

        /// <summary>
        /// Effects are created only for coordinates flagged for calculation, so Update must check
        /// the same flags before touching these fields; an unflagged one stays null.
        /// </summary>
        private StationEffect fromXEffect, fromYEffect, fromZEffect;
        private StationEffect toXEffect, toYEffect, toZEffect;

        /// <summary>
        /// Ratio of calculated horizontal distance to grid distance; 1.0 when no grid conversion is
        /// requested.
        /// </summary>
        private double scaleFactor;

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeObs"/> class.
        /// </summary>
        /// <param name="from">CalcPoint from.</param>
        /// <param name="to">CalcPoint to.</param>
        /// <param name="range">Range, expressed in the coordinate units (metres or international feet).</param>
        /// <param name="sigmaRange">The Input value for sigma range.</param>
        /// <param name="sampleStandardDeviation">  Sigma range, expressed as Sample Standard deviation.</param>
        public RangeObs(CalcStation from, CalcStation to, Length range, Length sigmaRange, Length sampleStandardDeviation, bool convertToGrid)
        {
            this.from = from;
            this.to = to;
            // The design derivatives below are evaluated at the current station coordinates, so
            // they are linearised about this calculated range.
            this.CalcValue = CalculationMethods.Range(from, to);

            var diffX = CalculationMethods.RangeDiffX(from, to, this.CalcValue);
            var diffY = CalculationMethods.RangeDiffY(from, to, this.CalcValue);
            var diffZ = CalculationMethods.RangeDiffZ(from, to, this.CalcValue);

            if (from.CalculateX)
            {
                // The range derivative with respect to the from-station is the negative of that
                // for the to-station, since the range depends on the coordinate difference to
                // minus from.
                fromXEffect = new StationEffect() { CalcStation = from, AffectedQuantity = StationCoord.X, DiffValue = -diffX };
                StationEffects.Add(fromXEffect);
            }
            if (from.CalculateY)
            {
                fromYEffect = new StationEffect() { CalcStation = from, AffectedQuantity = StationCoord.Y, DiffValue = -diffY };
                StationEffects.Add(fromYEffect);
            }
            if (from.CalculateZ)
            {
                fromZEffect = new StationEffect() { CalcStation = from, AffectedQuantity = StationCoord.Z, DiffValue = -diffZ };
                StationEffects.Add(fromZEffect);
            }
            if (to.CalculateX)
            {
                toXEffect = new StationEffect() { CalcStation = to, AffectedQuantity = StationCoord.X, DiffValue = diffX };
                StationEffects.Add(toXEffect);
            }
            if (to.CalculateY)
            {
                toYEffect = new StationEffect() { CalcStation = to, AffectedQuantity = StationCoord.Y, DiffValue = diffY };
                StationEffects.Add(toYEffect);
            }
            if (to.CalculateZ)
            {
                toZEffect = new StationEffect() { CalcStation = to, AffectedQuantity = StationCoord.Z, DiffValue = diffZ };
                StationEffects.Add(toZEffect);
            }


            Observation = range;
            SigmaInput = sigmaRange;
            SampleStandardDeviation = sampleStandardDeviation;
            // The constructor residual is taken against the raw observation; Update later switches
            // to GridLength, so the first residual and later ones can differ by the scale
            // correction.
            this.Residual = CalcValue - Observation;
            scaleFactor = 1.0;
            if (convertToGrid)
            {
                // The grid correction uses the mean height of both stations at each end of the
                // line.
                var fromLatLon = FromStation.Projected2D.ToGeographic2D();
                var toLatLon = ToStation.Projected2D.ToGeographic2D();
                var h = (FromStation.Z + ToStation.Z).Divide(2.0);
                var deltaH = Length.Empty;
                var deltaHh = Length.Empty;

                var sf = Geodesy.Instance.Working.LineScaleFactor(fromLatLon, toLatLon);
                var trueDistance = CalcHorizontal.ToTrue(sf);

                var gridDistance = Geodesy.Instance.Working.TerrainDistance(fromLatLon, h, deltaH, toLatLon, h, deltaHh, trueDistance, false);

                var gl = gridDistance.ToDistance(); // Convert to grid distance.
                // For example, a calculated horizontal distance of 1000.0 m and a grid distance of
                // 999.6 m give a scale factor of about 1.0004.
                scaleFactor = this.CalcHorizontal.Metres / gl.Metres;
            }
            // Later iterations compare the calculated range against this scaled length rather than
            // against Observation.
            GridLength = Observation.Multiply(scaleFactor); // convert the True Distance to a Grid Distance;
        }


        /// <summary>
        /// Gets the observation used for the least-squares adjustment.
        /// </summary>
        /// <value>The Observation used for the least-squares adjustment.</value>
        public Length Observation { get; private set; }

        /// <summary>
        /// True distances that were scaled by the self-consistent scale factor.
        /// </summary>
        /// <value>The grid derived length.</value>
        public Length GridLength { get; private set; }

        /// <summary>
        /// Gets the calculated length between the two points.
        /// </summary>
        /// <value> The calculated length between the two points.</value>
        public Length CalcValue { get; private set; }

        /// <summary>
        /// Gets the residual (calculated length between the two points. - observed length between the two points).
        /// </summary>
        /// <value> The residual.</value>
        public Length Residual { get; private set; }

        public Length SigmaInput { get; private set; }

        public Length SigmaCalc { get; private set; }

        public Length SampleStandardDeviation { get; private set; }

        public CalcStation FromStation { get { return from; } }
        public CalcStation ToStation { get { return to; } }

        public string FromName { get { return from.Name; } }
        public string ToName { get { return to.Name; } }

        public Length CalcHorizontal { get { return CalculationMethods.RangeHorizontal(from, to); } }
        public Length CalcVertical { get { return CalculationMethods.RangeVertical(from, to); } }

        public int NumForwardBaselines { get; set; }
        public int NumReverseBaselines { get; set; }
        /// <summary>
        /// Total of forward and reverse baselines.
        /// </summary>
        public int NumBaselines { get { return NumForwardBaselines + NumReverseBaselines; } }
        public int NumForwardBaselinesUsed { get; set; }
        public int NumReverseBaselinesUsed { get; set; }
        public int NumBaselinesUsed { get { return NumForwardBaselinesUsed + NumReverseBaselinesUsed; } }
        public override double ResidualDouble
        {
            get
            {
                return Residual.Metres;
            }
        }

        public override double SigmaInputDouble
        {
            get
            {
                return SigmaInput.Metres;
            }

            set
            {
                SigmaInput = Length.FromMetres(value);
            }
        }

        public override double SigmaCalcDouble
        {
            get
            {
                return SigmaCalc.Metres;
            }
            set
            {
                SigmaCalc = Length.FromMetres(value);
            }
        }

        public async override Task<double> Update(IProgress<String> progress, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            {

                await Task.Run(() =>
                {
                    CalcValue = CalculationMethods.Range(from, to);

                    // Uses GridLength, so with convertToGrid the residual includes the scale
                    // correction computed once in the constructor.
                    Residual = CalcValue - GridLength; // Note that we use the calculated Grid-Distance here.

                    // A derivative is computed only if at least one end uses it; otherwise it
                    // stays 0.0 and is never written.
                    var diffX = (from.CalculateX || to.CalculateX) ? CalculationMethods.RangeDiffX(from, to, CalcValue) : 0.0;
                    var diffY = (from.CalculateY || to.CalculateY) ? CalculationMethods.RangeDiffY(from, to, CalcValue) : 0.0;
                    var diffZ = (from.CalculateZ || to.CalculateZ) ? CalculationMethods.RangeDiffZ(from, to, CalcValue) : 0.0;
                    if (from.CalculateX)
                        fromXEffect.DiffValue = -diffX;
                    if (from.CalculateY)
                        fromYEffect.DiffValue = -diffY;
                    if (from.CalculateZ)
                        fromZEffect.DiffValue = -diffZ;

                    if (to.CalculateX)
                        toXEffect.DiffValue = diffX;
                    if (to.CalculateY)
                        toYEffect.DiffValue = diffY;
                    if (to.CalculateZ)
                        toZEffect.DiffValue = diffZ;
                }); // Run Task

                // The quadratic form contribution is read after the task finishes, so it sees the
                // residual just computed.
                return GetQuadraticFormContribution();

            }
        }

        public override string ToString()
        {
            return string.Format("Rng: {0}-{1}\t obs:{2}\tcalc:{3}\tres:{4}\tstdev:{5}\tw:{6}",
                from.Name, to.Name,
                Observation.ToDistanceString(), CalcValue.ToDistanceString(), Residual.ToDistanceValueString(), SigmaInputDouble.ToString("0.000"), W.ToString("0.000"));
        }
    }
}
