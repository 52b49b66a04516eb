using ElleVo.NavViewCore.Observations.DataSentences;
using System;
using System.Xml.Linq;
using ElleVo.IODevice;
using ElleVo.Common.Interfaces;

namespace ElleVo.IO.TotalStation
{
    /// <summary>
    /// Topcon ES105 strategy; each sentence is complete on its own, so one data sentence is built
    /// and published per call.
    /// </summary>
    public class TopconES105DecodeStrategy : TotalStationDecodeStrategy
    {
        private TopconES105TotalStationDataSentence currentDataSentence = null;

        /// <summary>
        /// Specific class constructor
        /// </summary>
        public TopconES105DecodeStrategy(IUniqueName parent) : base(parent, "Topcon ES105", typeof(TopconES105TotalStationDataSentence))
        {
            // Defaults of degrees and metres apply until FromXElement loads stored settings.
            this.TotalStationConfiguration = new TotalStationConfiguration(Common.Units.AngleUoMCode.EpsgDegree,
                Common.Units.LengthUnit.Meters);
        }

        #region IDeviceConfiguration

        // - - - - - - - - - - - - - - - - - - - - - - - - - - 

        /// <summary>
        /// To an Xml representation
        /// </summary>
        /// <param name="name">The element name</param>
        /// <returns>The Xml element</returns>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);

            // The unit settings go in a "TopconES105" child element; FromXElement reads the same
            // name, so the two must be kept in step.
            element.Add(this.TotalStationConfiguration.ToXElement("TopconES105"));

            return element;
        }

        /// <summary>
        /// From an Xml representation
        /// </summary>
        /// <param name="element">The Xml element</param>
        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            var sub = element.Element("TopconES105");
            // A missing child element keeps the current units, so older settings without it still
            // load.
            if (sub != null)
            {
                this.TotalStationConfiguration.FromXElement(sub);
            }

            base.FromXElement(element);
        }

        #endregion

        /// <summary>
        /// Gets the characters used to split data stream
        /// </summary>
        public override char[] SplitChars => new char[] { ',', ' ' };

        /// <summary>
        /// Decodes Topcon ES105 sentence fields
        /// </summary>
        /// <param name="systemTime">The system time at which the sentence was decoded</param>
        /// <param name="split">The data sentence</param>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            currentDataSentence = new TopconES105TotalStationDataSentence(systemTime);
            currentDataSentence.Latency = this.Latency;

            if (currentDataSentence != null && currentDataSentence.Decode(split, data, this.TotalStationConfiguration.AngleUoMCode,
                this.TotalStationConfiguration.DistanceUnit))
            {
                totalStationObsDataSource.Publish(currentDataSentence.GetTotalStationObservation());
                leverArmDataSource.Publish(currentDataSentence.GetLeverArmObservation());

                this.NotifyNewDataSentence(currentDataSentence);

                currentDataSentence = null;

                return true;
            }

            return false;
        }
    }
}
