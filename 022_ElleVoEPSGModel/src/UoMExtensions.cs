/*
 * Turns a number and an optional EPSG unit-of-measure code into display text. One extension method
 * switches on the code. Most codes add a fixed unit label after the value, which is printed with
 * the current culture. Three length codes pass the value through Length factory methods and print
 * it with the N format. Several degree-based angle codes build an Angle and let its ToString lay
 * out the degrees, minutes and seconds. A missing or unlisted code gives back the bare number.
 */
using ElleVo.Common.Units;

namespace ElleVo.EPSGModel
{
    /// <summary>
    /// The class is static and keeps no state, so the method can be called as an extension on any
    /// double once ElleVo.EPSGModel is imported.
    /// </summary>
    public static class UoMExtensions
    {
        /// <summary>
        /// The unit labels are written into each case and are not read from the unit-of-measure
        /// records, so changing a unit's name in the data does not change this text. Example: 2.5
        /// with code 1025 gives "2.5 millimetre" when the culture uses a full stop as its decimal
        /// separator.
        /// </summary>
        public static string FormatUoMValue(this double value, int? uomCode)
        {
            // A null code skips the switch and reaches the final return, so it gets the same plain
            // output as an unlisted code.
            if (uomCode.HasValue)
            {
                // The cases are grouped by kind only to make them easier to read, and their order
                // does not affect which one matches. A duplicate case label will not compile, so
                // check every group before adding a code.
                switch (uomCode.Value)
                {
                    // Bin
                    case 1024:
                        return string.Format("{0} (bin)", value);

                    // LengthUoMCodes
                    case 1025:
                        // With no format specifier, "{0}" prints the double in the current culture
                        // and without thousands grouping, so 1234.5 shows as "1234.5" or "1234,5"
                        // depending on the thread's culture.
                        return string.Format("{0} millimetre", value);
                    case 1033:
                        return string.Format("{0} centimetre", value);
                    case 9001:
                        // Metre, foot and US survey foot values go through the Length factory and
                        // are printed with the N standard format. That format adds group
                        // separators and rounds to the culture's default number of decimals, so
                        // under en-US 1234.5678 becomes "1,234.57 m".
                        return string.Format("{0:N} m", Length.FromMetres(value).Value);
                    case 9002:
                        return string.Format("{0:N} ft", Length.FromFeet(value).Value);
                    case 9003:
                        return string.Format("{0:N} ftUS", Length.FromUsSurveyFeet(value).Value);
                    case 9005:
                        return string.Format("{0} Clarke's foot", value);
                    case 9014:
                        return string.Format("{0} fathom", value);
                    case 9030:
                        return string.Format("{0} nautical mile", value);
                    case 9031:
                        return string.Format("{0} German legal metre", value);
                    case 9033:
                        return string.Format("{0} US survey chain", value);
                    case 9034:
                        return string.Format("{0} US survey link", value);
                    case 9035:
                        return string.Format("{0} US survey mile", value);
                    case 9036:
                        return string.Format("{0} kilometre", value);
                    case 9037:
                        return string.Format("{0} Clarke's yard", value);
                    case 9038:
                        return string.Format("{0} Clarke's chain", value);
                    case 9039:
                        return string.Format("{0} Clarke's link", value);
                    case 9040:
                        return string.Format("{0} British yard(Sears 1922)", value);
                    case 9041:
                        return string.Format("{0} British foot(Sears 1922)", value);
                    case 9042:
                        return string.Format("{0} British chain(Sears 1922)", value);
                    case 9043:
                        return string.Format("{0} British link(Sears 1922)", value);
                    case 9050:
                        return string.Format("{0} British yard(Benoit 1895 A)", value);
                    case 9051:
                        return string.Format("{0} British foot(Benoit 1895 A)", value);
                    case 9052:
                        return string.Format("{0} British chain(Benoit 1895 A)", value);
                    case 9053:
                        return string.Format("{0} British link(Benoit 1895 A)", value);
                    case 9060:
                        return string.Format("{0} British yard(Benoit 1895 B)", value);
                    case 9061:
                        return string.Format("{0} British foot(Benoit 1895 B)", value);
                    case 9062:
                        return string.Format("{0} British chain(Benoit 1895 B)", value);
                    case 9063:
                        return string.Format("{0} British link(Benoit 1895 B)", value);
                    case 9070:
                        return string.Format("{0} British foot(1865)", value);
                    case 9080:
                        return string.Format("{0} Indian foot", value);
                    case 9081:
                        return string.Format("{0} Indian foot(1937)", value);
                    case 9082:
                        return string.Format("{0} Indian foot(1962)", value);
                    case 9083:
                        return string.Format("{0} Indian foot(1975)", value);
                    case 9084:
                        return string.Format("{0} Indian yard", value);
                    case 9085:
                        return string.Format("{0} Indian yard(1937)", value);
                    case 9086:
                        return string.Format("{0} Indian yard(1962)", value);
                    case 9087:
                        return string.Format("{0} Indian yard(1975)", value);
                    case 9093:
                        return string.Format("{0} Statute mile", value);
                    case 9094:
                        return string.Format("{0} Gold Coast foot", value);
                    case 9095:
                        return string.Format("{0} British foot(1936)", value);
                    case 9096:
                        return string.Format("{0} yard", value);
                    case 9097:
                        return string.Format("{0} chain", value);
                    case 9098:
                        return string.Format("{0} link", value);
                    case 9099:
                        return string.Format("{0} British yard(Sears 1922 truncated)", value);


                    // AngleUoMCodes
                    case 9101:
                        return string.Format("{0} radian", value);
                    case 9102:
                        // The value and its code go to Angle.FromEpsgUom, and the pattern string
                        // is handed to Angle.ToString, so the layout of degrees, minutes and
                        // seconds is decided there. A C# cast from int to enum accepts any
                        // integer, so only the case label limits which codes reach this call.
                        return Angle.FromEpsgUom(value, (AngleUoMCode)uomCode.Value).ToString("d° mm' ss.ssss\"");
                    case 9103:
                        return string.Format("{0} arc-minute", value);
                    case 9104:
                        return string.Format("{0} arc-second", value);
                    case 9105:
                        return string.Format("{0} grad", value);
                    case 9106:
                        return string.Format("{0} gon", value);
                    case 9107:
                        // The cast passes on the code that actually matched, 9107 here, so
                        // FromEpsgUom receives the specific unit and not a shared degree code.
                        return Angle.FromEpsgUom(value, (AngleUoMCode)uomCode.Value).ToString("d° mm' ss.ssss\"");
                    case 9108:
                        // The hemisphere and degree-minute codes that do not call Angle only print
                        // the raw number with a name, and the value is not split into minutes or
                        // seconds.
                        return string.Format("{0} degree minute second hemisphere", value);
                    case 9109:
                        return string.Format("{0} microradian", value);
                    case 9110:
                        return Angle.FromEpsgUom(value, (AngleUoMCode)uomCode.Value).ToString("d° mm' ss.ssss\"");
                    case 9111:
                        return Angle.FromEpsgUom(value, (AngleUoMCode)uomCode.Value).ToString("d° mm' ss.ssss\"");
                    case 9112:
                        return Angle.FromEpsgUom(value, (AngleUoMCode)uomCode.Value).ToString("d° mm' ss.ssss\"");
                    case 9113:
                        return Angle.FromEpsgUom(value, (AngleUoMCode)uomCode.Value).ToString("d° mm' ss.ssss\"");
                    case 9114:
                        return string.Format("{0} mil_6400", value);
                    case 9115:
                        return string.Format("{0} degree minute", value);
                    case 9116:
                        return string.Format("{0} degree hemisphere", value);
                    case 9117:
                        return string.Format("{0} hemisphere degree", value);
                    case 9118:
                        return string.Format("{0} degree minute hemisphere", value);
                    case 9119:
                        return string.Format("{0} hemisphere degree minute", value);
                    case 9120:
                        return string.Format("{0} hemisphere degree minute second", value);
                    case 9121:
                        return Angle.FromEpsgUom(value, (AngleUoMCode)uomCode.Value).ToString("d° mm' ss.ssss\"");
                    case 9122:
                        return string.Format("{0} degree (supplier to define representation)", value);

                    //ScaleUoMCodes
                    case 9201:
                        // Scale codes, including the bin-width ones, only add a label, and the
                        // value is never multiplied by the bin width.
                        return string.Format("{0} unity", value);
                    case 9202:
                        return string.Format("{0} parts per million", value);
                    case 9203:
                        return string.Format("{0} coefficient", value);
                    case 9204:
                        return string.Format("{0} Bin width 330 US survey feet", value);
                    case 9205:
                        return string.Format("{0} Bin width 165 US survey feet", value);
                    case 9206:
                        return string.Format("{0} Bin width 82.5 US survey feet", value);
                    case 9207:
                        return string.Format("{0} Bin width 37.5 metres", value);
                    case 9208:
                        return string.Format("{0} Bin width 25 metres", value);
                    case 9209:
                        return string.Format("{0} Bin width 12.5 metres", value);
                    case 9210:
                        return string.Format("{0} Bin width 6.25 metres", value);
                    case 9211:
                        return string.Format("{0} Bin width 3.125 metres", value);

                    //TimeUoMCodes
                    case 1029:
                        // The time, rate and velocity codes from here to 1036 follow the same
                        // label-only pattern as the plain length codes.
                        return string.Format("{0} year", value);
                    case 1040:
                        return string.Format("{0} second", value);
                    case 1041:
                        return string.Format("{0} parts per million per year", value);
                    case 1042:
                        return string.Format("{0} metres per year", value);
                    case 1043:
                        return string.Format("{0} arc-seconds per year", value);

                    //SpeedUoMCodes
                    case 1026:
                        return string.Format("{0} metre per second", value);

                    // MarineDepthUoMCodes
                    case 1027:
                        return string.Format("{0} millimetres per year", value);
                    case 1028:
                        return string.Format("{0} parts per billion", value);

                    //FaultRateUoMCodes
                    case 1030:
                        return string.Format("{0} parts per billion per year", value);
                    case 1031:
                        return string.Format("{0} milliarc-second", value);
                    case 1032:
                        return string.Format("{0} milliarc-seconds per year", value); 
                    case 1034:
                        return string.Format("{0} centimetres per year", value);
               
                    //RotationVelocityUoMCodes
                    case 1035:
                        return string.Format("{0} radian per second", value);
                    case 1036:
                        return string.Format("{0} unity per second", value);

                    //OtherUoMCodes
                    case 9300:
                        return string.Format("{0} British foot(Sears 1922 truncated)", value);
                    case 9301:
                        return string.Format("{0} British chain(Sears 1922 truncated)", value);
                    case 9302:
                        return string.Format("{0} British link(Sears 1922 truncated)", value);

                    // Any other code, including real EPSG codes that are not listed here, gives
                    // the number with no unit, so an unknown unit produces no error.
                    default:
                        return string.Format("{0}", value);
                }
            }

            // This line is reached only when uomCode is null, and its output matches the default
            // case.
            return string.Format("{0}", value);
        }
    }
}
