/*
 * Computes a catenary mooring line from the fairlead tension in tonnes-force. It finds the
 * suspended length and weight, the horizontal distance to touchdown and the horizontal tension. It
 * then samples the height above touchdown at even horizontal steps into Profile.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ElleVo.Common.Units;

namespace ElleVo.Common.Catenary
{
    public class MooringCatenary
    {
        public MooringCatenary(Length fairleadHeightAboveWaterLevel, Length waterDepth, Force tensionAtFairlead,
            Force unitWeightOfLineInWater, Length segmentLength)
        {
            FairleadHeightAboveWaterLevel = fairleadHeightAboveWaterLevel;
            WaterDepth = waterDepth;
            TensionAtFairlead = tensionAtFairlead;
            UnitWeightOfLineInWater = unitWeightOfLineInWater;

            var h = waterDepth.Metres + fairleadHeightAboveWaterLevel.Metres;
            var t = tensionAtFairlead.TonsForce;
            var w = unitWeightOfLineInWater.TonsForce;

            // This is the same suspended length as √(h·(2T/w − h)); T/w is a length because w is
            // used as weight per metre.
            var s = Math.Sqrt(h * (2 * t / w - h));
            LengthOfSuspendedLine = Length.FromMetres(s);
            WeightOfSuspendedLine = Force.FromMetricTonForce(w * s);

            // With a = T/w − h = H/w, T/w equals a + h = √(a² + s²). So this logarithm equals
            // a·asinh(s/a), the usual distance to touchdown.
            var x = (t / w - h) * Math.Log((s + t / w) / (t / w - h));
            HorizontalDistanceFromFairleadToTouchdown = Length.FromMetres(x);

            // Horizontal tension is T minus w times h.
            var hT = t - w * h;
            HorizontalTensionAtFairlead = Force.FromMetricTonForce(hT);

            // Weight and tension are both in tonnes-force, so this constant is in 1/m.
            var C = w / hT;
            CatenaryShapeParameter = C;

            // A span of 192 m with 50 m segments gives 3 steps of 64 m, sampled at stations 0, 64
            // and 128 from touchdown.
            var nSeg = (int)(x / segmentLength.Metres);
            var step = x / nSeg;
            Profile = new List<Point>();
            for (var i = 0; i < nSeg; i++)
            {
                var coordX = step * i;
                Profile.Add(new Point(coordX, CalcY(coordX)));
            }
        }

        public Length FairleadHeightAboveWaterLevel { get; private set; }
        public Length WaterDepth { get; private set; }

        public Force TensionAtFairlead { get; private set; }
        public Force UnitWeightOfLineInWater { get; private set; }

        public Length LengthOfSuspendedLine { get; set; }
        public Force WeightOfSuspendedLine { get; private set; }
        public Length HorizontalDistanceFromFairleadToTouchdown { get; private set; }
        public Force HorizontalTensionAtFairlead { get; private set; }
        public double CatenaryShapeParameter { get; private set; }
        public IList<Point> Profile { get; set; }

        private double CalcY(double x)
        {
            // Catenary height above touchdown, (cosh(C·x) − 1)/C.
            var y = 1 / CatenaryShapeParameter * (Math.Cosh(CatenaryShapeParameter * x) - 1);
            return y;
        }
    }
}
