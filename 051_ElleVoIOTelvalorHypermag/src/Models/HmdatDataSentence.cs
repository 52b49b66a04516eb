using System;
using System.Collections.Generic;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Plot;

namespace ElleVo.IO.Telvalor.Hypermag.Models
{
    /// <summary>
    /// Magnetometer readings as measured ($HMDAT): the UTC time of the readings and one reading
    /// for each sensor. Layout in HypermagSentenceFields. The decode strategy publishes the
    /// readings to its sensor sources, so the sentence itself gives no observations.
    /// </summary>
    public class HmdatDataSentence : NmeaSentence
    {
        public HmdatDataSentence(TimeSpan systemTime) : base(systemTime)
        {
        }

        /// <summary>
        /// fields are the sentence split on commas, without '$' and checksum; data, when given, is
        /// the raw sentence. A short sentence or a field that does not parse throws.
        /// </summary>
        public HmdatDataSentence(TimeSpan systemTime, string[] fields, byte[] data) : this(systemTime)
        {
            if (data != null)
                Data = data;

            HypermagSentenceFields.CheckLength(fields);
            MessageUtc = HypermagSentenceFields.GetUtcTimeOfDay(fields);
            SensorsData = HypermagSentenceFields.GetSensorsData(fields);
        }

        /// <summary>
        /// UTC time of day of the readings.
        /// </summary>
        public TimeSpan MessageUtc { get; }

        public IList<SensorData> SensorsData { get; } = new List<SensorData>();
    }
}
