/*
 * Unit-aware field definitions that turn user text into Length, Angle or Pressure values. The base
 * constructor installs a Factory that parses the text as a double, scales and offsets it, and
 * passes it with the chosen Unit to that type's FromUnit method. Each subclass's Create picks its
 * Unit by name from the type's unit list and sets the Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ElleVo.Common.Units;
using ElleVo.ConnectionService.DitGo.ViewModels.Converters;

namespace ElleVo.ConnectionService.DitGo.Models
{
    public class UnitFieldDef<T> : FieldDef<T>
    {
        public Unit Unit { get; set; }
        public double Offset { get; set; }
        public double ScaleFactor { get; set; } = 1;

        protected UnitFieldDef(Func<double?, Unit, T> unitFactory)
        {
            if (unitFactory == null) { throw new ArgumentNullException("unitFactory"); }

            // Blank text, or any exception from parsing or conversion, yields DefaultReturn. The
            // value is input times ScaleFactor plus Offset, read when the factory runs. For
            // example, "2.5" with scale 1000 and offset 10 gives 2510 in Unit; with the defaults
            // of 1 and 0 it stays 2.5.
            Factory = (input, cultureInfo) =>
            {
                if (string.IsNullOrWhiteSpace(input)) { return DefaultReturn; }
                try
                {
                    return unitFactory((FieldDef.ParseDouble(input, cultureInfo) * ScaleFactor) + Offset, Unit);
                }
                catch { return DefaultReturn; }
            };
        }
    }

    public class LengthField : UnitFieldDef<Length>
    {
        /// <summary>
        /// First throws if no unit name matches. Length names match ignoring case, while angle and
        /// pressure names must match exactly.
        /// </summary>
        public static LengthField Create(string unitName, string tag)
        {
            return new LengthField()
            {
                Unit = UnitOptions.First(i => i.Name.Equals(unitName, StringComparison.OrdinalIgnoreCase)),
                Tag = tag
            };
        }

        public new static IEnumerable<Unit> UnitOptions => LengthUnits.Units;

        public LengthField()
            : base(Length.FromUnit)
        {
            DefaultReturn = Length.Invalid;
        }
    }

    public class AngleField : UnitFieldDef<Angle>
    {
        public static AngleField Create(string unitName, string tag)
        {
            return new AngleField()
            {
                Unit = UnitOptions.First(i => i.Name == unitName),
                Tag = tag
            };
        }

        public new static IEnumerable<Unit> UnitOptions => AngleUnits.Units;

        public AngleField()
            : base(Angle.FromUnit)
        {
        }
    }


    public class PressureField : UnitFieldDef<Pressure>
    {
        public static PressureField Create(string unitName, string tag)
        {
            return new PressureField()
            {
                Unit = UnitOptions.First(i => i.Name == unitName),
                Tag = tag
            };
        }

        public new static IEnumerable<Unit> UnitOptions => PressureUnits.Units;

        public PressureField()
            : base(Pressure.FromUnit)
        {
            DefaultReturn = Pressure.Invalid;
        }
    }

}
