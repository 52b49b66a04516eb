/*
 * Converts a split S1 sentence into a sensor status record: message time, error and status codes,
 * battery voltage, sound speed, heading, pitch, roll, pressure and temperature. Values are read by
 * S1Fields position through S1Helpers, which wrap numbers in unit types: metres per second,
 * degrees, decibars and degrees Celsius. The standard-deviation fields that follow heading, pitch,
 * roll and pressure are not read. The record produces no observations and no encoded text.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.Generic;

namespace ElleVo.IO.NortekNmea.DataSentences
{
    public class NmeaS1 : NmeaSentence, IMessageUtc
    {
        public NmeaS1(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public NmeaS1(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            // The header must end in S1, otherwise ArgumentException is thrown before parsing.
            if (!split[0].EndsWith("S1"))
            {
                throw new ArgumentException();
            }
            DateTime date = S1Helpers.GetDate(split, S1Fields.Date);
            TimeSpan time = S1Helpers.GetTimeOfDay(split, S1Fields.Time);
            // The date and time-of-day fields are summed into one timestamp, which IMessageUtc
            // exposes.
            this.MessageUtc = date + time;
            this.ErrorCode = S1Helpers.GetString(split, S1Fields.ErrorCode);
            this.StatusCode = S1Helpers.GetString(split, S1Fields.StatusCode);
            this.BatteryVoltage = S1Helpers.GetDouble(split, S1Fields.BatteryVoltage);
            this.SoundSpeed = S1Helpers.GetMPs(split, S1Fields.SoundSpeed);
            this.Heading = S1Helpers.GetDirection(split, S1Fields.Heading);
            this.Pitch = S1Helpers.GetDirection(split, S1Fields.Pitch);
            this.Roll = S1Helpers.GetDirection(split, S1Fields.Roll);
            // Pressure is read as decibars, so a field of 10.5 becomes 10.5 dbar. Temperature is
            // read as degrees Celsius.
            this.Pressure = S1Helpers.GetPressure(split, S1Fields.Pressure);
            this.Temperature = S1Helpers.GetTemperature(split, S1Fields.Temperature);
        }
        public string ErrorCode { get; }
        public string StatusCode { get; }
        public double BatteryVoltage { get; }
        public Speed SoundSpeed { get; }
        public Angle Heading { get; }
        public Angle Pitch { get; }
        public Angle Roll { get; }
        public Pressure Pressure { get; }
        public Temperature Temperature { get; }
        public override DataSentenceViewModel ViewModel => new ViewModels.NmeaS1ViewModel(this);

        public override string CodeSentence()
        {
            return string.Empty;
        }

        public override List<Observation> ToObservations()
        {
            return new List<Observation>();
        }

        /// <summary>
        /// Only checks the header suffix, matching the constructor's own guard.
        /// </summary>
        public static bool ThisIsMe(string header)
        {
            return header.EndsWith("S1");
        }

        public DateTime MessageUtc { get; }
    }
}
