using System;
using System.Text;
using System.Xml.Linq;

using ElleVo.Common.Interfaces;

using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

using ElleVo.Geodetics;

namespace ElleVo.IO.PSS1
{
    #region PSS1DataSentenceStrategy

    /// <summary>Strategy for processing PSS1 data sentences.</summary>
    public class PSS1DataSentenceStrategy : DataSentenceStrategy, IDecodeDataSentence
    {
        /// <summary>Create instance.</summary>
        public PSS1DataSentenceStrategy(IUniqueName parent)
            : base(parent, "PSS1", typeof(PSS1DataSentence))
        {
            // Child data sources
            headingDataSource = DataSource.AddChild<HeadingObservation>("HeadingObservation", "Heading");
 
            // Elevation uses a factory rather than AddChild so the vertical CRS is read from
            // Geodesy each time instead of fixed at construction.
            elevationDataSource = ElevationDataSource.Create(this.Id, "ElevationObservation",
                                        // Get vertical CRS dynamically in case it changes later.
                                        () => Geodesy.Instance.VerticalCrs);
            DataSource.AddChild(elevationDataSource);

            pitchRollDataSource = DataSource.AddChild<PitchRollObservation>("PitchRollObservation", "Pitch-Roll");
            altitudeDataSource = DataSource.AddChild<DistanceObservation>("AltitudeObservation", "Altitude");
        }

        #region Serialization

        /// <summary>Convert data to XML.</summary>
        public override XElement ToXElement(XName name)
        {
            XElement config = new XElement(name,
                                           new XAttribute("Version", "1.0"));

            // We save it but don't actually support configuration of this.
            config.Add(new XElement("Latency", Latency));

            return config;
        }

        /// <summary>Read data from XML.</summary>
        public override void FromXElement(XElement element)
        {
            if (element != null)
            {
                // A missing or empty Latency element keeps the current value; a malformed TimeSpan
                // string makes the cast throw.
                Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
            }
        }

        #endregion
        
        /// <summary>Optional latency added to sentence DataSource.ActualSystemTime.</summary>
        public TimeSpan Latency { get; internal set; }

        /// <summary>
        /// Decode PSS1 string
        /// </summary>
        public bool Decode(TimeSpan systemTime, byte[] data)
        {
            // Data holds one line with the newline already removed by the transport; the whole
            // buffer is decoded as ASCII.
            string message = Encoding.ASCII.GetString(data, 0, data.Length);

            // Latency is copied onto the sentence so ActualSystemTime, shared by all four
            // observations below, includes it.
            PSS1DataSentence pss1Decode = new PSS1DataSentence(systemTime, message)
                                              {
                                                  Latency = Latency,
                                                  Data = data
                                              };

            // Publish data so that subscribers can receive new observations.
            headingDataSource.Publish(new HeadingObservation(pss1Decode.ActualSystemTime, pss1Decode.Heading));
            pitchRollDataSource.Publish(new PitchRollObservation(pss1Decode.ActualSystemTime, pss1Decode.Pitch, pss1Decode.Roll));

            // Depth is inverted so a value below the surface is published as negative elevation,
            // e.g. depth 12 m gives elevation -12 m.
            elevationDataSource.Publish(new ElevationObservation(pss1Decode.ActualSystemTime,
                                                   pss1Decode.Depth.Inverse()));

            altitudeDataSource.Publish(new DistanceObservation(pss1Decode.ActualSystemTime, pss1Decode.Altitude));
           
             
            // Notify listeners that have accepted a data sentence strategy that a new data sentence is available. 
            NotifyNewDataSentence(pss1Decode);

            // This always returns true; parse failures surface only as exceptions, which the
            // caller counts.
            return true;
        }


        /// <summary>Data source for heading events.</summary>
        private readonly DataSource<HeadingObservation> headingDataSource;

        /// <summary>Data source for pitch and roll events.</summary>
        private readonly DataSource<PitchRollObservation> pitchRollDataSource;

        /// <summary>Data source for elevation events.</summary>
        private readonly DataSource<ElevationObservation> elevationDataSource;

        /// <summary>Data source for altitude events.</summary>
        private readonly DataSource<DistanceObservation> altitudeDataSource;

    }
    #endregion
}
