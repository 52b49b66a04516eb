using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.IO.ValeportSV.Model803.Models
{
    /// <summary>
    /// Settings of the Model 803 decode: the latency applied to each sentence and the speed unit
    /// that the sensor is set to send.
    /// </summary>
    public class Model803Config : IEquatable<Model803Config>
    {
        public static TimeSpan MinimumLatency = TimeSpan.FromSeconds(0);
        public static TimeSpan MaximumLatency = TimeSpan.FromSeconds(2);

        /// <summary>
        /// The rates that the "#020" command accepts, with their display text.
        /// </summary>
        public static readonly IEnumerable<Tuple<DataRate, string>> DataRateOptions = new[]
        {
            Tuple.Create(DataRate.Hz1, "1 Hz"),
            Tuple.Create(DataRate.Hz2, "2 Hz"),
            Tuple.Create(DataRate.Hz4, "4 Hz"),
            Tuple.Create(DataRate.Hz8, "8 Hz"),
            Tuple.Create(DataRate.Hz16, "16 Hz")
        };

        /// <summary>
        /// The units that the "#212" command sets (see Model803Extensions.ToOutputFormat).
        /// </summary>
        public static readonly IEnumerable<Tuple<SpeedUnit, string>> DataFormatOptions = new[]
        {
            Tuple.Create(SpeedUnit.MetersPerSecond, "m/s"),
            Tuple.Create(SpeedUnit.MMPS, "mm/s"),
            Tuple.Create(SpeedUnit.Knots, "knots")
        };

        public Model803Config()
        {
            Latency = TimeSpan.Zero;
            DataFormat = SpeedUnit.MetersPerSecond;
        }

        public Model803Config(Model803Config other)
        {
            Latency = other.Latency;
            DataFormat = other.DataFormat;
        }

        public TimeSpan Latency { get; set; }

        public SpeedUnit DataFormat { get; set; }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Latency", Latency),
                new XElement("DataFormat", DataFormat));
        }

        /// <summary>
        /// A missing child keeps its current value.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
            if (Enum.TryParse((string)element.Element("DataFormat"), out SpeedUnit dataFormat))
            {
                DataFormat = dataFormat;
            }
        }

        public bool Equals(Model803Config other)
        {
            return other != null && Latency == other.Latency && DataFormat == other.DataFormat;
        }

        public override bool Equals(object obj) => Equals(obj as Model803Config);

        public override int GetHashCode() => Latency.GetHashCode() ^ DataFormat.GetHashCode();
    }
}
