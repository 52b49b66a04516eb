/*
 * Parses a modem-status reply into a ModemStatus6G stamped with the UTC time converted from
 * systemTime, plus the address of the unit that replied. Every parameter is dispatched on its
 * prefix. Delay and timing values arrive as milliseconds and are stored as TimeSpans. Numeric
 * codes are cast to the enums, and integer flags count as true only when they equal 1. Fields that
 * match no prefix are ignored, and a malformed number throws out of the constructor.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Common.Time;
using System;
using System.Globalization;
using System.Linq;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public class ModemStatusResponse : G6TransceiverResponse
    {
        /// <summary>
        /// Leaves Address and ModemStatus null.
        /// </summary>
        public ModemStatusResponse()
        { }

        public ModemStatusResponse(ParameterList parameterList, TimeSpan systemTime)
                    : base(parameterList, systemTime)
        {
            // Text after the last colon of the first field; an empty parameter list makes First()
            // throw.
            Address = parameterList.First().Field.Split(':').Last();

            ModemStatus = new ModemStatus6G(TimeController.UtcFromSystem(systemTime));

            foreach (Parameter parameter in parameterList)
            {
                // This test is a separate if, not part of the else-if chain, so an MV field is
                // also run through the chain below; no branch there matches MV, so nothing else is
                // set.
                if (parameter.Field.StartsWith("MV"))
                {
                    ModemStatus.ModemVersion = Int32.Parse(parameter.Field.Substring(2));
                }

                if (parameter.Field.StartsWith("DD"))
                {
                    // Parsed as an invariant-culture double and then converted, e.g. "DD250" gives
                    // 250 ms and "DD12.5" gives 12.5 ms.
                    ModemStatus.DataDelay = double.Parse(parameter.Field.Substring(2), CultureInfo.InvariantCulture).TimeSpanFromMilliseconds();
                }
                else if (parameter.Field.StartsWith("MD"))
                {
                    ModemStatus.ModemDelay = double.Parse(parameter.Field.Substring(2), CultureInfo.InvariantCulture).TimeSpanFromMilliseconds();
                }
                else if (parameter.Field.StartsWith("UD"))
                {
                    ModemStatus.UplinkDelay = double.Parse(parameter.Field.Substring(2), CultureInfo.InvariantCulture).TimeSpanFromMilliseconds();
                }
                else if (parameter.Field.StartsWith("TS"))
                {
                    // An integer cast to an enum is not checked against the defined members, so
                    // any number is stored as it is.
                    ModemStatus.TelemetryScheme = (TelmetryScheme)Int32.Parse(parameter.Field.Substring(2));
                }
                else if (parameter.Field.StartsWith("P"))
                {
                    // Catches every field that starts with P, so a new P-prefixed field would need
                    // to be tested above this branch.
                    ModemStatus.Port = (Port)Int32.Parse(parameter.Field.Substring(1));
                }
                else if (parameter.Field.StartsWith("MR"))
                {
                    ModemStatus.MasterRetries = Int32.Parse(parameter.Field.Substring(2));
                }
                else if (parameter.Field.StartsWith("SM"))
                {
                    ModemStatus.SubframesMisses = Int32.Parse(parameter.Field.Substring(2));
                }
                else if (parameter.Field.StartsWith("THR"))
                {
                    ModemStatus.Threshold = Int32.Parse(parameter.Field.Substring(3));
                }
                else if (parameter.Field.StartsWith("ICT"))
                {
                    ModemStatus.InterCharacterTime = double.Parse(parameter.Field.Substring(3), CultureInfo.InvariantCulture).TimeSpanFromMilliseconds();
                }
                else if (parameter.Field.StartsWith("FQ"))
                {
                    // "FQ1" gives true; "FQ0" or any other number gives false.
                    ModemStatus.ForwardQueue = Int32.Parse(parameter.Field.Substring(2)) == 1;
                }
                else if (parameter.Field.StartsWith("MU"))
                {
                    ModemStatus.MultiUser = Int32.Parse(parameter.Field.Substring(2)) == 1;
                }
                else if (parameter.Field.StartsWith("MST"))
                {
                    ModemStatus.MasterMode = Int32.Parse(parameter.Field.Substring(3)) == 1;
                }
                else if (parameter.Field.StartsWith("B"))
                {
                    // The value after B may carry a percentage after a slash, e.g. "B512/37.5"
                    // gives size 512 and percent 37.5, while "B512" sets only the size and leaves
                    // the percentage as it was.
                    var bufferFields = parameter.Field.Substring(1).Split('/');
                    ModemStatus.BufferSize = Int32.Parse(bufferFields[0]);
                    if (bufferFields.Length > 1)
                    {
                        ModemStatus.BufferPercent = Double.Parse(bufferFields[1], CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        public string Address { get; private set; }
        public ModemStatus6G ModemStatus { get; private set; }
    }
}
