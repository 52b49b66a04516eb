/*
 * Builds the record for one simultaneous-interrogation reply: the echoed request settings, the
 * cycle number, an error code, one ReceiveSignals entry per IR field and the local beacon's sensor
 * readings. Fields are matched by prefix in a fixed else-if order, and fields that match no prefix
 * are dropped. Scalar values are overwritten if repeated, while list entries accumulate.
 * RequestSimultaneousInterrogation collects these records and treats the one with cycle 1 as
 * completion.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using ElleVo.Common.Time;
using ElleVo.Acoustics.Models;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    public class SimultaneousInterrogationResponse : G6TransceiverResponse
    {
        public SimultaneousInterrogationResponse(ParameterList parameterList, TimeSpan systemTime) : base(parameterList, systemTime)
        {
            // Both lists exist before parsing, so a reply with no IR or sensor fields gives empty
            // lists rather than null.
            SensorData = new List<SensorData>();
            ReceiveSignalsList = new List<ReceiveSignals>();

            // Converted once so every sensor entry from this reply carries the same timestamp.
            var utc = TimeController.UtcFromSystem(systemTime);
            Address = parameterList.First().Field.Split(':').Last();

            foreach (var parameter in parameterList)
            {
                // A field starting with INC does not match INT, so inclination fields fall through
                // to their own test below.
                if (parameter.Field.StartsWith("INT"))
                {
                    // "INT3" gives cycle 3, and a reply without INT leaves the cycle at 0, which
                    // never meets the request's completion test of cycle 1.
                    InterrogationCycle = int.Parse(parameter.Field.Substring(3));
                }
                else if (parameter.Field.StartsWith("DIAG"))
                {
                    UseDiagnostics = int.Parse(parameter.Field.Substring(4)) == 1 ? true : false;
                }
                else if (parameter.Field.StartsWith("WKT"))
                {
                    // Kept as the raw text after WKT, so "WKT2" gives "2"; it is not converted to
                    // the WakeUpTone enum.
                    WakeUpTone = parameter.Field.Substring(3);
                }
                else if (parameter.Field.StartsWith("AVG"))
                {
                    Averaging = int.Parse(parameter.Field.Substring(3)) == 1 ? true : false;
                }
                else if (parameter.Field.StartsWith("TXW"))
                {
                    // Parsed with the invariant culture; the request sends whole milliseconds, so
                    // this echo is expected in milliseconds.
                    TransmitWaitTime = double.Parse(parameter.Field.Substring(3), CultureInfo.InvariantCulture);
                }
                else if (parameter.Field.StartsWith("RXW"))
                {
                    // Like TXW, this is parsed with the invariant culture, so "RXW250" gives 250
                    // regardless of the machine's locale.
                    ReceiveWaitTime = double.Parse(parameter.Field.Substring(3), CultureInfo.InvariantCulture);
                }
                else if (parameter.Field.StartsWith("CI"))
                {
                    // "CI12" gives 12, the integer form of the CIS value that the request sends.
                    CommonInterrogationSignal = int.Parse(parameter.Field.Substring(2));
                }
                else if (parameter.Field.StartsWith("AG"))
                {
                    Age = double.Parse(parameter.Field.Substring(2), CultureInfo.InvariantCulture);
                }
                else if (parameter.Field.StartsWith("ER"))
                {
                    // Enum.Parse accepts a member name or a number and is case-sensitive. An
                    // unknown name throws, while a number outside the defined members is kept as
                    // that value.
                    Error = (SensorError)Enum.Parse(typeof(SensorError), parameter.Field.Substring(2));
                }
                else if (parameter.Field.StartsWith("IR"))
                {
                    // Adds one entry per IR field, in the order the reply lists them.
                    ReceiveSignalsList.Add(new ReceiveSignals(parameter));
                }
                else if (parameter.Field.StartsWith("T"))
                {
                    // This test must stay after the TXW test, because a TXW field also starts with
                    // T and would otherwise be read as a temperature.
                    SensorData.Add(new TemperatureData(utc, parameter, Address));
                }
                else if (parameter.Field.StartsWith("PR"))
                {
                    SensorData.Add(new PressureData(utc, parameter, Address));
                }
                else if (parameter.Field.StartsWith("INC"))
                {
                    SensorData.Add(new InclinationData(utc, parameter, Address));
                }
                else if (parameter.Field.StartsWith("SV"))
                {
                    SensorData.Add(new SoundVelocityData(utc, parameter, Address));
                }
                else if (parameter.Field.StartsWith("HRP"))
                {
                    SensorData.Add(new HeadingRollPitchData(utc, parameter, Address));
                }
            }
        }

        /// <summary>
        /// Responding beacon address
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Responding cycle of interrogation. Returned with _each_ interrogation
        /// </summary>
        public int InterrogationCycle { get; set; }

        /// <summary>
        /// Requested SI diagnostics
        /// </summary>
        public bool UseDiagnostics { get; set; }

        /// <summary>
        /// Requested wake up tone and colossus when sending to remote beacons
        /// </summary>
        public string WakeUpTone { get; set; }

        /// <summary>
        /// Requested averaging
        /// </summary>
        public bool Averaging { get; set; }

        /// <summary>
        /// Transmit wait time
        /// </summary>
        public double TransmitWaitTime { get; set; }

        /// <summary>
        /// Receive wait time
        /// </summary>
        public double ReceiveWaitTime { get; set; }

        /// <summary>
        /// Common interrogation signal
        /// </summary>
        public int CommonInterrogationSignal { get; set; }

        /// <summary>
        /// Age
        /// </summary>
        public double Age { get; set; }

        /// <summary>
        /// Flag to indicate any parameter value has a parameter error
        /// </summary>
        public SensorError Error { get; set; }

        /// <summary>
        /// Remote beacon signals list
        /// </summary>
        public List<ReceiveSignals> ReceiveSignalsList { get; private set; }

        /// <summary>
        /// Local beacon sensor data
        /// </summary>
        public List<SensorData> SensorData { get; private set; } 
    }
}
