/*
 * Parses the reply to a measure-individual request into the reply's settings, its error code, its
 * received signals and a list of timestamped sensor readings. The constructor converts systemTime
 * to UTC once and reads the address before looping, because every sensor reading gets both values.
 * Each parameter is then dispatched on its prefix through one else-if chain, so the order of the
 * tests decides which branch a field reaches. Integer flags count as true only when they equal 1.
 * Unmatched fields are skipped, and a malformed number makes the whole constructor throw.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Common.Time;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ElleVo.Acoustics.IO.G6Transceiver
{
    /// <summary>
    /// Parses one MI reply. Numbers are parsed with the invariant culture, so the decimal separator
    /// does not depend on the machine's locale.
    /// </summary>
    public class MeasureIndividualResponse : G6TransceiverResponse
    {
        /// <summary>
        /// Sets up both lists before parsing, so a reply without IR or sensor fields yields empty
        /// lists rather than null.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public MeasureIndividualResponse(ParameterList parameterList, TimeSpan systemTime)
            : base(parameterList, systemTime)
        {
            SensorData = new List<SensorData>();

            ReceiveSignalsList = new List<ReceiveSignals>();

            // Computed once so that every reading in this reply carries the same timestamp.
            DateTime utcTime = TimeController.UtcFromSystem(systemTime);

            // Must run before the loop, because the sensor data constructors below receive the
            // address.
            Address = parameterList.First().Field.Split(':').Last();

            foreach (Parameter parameter in parameterList)
            {
                // INT is tested before the I-prefixed IR and INC branches; the prefixes differ in
                // later letters, so none of them can catch another's field.
                if (parameter.Field.StartsWith("INT"))                    
                {
                    InterrogationCycle = Int32.Parse(parameter.Field.Substring(3));
                }
                else if (parameter.Field.StartsWith("DIAG"))
                {
                    // Only the value 1 gives true; "DIAG0" and "DIAG2" both give false.
                    UseDiagnostics = Int32.Parse(parameter.Field.Substring(4)) == 1;
                }
                else if (parameter.Field.StartsWith("WKT"))
                {
                    WakeUpTone = parameter.Field.Substring(3);
                }
                else if (parameter.Field.StartsWith("AVG"))
                {
                    Averaging = Int32.Parse(parameter.Field.Substring(3)) == 1;
                }
                else if (parameter.Field.StartsWith("TXW"))
                {
                    // TXW and RXW are tested ahead of the bare T branch, so these fields are not
                    // read as temperature data; e.g. "TXW12.5" gives 12.5.
                    TransmitWaitTime = Double.Parse(parameter.Field.Substring(3), CultureInfo.InvariantCulture);
                }
                else if (parameter.Field.StartsWith("RXW"))
                {
                    ReceiveWaitTime = Double.Parse(parameter.Field.Substring(3), CultureInfo.InvariantCulture);
                }
                else if (parameter.Field.StartsWith("AG"))
                {
                    Age = Double.Parse(parameter.Field.Substring(2), CultureInfo.InvariantCulture);
                }
                else if (parameter.Field.StartsWith("ER"))
                {
                    // Enum.Parse accepts either a member name or a number; an unknown name throws
                    // ArgumentException.
                    Error = (SensorError)Enum.Parse(typeof(SensorError), parameter.Field.Substring(2));
                }
                else if (parameter.Field.StartsWith("IR"))
                {
                    // Each IR field adds its own entry, so one reply can carry several received
                    // signals.
                    ReceiveSignalsList.Add(new ReceiveSignals(parameter));
                }
                else if (parameter.Field.StartsWith("T"))
                {
                    // Catches every remaining field that starts with T, which is why INT, TXW and
                    // similar prefixes have to be tested earlier.
                    SensorData.Add(new TemperatureData(utcTime, parameter, Address));
                }
                else if (parameter.Field.StartsWith("PR"))
                {
                    SensorData.Add(new PressureData(utcTime, parameter, Address));
                }
                else if (parameter.Field.StartsWith("INC"))
                {
                    SensorData.Add(new InclinationData(utcTime, parameter, Address));
                }
                else if (parameter.Field.StartsWith("SV"))
                {
                    SensorData.Add(new SoundVelocityData(utcTime, parameter, Address));
                }
                else if (parameter.Field.StartsWith("HRP"))
                {
                    SensorData.Add(new HeadingRollPitchData(utcTime, parameter, Address));
                }
            }
        }

        public string Address { get; set; }
        public int InterrogationCycle { get; set; }
        public bool UseDiagnostics { get; set; }
        public string WakeUpTone { get; set; }
        public bool Averaging { get; set; }
        public double TransmitWaitTime { get; set; }
        public double ReceiveWaitTime { get; set; }
        public double Age { get; set; }
        public SensorError Error { get; set; }
        public List<ReceiveSignals> ReceiveSignalsList { get; private set; }
        public List<SensorData> SensorData { get; private set; }
    }
}
