/*
 * Decodes a GRS sentence from an already split field array into a UTC time of day, a recomputed
 * flag and ten range residuals. Only the two-argument constructor decodes; the one-argument
 * constructor leaves every property at its default. MessageUtc combines the stored time of day
 * into a full UTC date through TimeController.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DataSentenceDescriptor("--GRS")]
    public class NmeaGrs : NmeaSentence
    {
        public NmeaGrs(TimeSpan systemTime) : base(systemTime)
        {
        }

        public NmeaGrs(TimeSpan systemTime, string[] split) : this(systemTime)
        {
            Decode(split);
        }

        public override DataSentenceViewModel ViewModel => new NmeaGrsViewModel(this);
        public List<double> RangeResiduals { get; set; }
        public bool IsRecomputed { get; set; }

        public DateTime MessageUtc => TimeController.UtcDateTimeFromUtcTimeOfDay(UtcTimeOfDay);

        public TimeSpan UtcTimeOfDay { get; set; }

        private void Decode(string[] split)
        {
            if (!split[0].EndsWith("GRS"))
                throw new ArgumentException();
            // A time field of five characters or fewer is skipped and leaves UtcTimeOfDay at zero.
            // For "123519.50": 12 h, 35 min, seconds "19.50" split into 19 s and 500 ms.
            if (split[1].Length > 5)
            {
                var hours = int.Parse(split[1].Substring(0, 2));
                var minutes = int.Parse(split[1].Substring(2, 2));
                var seconds = double.Parse(split[1].Substring(4), CultureInfo.InvariantCulture);
                var ss = (int) seconds;
                var ms = (int) ((seconds - ss)*1000);
                UtcTimeOfDay = new TimeSpan(0, hours, minutes, ss, ms);
            }

            IsRecomputed = split[2] == "1";
            RangeResiduals = new List<double>();
            // Reads fields 3 to 12, so the array needs at least 13 entries. Empty fields become
            // NaN so each residual keeps its slot.
            for (var i = 3; i < 13; i++)
            {
                var value = split[i];
                if (!string.IsNullOrWhiteSpace(value))
                    RangeResiduals.Add(double.Parse(value, CultureInfo.InvariantCulture));
                else
                    RangeResiduals.Add(double.NaN);
            }
        }


        /// <summary>
        /// Matches on the suffix alone, so any talker prefix is accepted.
        /// </summary>
        public static bool ThisIsMe(string header)
        {
            return header.EndsWith("GRS");
        }
    }
}
