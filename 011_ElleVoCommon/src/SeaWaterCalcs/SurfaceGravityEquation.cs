/*
 * Computes normal gravity at sea level as a closed-form function of latitude, for the equations
 * SeaWaterCalcs selects. Each class exposes a static GravityFromLatitude and forwards the
 * IGravityEquation override to it. EquationOptions offers four choices to pick from.
 * GravityGradient holds the per-decibar gradients that SeaWaterCalcs halves and multiplies by
 * pressure.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Units;

namespace ElleVo.Common.SeaWaterCalcs
{
    public abstract class SurfaceGravityEquationBase : IGravityEquation
    {
        public abstract Double CalculateGravity(Latitude latitude);
        /// <summary>
        /// Only four equations are offered here, although GetGravityEquation also accepts Iso80000.
        /// </summary>
        public static IEnumerable<Tuple<GravityEquation, string>> EquationOptions
        {
            get
            {
                yield return Tuple.Create(GravityEquation.UNESCO83, "UNESCO 1983");
                yield return Tuple.Create(GravityEquation.IAG1967, "IAG 1967");
                yield return Tuple.Create(GravityEquation.IAG1980, "IAG 1980");
                yield return Tuple.Create(GravityEquation.WGS84, "WGS 1984");
            }
        }
        protected SurfaceGravityEquationBase(){}
    }

    public static class GravityGradient
    {
        public static IEnumerable<Tuple<Double, string>> GravityGradientOptions => new[]
        {
            Tuple.Create(FofonoffMillard,FofonoffMillardDisplayName),
            Tuple.Create(Saunders,SaunderDisplayName),
            Tuple.Create(None, "None")
        };

        /// <summary>
        /// Units are m/s² per decibar, since SeaWaterCalcs adds gradient × 0.5 × decibars to
        /// gravity in m/s².
        /// </summary>
        public const double FofonoffMillard = 2.184e-6;
        public const double Saunders = 2.226e-6;
        public const double None = 0;

        public static string FofonoffMillardDisplayName = "2.184e-6 (Fofonoff and Millard Jr,1983)";
        public static string SaunderDisplayName = "2.226e-6 (Saunders, 1981)";
    }

    /// <summary>
    /// Used for Calculations in Oceanographic Data Management
    /// Millero (1976)
    /// Probably most appropriate for most CTD/Rosette Drops
    /// </summary>
    public class Unesco83Gravity : SurfaceGravityEquationBase
    {
        public const string DisplayName = "UNESCO 1983";

        /// <summary>
        /// Closest to Pressure to Depth and Volgelsang
        /// Widely used in European Navy
        /// </summary>
        public static Double GravityFromLatitude(Latitude latitude)
        {
            var lat = latitude.Radians;
            // Equatorial value times a series in sin²φ and sin⁴φ. Latitude 0 gives 9.780318, and
            // 90° gives about 9.83218.
            return 9.780318 * (1.0 + 5.2788e-3 * Math.Pow(Math.Sin(lat), 2.0) + 2.36e-5 * Math.Pow(Math.Sin(lat), 4.0));
        }

        public override Double CalculateGravity(Latitude latitude) => GravityFromLatitude(latitude);
    }

    public class IAG1967Gravity : SurfaceGravityEquationBase
    {
        public static Double GravityFromLatitude(Latitude latitude)
        {
            // The sin²(2φ) term is zero at both the equator and the poles. It lowers gravity only
            // at middle latitudes.
            return 9.780_318_4 * (1.0 + 0.005_302_4 * Math.Pow(Math.Sin(latitude.Radians), 2.0) + -0.000_005_9 * Math.Pow(Math.Sin(2.0 * latitude.Radians), 2.0));
        }

        public override Double CalculateGravity(Latitude latitude) => GravityFromLatitude(latitude);
    }

    public class IAG1980Gravity : SurfaceGravityEquationBase
    {
        public static Double GravityFromLatitude(Latitude latitude)
        {
            // Same form as IAG 1967 with a different equatorial value and sin²(2φ) coefficient.
            return 9.780_327 * (1.0 + 0.005_302_4 * Math.Pow(Math.Sin(latitude.Radians), 2.0) + -0.000_005_8 * Math.Pow(Math.Sin(2.0 * latitude.Radians), 2.0));
        }

        public override Double CalculateGravity(Latitude latitude) => GravityFromLatitude(latitude);
    }

    public class Wgs84Gravity : SurfaceGravityEquationBase
    {
        public static Double GravityFromLatitude(Latitude latitude)
        {
            //Hubenet form
            const double E02 = 0.006_694_379_990_13;
            const double GE = 0.001_931_851_386_39;
            const double GE_ = 9.780_326_771_4;

            // Closed form: equatorial gravity times (1 + k·sin²φ) / √(1 − e²·sin²φ). At the
            // equator both parts equal 1, so the result is 9.7803267714.
            var tmp1 = 1.0 + GE * Math.Pow(Math.Sin(latitude.Radians), 2.0);
            var tmp2 = Math.Sqrt(1.0 - E02 * Math.Pow(Math.Sin(latitude.Radians), 2.0));

            return GE_ * (tmp1 / tmp2);
        }

        public override Double CalculateGravity(Latitude latitude) => GravityFromLatitude(latitude);
    }
}
