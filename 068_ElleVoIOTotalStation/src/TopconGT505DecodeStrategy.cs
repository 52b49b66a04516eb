using ElleVo.NavViewCore.Observations.DataSentences;
using System;
using System.Xml.Linq;
using ElleVo.IODevice;
using ElleVo.Common.Interfaces;

namespace ElleVo.IO.TotalStation
{
    /// <summary>
    /// Topcon GT505 strategy; one sentence is kept across calls until both messages of its group
    /// have arrived.
    /// </summary>
    public class TopconGt505DecodeStrategy : TotalStationDecodeStrategy
    {
        private TopconGt505TotalStationDataSentence currentDataSentence = null;

        /// <summary>
        /// Specific class constructor
        /// </summary>
        public TopconGt505DecodeStrategy(IUniqueName parent) : base(parent, "Topcon GT505", typeof(TopconGt505TotalStationDataSentence))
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

            // Saved under "TopconGT505", the same element name FromXElement reads back.
            element.Add(this.TotalStationConfiguration.ToXElement("TopconGT505"));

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

            var sub = element.Element("TopconGT505");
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
        public override char[] SplitChars => new char[] { ',' };

        /// <summary>
        /// Decodes Topcon sentence fields
        /// </summary>
        /// <param name="systemTime">The system time at which the sentence was decoded</param>
        /// <param name="split">The data sentence</param>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            // A start message always replaces the sentence in progress, so an unfinished group is
            // dropped.
            if (TopconGt505TotalStationDataSentence.IsInitialMessage(split))
            {
                // Notify subscribers if the previous message group was decoded
                if (currentDataSentence != null && currentDataSentence.MessageGroupDecodeIsComplete)
                {
                    this.NotifyNewDataSentence(currentDataSentence);
                }

                // Switch to the new message group
                currentDataSentence = new TopconGt505TotalStationDataSentence(systemTime);
                currentDataSentence.Latency = this.Latency;
            }

            // A data message arriving before any start message finds no sentence and is rejected.
            if (currentDataSentence != null && currentDataSentence.Decode(split, data, this.TotalStationConfiguration.AngleUoMCode, 
                this.TotalStationConfiguration.DistanceUnit))
            {
                if (currentDataSentence.MessageGroupDecodeIsComplete)
                {
                    totalStationObsDataSource.Publish(currentDataSentence.GetTotalStationObservation());
                    leverArmDataSource.Publish(currentDataSentence.GetLeverArmObservation());

                    this.NotifyNewDataSentence(currentDataSentence);

                    // Clearing the sentence means later data messages are rejected until the next
                    // start message.
                    currentDataSentence = null;
                }

                // True for a start message or a partial group, so the caller sees the message as
                // accepted even though nothing is published yet.
                return true;
            }

            return false;
        }
    }
}
