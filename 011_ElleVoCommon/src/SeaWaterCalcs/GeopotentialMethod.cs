/*
 * Describes and computes geopotential for converting seawater pressure to depth. The abstract base
 * only carries display text (name, code, conversion type, notes), and every subclass sets that
 * text in its constructor. Three subclasses also implement IGeopotentialCtdMethod and are listed
 * in the shared GeopotentialCtdMethods array. Each of those walks a pressure/density profile, in
 * enumeration order, up to the target pressure and returns pascals times specific volume (J/kg).
 * SeaWaterCalcs.UnescoTrueDepth divides that value by gravity to get metres. The B3 class works
 * from pressure alone, and the B4 class holds descriptive text only.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.Common.SeaWaterCalcs
{
    public abstract class GeopotentialMethodBase
    {
        public string Name { get; protected set; }

        public string Code { get; protected set; }

        /// <summary>
        /// Combines both texts, e.g. "EOS-80 dynamic depth (1) (B5)".
        /// </summary>
        public string DisplayName => $"{Name} ({Code})";

        /// <summary>
        /// One shared instance of each profile-based method. Only classes implementing
        /// IGeopotentialCtdMethod can appear here, so B3 and B4 are not listed.
        /// </summary>
        public static IGeopotentialCtdMethod[] GeopotentialCtdMethods { get; } = new IGeopotentialCtdMethod[]
        {
            new Eos80DynamicDepth1(),
            new Eos80DynamicDepth2(),
            new Eos80DynamicDepth3(),
        };

        /// <summary>
        ///  How are we converting?
        /// </summary>
        public string ConversionType { get; protected set; }

        /// <summary>
        ///  An explanation of the geopotential method
        /// </summary>
        public string Notes { get; protected set; }
    }

    public class Eos80StandardOceanDynamicDepth : GeopotentialMethodBase
    {
        public Eos80StandardOceanDynamicDepth()
        {
            Name = "EOS-80 standard ocean dynamic depth";
            Code = "B3";
            ConversionType = "Dynamic. Conversion is performed per pressure input";
            Notes =
               "Geopotential is determined by a polynomial best fit using only seawater pressure inputs. It produces a standardized geopotential under the assumptions of a uniform 0\\u00b0C seawater temperature profile and constant practical salinity of 35 PSU.";
        }

        /// <summary>
        /// Evaluates a cubic in decibars by Horner's rule and multiplies by decibars once more.
        /// This is the same polynomial as the numerator in SeaWaterCalcs.PressureToDepthUnesco, so
        /// dividing the result by gravity gives that method's depth. Example at 1000 dbar: the
        /// inner terms give 9.70430, times 1000 is about 9704.3.
        /// </summary>
        public double GetGeopotentialValue(Pressure pressure)
        {
            var decibars = pressure.Decibars;
            var result = ((-1.82e-15 * decibars + 2.279e-10) * decibars - 2.2512e-05) * decibars + 9.72659;
            return result * decibars;
        }
    }

    public class Eos80StandardOceanDynamicDepth2 : GeopotentialMethodBase
    {
        public Eos80StandardOceanDynamicDepth2()
        {
            Name = "EOS-80 standard ocean dynamic depth (2)";
            Code = "B4";
            ConversionType = "Dynamic. Conversion is performed per pressure input";
            Notes =
                "See EOS-80 geopotential conversion code B2 for a close approximation of this result using a polynomial best fit function";
        }
    }

    public class Eos80DynamicDepth1 : GeopotentialMethodBase, IGeopotentialCtdMethod
    {
        public Eos80DynamicDepth1()
        {
            Name = "EOS-80 dynamic depth (1)";
            Code = "B5";
            ConversionType = "Dynamic. Conversion is performed per pressure input";
            Notes = "Geopotential is determined by multiplying the mean specific volume of \r\nseawater by the observed seawater pressure converted from decibars to \r\npascals. Mean specific volume is taken as the inverse of the mean of seawater \r\ndensity over the same pressure range. Valid only for density profiles that are \r\nbinned into uniform intervals of seawater pressure";
        }

        /// <summary>
        /// Takes the arithmetic mean of density over the points up to and including the first point
        /// at or beyond the target pressure. It returns target pascals divided by that mean. Points
        /// after that one are never read.
        /// </summary>
        public double GetGeopotentialValue(Pressure pressure, IEnumerable<SeaWaterCalcs.PressureDensityValue> profile)
        {
            double avgDens = 0;
            var n = 0;
            var reached = false;
            foreach (var val in profile)
            {
                avgDens += val.Density.KilogramsPerCubicMetre;
                n++;
                // The point that reaches or passes the target is added to the mean before
                // stopping, so the boundary bin counts.
                if (val.Pressure >= pressure)
                {
                    reached = true;
                    break;
                }
            }

            // An empty profile, or one that never reaches the target, throws here. Because of
            // this, n is never zero in the division below.
            if (!reached) { throw new ArgumentException($"Profile point {pressure} exceeds the input profile."); }

            // Example: densities 1025 and 1027 with a 100 dbar (1e6 Pa) target give a mean of 1026
            // and a result of about 974.66.
            return pressure.Pascals * (1 / (avgDens / n));
        }
    }

    public class Eos80DynamicDepth2 : GeopotentialMethodBase, IGeopotentialCtdMethod
    {
        public Eos80DynamicDepth2()
        {
            Name = "EOS-80 dynamic depth (2)";
            Code = "B6";
            ConversionType = "Dynamic. Conversion is performed per pressure input";
            Notes = "Geopotential is determined by multiplying the mean specific volume of \r\nseawater by the observed seawater pressure converted from decibars to \r\npascals. Mean specific volume is taken as the harmonic mean of seawater \r\ndensity over the same pressure range. Valid only for density profiles that are \r\nbinned into uniform intervals of seawater pressure";
        }

        /// <summary>
        /// Same walk as Eos80DynamicDepth1, but it averages specific volume (1/density), which is
        /// the harmonic mean of density. For 1025 and 1027 at 1e6 Pa, the mean volume is about
        /// 0.00097466 and the result is about 974.66.
        /// </summary>
        public double GetGeopotentialValue(Pressure pressure, IEnumerable<SeaWaterCalcs.PressureDensityValue> profile)
        {
            double avgDens = 0;
            var n = 0;
            var reached = false;
            foreach (var val in profile)
            {
                // A zero density makes this term infinite.
                avgDens += 1 / val.Density.KilogramsPerCubicMetre;
                n++;
                if (val.Pressure >= pressure)
                {
                    reached = true;
                    break;
                }
            }

            if (!reached) { throw new ArgumentException($"Profile point {pressure} exceeds the input profile."); }

            return pressure.Pascals * (avgDens / n);
        }
    }

    public class Eos80DynamicDepth3 : GeopotentialMethodBase, IGeopotentialCtdMethod
    {
        public Eos80DynamicDepth3()
        {
            Name = "EOS-80 dynamic depth (3)";
            Code = "B7";
            ConversionType = "Dynamic. Conversion is performed per pressure input";
            Notes = "Geopotential is determined by integrating specific volume from the sea surface to \r\nthe point of observed seawater pressure converted from decibars to pascals. With \r\nthis method it is important that the integral begin at zero seawater pressure and \r\nnot at the first recorded seawater pressure";
        }

        /// <summary>
        /// Integrates specific volume over pressure by the trapezoid rule, from 0 Pa to the target,
        /// and returns the sum directly. It does not divide by a mean.
        /// </summary>
        public double GetGeopotentialValue(Pressure pressure, IEnumerable<SeaWaterCalcs.PressureDensityValue> profile)
        {
            var result = 0.0;
            var pressurePrev = 0.0;
            double v_pprev = 0;
            var firstLoop = true;
            var reached = false;
            foreach (var val in profile)
            {
                // The first point's specific volume is placed at 0 Pa whatever its recorded
                // pressure, so the integral starts at the surface. This point is never compared
                // with the target, so a one-point profile always throws.
                if (firstLoop)
                {
                    pressurePrev = 0;
                    v_pprev = 1 / val.Density.KilogramsPerCubicMetre;
                    firstLoop = false;
                    continue;
                }

                var pressureCurr = val.Pressure.Pascals;
                var vCurr = 1 / val.Density.KilogramsPerCubicMetre;
                // The last segment stops at the target. It interpolates specific volume linearly
                // between the kept previous point and this one, then adds a trapezoid of the
                // partial width.
                if (pressureCurr >= pressure.Pascals)
                {
                    // EQ guards against division by zero when this point has the same pressure as
                    // the kept previous one. Example: previous point at 0 Pa with v=0.00097561,
                    // this one at 1e6 Pa with v=0.00097371, target 5e5 Pa: x=0.5, interpolated
                    // v=0.00097466, result about 487.57.
                    var x = pressureCurr.EQ(pressurePrev) ? 0.0 : (pressure.Pascals - pressurePrev) / (pressureCurr - pressurePrev);
                    var vpress = v_pprev + (vCurr - v_pprev) * x;
                    var vAvg = (v_pprev + vpress) / 2;
                    result += vAvg * (pressure.Pascals - pressurePrev);
                    reached = true;
                    break;
                }

                // A point whose pressure is not above the last kept point is skipped. Its volume
                // is not used, and the previous pressure never moves backwards.
                if (pressureCurr > pressurePrev)
                {
                    var vAvg = (v_pprev + vCurr) / 2;
                    result += vAvg * (pressureCurr - pressurePrev);
                    pressurePrev = pressureCurr;
                    v_pprev = vCurr;
                }
            }

            // The target was beyond the last point, so the integral cannot be completed.
            if (!reached) { throw new ArgumentException($"Profile point {pressure} exceeds the input profile."); }

            return result;
        }
    }
}
