/*
 * Keeps the table of supported length units and converts between the LengthUnit enum, the
 * LengthUoMCode enum and the Unit entries. A LengthUnit's integer value indexes Units directly,
 * while two switches map LengthUnit and LengthUoMCode member by member. Parsing walks the table
 * for a matching symbol or alias, and the option properties project the table into display lists.
 * ToUnitType converts a Length by passing both units to Unit.ConvertUnit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ElleVo.Common.Units
{
    public static class LengthUnits
    {
        /// <summary>
        /// Array order is part of the contract. GetUnit, GetSymbol and GetName index by
        /// (int)LengthUnit, while ToLengthUnit, ToUnit and the parsers go by each entry's Code, so
        /// position and Code must agree. The leading arguments run 0 to 30 in array order, and the
        /// last is the EPSG code. For every entry, the factor pair matches the EpsgUom entry for
        /// that code, e.g. 12 and 39.37 for 9003. Inserting or reordering entries shifts every
        /// positional lookup.
        /// </summary>
        public static Unit[] Units = new[]
        {
            new Unit(0,
                CatalogName.EPSG,
                "metre",
                "m",
                "m",
                0, 
                1,
                1,
                0,
                9001)
            {
                Description = "SI base unit for length."
            },
            new Unit(1,
                CatalogName.EPSG,
                "foot",
                "ft",
                "m",
                0,
                0.3048,
                1,
                0,
                9002)
            {
                Description = "International foot"
            },
            new Unit(2,
                CatalogName.EPSG,
                "US survey foot",
                "ftUS",
                "m",
                0,
                12,
                39.37,
                0,
                9003)
            {
                Description = "Used in USA"
            },
            new Unit(3,
                CatalogName.EPSG,
                "millimetre",
                "mm",
                "m",
                0,
                1/1000.0,
                1,
                0,
                1025),
            new Unit(4, CatalogName.EPSG, "centimetre",
                "cm",
                "m",
                0,
                1/100.0,
                1,
                0,
                1033),
            new Unit(5, CatalogName.EPSG, "kilometre",
                "km",
                "m",
                0,
                1000,
                1,
                0,
                9036),
            new Unit(6,
                CatalogName.EPSG,
                "inch",
                "in",
                "m",
                0,
                0.0254,
                1,
                0,
                32771),
            new Unit(7,
                CatalogName.EPSG,
                "fathom",
                "f",
                "m",
                0,
                1.8288,
                1,
                0,
                9014)
            {
                Description = "= 6 feet"
            },
            new Unit(8,
                CatalogName.EPSG,
                "Nautical Mile",
                "NM",
                "m",
                0,
                1852,
                1,
                0,
                9030,
                new[]{"M", "nm", "nmi"}),
            new Unit(9,
                CatalogName.EPSG,
                "Mile",
                "mi",
                "m",
                0,
                1609.344,
                1,
                0,
                9093),
            new Unit(10,
                CatalogName.EPSG,
                "British yard (Sears 1922)",
                "ydSe",
                "m",
                0,
                36,
                39.370147,
                0,
                9040,
                new[]{"yd[Se]"}),
            new Unit(11,
                CatalogName.EPSG,
                "British foot (Sears 1922)",
                "ftSe",
                "m",
                0,
                12,
                39.370147,
                0,
                9041,
                new[]{"ft[Se]"}),
            new Unit(12,
                CatalogName.EPSG,
                "British chain (Sears 1922)",
                "chSe",
                "m",
                0,
                792,
                39.370147,
                0,
                9042,
                new[]{"chain[Se]"}),
            new Unit(13,
                CatalogName.EPSG,
                "decimetre",
                "dm",
                "m",
                0,
                0.1,
                1,
                0,
                32770),
            new Unit(14,
                CatalogName.EPSG,
                "Clarke's foot",
                "ftCla",
                "m",
                0,
                0.3047972654,
                1,
                0,
                9005)
            {
                Description = "Assumes Clarke's 1865 ratio of 1 British foot = 0.3047972654 French legal metres applies to the international metre. Used in older Australian, southern African & British West Indian mapping."
            },
            new Unit(15,
                CatalogName.EPSG,
                "German legal metre",
                "GLM",
                "m",
                0,
                1.0000135965,
                1,
                0,
                9031,
                new[]{"m[Ger]"}),
            new Unit(16,
                CatalogName.EPSG,
                "US survey chain",
                "chUS",
                "m",
                0,
                792,
                39.37,
                0,
                9033,
                new[]{"chain[US]"}),
            new Unit(17,
                CatalogName.EPSG,
                "Clarke's yard",
                "ydCla",
                "m",
                0,
                0.9143917962,
                1,
                0,
                9037,
                new[]{"yd[Cla]"}),
            new Unit(18,
                CatalogName.EPSG,
                "Clarke's link",
                "lkCla",
                "m",
                0,
                0.201166195164,
                1,
                0,
                9039,
                new[]{"link[Cla]"}),
            new Unit(19,
                CatalogName.EPSG,
                "British yard (Benoit 1895 B)",
                "ydBnB",
                "m",
                0,
                36,
                39.370113,
                0,
                9060,
                new[]{"yd[BnB]"}),
            new Unit(20,
                CatalogName.EPSG,
                "British foot (Benoit 1895 B)",
                "ftBnB",
                "m",
                0,
                12,
                39.370113,
                0,
                9061,
                new[]{"ft[BnB]"}),
            new Unit(21,
                CatalogName.EPSG,
                "British chain (Benoit 1895 B)",
                "chBnB",
                "m",
                0,
                792,
                39.370113,
                0,
                9062,
                new[]{"chain[BnB]"}),
            // Indian Foot & Indian Yard Codes
            new Unit(22,
                CatalogName.EPSG,
                "Indian foot",
                "ftInd",
                "m",
                0,
                12,
                39.370142,
                0,
                9080,
                new[]{"ft[Ind]"}),
            new Unit(23,
                CatalogName.EPSG,
                "Indian yard",
                "ydInd",
                "m",
                0,
                36,
                39.370142,
                0,
                9084,
                new[]{"yd[Ind]"}),
            // Gold Coast Legal Code
            new Unit(24,
                CatalogName.EPSG,
                "Gold Coast foot",
                "ftGC",
                "m",
                0,
                6378300,
                20926201,
                0,
                9094,
                new[]{"ft[GC]"}),
            new Unit(25,
                CatalogName.EPSG,
                "yard",
                "yd",
                "m",
                0,
                0.9144,
                1,
                0,
                9096),
            new Unit(26,
                CatalogName.EPSG,
                "chain",
                "ch",
                "m",
                0,
                20.1168,
                1,
                0,
                9097),
            new Unit(27,
                CatalogName.EPSG,
                "link",
                "lk",
                "m",
                0,
                20.1168,
                100,
                0,
                9098),
            new Unit(28,
                CatalogName.EPSG,
                "British foot (Sears 1922 truncated)",
                "ftSe(T)",
                "m",
                0,
                0.914398,
                3,
                0,
                9300,
                new[]{"ft[SeT]"}),
            new Unit(29,
                CatalogName.EPSG,
                "British chain (Sears 1922 truncated)",
                "chSe(T)",
                "m",
                0,
                20.116756,
                1,
                0,
                9301,
                new[]{"chain[SeT]"}),
            new Unit(30,
                CatalogName.EPSG,
                "British link (Sears 1922 truncated)",
                "lkSe(T)",
                "m",
                0,
                20.116756,
                100,
                0,
                9302,
                new[]{"link[SeT]"})
        };

        /// <summary>
        /// Indexes Units by the enum's integer value with no range test of its own, so a value
        /// outside 0 to 30 throws IndexOutOfRangeException.
        /// </summary>
        public static Unit GetUnit(this LengthUnit unit)
        {
            return Units[(int) unit];
        }

        /// <summary>
        /// A plain cast of Code, with no check that the result is a defined LengthUnit member.
        /// </summary>
        public static LengthUnit ToLengthUnit(this Unit unit)
        {
            return (LengthUnit) unit.Code;
        }

        /// <summary>
        /// Translates by member, with 31 cases in the same order as the table entries. Any other
        /// value, including an undefined cast, throws ArgumentOutOfRangeException without a
        /// parameter name.
        /// </summary>
        public static LengthUoMCode ToLengthUoMCode(this LengthUnit unit)
        {
           switch(unit)
            {
                case LengthUnit.Metre:
                    return LengthUoMCode.Metre;
                case LengthUnit.Foot:
                    return LengthUoMCode.Foot;
                case LengthUnit.UsSurveyFoot:
                    return LengthUoMCode.UsSurveyFoot;
                case LengthUnit.Millimetre:
                    return LengthUoMCode.Millimetre;
                case LengthUnit.Centimetre:
                    return LengthUoMCode.Centimetre;
                case LengthUnit.Kilometre:
                    return LengthUoMCode.Kilometre;
                // Inch maps to the differently named Inches member; every other case keeps the
                // same name on both sides.
                case LengthUnit.Inch:
                    return LengthUoMCode.Inches;
                case LengthUnit.Fathom:
                    return LengthUoMCode.Fathom;
                case LengthUnit.NauticalMile:
                    return LengthUoMCode.NauticalMile;
                case LengthUnit.StatuteMile:
                    return LengthUoMCode.StatuteMile;
                case LengthUnit.YardSears:
                    return LengthUoMCode.YardSears;
                case LengthUnit.FootSears:
                    return LengthUoMCode.FootSears;
                case LengthUnit.ChainSears:
                    return LengthUoMCode.ChainSears;
                case LengthUnit.Decimetre:
                    return LengthUoMCode.Decimetre;
                case LengthUnit.ClarkesFoot:
                    return LengthUoMCode.ClarkesFoot;
                case LengthUnit.GermanLegalMetre:
                    return LengthUoMCode.GermanLegalMetre;
                case LengthUnit.USSurveyChain:
                    return LengthUoMCode.USSurveyChain;
                case LengthUnit.ClarkesYard:
                    return LengthUoMCode.ClarkesYard;
                case LengthUnit.ClarkesLink:
                    return LengthUoMCode.ClarkesLink;
                case LengthUnit.YardBenoitB:
                    return LengthUoMCode.YardBenoitB;
                case LengthUnit.FootBenoitB:
                    return LengthUoMCode.FootBenoitB;
                case LengthUnit.ChainBenoitB:
                    return LengthUoMCode.ChainBenoitB;
                case LengthUnit.IndianFoot:
                    return LengthUoMCode.IndianFoot;
                case LengthUnit.IndianYard:
                    return LengthUoMCode.IndianYard;
                case LengthUnit.GoldCoastFoot:
                    return LengthUoMCode.GoldCoastFoot;
                case LengthUnit.Yard:
                    return LengthUoMCode.Yard;
                case LengthUnit.Chain:
                    return LengthUoMCode.Chain;
                case LengthUnit.Link:
                    return LengthUoMCode.Link;
                case LengthUnit.FootSearsT:
                    return LengthUoMCode.FootSearsT;
                case LengthUnit.ChainSearsT:
                    return LengthUoMCode.ChainSearsT;
                case LengthUnit.LinkSearsT:
                    return LengthUoMCode.LinkSearsT;
                default:
                    throw new ArgumentOutOfRangeException();

                
            }
        }

        /// <summary>
        /// Inverse of ToLengthUoMCode over the same 31 pairs, so a round trip returns the starting
        /// value for each mapped member. Any other LengthUoMCode throws.
        /// </summary>
        public static LengthUnit ToLengthUnit(this LengthUoMCode unit)
        {
            switch (unit)
            {
                case LengthUoMCode.Metre:
                    return LengthUnit.Metre;
                case LengthUoMCode.Foot:
                    return LengthUnit.Foot;
                case LengthUoMCode.UsSurveyFoot:
                    return LengthUnit.UsSurveyFoot;
                case LengthUoMCode.Millimetre:
                    return LengthUnit.Millimetre;
                case LengthUoMCode.Centimetre:
                    return LengthUnit.Centimetre;
                case LengthUoMCode.Kilometre:
                    return LengthUnit.Kilometre;
                case LengthUoMCode.Inches:
                    return LengthUnit.Inch;
                case LengthUoMCode.Fathom:
                    return LengthUnit.Fathom;
                case LengthUoMCode.NauticalMile:
                    return LengthUnit.NauticalMile;
                case LengthUoMCode.StatuteMile:
                    return LengthUnit.StatuteMile;
                case LengthUoMCode.YardSears:
                    return LengthUnit.YardSears;
                case LengthUoMCode.FootSears:
                    return LengthUnit.FootSears;
                case LengthUoMCode.ChainSears:
                    return LengthUnit.ChainSears;
                case LengthUoMCode.Decimetre:
                    return LengthUnit.Decimetre;
                case LengthUoMCode.ClarkesFoot:
                    return LengthUnit.ClarkesFoot;
                case LengthUoMCode.GermanLegalMetre:
                    return LengthUnit.GermanLegalMetre;
                case LengthUoMCode.USSurveyChain:
                    return LengthUnit.USSurveyChain;
                case LengthUoMCode.ClarkesYard:
                    return LengthUnit.ClarkesYard;
                case LengthUoMCode.ClarkesLink:
                    return LengthUnit.ClarkesLink;
                case LengthUoMCode.YardBenoitB:
                    return LengthUnit.YardBenoitB;
                case LengthUoMCode.FootBenoitB:
                    return LengthUnit.FootBenoitB;
                case LengthUoMCode.ChainBenoitB:
                    return LengthUnit.ChainBenoitB;
                case LengthUoMCode.IndianFoot:
                    return LengthUnit.IndianFoot;
                case LengthUoMCode.IndianYard:
                    return LengthUnit.IndianYard;
                case LengthUoMCode.GoldCoastFoot:
                    return LengthUnit.GoldCoastFoot;
                case LengthUoMCode.Yard:
                    return LengthUnit.Yard;
                case LengthUoMCode.Chain:
                    return LengthUnit.Chain;
                case LengthUoMCode.Link:
                    return LengthUnit.Link;
                case LengthUoMCode.FootSearsT:
                    return LengthUnit.FootSearsT;
                case LengthUoMCode.ChainSearsT:
                    return LengthUnit.ChainSearsT;
                case LengthUoMCode.LinkSearsT:
                    return LengthUnit.LinkSearsT;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Flattens the table into name,symbol pairs in array order, e.g. "metre,m,foot,ft,US
        /// survey foot,ftUS,...". No name or symbol contains a comma, so the string splits back
        /// into exact pairs. It is rebuilt on every read.
        /// </summary>
        public static string LengthUnitOptionsString
        {
            get
            {
                var strs = new StringBuilder(@"");
                foreach (var unit in Units)
                {
                    strs.AppendFormat("{0},{1},", unit.Name, unit.Symbol);
                }

                // TrimEnd removes the comma left after the last symbol; an empty table would give
                // an empty string.
                return strs.ToString().TrimEnd(new[] { ',' });
            }
        }

        /// <summary>
        /// Deferred LINQ projection: the table is read each time the sequence is enumerated,
        /// yielding (LengthUnit, name) in array order.
        /// </summary>
        public static IEnumerable<Tuple<LengthUnit, string>> LengthUnitOptions
        {
            get { return Units.Select(unit => Tuple.Create((LengthUnit) unit.Code, unit.Name)); }
        }

        /// <summary>
        /// Same projection routed through ToLengthUoMCode. An entry whose Code had no case there
        /// would throw during enumeration, not when the property is read.
        /// </summary>
        public static IEnumerable<Tuple<LengthUoMCode, string>> LengthUoMCodeEnumOptions
        {
            get
            {
                return Units.Select(unit => Tuple.Create(((LengthUnit)unit.Code).ToLengthUoMCode(), unit.Name));
            }
        }

        /// <summary>
        /// Converts to LengthUnit and then searches by Code instead of indexing, so it depends on
        /// Code rather than array position. An unmapped code throws ArgumentOutOfRangeException
        /// from ToLengthUnit; a mapped one with no matching entry throws InvalidOperationException
        /// from First.
        /// </summary>
        public static Unit ToUnit(this LengthUoMCode unit)
        {
            var unitEnum = unit.ToLengthUnit();
            return Units.First(i => i.Code == (int) unitEnum);
        }

        /// <summary>
        /// Returns the input untouched when it is already in the target unit, skipping ConvertUnit.
        /// Otherwise both units are found by position and ConvertUnit computes the new value.
        /// </summary>
        public static Length ToUnitType(Length length, LengthUnit newUom)
        {
            if (length.Units == newUom) return length;

            return new Length(Unit.ConvertUnit(length.Value, LengthUnits.GetUnit(length.Units), LengthUnits.GetUnit(newUom)), newUom);
        }

        /// <summary>
        /// Same shortcut, but it compares the length's enum value with the target's Code, and the
        /// result is built from the Unit entry rather than a LengthUnit.
        /// </summary>
        public static Length ToUnitType(Length length, Unit newUom)
        {
            if ((int)length.Units == newUom.Code)
                return length;

            return new Length(Unit.ConvertUnit(length.Value, length.Units.GetUnit(), newUom), newUom);
        }

        /// <summary>
        /// Scans the table in array order, testing each entry's Symbol and then its Aliases, and
        /// stops at the first hit, so if two entries share a string the earlier one wins. String
        /// equality here is ordinal and case-sensitive: "m" matches metre, while "M" can never
        /// match metre's symbol. With no match it returns false and sets units to Metre, because an
        /// out parameter must be assigned.
        /// </summary>
        public static bool TryParseLengthUnit(string symbol, out LengthUnit units)
        {
            foreach (var unit in Units)
            {
                if (unit.Symbol == symbol)
                {
                    units = (LengthUnit)unit.Code;
                    return true;
                }

                // Entries without aliases are passed over by this null test.
                if (unit.Aliases != null)
                {
                    foreach (var alias in unit.Aliases)
                        if (alias == symbol)
                        {
                            units = (LengthUnit) unit.Code;
                            return true;
                        }
                }
            }
            units = LengthUnit.Metre;
            return false;
        }

        /// <summary>
        /// Throwing wrapper over TryParseLengthUnit; the exception message is the unmatched symbol
        /// itself.
        /// </summary>
        public static LengthUnit ParseLengthUnit(string symbol)
        {
            LengthUnit units;
            if (!TryParseLengthUnit(symbol, out units))
                throw new NotSupportedException(symbol);
            return units;
        }

        /// <summary>
        /// Positional lookup like GetUnit, so it relies on the same enum-to-position rule and
        /// throws for a value outside the table.
        /// </summary>
        public static string GetSymbol(LengthUnit unit)
        {
            return LengthUnits.Units[(int)unit].Symbol;
        }

        /// <summary>
        /// Same positional rule as GetSymbol.
        /// </summary>
        public static string GetName(LengthUnit unit)
        {
            return Units[(int)unit].Name;
        }

        /// <summary>
        /// Hands the whole table to the Unit[] extension of the same name, returning a Unit entry
        /// rather than a LengthUnit.
        /// </summary>
        public static Unit ParseUnit(string symbolOrName)
        {
            return Units.ParseUnit(symbolOrName);
        }
    }
}
