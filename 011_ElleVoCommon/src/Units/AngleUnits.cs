/*
 * Holds a table of ten angle units, built once in the static constructor, along with the
 * operations that look them up, convert between them and parse them from text. The named
 * properties and GetUnit reach entries by array position. ToUnit, ToUnitType and the symbol and
 * name getters search by Code instead. ToUnitType rescales an Angle through the ratio of two
 * entries' FactorB/FactorC values. ExtractAngleUnit guesses a unit from free text by substring
 * tests, while TryParseAngleUnit and ParseAngleUnit need an exact symbol, name or alias.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Common.Units
{
    public static class AngleUnits
    {
        #region Public properties

        /// <summary>
        /// Each named property indexes Units by the enum's integer value, so it returns the
        /// intended entry only while that array position matches the value; the Code searches
        /// further down do not depend on order.
        /// </summary>
        public static Unit Radians
        {
            get
            {
                return Units[(int)AngleUnit.RAD];
            }
        }

        public static Unit DecimalDegrees
        {
            get
            {
                return Units[(int)AngleUnit.DEG];
            }
        }

        public static Unit ArcMinutes
        {
            get
            {
                return Units[(int)AngleUnit.MIN];
            }
        }

        public static Unit ArcSeconds
        {
            get
            {
                return Units[(int)AngleUnit.SEC];
            }
        }

        public static Unit Grad
        {
            get
            {
                return Units[(int)AngleUnit.GRAD];
            }
        }

        #endregion

        #region Helper classes

        /// <summary>
        /// Indexes by position like the properties above, unlike ToUnit, which searches by Code; an
        /// enum value past the array end throws IndexOutOfRangeException.
        /// </summary>
        public static Unit GetUnit(this AngleUnit unit) { return Units[(int)unit]; }

        /// <summary>
        /// Maps each of the ten units in the table to its unit-of-measure code; the mapping is by
        /// enum value, not by table position.
        /// </summary>
        public static AngleUoMCode ToAngleUoMCode(AngleUnit unit)
        {
            switch (unit)
            {
                case AngleUnit.RAD:
                    return AngleUoMCode.Radian;
                case AngleUnit.DEG:
                    return AngleUoMCode.Degree;
                case AngleUnit.MIN:
                    return AngleUoMCode.ArcMinute;
                case AngleUnit.SEC:
                    return AngleUoMCode.ArcSecond;
                case AngleUnit.GRAD:
                    return AngleUoMCode.Grad;
                case AngleUnit.MSEC:
                    return AngleUoMCode.MilliArcSecond;
                case AngleUnit.URAD:
                    return AngleUoMCode.MicroRadian;
                case AngleUnit.C:
                    return AngleUoMCode.CentesimalMinute;
                case AngleUnit.CC:
                    return AngleUoMCode.CentesimalSecond;
                case AngleUnit.MIL:
                    return AngleUoMCode.Mil6400;
            }
            // Reached only by a value none of the cases name, such as an integer cast to AngleUnit
            // that has no member.
            throw new ArgumentOutOfRangeException();
        }

        #endregion

        public static Angle ToUnitType(Angle angle, AngleUnit newUom)
        {
            var angleUnitOfMeasure = newUom;
            // When the units already agree, the same Angle is returned unchanged, with no
            // arithmetic and no rounding.
            if (angle.Units == angleUnitOfMeasure) return angle;

            var code = (int)angle.Units;
            // A code of zero is read as degrees, so an Angle whose unit holds the enum's default
            // zero value converts as decimal degrees.
            if (code == 0) code = (int)AngleUnit.DEG;
            // First throws InvalidOperationException when no entry carries the code, for both the
            // source and the target lookup.
            var fromUom = Units.First(s => s.Code == code);
            var toUom = Units.First(s => s.Code == (int)angleUnitOfMeasure);
            // FactorB/FactorC acts as each unit's size in a common base, and dividing source size
            // by target size rescales the value; if degrees give π/180 and radians give 1, then 90
            // degrees becomes 90 × (π/180) / 1 ≈ 1.5708.
            var value = angle.Value * ((fromUom.FactorB / fromUom.FactorC) / (toUom.FactorB / toUom.FactorC));
            return new Angle(value, newUom);
        }

        public static Angle ToUnitType(Angle angle, Unit newUnit)
        {
            // The target's own factors are used directly rather than looked up in Units, so a Unit
            // built elsewhere still converts as long as its Code casts to the wanted AngleUnit.
            var angleUnitOfMeasure = (AngleUnit)newUnit.Code;
            if (angle.Units == angleUnitOfMeasure) return angle;

            var code = (int)angle.Units;
            if (code == 0) code = (int)AngleUnit.DEG;
            var fromUom = Units.First(s => s.Code == code);
            var value = angle.Value * ((fromUom.FactorB / fromUom.FactorC) / (newUnit.FactorB / newUnit.FactorC));
            return new Angle(value, angleUnitOfMeasure);
        }

        /// <summary>
        /// Every test is a substring match on the lowercased text and the first hit wins, so the
        /// order is degrees, grad, radians, minutes, seconds; text with no match, such as a bare
        /// number, yields defaultUnit, and a null string throws NullReferenceException.
        /// </summary>
        public static AngleUnit ExtractAngleUnit(string angleString, AngleUnit defaultUnit)
        {
            var sl = angleString.ToLowerInvariant();
            if (sl.Contains(DecimalDegrees.Symbol)) return AngleUnit.DEG;
            foreach (var alias0 in DegreeAliases)
            {
                if (sl.Contains(alias0)) return AngleUnit.DEG;
            }
            // Text containing the grad name returns defaultUnit rather than GRAD; this also stops
            // the "rad" inside "grad" or "gradians" from reaching the radian tests below.
            if (sl.Contains(Grad.Name)) return defaultUnit;
            if (sl.Contains(Radians.Symbol)) return AngleUnit.RAD;
            foreach (var alias1 in RadianAliases)
            {
                if (sl.Contains(alias1)) return AngleUnit.RAD;
            }
            if (sl.Contains(ArcMinutes.Symbol)) return AngleUnit.MIN;
            // The one-letter alias "m" matches any remaining text with an m in it, so both "45
            // min" and "2 m" give MIN; this is why degrees and radians must be tested first.
            foreach (var alias2 in MinuteAliases)
            {
                if (sl.Contains(alias2)) return AngleUnit.MIN;
            }
            if (sl.Contains(ArcSeconds.Symbol)) return AngleUnit.SEC;
            // Likewise "s" catches any text still unmatched that has an s, so "30 sec" gives SEC.
            foreach (var alias3 in SecondAliases)
            {
                if (sl.Contains(alias3)) return AngleUnit.SEC;
            }
            return defaultUnit;
        }

        static AngleUnits()
        {
            // Each entry pairs Math.PI or 1 with a divisor that matches its Description, e.g. π
            // with 180·60·60 for arc-seconds; for mils, 6400*0.5 keeps π as the partner, since one
            // 6400th of a full 2π circle is π/3200.
            Units = new[]
            {
                new Unit(
                    (int)AngleUnit.DEG,
                    CatalogName.EPSG,
                    "degree",
                    "°",
                    "rad",
                    0,
                    Math.PI,
                    180,
                    0,
                    9102,
                    DegreeAliases) {Description="1/360 of a full circle = PI/180 radians"},
                new Unit(
                    (int)AngleUnit.RAD,
                    CatalogName.EPSG,
                    "radian",
                    "rad",
                    "rad",
                    0,
                    1,
                    1,
                    0,
                    9101,
                    RadianAliases) {Description="The radian is the plane angle between two radii of a circle that cut of, on the circumference,an arc equal in length to the radius."},
                new Unit(
                    (int)AngleUnit.MIN,
                    CatalogName.EPSG,
                    "arc-minute",
                    "'",
                    "rad",
                    0,
                    Math.PI,
                    180*60,
                    0,
                    9103,
                    MinuteAliases) {Description="1/60th degree = ((pi/180) / 60) radians"},
                new Unit(
                    (int)AngleUnit.SEC,
                    CatalogName.EPSG,
                    "arc-second",
                    "\"",
                    "rad",
                    0,
                    Math.PI,
                    180*60*60,
                    0,
                    9104,
                    SecondAliases) {Description="1/60th arc-minute = ((pi/180) / 3600) radians"},
                new Unit(
                    (int)AngleUnit.GRAD,
                    CatalogName.EPSG,
                    "grad",
                    "gr",
                    "rad",
                    0,
                    Math.PI,
                    200,
                    0,
                    9105,
                    GradianAliases) {Description="=pi/200 radians."},
                new Unit(
                    (int)AngleUnit.MSEC,
                    CatalogName.EPSG,
                    "milliarc-second",
                    "msec",
                    "rad",
                    0,
                    Math.PI,
                    180*60*60*1000,
                    0,
                    9105,
                    new[]{"mas"}) {Description="= ((pi/180) / 3600 / 1000) radians"},
                new Unit(
                    (int)AngleUnit.URAD,
                    CatalogName.EPSG,
                    "microradian",
                    "µrad",
                    "rad",
                    0,
                    1,
                    1000000,
                    0,
                    9109,
                    new[]{"urad"}) {Description="rad * 10E-6"},
                new Unit(
                    (int)AngleUnit.C,
                    CatalogName.EPSG,
                    "centesimal minute",
                    "c",
                    "rad",
                    0,
                    Math.PI,
                    200*100,
                    0,
                    9112,
                    new[]{"cgr", "centesimal-minute"}) {Description="1/100 of a grad and gon = ((pi/200) / 100) radians"},
                new Unit(
                    (int)AngleUnit.CC,
                    CatalogName.EPSG,
                    "centesimal second",
                    "cc",
                    "rad",
                    0,
                    Math.PI,
                    200*100*100,
                    0,
                    9113,
                    new[]{"ccgr", "centesimal-second"}) {Description="1/100 of a centesimal minute or 1/10,000th of a grad and gon = ((pi/200) / 10000) radians"},
                new Unit(
                    (int)AngleUnit.MIL,
                    CatalogName.EPSG,
                    "mil_6400",
                    "mil",
                    "rad",
                    0,
                    Math.PI,
                    6400*0.5,
                    0,
                    9114,
                    new[]{"mila", "angular mil"}) {Description="Angle subtended by 1/6400 part of a circle.  Approximates to 1/1000th radian.  Note that other approximations (notably 1/6300 circle and 1/6000 circle) also exist."},
        };
        }

        /// <summary>
        /// The alias lists are lazy iterators; ExtractAngleUnit tests them as substrings of its
        /// input, while TryParseAngleUnit needs a whole, case-insensitive match.
        /// </summary>
        private static IEnumerable<string> DegreeAliases
        {
            get
            {
                yield return "deg";
                yield return "degree";
                yield return "dega";
            }
        }

        private static IEnumerable<string> MinuteAliases
        {
            get
            {
                yield return "m";
                yield return "min";
                yield return "minute";
                yield return "minutes";
                yield return "mina";
            }
        }

        private static IEnumerable<string> SecondAliases
        {
            get
            {
                yield return "s";
                yield return "sec";
                yield return "seconds";
                yield return "seca";
            }
        }

        private static IEnumerable<string> RadianAliases
        {
            get
            {
                yield return "rad";
                yield return "radian";
                yield return "radians";
            }
        }

        private static IEnumerable<string> GradianAliases
        {
            get
            {
                yield return "grad";
                yield return "gon";
                yield return "gradian";
                yield return "gradians";
            }
        }

        /// <summary>
        /// Filled by the static constructor, which the runtime runs before any member here first
        /// reads it; every lookup, parse and conversion in this class goes through it.
        /// </summary>
        public static Unit[] Units;

        /// <summary>
        /// Walks Units in array order and, for each entry, compares the symbol, then the name, then
        /// the aliases with the input, upper-casing both sides, so the first entry with any match
        /// wins; for example "GON" returns GRAD through its alias. A null symbol throws
        /// NullReferenceException.
        /// </summary>
        public static bool TryParseAngleUnit(string symbol, out AngleUnit units)
        {
            foreach (var angleUnitOfMeasure in Units)
            {
                if (angleUnitOfMeasure.Symbol.ToUpper() == symbol.ToUpper())
                {
                    units = (AngleUnit)angleUnitOfMeasure.Code;
                    return true;
                }
                if (angleUnitOfMeasure.Name.ToUpper() == symbol.ToUpper())
                {
                    units = (AngleUnit)angleUnitOfMeasure.Code;
                    return true;
                }
                // Entries with no alias list are matched on symbol and name only.
                if (angleUnitOfMeasure.Aliases != null)
                {
                    foreach (var candidateSymbol in angleUnitOfMeasure.Aliases)
                    {
                        if (candidateSymbol.ToUpper() == symbol.ToUpper())
                        {
                            units = (AngleUnit)angleUnitOfMeasure.Code;
                            return true;
                        }
                    }
                }
            }
            // On failure the out value still gets a usable default, Angle.DefaultAngleUnit, so
            // callers that ignore the false result read that unit.
            units = Angle.DefaultAngleUnit;
            return false;
        }

        public static AngleUnit ParseAngleUnit(string symbol)
        {
            AngleUnit angleUnitOfMeasure;
            // Turns a failed parse into NotSupportedException whose message is the rejected input.
            if (!TryParseAngleUnit(symbol, out angleUnitOfMeasure))
                throw new NotSupportedException(symbol);
            return angleUnitOfMeasure;
        }

        /// <summary>
        /// Searches by Code, so it works whatever the array order, and throws
        /// InvalidOperationException for a code with no entry.
        /// </summary>
        public static Unit ToUnit(this AngleUnit unit)
        {
            return Units.First(i => i.Code == (int)unit);
        }

        /// <summary>
        /// Uses the same Code search as ToUnit, so an unknown unit throws rather than returning
        /// null.
        /// </summary>
        public static string GetUnitOfMeasureSymbol(AngleUnit AngleUnit)
        {
            var angleUnitOfMeasure = Units.First(s => s.Code == (int)AngleUnit);
            return angleUnitOfMeasure.Symbol;
        }

        /// <summary>
        /// Returns the entry's Name, the same text TryParseAngleUnit accepts as a whole-name match.
        /// </summary>
        public static string GetUnitOfMeasureName(AngleUnit AngleUnit)
        {
            var angleUnitOfMeasure = Units.First(s => s.Code == (int)AngleUnit);
            return angleUnitOfMeasure.Name;
        }

        /// <summary>
        /// Lazily yields one (unit, symbol, name) triple per entry in array order, reading Units
        /// again on each enumeration.
        /// </summary>
        public static IEnumerable<Tuple<AngleUnit, string, string>> AngleUnitOfMeasureOptions
        {
            get
            {
                foreach (var angleUnitOfMeasure in Units)
                {
                    yield return Tuple.Create((AngleUnit)angleUnitOfMeasure.Code, angleUnitOfMeasure.Symbol, angleUnitOfMeasure.Name);
                }
            }
        }

        /// <summary>
        /// Delegates to the shared UnitExtensions parser and hands it the whole angle table to
        /// match against.
        /// </summary>
        public static Unit ParseUnit(string symbolOrName)
        {
            return UnitExtensions.ParseUnit(Units, symbolOrName);
        }
    }
}
