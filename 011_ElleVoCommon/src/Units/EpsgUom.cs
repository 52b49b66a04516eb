/*
 * Builds three lookup tables of length-related units keyed by EPSG unit-of-measure code, once, in
 * the static constructor, and returns entries from them by code. Each table is an array offset by
 * a base code, so an entry sits at index code minus base. The 9001 series runs from 9001 to 9302.
 * The thousand series is based at 1025 and also holds per-year rates. The extended series is based
 * at 32768 and holds metric subdivisions and the inch. LengthUom picks a table from the numeric
 * range of the code, and the shortcut properties are fixed codes passed to it.
 */
namespace ElleVo.Common.Units
{
    public static class EpsgUom
    {
        #region EPSG UOM

        /// <summary>
        /// Sparse table for the 9001 series: slot i holds code 9001 + i. A slot whose code has no
        /// entry stays null.
        /// </summary>
        private static UnitOfMeasure[] EpsgLengths;
        /// <summary>
        /// Offset subtracted from a 9001-series code to get its slot in EpsgLengths.
        /// </summary>
        private static int BaseLengthUnitCode;

        /// <summary>
        /// Holds codes 1025 to 1124 at slot code minus 1025. Only six slots are filled, and some of
        /// them are rates rather than plain lengths.
        /// </summary>
        private static UnitOfMeasure[] EpsgLengthsThousandSeries;
        private static int BaseLengthUnitCodeThousandSeries;

        /// <summary>
        /// Holds codes 32768 to 32777 at slot code minus 32768. Only the first four slots are
        /// filled.
        /// </summary>
        private static UnitOfMeasure[] EpsgLengthsExtended;
        private static int BaseLengthUnitCodeExtended;

        /// <summary>
        /// Fills every table before any member of the class is first used, so LengthUom and the
        /// shortcut properties always see built arrays.
        /// </summary>
        static EpsgUom()
        {
            InitLengths();
        }

        /// <summary>
        /// Each entry gives its size as a pair of numbers in the EPSG form factor B over factor C,
        /// which is metres per unit. Metre is 1/1, kilometre 1000/1 and US survey foot 12/39.37 ≈
        /// 0.3048006. Several entries keep the fraction instead of a decimal, e.g. the Benoit 1895
        /// A foot is the yard 0.9143992 over 3.
        /// </summary>
        private static void InitLengths()
        {
            // The 302 slots cover codes 9001 to 9302 exactly. A code between them with no line
            // below reads back as null.
            EpsgLengths = new UnitOfMeasure[302];
            BaseLengthUnitCode = 9001;

            // Metre lands in slot 0, which LengthUom also returns for code 0.
            EpsgLengths[9001 - BaseLengthUnitCode] = new UnitOfMeasure(9001, "metre", "m", 1,
                1);
            EpsgLengths[9002 - BaseLengthUnitCode] = new UnitOfMeasure(9002, "foot", "ft",
                0.3048, 1);
            EpsgLengths[9003 - BaseLengthUnitCode] = new UnitOfMeasure(9003, "US survey foot",
                "ftUS", 12, 39.37);
            // Entries are not written in code order. Only the code in each index expression
            // decides the slot, so a second line with the same code would overwrite the first.
            EpsgLengths[9014 - BaseLengthUnitCode] = new UnitOfMeasure(9014, "fathom", "f", 1.8288, 1);
            EpsgLengths[9030 - BaseLengthUnitCode] = new UnitOfMeasure(9030, "nautical mile", "NM", 1852, 1);
            EpsgLengths[9031 - BaseLengthUnitCode] = new UnitOfMeasure(9031, "German legal metre", "GLM", 1.0000135965, 1);
            EpsgLengths[9036 - BaseLengthUnitCode] = new UnitOfMeasure(9036, "kilometre", "km", 1000, 1);
            EpsgLengths[9093 - BaseLengthUnitCode] = new UnitOfMeasure(9093, "Statute mile", "mi", 1609.344, 1);

            EpsgLengths[9033 - BaseLengthUnitCode] = new UnitOfMeasure(9033, "US survey chain", "chUS", 792, 39.37);
            EpsgLengths[9034 - BaseLengthUnitCode] = new UnitOfMeasure(9034, "US survey link", "lkUS", 7.92, 39.37);
            EpsgLengths[9035 - BaseLengthUnitCode] = new UnitOfMeasure(9035, "US survey mile", "miUS", 5280 * 12, 39.37);

            EpsgLengths[9040 - BaseLengthUnitCode] = new UnitOfMeasure(9040, "British yard (Sears 1922)", "ydSe", 36,
                39.370147);
            EpsgLengths[9041 - BaseLengthUnitCode] = new UnitOfMeasure(9041, "British foot (Sears 1922)", "ftSe", 12, 39.370147);
            EpsgLengths[9042 - BaseLengthUnitCode] = new UnitOfMeasure(9042, "British chain (Sears 1922)", "chSe", 792,
                39.370147);
            EpsgLengths[9043 - BaseLengthUnitCode] = new UnitOfMeasure(9043, "British link (Sears 1922)", "lkSe",
                7.92, 39.370147);
            EpsgLengths[9060 - BaseLengthUnitCode] = new UnitOfMeasure(9060, "British yard (Benoit 1895 B)", "ydBnB",
                3600.0/100.0, 39.370113);
            EpsgLengths[9061 - BaseLengthUnitCode] = new UnitOfMeasure(9061, "British foot (Benoit 1895 B)", "ftBnB",
                1200.0/100.0, 39.370113);
            EpsgLengths[9062 - BaseLengthUnitCode] = new UnitOfMeasure(9062, "British chain (Benoit 1895 B)", "chBnB",
                79200.0/100.0, 39.370113);
            EpsgLengths[9063 - BaseLengthUnitCode] = new UnitOfMeasure(9063, "British link (Benoit 1895 B)",
                "lkBnB", 7.92, 39.370113);
            EpsgLengths[9070 - BaseLengthUnitCode] = new UnitOfMeasure(9070, "British foot (1865)", "ftBr(65)", 0.9144025,
                3);

            EpsgLengths[9080 - BaseLengthUnitCode] = new UnitOfMeasure(9080, "Indian foot", "ftInd", 12,
                39.370142);
            EpsgLengths[9081 - BaseLengthUnitCode] = new UnitOfMeasure(9081, "Indian foot (1937)", "ftInd(37)",
                0.30479841, 1);
            EpsgLengths[9084 - BaseLengthUnitCode] = new UnitOfMeasure(9084, "Indian yard", "ydInd", 36, 39.370142);
            EpsgLengths[9085 - BaseLengthUnitCode] = new UnitOfMeasure(9085, "Indian yard (1937)", "ydInd(37)",
                0.91439523, 1);

            // Bin widths scale the US survey foot pair: 12 × 330 over 39.37 is 330 US survey feet,
            // about 100.584 m.
            EpsgLengths[9204 - BaseLengthUnitCode] = new UnitOfMeasure(9204, "Bin width 330 US survey feet", "Bin330ftUS",
                12*330, 39.37);
            EpsgLengths[9205 - BaseLengthUnitCode] = new UnitOfMeasure(9205, "Bin width 165 US survey feet", "Bin165ftUS",
                12 * 165, 39.37);
            EpsgLengths[9206 - BaseLengthUnitCode] = new UnitOfMeasure(9206, "Bin width 82.5 US survey feet", "Bin82.5ftUS",
                12 * 82.5, 39.37);
            EpsgLengths[9207 - BaseLengthUnitCode] = new UnitOfMeasure(9207, "Bin width 37.5 metres", "Bin37.5m",
                37.5, 1);
            EpsgLengths[9208 - BaseLengthUnitCode] = new UnitOfMeasure(9208, "Bin width 25 metres", "Bin25m",
                25, 1);
            EpsgLengths[9209 - BaseLengthUnitCode] = new UnitOfMeasure(9209, "Bin width 12.5 metres", "Bin12.5m",
                12.5, 1);
            EpsgLengths[9210 - BaseLengthUnitCode] = new UnitOfMeasure(9210, "Bin width 6.25 metres", "Bin6.25m",
                6.25, 1);
            EpsgLengths[9211 - BaseLengthUnitCode] = new UnitOfMeasure(9211, "Bin width 3.125 metres", "Bin3.125m",
                3.125, 1);

            // Given as a ratio of two large integers: 6378300 / 20926201 ≈ 0.3047997 m.
            EpsgLengths[9094 - BaseLengthUnitCode] = new UnitOfMeasure(9094, "Gold Coast foot", "ftGC",
                6378300,
                20926201);
            EpsgLengths[9005 - BaseLengthUnitCode] = new UnitOfMeasure(9005, "Clarke's foot", "ftCla",
                0.3047972654, 1);
            EpsgLengths[9037 - BaseLengthUnitCode] = new UnitOfMeasure(9037, "Clarke's yard", "ydCla",
                0.9143917962, 1);
            EpsgLengths[9038 - BaseLengthUnitCode] = new UnitOfMeasure(9038, "Clarke's chain", "chCla",
                20.1166195164, 1);
            EpsgLengths[9039 - BaseLengthUnitCode] = new UnitOfMeasure(9039, "Clarke's link", "lkCla",
                0.201166195164, 1);

            EpsgLengths[9050 - BaseLengthUnitCode] = new UnitOfMeasure(9050, "British yard (Benoit 1895 A)", "ydBnA",
                0.9143992, 1);
            EpsgLengths[9051 - BaseLengthUnitCode] = new UnitOfMeasure(9051, "British foot (Benoit 1895 A)", "ftBnA",
                0.9143992, 3);
            EpsgLengths[9052 - BaseLengthUnitCode] = new UnitOfMeasure(9052, "British chain (Benoit 1895 A)", "chBnA",
                20.1167824, 1);
            EpsgLengths[9053 - BaseLengthUnitCode] = new UnitOfMeasure(9053, "British link (Benoit 1895 A)", "lkBnA",
                0.201167824, 1);

            EpsgLengths[9096 - BaseLengthUnitCode] = new UnitOfMeasure(9096, "yard", "yd", 0.9144, 1);
            EpsgLengths[9097 - BaseLengthUnitCode] = new UnitOfMeasure(9097, "chain", "ch", 20.1168, 1);
            // Link reuses the chain's 20.1168 with 100 as the divisor, one hundredth of a chain or
            // 0.201168 m. The truncated Sears link at 9302 follows the same pattern.
            EpsgLengths[9098 - BaseLengthUnitCode] = new UnitOfMeasure(9098, "link", "lk", 20.1168, 100);

            EpsgLengths[9099 - BaseLengthUnitCode] = new UnitOfMeasure(9099, "British yard (Sears 1922 truncated)", "ydSe(T)", 0.914398, 1);
            // The truncated Sears foot is the truncated yard over 3: 0.914398 / 3 ≈ 0.3047993 m.
            EpsgLengths[9300 - BaseLengthUnitCode] = new UnitOfMeasure(9300, "British foot (Sears 1922 truncated)", "ftSe(T)",
                0.914398, 3);
            EpsgLengths[9301 - BaseLengthUnitCode] = new UnitOfMeasure(9301, "British chain (Sears 1922 truncated)", "chSe(T)",
                20.116756, 1);
            EpsgLengths[9302 - BaseLengthUnitCode] = new UnitOfMeasure(9302, "British link (Sears 1922 truncated)", "lkSe(T)",
                20.116756, 100);

            EpsgLengths[9095 - BaseLengthUnitCode] = new UnitOfMeasure(9095, "British foot (1936)", "ftBr(36)",
                0.3048007491, 1);

            //Additional Indian units
            EpsgLengths[9082 - BaseLengthUnitCode] = new UnitOfMeasure(9082, "Indian foot (1962)", "ftInd(62)",
                0.3047996, 1);
            EpsgLengths[9083 - BaseLengthUnitCode] = new UnitOfMeasure(9083, "Indian foot (1975)", "ftInd(75)",
                0.3047995, 1);
            EpsgLengths[9086 - BaseLengthUnitCode] = new UnitOfMeasure(9086, "Indian yard (1962)", "ydInd(62)",
                0.9143988, 1);
            EpsgLengths[9087 - BaseLengthUnitCode] = new UnitOfMeasure(9087, "Indian yard (1975)", "ydInd(75)",
                0.9143985, 1);

            // Extended EPSG codes
            EpsgLengthsExtended = new UnitOfMeasure[10];
            BaseLengthUnitCodeExtended = 32768;

            EpsgLengthsExtended[32768 - BaseLengthUnitCodeExtended] = new UnitOfMeasure(32768, "millimetre",
                "mm", 1/1000.0, 1);
            EpsgLengthsExtended[32769 - BaseLengthUnitCodeExtended] = new UnitOfMeasure(32769, "centimetre",
                "cm", 1/100.0, 1);
            EpsgLengthsExtended[32770 - BaseLengthUnitCodeExtended] = new UnitOfMeasure(32770, "decimetre",
                "dm", 1/10.0, 1);
            EpsgLengthsExtended[32771 - BaseLengthUnitCodeExtended] = new UnitOfMeasure(32771, "inch",
                "in", 0.0254, 1);

            // Millimetre and centimetre are stored again here, under 1025 and 1033, so each exists
            // in two tables with two codes.
            BaseLengthUnitCodeThousandSeries = 1025;
            EpsgLengthsThousandSeries = new UnitOfMeasure[100];
            EpsgLengthsThousandSeries[1025 - BaseLengthUnitCodeThousandSeries] =
                new UnitOfMeasure(1025, "millimetre", "mm", 1 / 1000.0, 1);
            EpsgLengthsThousandSeries[1026 - BaseLengthUnitCodeThousandSeries] =
                new UnitOfMeasure(1026, "metres per second", "m/s", 1, 1);
            // Per-year rates put AngularVelocityUnits.SecondsPerYear in the divisor. Code 1027
            // therefore reads as (1/1000) / seconds-per-year metres per second, in the same terms
            // as the metres-per-second entry 1026.
            EpsgLengthsThousandSeries[1027 - BaseLengthUnitCodeThousandSeries] =
                new UnitOfMeasure(1027, "millimetres per year", "mm/year", 1.0 / 1000, AngularVelocityUnits.SecondsPerYear);
            
            EpsgLengthsThousandSeries[1033 - BaseLengthUnitCodeThousandSeries] =
                new UnitOfMeasure(1033, "centimetre", "cm", 1/100.0, 1);
            EpsgLengthsThousandSeries[1034 - BaseLengthUnitCodeThousandSeries] =
                new UnitOfMeasure(1034, "centimetres per year", "cm/year", 1/100.0, AngularVelocityUnits.SecondsPerYear);
            

            EpsgLengthsThousandSeries[1042 - BaseLengthUnitCodeThousandSeries] =
                new UnitOfMeasure(1042, "metres per year", "m/year", 1, AngularVelocityUnits.SecondsPerYear);
        }

        /// <summary>
        /// Chooses the table by numeric range, then subtracts that table's base. Code 0 means
        /// metre. Codes 9001 to 32767 index EpsgLengths, and 1001 to 1999 index the thousand
        /// series. Every other code, including negatives and 2000 to 9000, goes to the extended
        /// table. A code whose slot exists but is empty yields null. An offset outside the array
        /// throws IndexOutOfRangeException: 9500 asks for slot 499 of 302, and 1010 asks for slot
        /// -15.
        /// </summary>
        public static UnitOfMeasure LengthUom(int uomCode)
        {
            if(uomCode==0)
                return EpsgLengths[0];

            if (uomCode > 9000 && uomCode <= 32767)
            {
                return EpsgLengths[uomCode - BaseLengthUnitCode];
            }

            if (uomCode > 1000 && uomCode <= 1999)
            {
                return EpsgLengthsThousandSeries[uomCode - BaseLengthUnitCodeThousandSeries];
            }

            return EpsgLengthsExtended[uomCode - BaseLengthUnitCodeExtended];
        }

        /// <summary>
        /// Makes the same range tests on the enum's integer value, but has no case for 0. A value
        /// of 0 falls through to the extended lookup instead of returning metre.
        /// </summary>
        public static UnitOfMeasure LengthUom(LengthUoMCode uomCode)
        {
            if ((int) uomCode > 9000 && (int) uomCode <= 32767)
            {
                return EpsgLengths[(int) uomCode - BaseLengthUnitCode];
            }

            if ((int) uomCode > 1000 && (int) uomCode <= 1999)
            {
                return EpsgLengthsThousandSeries[(int) uomCode - BaseLengthUnitCodeThousandSeries];
            }

            return EpsgLengthsExtended[(int) uomCode - BaseLengthUnitCodeExtended];
        }

        #region Shortcut Uoms
        /// <summary>
        /// Each shortcut looks up a fixed code through LengthUom on every read, taking the entry
        /// from the tables built once by the static constructor.
        /// </summary>
        public static UnitOfMeasure Metres
        {
            get { return EpsgUom.LengthUom(9001); }
        }

        public static UnitOfMeasure Foot
        {
            get { return EpsgUom.LengthUom(9002); }
        }

        public static UnitOfMeasure UsSurveyFoot
        {
            get { return EpsgUom.LengthUom(9003); }
        }

        public static UnitOfMeasure Kilometre
        {
            get { return EpsgUom.LengthUom(9036); }
        }

        /// <summary>
        /// Uses the thousand-series code 1025, not the extended 32768; Centimetre below likewise
        /// uses 1033 rather than 32769.
        /// </summary>
        public static UnitOfMeasure Millimetre
        {
            get { return LengthUom(1025); }
        }

        public static UnitOfMeasure Centimetre
        {
            get { return LengthUom(1033); }
        }

        /// <summary>
        /// Inch exists only in the extended table, so this is the one shortcut resolved by
        /// LengthUom's final fallback.
        /// </summary>
        public static UnitOfMeasure Inches
        {
            get { return LengthUom(32771); }
        }
        #endregion

        #endregion
    }
}
