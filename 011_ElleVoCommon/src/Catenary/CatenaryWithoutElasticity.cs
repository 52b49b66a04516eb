/*
 * Computes the shape and tensions of a mooring line that hangs as a catenary from a fairlead down
 * to where it touches the seabed, with the unit weight used as newtons per metre. One constructor
 * starts from the fairlead tension. The other starts from the horizontal distance to touchdown and
 * finds the horizontal tension by bisection. Both fill the same read-only results, and GetState
 * samples the line from touchdown to fairlead.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Units;

namespace ElleVo.Common.Catenary
{
    public class CatenaryWithoutElasticity
    {
        private const double MaxErr = 0.0000000001;
        private const int MaxIt = 100;

        public CatenaryWithoutElasticity(Length fairleadHeightAboveWaterLevel, Length waterDepth,
            Force tensionAtFairlead, Force unitWeightOfLineInWater)
        {
            FairleadHeightAboveWaterLevel = fairleadHeightAboveWaterLevel;
            WaterDepth = waterDepth;
            TensionAtFairlead = tensionAtFairlead;
            UnitWeightOfLineInWater = unitWeightOfLineInWater;

            var h = WaterDepth.Metres + fairleadHeightAboveWaterLevel.Metres;
            var t = tensionAtFairlead.Newtons;
            var w = unitWeightOfLineInWater.Newtons;

            // This comes from s² = h·(2T/w − h). With h = 100, T = 300000 and w = 1000, 2T/(w·h) =
            // 6, so s = 100·√5 ≈ 223.6 m. A real root needs T > w·h/2.
            var s = h * Math.Sqrt(2 * t / (w * h) - 1);
            LengthOfSuspendedLine = Length.FromMetres(s);

            // Horizontal tension is the same all along the line. In the example it is 300000 −
            // 100000 = 200000 N, and it is positive only when T > w·h.
            var hT = t - w * h;
            HorizontalTensionAtFairlead = Force.FromNewton(hT);


            var vT = w * s;
            VerticalTensionAtFairlead = Force.FromNewton(vT);

            // In the example this gives 200·asinh(1.118) ≈ 192.5 m.
            var t7 = hT / w * Hyperbolic.ASinH(w * s / hT);
            HorizontalDistanceFromFairleadToTouchdown = Length.FromMetres(t7);
        }

        public CatenaryWithoutElasticity(Length fairleadHeightAboveWaterLevel, Length waterDepth,
            Force unitWeightOfLineInWater, Length horizontalDistanceFromFairleadToTouchdown)
        {
            FairleadHeightAboveWaterLevel = fairleadHeightAboveWaterLevel;
            WaterDepth = waterDepth;
            UnitWeightOfLineInWater = unitWeightOfLineInWater;
            HorizontalDistanceFromFairleadToTouchdown =
                horizontalDistanceFromFairleadToTouchdown;

            var h = WaterDepth.Metres + fairleadHeightAboveWaterLevel.Metres;
            var w = unitWeightOfLineInWater.Newtons;
            var x = horizontalDistanceFromFairleadToTouchdown.Metres;

            // Finds the horizontal tension whose catenary rises exactly h over the given distance.
            // The fairlead tension then follows as H + w·h, and s and the vertical tension are
            // found as in the other constructor.
            var hTension = SolveHorizTension(h, w, x);
            HorizontalTensionAtFairlead = Force.FromNewton(hTension);

            var t = hTension + w * h;
            TensionAtFairlead = Force.FromNewton(t);

            var s = h * Math.Sqrt(2 * t / (w * h) - 1);
            LengthOfSuspendedLine = Length.FromMetres(s);

            var vT = w * s;
            VerticalTensionAtFairlead = Force.FromNewton(vT);
        }

        public Length FairleadHeightAboveWaterLevel { get; private set; }
        public Length WaterDepth { get; private set; }

        public Force TensionAtFairlead { get; private set; }
        public Force UnitWeightOfLineInWater { get; private set; }

        public Length LengthOfSuspendedLine { get; private set; }
        public Length HorizontalDistanceFromFairleadToTouchdown { get; private set; }
        public Force HorizontalTensionAtFairlead { get; private set; }
        public Force VerticalTensionAtFairlead { get; private set; }

        public IList<CatenaryStateItem> GetState(Length stationlength)
        {
            var catenaryLength = HorizontalDistanceFromFairleadToTouchdown.Metres;
            // Truncation gives zero segments when the station length exceeds the span, so at
            // least one segment is used.
            var segments = Math.Max(1, (int)(catenaryLength / stationlength.Metres));
            var segmentLength = catenaryLength / segments;
            var weight = UnitWeightOfLineInWater.Newtons;
            var hTension = HorizontalTensionAtFairlead.Newtons;
            var refCurve = new List<CatenaryStateItem>(segments + 1);
            for (var i = 0; i <= segments; i++)
            {
                // x is measured from touchdown, where the lowest point of the catenary lies with
                // zero slope.
                var x = i * segmentLength;
                var s = Calc_s(hTension, weight, x);
                var h = Calc_h(hTension, weight, x);
                // Total tension grows with height as H + w·h, while the horizontal part stays
                // constant.
                var tH = hTension + weight * h;
                var tV = weight * s;

                var item = new CatenaryStateItem
                {
                    X = Length.FromMetres(x),
                    S = Length.FromMetres(s),
                    Height = Length.FromMetres(h - WaterDepth.Metres),
                    Tension = Force.FromNewton(tH),
                    TensionHorizontal = HorizontalTensionAtFairlead,
                    TensionVertical = Force.FromNewton(tV)
                };
                refCurve.Add(item);
            }

            return refCurve;
        }

        private static double TestValue(double upper, double lower)
        {
            return 0.5 * (upper + lower);
        }

        /// <summary>
        /// Gives the rise of the catenary above its lowest point at a distance x; SolveHorizTension
        /// compares this rise with the target drop.
        /// </summary>
        private static double Calc_h(double horizTension, double w, double x)
        {
            return horizTension / w * (Math.Cosh(w * x / horizTension) - 1);
        }

        /// <summary>
        /// Gives the arc length from the lowest point; GetState uses it for the suspended length
        /// and the vertical tension.
        /// </summary>
        private static double Calc_s(double horizTension, double w, double x)
        {
            return horizTension / w * Math.Sinh(w / horizTension * x);
        }

        public static double SolveHorizTension(double h, double w, double x)
        {
            if (x <= 0)
            {
                return 0;
            }

            var l = Math.Sqrt(x * x + h * h);
            var velBernUpper = ((l / h) * (l / h) + 1) * w * h / 2;
            var velBernLower = w * h;
            var previous = 0.0;
            var upper = Math.Sqrt(velBernUpper * velBernUpper - velBernLower * velBernLower);
            var itNum = 0;
            double test;
            do
            {
                test = TestValue(upper, previous);
                var testVelBern = Calc_h(test, w, x);
                // The rise w·x²/(2H) and the exact cosh form both fall as H grows. So a rise below
                // h means H is too large and becomes the new upper bound; otherwise it becomes the
                // lower bound.
                if (testVelBern < h)
                {
                    upper = test;
                }
                else
                {
                    previous = test;
                }

                // The loop stops when the rise matches h within MaxErr or the bracket is narrower
                // than 1 N. It runs at most 101 passes and returns the last midpoint it tested.
                if (Math.Abs(testVelBern - h) < MaxErr || upper - previous < 1)
                {
                    break;
                }
            } while (itNum++ < MaxIt);

            return test;
        }
    }
}
