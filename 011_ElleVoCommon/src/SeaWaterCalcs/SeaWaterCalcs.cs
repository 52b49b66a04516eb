/*
 * Provides seawater conversions. These are pressure to depth, either by the UNESCO polynomial or
 * by a density column, and depth back to pressure by Newton iteration on those forward formulas.
 * It also computes practical salinity from conductivity, temperature and pressure, and density
 * from salinity, temperature and pressure through a secant bulk modulus. Surface gravity always
 * comes from a GravityEquation value mapped to an IGravityEquation. An optional linear gravity
 * gradient adds half its value per decibar to model mean gravity over the water column. Depth from
 * a density profile goes through an IGeopotentialCtdMethod.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Units;

// ReSharper disable InconsistentNaming

namespace ElleVo.Common.SeaWaterCalcs
{
    /// <summary>
    /// http://support.aanderaa.com/knowledgebase/articles/650461-water-properties-calculations-excel
    /// 1983, UNESCO Technical Paper In Marine Sciences 444. Algorithms for computation of fundamental properties of seawater.
    /// </summary>
    public static class SeaWaterCalcs
    {
        private const double pressureToDepthForStandardDensity = 0.70307d;
        /// <summary>
        /// Used only as the numerator of the density slope in DensityDifferentiated.
        /// </summary>
        private const double standardGravity = 9.80665d;

        /// <summary>
        /// Returns a new instance for each call. GravityEquation.None and Average have no case and
        /// throw ArgumentOutOfRangeException, as any unlisted value does.
        /// </summary>
        private static IGravityEquation GetGravityEquation(GravityEquation eq)
        {
            switch (eq)
            {
                case GravityEquation.IAG1967:
                    return new IAG1967Gravity();
                case GravityEquation.IAG1980:
                    return new IAG1980Gravity();
                case GravityEquation.UNESCO83:
                    return new Unesco83Gravity();
                case GravityEquation.WGS84:
                    return new Wgs84Gravity();
                case GravityEquation.Iso80000:
                    return new Iso80000Gravity();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Dispatches on method. The density argument is read only by the Density path, and the
        /// gravGradient default is the Fofonoff–Millard constant.
        /// </summary>
        public static Length PressureToDepth(Pressure pressure, Latitude latitude, Density density, GravityEquation graveEq = GravityEquation.UNESCO83, PressureToDepthMethod method = PressureToDepthMethod.Unesco, double gravGradient = GravityGradient.FofonoffMillard)
        {
            switch (method)
            {
                case PressureToDepthMethod.Unesco:
                    return PressureToDepthUnesco(pressure, latitude, graveEq, gravGradient);
                case PressureToDepthMethod.Density:
                    return PressureToDepthDensity(pressure, latitude, density, graveEq, gravGradient);
                default:
                    throw new ArgumentOutOfRangeException(nameof(method), method, null);
            }
        }

        /// <summary>
        /// Uses UNESCO Tech 44 (Saunders)
        /// </summary>
        public static Length PressureToDepthUnesco(Pressure pressure, Latitude latitude, 
            GravityEquation gravEq = GravityEquation.UNESCO83, Double? gravGradient = null)
        {
            // Surface gravity plus 1.092e-6 per decibar. At 1000 dbar this adds 0.001092 m/s², the
            // same as ApplyGradient with the Fofonoff–Millard gradient (2.184e-6 × 0.5 × 1000).
            var gravity = GetGravityEquation(gravEq).CalculateGravity(latitude) + 1.092e-6 * pressure.Decibars;
            // The polynomial is evaluated in decibars, so the final division by gravity in m/s²
            // yields metres.
            var depth = (((-1.820e-15 * pressure.Decibars + 2.279e-10) * pressure.Decibars - 2.2512e-5) * pressure.Decibars + 9.72659) * pressure.Decibars / gravity;
            return Length.FromMetres(depth).ToElevation();
        }

        /// <summary>
        /// Not supported by GSW
        /// </summary>
        public static Length PressureToDepthDensity(Pressure pressure, Latitude latitude,
            Density density, GravityEquation grav, double gravitationalGradient)
        {
            var densityUsed = density.KilogramsPerCubicMetre;
            // An invalid latitude falls back to the equator rather than failing.
            if (latitude.IsInvalid) { latitude = Latitude.Equator; }
            var g = LinearAcceleration.FromMetresPerSecond2(GetGravityEquation(grav).CalculateGravity(latitude));
            g = ApplyGradient(g, pressure, gravitationalGradient);
            // Hydrostatic depth = p / (g·ρ). Example: 1000 dbar = 1e7 Pa, g = 9.78, ρ = 1025 gives
            // about 997.6 m.
            var depth = pressure.Pascals / (g.MetresPerSecond2 * densityUsed);
            return Length.FromMetres(depth).ToElevation();
        }

        /// <summary>
        /// Same calculation as PressureToDepthDensity, but it also reports the surface and
        /// gradient-adjusted gravities. The length is returned as computed, without ToElevation.
        /// </summary>
        public static Length PressureToDepthMeanDensity(Latitude latitude, Pressure pressure, Density meanDensity, 
            GravityEquation gravityEquationMethod, double gravitationalGradient , out LinearAcceleration seaLevelGravity, out LinearAcceleration waterColumnGravity)
        {
            if (latitude.IsInvalid) { latitude = Latitude.Equator; }
            var g = LinearAcceleration.FromMetresPerSecond2(GetGravityEquation(gravityEquationMethod).CalculateGravity(latitude));
            seaLevelGravity = g;

            g = ApplyGradient(g, pressure, gravitationalGradient);
            waterColumnGravity = g;
            var depth = pressure.Pascals / (g.MetresPerSecond2 * meanDensity.KilogramsPerCubicMetre);
            return Length.FromMetres(depth);
        }

        /// <summary>
        /// Both gravity outputs are assigned before the empty-profile check, so callers get them
        /// even when the depth is Length.Invalid. Latitude is not replaced when invalid here. A
        /// profile that stops short of the pressure makes the geopotential method throw
        /// ArgumentException.
        /// </summary>
        public static Length UnescoTrueDepth(Latitude latitude, Pressure pressure,
            IList<PressureDensityValue> profile, GravityEquation gravityEquationMethod, double gravitationalGradient, IGeopotentialCtdMethod geopotentialCtdMethod,
            out LinearAcceleration seaLevelGravity, out LinearAcceleration waterColumnGravity)
        {
            var surfaceGrav = GetGravityEquation(gravityEquationMethod).CalculateGravity(latitude);
            seaLevelGravity = LinearAcceleration.FromMetresPerSecond2(surfaceGrav);

            // Half the gradient per decibar, matching ApplyGradient, so the geopotential is
            // divided by mean column gravity.
            var cumGrav = gravitationalGradient * 0.5 * pressure.Decibars;
            var gravity = surfaceGrav + cumGrav;
            waterColumnGravity = LinearAcceleration.FromMetresPerSecond2(gravity);
            if (profile.Count == 0)
                return Length.Invalid;

            var depth = geopotentialCtdMethod.GetGeopotentialValue(pressure, profile) / gravity;
            return Length.FromMetres(depth);
        }

        /// <summary>
        /// Gravity grows linearly with pressure, so its mean over the column is the surface value
        /// plus half the full increase. With the gradient at GravityGradient.None (0), gravity is
        /// unchanged.
        /// </summary>
        private static LinearAcceleration ApplyGradient(LinearAcceleration inputGrav, Pressure pressure, Double gradient)
        {
            var grav = inputGrav.MetresPerSecond2 + gradient * 0.5 * pressure.Decibars;
            return LinearAcceleration.FromMetresPerSecond2(grav);
        }

        public static LinearAcceleration CalculateSurfaceGravity(Latitude lat, GravityEquation equation)
        {
            var method = GetGravityEquation(equation);
            return LinearAcceleration.FromMetresPerSecond2(method.CalculateGravity(lat));
        }

        public static LinearAcceleration CalculateGradientGravity(LinearAcceleration surfaceGravity, Pressure pressure , Double gradient)
        {
           return ApplyGradient(surfaceGravity, pressure, gradient);
        }

        /// <summary>
        /// Pascals/1e3 is kilopascals. For 1000 dbar (1e7 Pa) this gives 1.092e-6 × 10,000 =
        /// 0.01092.
        /// </summary>
        public static Double GravityGradientTerm(Pressure pressure) => 1.092e-6 * pressure.Pascals / 1e3;

        //UNESCO Pressure To Depth Calc is reversible, but others are not.
        public static Pressure DepthToPressure(Length depth, Latitude latitudeIn,
            PressureToDepthMethod method = PressureToDepthMethod.Unesco, Density? density = null, GravityEquation gravEq = GravityEquation.UNESCO83, double gravityGradient = 0.0)
        {
            // The Density method without a density returns Pressure.Invalid instead of throwing.
            // Any method other than Unesco takes the density path.
            return method == PressureToDepthMethod.Unesco ? ReverseUnesco(latitudeIn, depth, gravEq, gravityGradient) 
                : density != null ? ReverseDensity(latitudeIn, density.Value, depth, gravEq, gravityGradient) : Pressure.Invalid;
        }

        /// <summary>
        /// RT35, C, B and A are the polynomial parts of CalcSalinity's conductivity ratio
        /// correction. RT35 and B depend on temperature, C depends on pressure, and A on
        /// temperature. The double overloads are distinct from the A(Temperature, double) and
        /// B(Temperature, double) overloads further down.
        /// </summary>
        internal static Double RT35(double XT)
        {
            return (((1.0031e-9 * XT - 6.9698e-7) * XT + 1.104259e-4) * XT + 2.00564e-2) * XT + 0.6766097;
        }

        internal static Double C(double XP)
        {
            return ((3.989e-15 * XP - 6.370e-10) * XP + 2.070e-5) * XP;
        }

        internal static Double B(double XT)
        {
            return (4.4640e-4 * XT + 3.426e-2) * XT + 1.0;
        }

        internal static Double A(double XT)
        {
            return -3.107e-3 * XT + 4.215e-1;
        }

        /// <summary>
        /// XR is the square root of the corrected ratio, and XT is temperature minus 15. At XR = 1
        /// and XT = 0 the temperature term vanishes and the salinity polynomial sums to exactly
        /// 35.0000.
        /// </summary>
        internal static Double SAL(double XR, double XT)
        {
            return ((((2.7081 * XR - 7.0261) * XR + 14.0941) * XR + 25.3851) * XR - 0.1692) * XR + 0.008 + (XT / (1 + 0.0162 * XT)) * (((((-0.0144 * XR + 0.0636) * XR - 0.0375) * XR - 0.0066) * XR - 0.0056) * XR + 0.0005);
        }

        /// <summary>
        /// According to "Algorithms for computation of fundamental properties of seawater, UNESCO technical papers in marine science 44." and
        /// "Salinity scales and spurious behaviour at low salinity, Delli Veneri et al, Sea Technology, April 2000"
        /// http://support.aanderaa.com/knowledgebase/articles/662059-how-is-the-salinity-calculated-from-conductivit
        /// </summary>
        public static Double CalcSalinity(Temperature t, Conductivity cond, Pressure pressure)
        {
            var R = cond.SiemensPerMetre / 4.2914; //Conductivity ratio should not use temperature in denominator
            // Math.Abs keeps the square root real if the corrected ratio comes out negative. A
            // comes multiplied by R, so the pressure correction depends on the measured ratio
            // itself.
            var XR = Math.Sqrt(Math.Abs(R / (RT35(t.Celcius) * (1 + C(pressure.Decibars) / (B(t.Celcius) + A(t.Celcius) * R)))));
            // Offsetting by 15 makes SAL's temperature term zero at 15 °C.
            var XT = t.Celcius - 15;
            return SAL(XR, XT);
        }

        /// <summary>
        /// As calculated in Wong and Zhang, 1992 J. Atmos. Ocean. Tech
        /// https://journals.ametsoc.org/search/results?q=wong%20zhang&as_yrhi=1992&as_ylo=1992
        /// Apparently Wong and Zhang uses y as proj var, could not find this paper
        /// </summary>
        private static Double UnescoDifferentiated(Pressure pressure, Latitude lat)
        {
            const double a0 = 9.72659;
            const double a1 = -2.2512e-5;
            const double a2 = 2.279e-10;
            const double a3 = 1.82e-15;

            const double gradientCoef = 1.092e-6;

            var y = pressure.Decibars;
            var gravity = Unesco83Gravity.GravityFromLatitude(lat);

            // Exact derivative with respect to decibars of y·P(y)/(g + 1.092e-6·y), the forward
            // UNESCO depth expression. The three terms are P/(g+cy) plus y·P′/(g+cy) minus
            // c·y·P/(g+cy)². Gravity here is always UNESCO 1983, whatever equation the forward
            // call uses.
            return -(gradientCoef * y * (y * ((a2 - a3 * y) * y + a1) + a0)) / Math.Pow((gradientCoef * y + gravity), 2) + (y * ((a2 - a3 * y) * y + a1) + a0) / (gradientCoef * y + gravity) + y * ((a2 - a3 * y) * y + (a2 - 2 * a3 * y) * y + a1) / (gradientCoef * y + gravity);
        }

        private static Double F_Unesco(Pressure pressure, Latitude lat, Length depth, GravityEquation gravEq, Double? gravitationalGradient)
        {
            // The residual is the forward result minus the target, so the depth must be given in
            // the same sign convention that PressureToDepthUnesco returns.
            return (PressureToDepthUnesco(pressure, lat, gravEq, gravitationalGradient) - depth).Metres;
        }

        /// <summary>
        /// UNESCO tech paper 44 (Saunders)
        /// </summary>
        public static Pressure ReverseUnesco(Latitude lat, Length depth, GravityEquation gravEq, Double? gravitationalGradient)
        {
            // Newton iteration. It starts at one decibar per metre of depth and subtracts
            // residual/slope each pass. It stops after 11 passes (currTry > 10) or when a step is
            // at most 1e-6 dbar, and returns the last estimate either way.
            var pressure = Pressure.FromDecibars(Math.Abs(depth.Metres));
            const int tries = 10;
            var currTry = 0;
            var QUIT = false;
            var vel = 10.0;

            while (!QUIT)
            {
                var dif = UnescoDifferentiated(pressure, lat);
                var fun = F_Unesco(pressure, lat, depth, gravEq, gravitationalGradient);
                vel = 1.0 / dif * fun;
                pressure -= Pressure.FromDecibars(vel);
                currTry++;
                if (currTry > tries || Math.Abs(vel) <= 0.000001)
                    QUIT = true;
            }
            return pressure;
        }

        private static double DensityDifferentiated(Latitude lat, Density density)
        {
            // The slope is constant in pressure and always uses IAG 1967 gravity. For 1.025 g/cm³
            // and gravity 9.78 it is 9.80665 / (1.025 × 9.78) ≈ 0.978 m per decibar.
            var den = density.ToGramsPerCubicCentimetre().Value;
            var grav = IAG1967Gravity.GravityFromLatitude(lat);
            return standardGravity / (den * grav);
        }

        private static Double F_Density(Pressure pressure, Latitude lat, Density density, Length depth, GravityEquation gravEq, Double gravitationalGradient)
        {
            return (PressureToDepthDensity(pressure, lat, density, gravEq, gravitationalGradient) - depth).Metres;
        }

        /// <summary>
        /// Density is in COLUMN WEIGHT
        /// g / cm^2
        /// the natural method, from Weight = Volume * Density * Gravity. if we assume the pressure of interest is at the surface then the pressure at sea level is 1 atm and so this state we can assume that depth is 1 metre and that the volume column of water above it is 1 m^3.
        /// This gives 1bar/m == 1000kg/m2 == 100 g/cm3
        /// when density is multiplied by the gravity we get pressure in column weight in cgs units for a column of water with 1cm^2 cross section and depth d
        /// </summary>
        public static Pressure ReverseDensity(Latitude lat, Density density, Length depth, GravityEquation gravEq, Double gravitationalGradient)
        {
            // Same Newton loop and stopping rule as ReverseUnesco, but the slope comes from
            // DensityDifferentiated. The residual comes from PressureToDepthDensity, which maps an
            // invalid latitude to the equator.
            var pressure = Pressure.FromDecibars(Math.Abs(depth.Metres));

            var tries = 10;
            var currTry = 0;
            var QUIT = false;
            var vel = 10.0;

            while (!QUIT)
            {
                var dif = DensityDifferentiated(lat, density);
                var fun = F_Density(pressure, lat, density, depth, gravEq, gravitationalGradient);
                vel = 1.0 / dif * fun;
                pressure -= Pressure.FromDecibars(vel);
                currTry++;
                if (currTry > tries || Math.Abs(vel) <= 0.000001)
                    QUIT = true;
            }

            return pressure;
        }

        public static Density CalcDensity(Double salinity, Temperature temperature, Pressure pressure)
        {
            var rho = RhoSt0(salinity, temperature);
            var pres = pressure.Decibars;
            var K = SecantBulkModulus(salinity, temperature, pressure);
            // Divides the surface density by 1 − p/K, with p in bars (dbar/10) to match K. At 1000
            // dbar with K about 21,919 bar, density rises by about 0.46 %.
            return Density.FromKilogramsPerCubicMetre(rho / (1- pres / (10 * K)));
        }

        /// <summary>
        /// Density at zero sea pressure. This is pure-water density plus salinity terms in S, S^1.5
        /// and S². At salinity 0 it reduces to DensityInPureWater, and a negative salinity makes
        /// Math.Sqrt return NaN.
        /// </summary>
        public static double RhoSt0(double salinity, Temperature temperature)
        {
            const double b0 = 0.824493;
            const double b1 = -4.0899e-3;
            const double b2 = 7.6438e-5;
            const double b3 = -8.2467e-7;
            const double b4 = 5.3875e-9;

            const double n0 = -5.72466e-3;
            const double n1 = 1.0227e-4;
            const double n2 = -1.6546e-6;

            const double c0 = 4.8314e-4;

            var tempC = temperature.Celcius;

            var waterEffect1 = (b0 + (b1 + (b2 + (b3 + b4 * tempC) * tempC) * tempC) * tempC) * salinity;
            var waterEffect2 = (n0 + (n1 + n2 * tempC) * tempC) * Math.Sqrt(salinity) * salinity;
            var waterEffect3 = c0 * salinity * salinity;

            return DensityInPureWater(temperature) + waterEffect1 + waterEffect2 + waterEffect3;
        }

        private static double DensityInPureWater(Temperature temperature)
        {
            const double x0 = 999.842594;
            const double x1 = 6.793952e-2;
            const double x2 = -9.09529e-3;
            const double x3 = 1.001685e-4;
            const double x4 = -1.120083e-6;
            const double x5 = 6.536332e-9;

            var tempC = temperature.Celcius;
            // At 0 °C this returns 999.842594 kg/m³.
            return x0 + (x1 + (x2 + (x3 + (x4 + x5 * tempC) * tempC) * tempC) * tempC) * tempC;
        }

        public static Double V35_0_p(Pressure pressure)
        {
            //Source: https://www.sciencedirect.com/science/article/pii/B9780123821669000238 Real page 126
            // Pressure is turned to bars by dividing by 10 so it matches K, which is in bars.
            return 0.00097266204 * (1 - pressure.Decibars / (10 * K35_0_p(pressure)));
        }

        public static Double K35_0_p(Pressure pressure)
        {
            const double a0 = 21582.27d;
            const double a1 = 3.35940552d;
            const double a2 = 5.03217e-5d;
            // Pressure in bars, as in SecantBulkModulus, gives K in bars.
            var d = pressure.Decibars / 10;
            //As above Table 4.5.1 ie Compute secant bulk modulus
            return a0 + a1 * d + a2 * d * d;
        }

        private static Double SecantBulkModulus(double salinity, Temperature temp, Pressure pressure)
        {
            double k0 = SecantBulkModulus0Pressure(salinity, temp),
                   d = pressure.Decibars/ 10,
                   aCoef = A(temp, salinity),
                   bCoef = B(temp, salinity);
            // K = K0 + A·p + B·p² with p in bars, where K0 is the zero-pressure modulus for this
            // salinity and temperature.
            return (k0 + (aCoef + bCoef * d) * d);
        }

        private static Double A(Temperature temp, double salinity)
        {
            double AW = Aw(temp);
            const double AS1 = 2.2838e-3, AS2 = -1.0981e-5, AS3 = -1.6078e-6, AS01 = 1.91075e-4;
            var t = temp.Celcius;
            // The pure-water coefficient from Aw plus terms in S and S^1.5, so salinity 0 leaves
            // Aw alone.
            return AW + (AS1 + AS2 * t + AS3 * t * t) * salinity + AS01 * Math.Sqrt(salinity) * salinity;
        }

        private static Double Aw(Temperature temp)
        {
            const double a0 = 3.239908, a1 = 1.43713e-3, a2 = 1.16092e-4, a3 = -5.77905e-7;
            var t = temp.Celcius;
            return a0 + a1 * t + a2 * t * t + a3 * t * t * t;
        }

        private static Double B(Temperature temp, double salinity)
        {
            var b = Bw(temp);
            const double B1 = -9.9348e-7, B2 = 2.0816e-8, B3 = 9.1697e-10;
            var t = temp.Celcius;
            // Bw plus a term linear in salinity, with no S^1.5 term.
            return b + (B1 + B2 * t + B3 * t * t) * salinity;
        }

        private static Double Bw(Temperature temp)
        {
            const double b0 = 8.50935e-5, b1 = -6.12293e-6, b2 = 5.2787e-8;
            var t = temp.Celcius;
            return b0 + b1 * t + b2 * t * t;
        }

        /// <summary>
        /// Huber et. al
        /// </summary>
        private static Double SecantBulkModulus0Pressure(double salinity, Temperature temp)
        {
            double KW = PureWaterSecantBulkModulus(temp);
            const double k0 = 54.6746, k1 = -0.603459, k2 = 1.09987e-2, k3 = -6.167e-5;
            const double k01 = 7.944e-2, k02 = 1.6483e-2, k03 = -5.3009e-4;
            var t = temp.Celcius;
            var KS01 = (k0 + (k1 + (k2 + k3 * t) * t) * t) * salinity;
            var KS02 = (k01 + (k02 + k03 * t) * t) * salinity * Math.Sqrt(salinity);
            // Pure-water modulus plus terms in S and S^1.5. At salinity 0 only KW remains.
            return (KW + KS01 + KS02);
        }

        private static Double PureWaterSecantBulkModulus(Temperature temp)
        {
            const double k0 = 19652.21, k1 = 148.4206, k2 = -2.327105, k3 = 1.360477e-2, k4 = -5.155288e-5;
            var t = temp.Celcius;
            // At 0 °C this returns 19652.21 bar.
            return (k0 + (k1 + (k2 + (k3 + k4 * t) * t) * t) * t);
        }

        /// <summary>
        /// A single profile point. The geopotential methods read these in the order the caller
        /// supplies them.
        /// </summary>
        public class PressureDensityValue
        {
            public Pressure Pressure { get; set; }
            public Density Density { get; set; }
        }
    }
}
