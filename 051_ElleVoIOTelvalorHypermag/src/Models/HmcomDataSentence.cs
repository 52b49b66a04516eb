using System;
using System.Collections.Generic;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Plot;

namespace ElleVo.IO.Telvalor.Hypermag.Models
{
    /// <summary>
    /// Compensated magnetometer readings ($HMCOM): the UTC time of the readings and one reading
    /// for each sensor. Layout in HypermagSentenceFields; HmstkDecodeStrategy reads $HMSTK
    /// sentences in this layout too. The decode strategy publishes the readings to its sensor
    /// sources, so the sentence itself gives no observations.
    /// </summary>
    public class HmcomDataSentence : NmeaSentence
    {
        public HmcomDataSentence(TimeSpan systemTime) : base(systemTime)
        {
        }

        /// <summary>
        /// fields are the sentence split on commas, without '$' and checksum; data, when given, is
        /// the raw sentence. A short sentence or a field that does not parse throws.
        /// </summary>
        public HmcomDataSentence(TimeSpan systemTime, string[] fields, byte[] data) : this(systemTime)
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
