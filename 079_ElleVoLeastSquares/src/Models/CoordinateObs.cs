/*
 * Ties one coordinate (X, Y or Z) of a single station to a given value with a given sigma, as one
 * observation of the least-squares adjustment. The constructor records a single station effect,
 * reads the station's current coordinate as the calculated value and forms the residual as
 * calculated minus observed. Update repeats that read on a worker task, so it picks up any change
 * to the station's coordinates between iterations, then returns GetQuadraticFormContribution. The
 * string properties format Z as an elevation and X or Y as a projected coordinate.
 */
using ElleVo.Common.Units;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.LeastSquares.Models
{
    public class CoordinateObs : CalcObs
    {
        private CalcStation location;

        public CoordinateObs(CalcStation location, StationCoord coord, Length coordinate, Length sigma)
        {
            // The derivative of a coordinate with respect to itself is 1, so this single effect is
            // the whole design row. Unlike the bearing and range observations, it is added
            // whatever the station's Calculate flags are; NormalIndex later reads it back with
            // Single, which throws unless the list holds exactly one effect.
            StationEffects.Add(new StationEffect() { CalcStation = location, AffectedQuantity = coord, DiffValue = 1.0 });
            Observation = coordinate;
            SigmaInput = sigma;

            // The switch uses the parameters because the location and AffectedQuantity fields are
            // only set after it; any StationCoord other than X, Y or Z throws here and again in
            // Update.
            switch (coord)
            {
                case StationCoord.X:
                    CalcValue = location.X;
                    break;
                case StationCoord.Y:
                    CalcValue = location.Y;
                    break;
                case StationCoord.Z:
                    CalcValue = location.Z;
                    break;
                default:
                    throw new NotImplementedException();
            }

            // Example: station X reads 1000.020 m and the observed value is 1000.000 m, so the
            // residual is +0.020 m.
            Residual = CalcValue - Observation;

            this.location = location;
            AffectedQuantity = coord;
        }

        public CalcStation Location
        {
            get { return location; }
        }
        public string LocationName
        {
            get { return location.Name; }
        }

        public StationCoord AffectedQuantity { get; private set; }
        public Length Observation { get; private set; }
        /// <summary>
        /// Z values use elevation formatting and X or Y use projected formatting; the four string
        /// properties below follow the same rule.
        /// </summary>
        public string ObservationString
        {
            get
            {
                if (AffectedQuantity == StationCoord.Z)
                {
                    return Observation.ToElevationString();
                }
                else
                {
                    return Observation.ToProjected2DString();
                }
            }
        }
        public Length CalcValue { get; private set; }
        public string CalcValueString
        {
            get
            {
                if (AffectedQuantity == StationCoord.Z)
                {
                    return CalcValue.ToElevationString();
                }
                else
                {
                    return CalcValue.ToProjected2DString();
                }
            }
        }

        public Length Residual { get; private set; }
        public string ResidualString
        {
            get
            {
                if (AffectedQuantity == StationCoord.Z)
                {
                    return Residual.ToElevationString();
                }
                else
                {
                    return Residual.ToProjected2DString();
                }

            }
        }
        public Length SigmaInput { get; private set; }
        public string SigmaInputString
        {
            get
            {
                if (AffectedQuantity == StationCoord.Z)
                {
                    return SigmaInput.ToElevationString();
                }
                else
                {
                    return SigmaInput.ToProjected2DString();
                }
            }
        }

        public Length SigmaCalc { get; private set; }
        public string SigmaCalcString
        {
            get
            {
                if (AffectedQuantity == StationCoord.Z)
                {
                    return SigmaCalc.ToElevationString();
                }
                else
                {
                    return SigmaCalc.ToProjected2DString();
                }
            }
        }

        /// <summary>
        /// The double-valued members expose lengths in metres, and the setters convert back from
        /// metres, so the solver works in metres throughout.
        /// </summary>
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

        /// <summary>
        /// The index comes from the one station effect, not from the station's IX, IY or IZ.
        /// </summary>
        public int? NormalIndex
        {
            get { return StationEffects.Single().NormalIndex; }
        }
        public async override Task<Double> Update(IProgress<String> progress, CancellationToken cancellationToken)
        {
            // Cancellation is checked once, before the task starts; the recomputation itself is
            // not interrupted.
            cancellationToken.ThrowIfCancellationRequested();
            {

                await Task.Run(() =>
                {
                    // The station coordinate is Original minus Delta, so after shifts are applied
                    // the calculated value, and with it the residual, changes.
                    switch (AffectedQuantity)
                    {
                        case StationCoord.X:
                            CalcValue = location.X;
                            break;
                        case StationCoord.Y:
                            CalcValue = location.Y;
                            break;
                        case StationCoord.Z:
                            CalcValue = location.Z;
                            break;
                        default:
                            throw new NotImplementedException();
                    }

                    Residual = CalcValue - Observation;
                }); // Run Task

                return GetQuadraticFormContribution();
            }
        }
        public override string ToString()
        {
            // stdev prints SigmaInputDouble, the input sigma in metres, to three decimals.
            return string.Format("Coord: {0}-{1}\t obs:{2}\tcalc:{3}\tres:{4}\tstdev:{5}\tw:{6}",
                location.Name, AffectedQuantity.ToString(), Observation.ToDistanceString(), CalcValue.ToDistanceString(), Residual.ToDistanceValueString(), SigmaInputDouble.ToString("0.000"), W.ToString("0.000"));
        }
    }
}
